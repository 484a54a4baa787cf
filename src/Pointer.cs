/*
 * Fades a pointer out and then destroys it. SetFade(true) starts lowering opacity on each physics
 * step, and once the eased alpha drops to 0.05 or below, the object is destroyed. Alpha is written
 * either to the material's _Opacity float or to the alpha of its _Color.
 */
using UnityEngine;

public class Pointer : MonoBehaviour {
	
	private enum State{
		FADING,
		IDLE
	}
	
	private State state;
	private bool useOpacity = true;
	private float alpha = 1.0f;
	
	private float opacity = 1.0f;

	/// <summary>
	/// The pointer starts fully opaque, since opacity is 1.
	/// </summary>
	private void Awake(){
		UpdateAlphaSettings();
		
		SetOpacity(opacity);
	}
	
	/// <summary>
	/// Normalizes input into the min..max range, then eases it with 3x² − 2x³; for example, min 0,
	/// max 1 and input 0.25 give about 0.156.
	/// </summary>
	private float SmoothStep(float min, float max, float input){
		float x = (input - min) / (max - min);
		return x * x * (3 - 2 * x);
	}
	
	
	private void FixedUpdate(){
		if(state == State.FADING){
			// Each fixed step lowers opacity by 0.02, so going from 1 to 0 takes about 50 steps.
			opacity -= 0.02f;

			if(alpha <= 0.05f){
				alpha = 0.0f;
				// Destroy takes effect after this step, so the lines below still run once.
				Destroy(gameObject);
				

				state = State.IDLE;
				
			}
			SetOpacity(opacity);
		}
	}
	
	public void SetTargetOpacity(float amount){
		SetOpacity(amount);
	}
	
	public void SetOpacity(float amount){
		alpha = HelperFuncs.Smoothstep(amount, 0.0f, 1.0f);
		if(useOpacity){
			GetComponent<Renderer>().material.SetFloat("_Opacity", alpha);
		}else{
			Color c = GetComponent<Renderer>().material.GetColor("_Color");
			c.a = alpha;
			GetComponent<Renderer>().material.SetColor("_Color", c);
		}
	}
	
	protected void UpdateAlphaSettings(){
		// only two possible choices
		useOpacity = !GetComponent<Renderer>().material.HasProperty ("_Color");
	}
	
	public void SetFade(bool fade){
		if(fade){
			state = State.FADING;
		}else{
			state = State.IDLE;
		}
	}
}
