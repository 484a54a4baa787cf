/*
 * Makes a renderer's material flicker. From Start it sets the alpha to a random value in the
 * serialized alpha range, waits a random time in the wait range, and repeats for as long as the
 * object runs. Awake disables the whole object if the renderer or its material is missing, so the
 * coroutine never starts in that case.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// AlphaChanger is used to change the alpha of a material, to simulate
/// a flickering effect.
/// Used for flickering lights.
/// </summary>
public class AlphaChanger : MonoBehaviour
{
	[SerializeField] private float minWaitTime = 0.05f;
	[SerializeField] private float maxWaitTime = 0.15f;
	[SerializeField] private float minAlphaValue = 0.8f;
	[SerializeField] private float maxAlphaValue = 1.0f;

	Color startColor = Color.white;
	Material mat;
	bool hasColor = false;

	float randAlphaValue;

	void Awake()
	{
		if( !GetComponent<Renderer>())
		{
			Debug.LogError(GetType() + " - Error: Missing a renderer on \"" + name + "\"!");
			gameObject.SetActive( false );
			return;
		}

		if( GetComponent<Renderer>().material == null)
		{
			Debug.LogError(GetType() + " - Error: Missing a material on \"" + name + "\"!");
			gameObject.SetActive( false );
			return;
		}

		mat = GetComponent<Renderer>().material;
		// A material with a _Color property keeps its original RGB and gets only a new alpha. Any
		// other material has the value written to an _Opacity float instead.
		hasColor = mat.HasProperty("_Color");
		if (hasColor)
		{
			startColor = mat.color;
		}
	}

	void Start()
	{
		StartCoroutine(ChangeAlpha());
	}

	//Coroutine that alters the alpha with a random value, then waits a random time before repeating.
	IEnumerator ChangeAlpha()
	{
		while (true) 
		{
			randAlphaValue = Random.Range(minAlphaValue, maxAlphaValue);

			if (hasColor)
			{
				mat.color = new Color(startColor.r, startColor.g, startColor.b, randAlphaValue);
			}
			else
			{
				mat.SetFloat("_Opacity", randAlphaValue);
			}

			yield return new WaitForSeconds(Random.Range(minWaitTime, maxWaitTime));
		}
	}
}
