/*
 * Gives a three-part button its purchased or unpurchased look, depending on whether episode two is
 * unlocked.
 */
using UnityEngine;

public class PreOrderButton : MonoBehaviour {
  [SerializeField] private Transform leftTransform;
  [SerializeField] private Transform middleTransform;
  [SerializeField] private Transform rightTransform;
  [SerializeField] private Material unpurchasedLeft;
  [SerializeField] private Material unpurchasedMiddle;
  [SerializeField] private Material unpurchasedRight;
	[SerializeField] private Material purchasedLeft;
  [SerializeField] private Material purchasedMiddle;
  [SerializeField] private Material purchasedRight;

  /// <summary>
  /// Only logs each missing reference. Start still runs and uses all of them without checking
  /// again.
  /// </summary>
  private void Awake() {
    if (leftTransform == null) {
      Debug.LogError("Error: \"leftTransform\" transform missing. (" + GetType() + ")");
    }
    if (middleTransform == null) {
      Debug.LogError("Error: \"middleTransform\" text mesh missing. (" + GetType() + ")");
    }
    if (rightTransform == null) {
      Debug.LogError("Error: \"rightTransform\" transform missing. (" + GetType() + ")");
    }
    if (unpurchasedLeft == null) {
      Debug.LogError("Error: \"unpurchasedLeft\" material missing. (" + GetType() + ")");
    }
    if (unpurchasedMiddle == null) {
      Debug.LogError("Error: \"unpurchasedMiddle\" material missing. (" + GetType() + ")");
    }
    if (unpurchasedRight == null) {
      Debug.LogError("Error: \"unpurchasedRight\" material missing. (" + GetType() + ")");
    }
    if (purchasedLeft == null) {
      Debug.LogError("Error: \"purchasedLeft\" material missing. (" + GetType() + ")");
    }
    if (purchasedMiddle == null) {
      Debug.LogError("Error: \"purchasedMiddle\" material missing. (" + GetType() + ")");
    }
    if (purchasedRight == null) {
      Debug.LogError("Error: \"purchasedRight\" material missing. (" + GetType() + ")");
    }
  }

  private void Start() {
    // The look is chosen once in Start from Game.episodes. Unlocking episode two afterwards does
    // not change it until this object starts again.
    if (Game.episodes[Episode.EPISODE_TWO].unlocked) {
      // Each part gets the material for its own position, so left, middle and right always come
      // from the same set.
      leftTransform.GetComponent<Renderer>().material = purchasedLeft;
      middleTransform.GetComponent<Renderer>().material = purchasedMiddle;
      rightTransform.GetComponent<Renderer>().material = purchasedRight;
    }
    else {
      leftTransform.GetComponent<Renderer>().material = unpurchasedLeft;
      middleTransform.GetComponent<Renderer>().material = unpurchasedMiddle;
      rightTransform.GetComponent<Renderer>().material = unpurchasedRight;
    }
  }
}
