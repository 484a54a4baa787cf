using UnityEngine;

/// <summary>
/// Plays frames from a texture split into a grid of tiles by shifting the material's texture
/// offset.
/// </summary>
public class Animation2D : MonoBehaviour 
{
	public delegate void Animation2DDone();

	public int numHorizontalTiles = 1;
	public int numVerticalTiles = 1;

	private float elapsedTime;
	private int first;
	private int last;
	float frameTime = 1.0f;
	float speed = 1.0f;
	int count = 1;
	int direction = 1;
	WrapMode mode;
	int curFrame;   // Frame currently on, indexed based on the whole tilemapped area of the material
	bool isAnimPlaying = false;
	protected Vector2 size;
	protected Vector2 scale;
	protected Vector2 halfPixel;

	private Animation2DDone animation2DDoneCallback;

	/// <summary>
	/// Initializes external properties in Awake.
	/// </summary>
	protected virtual void Awake()
	{
		// Example: 4 by 2 tiles gives a tile size of 0.25 by 0.5 in UV space.
		size = new Vector2(1.0f / numHorizontalTiles, 1.0f / numVerticalTiles);
		if (GetComponent<Renderer>().sharedMaterial != null && GetComponent<Renderer>().sharedMaterial.mainTexture != null)
		{
			halfPixel = new Vector2(0.5f / GetComponent<Renderer>().sharedMaterial.mainTexture.width, 0.5f / GetComponent<Renderer>().sharedMaterial.mainTexture.height);
			// Shrinks each tile by one texel overall so sampling does not bleed into neighbouring
			// tiles.
			scale = new Vector2(size.x - halfPixel.x * 2.0f, size.y - halfPixel.y * 2.0f);
		}
		else
		{
			Debug.LogWarning("Animation2D.Awake(): No sharedMaterial or mainTexture on object " + name);
		}
	}

	/// <summary>
	/// Clear our callback so we don't end up with bad references.
	/// </summary>
	public virtual void OnDestroy()
	{
		animation2DDoneCallback = null;
	}

	/// <summary>
	/// Update animations in Start instead of Awake so any property changes to renderer's material
	/// will take.
	/// </summary>
	protected virtual void Start()
	{
		UpdateAnimation(0);
	}
	
	/// <summary>
	/// Update the animation .
	/// </summary>
	protected void UpdateAnimation(float dt)
	{
		// A direction of zero marks a finished animation, so later updates leave the frame
		// unchanged.
		if (direction == 0)
		{
			return;
		}

		elapsedTime += dt;
		// Loops rather than branching once, so a long frame hitch advances several frames instead
		// of falling behind.
		while (elapsedTime > frameTime)
		{
			elapsedTime -= frameTime;
			// A repetition ends at the last frame for Default, but back at the first frame for
			// PingPong, since PingPong runs out and back.
			if ((curFrame == last && mode == WrapMode.Default) ||
			    (curFrame == first && mode == WrapMode.PingPong))
			{
				count--;
				if (count == 0)
				{
					// animation has played the requested number of times
					direction = 0;

					// Fire completion callback if set.
					if (animation2DDoneCallback != null)
					{
						animation2DDoneCallback();
					}

					return;
				}
				else
				{
					if (first == last)
					{
						// With a single frame, this cancels the step below so the frame stays put.
						curFrame -= direction;
					}
					else if (mode == WrapMode.PingPong)
					{
						// changes direction with each repetition
						direction = -direction;
					}
					else if (mode == WrapMode.Default)
					{
						// goes back to the beginning
						curFrame = first - direction;
					}
				}
			}
			else if (curFrame == last && mode == WrapMode.PingPong)
			{
				direction = -direction;
			}
			else if (curFrame == last && mode == WrapMode.Loop)
			{
				// Set one step before the first frame so the increment below lands exactly on it.
				curFrame = first - direction;
			}
			curFrame += direction;
		}
		// Only attempt to access a texture if it's valid
		if (GetComponent<Renderer>().sharedMaterial != null && GetComponent<Renderer>().sharedMaterial.mainTexture != null)
		{
			// Remap curFrame pointer based on tiling
			float tileX = curFrame % numHorizontalTiles;			// X Index relative to tiling
			// Integer division gives the row; the modulo below wraps frames past the grid back to
			// row 0.
			float tileY = curFrame / numHorizontalTiles;			// Y Index relative to tiling
			tileY %= numVerticalTiles;

			// V is flipped because UV origin is bottom left while frames count from the top row.
			Vector2 offset = new Vector2(tileX * size.x + halfPixel.x, 1.0f - size.y - (tileY * size.y - halfPixel.y));
	
			// Update problems when in sharedMaterial
			GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
			// The offset goes on a per-object material instance, but the scale is shared by every
			// object using the material.
			GetComponent<Renderer>().sharedMaterial.SetTextureScale("_MainTex", scale);
		}
	}
	
	/// <summary>
	/// Plays the specified frames, total speed and repeat count.  Also, send the callback that you'd like to be fired when the animation is done playing.
	/// </summary>
	protected void Play(int firstFrame, int lastFrame, float fps, int repeatCount, WrapMode wrapMode, Animation2DDone callback = null)
	{
		// Expects fps above zero; zero gives an infinite frame time and the animation never
		// advances.
		isAnimPlaying = true;
		animation2DDoneCallback = callback;
		elapsedTime = 0;
		first = firstFrame;
		last = lastFrame;
		speed = fps;
		count = repeatCount;
		// Frames may run backwards when lastFrame is below firstFrame.
		direction = first < last ? 1 : -1;
		mode = wrapMode;
		curFrame = first;
		frameTime = 1.0f / speed;
		if (mode == WrapMode.PingPong)
		{
			// PingPong starts reversed and takes an extra count, so the first pass reaching the
			// last frame does not count as a repetition.
			direction = -direction;
			count++;
		}
	}

	/// <summary>
	/// Retrieves the current frame being displayed.
	/// </summary>
	/// <returns>The zero-based frame index.</returns>
	public int GetCurrentFrame()
	{
		return curFrame;
	}
	
	/// <summary>
	/// Sets the Editor preview based on the set numVertical/MaterialTexture.
	/// </summary>
	public void OnDrawGizmos()
	{
		int frameX = 0;                 // X Index of frame relative to the whole set
		int frameY = 0;                 // Y Index of frame relative to the whole set
		Vector2 offs = Vector2.zero;                // Internal value of the animation set in x and y coords
		if (!isAnimPlaying && enabled)
		{
			if (GetComponent<Renderer>() && GetComponent<Renderer>().sharedMaterial && GetComponent<Renderer>().sharedMaterial.mainTexture)
			{
				halfPixel = new Vector2(0.5f / GetComponent<Renderer>().sharedMaterial.mainTexture.width, 0.5f / GetComponent<Renderer>().sharedMaterial.mainTexture.height);
				size = new Vector2(1.0f / numHorizontalTiles, 1.0f / numVerticalTiles);

				offs = new Vector2(frameX * size.x + halfPixel.x, 1.0f - size.y - (frameY * size.y - halfPixel.y));
				Vector2 previewScale = new Vector2(size.x - halfPixel.x * 2.0f, size.y - halfPixel.y * 2.0f);
				
				// Update problems when in sharedMaterial
				GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", offs);
				GetComponent<Renderer>().sharedMaterial.SetTextureScale("_MainTex", previewScale);
			}
			return;
		}
	}
}
