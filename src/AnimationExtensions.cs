using System.Collections;
using UnityEngine;

/// <summary>
/// A series of handy extensions to Animation to simplify interaction with callback functions specified from Animation.Play.
/// </summary>
public static class AnimationExtensions
{
    /// <summary>
    /// Enables specifying a callback function when an animation updated with animation.Play play has completed.
    /// </summary>
    /// <example>StartCoroutine(SetAnimationDoneCallback());</example>
    /// <param name="animation">Animation component.</param>
    /// <param name="animName">Name of the animation to play.</param>
    /// <param name="onAnimationDone">Callback to call when the animation is done playing.</param>
    /// <returns>Co-routine.</returns>
    public static IEnumerator SetAnimationDoneCallback(this Animation animation, string animName, System.Action onAnimationDone)
    {
        // Waits for the clip length scaled by speed; a speed of zero or below never gives a
        // sensible wait. The animation is not started here.
        yield return new WaitForSeconds(animation[animName].length / animation[animName].speed);

        onAnimationDone();
    }

    /// <summary>
    /// Handy method to make it easy to call a method when an animation completes.
    /// </summary>
    /// <example>StartCoroutine(animation.PlayWithCallback("stop", () => PoppingAnimationDone(cubePopper)));</example>
    /// <param name="animation">Animation.</param>
    /// <param name="animName">Animation name.</param>
    /// <param name="onAnimationDone">On animation done.</param>
    public static IEnumerator PlayWithCallback(this Animation animation, string animName, System.Action onAnimationDone)
    {
        animation.Play(animName);
        // Time based, so the callback still fires after the wait even if the clip was stopped or
        // replaced.
        yield return new WaitForSeconds(animation[animName].length / animation[animName].speed);
        onAnimationDone();
    }

    /// <summary>
    /// Handy method that returns so that you can call a method when the cross fade animation has completed.
    /// </summary>
    /// <example>yield return StartCoroutine(this.animation.CrossFadeWithCallback("down", 0.15f, () => animationFinished = true));</example>
    /// <param name="animation">Animation.</param>
    /// <param name="animName">Animation name.</param>
    /// <param name="fadeTime">Fade time.</param>
    /// <param name="onAnimationDone">On animation done.</param>
    public static IEnumerator CrossFadeWithCallback(this Animation animation, string animName, float fadeTime, System.Action onAnimationDone)
    {
        animation.CrossFade(animName, fadeTime);
        yield return new WaitForSeconds(animation[animName].length / animation[animName].speed);
        onAnimationDone();
    }
    
    /// <summary>
    /// Plays the animation with callback. This one was made because there was an issue where two AnimationEvents in the same animation
    /// caused one of the events to be lost.
    /// </summary>
    /// <example>yield return StartCoroutine(animation.PlayWithCallback("explode", OtherClass.MyCallback, this, "MyCallback"));</example>
    /// <param name="animation">The Animation with the animation to be played.</param>
    /// <param name="animName">The animation name to be played</param>
    /// <param name="onAnimationDone">The method call that should be called once the animation is done.</param>
    /// <param name="callbackAnim">The animation that contains the callback method.</param>
    /// <param name="callbackString">The name of the callback method.</param>
    /// <returns>Co-routine.</returns>
    public static IEnumerator PlayWithCallback(this Animation animation, string animName, 
                                               System.Action<Animation, string> onAnimationDone,
                                               Animation callbackAnim, string callbackString)
    {
        // Polls IsPlaying each frame instead of using a timer, so the callback comes once playback
        // truly ends, including an early stop.
        animation.CrossFade(animName);
        // A looping clip keeps playing, so the callback would never fire.
        while (animation.IsPlaying(animName))
        {
            yield return null;
        }
        onAnimationDone(callbackAnim, callbackString);
    }
}
