/*
 * Scrolls the main texture by advancing its offset at uSpeed and vSpeed per second. Each
 * coordinate is wrapped with % 1, so its magnitude stays below one.
 */
using UnityEngine;

public class ScrollTexture : MonoBehaviour {

	public float uSpeed;
	public float vSpeed;
	
	private Material material;
	private Vector2 offset;
	
	private Vector2 speed;

	void Start () {
		material = GetComponent<Renderer>().material;
		offset = new Vector2();
	}
	
	void FixedUpdate () {
		offset = new Vector2( (offset.x + uSpeed * Time.deltaTime ) % 1.0f, ( offset.y + vSpeed * Time.deltaTime ) % 1.0f );

		material.SetTextureOffset("_MainTex", offset);
	}
}
