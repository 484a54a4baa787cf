/*
 * While episode two is still locked, the server is asked for a promotional image. If the download
 * succeeds, the image is shown on imageRenderer through a new unlit transparent material. On
 * failure, the renderer keeps its current material.
 */
using UnityEngine;

public class EpisodeImageRetriever : MonoBehaviour
{
	[SerializeField] protected Renderer imageRenderer;
	[SerializeField] protected Texture2D defaultTexture;
	[SerializeField] protected string serverURL;		// Url of the server where we contact.

	protected void Awake()
	{
	}

	protected void Start()
	{
		if (!Game.IsEpisodeUnlocked(Episode.EPISODE_TWO))
		{
			if(Game.DEBUG_BUILD)
				Debug.Log("(" + GetType() + ") - Checking the server for a texture.");

			// The query carries content, platform, language code and bundle version; the platform
			// is Game.VERSION in lower case.
			string url = serverURL + "?";
			url += "content=image";
			url += "&platform=" + Game.VERSION.ToString().ToLower();
			url += "&language=" + Game.GetSelectedLanguageInfo().code;
			url += "&version=" + Game.bundleVersion;

			StartCoroutine(HelperFuncs.DownloadTextureRoutine(url, OnTextureDownloaded));
		}
	}

	protected void OnTextureDownloaded(bool success, Texture2D texture)
	{
		if(success)
		{
			Debug.Log("(" + GetType() + ") - Promotional image found for Episode2.");
			Material material = new Material(Shader.Find("Unlit/TransparentAlpha"));
			material.mainTexture = texture;
			imageRenderer.material = material; 
		}
		else
		{
			Debug.Log("(" + GetType() + ") - No promotional image found for Episode2.");
		}
	}
}
