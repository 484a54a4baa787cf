using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Has no members. Adding it as a component has no effect.
/// </summary>
public class DonationsController : MonoBehaviour
{
}
