/*
 * Shows a one-time promotional popup fetched from serverURL. Start downloads an ad ID; if that ID
 * is non-empty, differs from the last ID saved in PersistentData and the popup hasn't been closed,
 * a second request fetches the image for this platform, language and version. adIDToOpen carries
 * the ID between the two callbacks. When the texture arrives, the ID is saved so the ad won't show
 * again, and the image and close button are sized from the texture. Clicking the image opens the
 * link URL, and closing hides the popup.
 */
using UnityEngine;
using System;

public class PromotionalAds : MonoBehaviour
{
	[SerializeField] protected string serverURL;

	[SerializeField] protected ClickableGenericButton imageObj;
	[SerializeField] protected Renderer imageRenderer;
	[SerializeField] protected ClickableObject backgroundObj;
	[SerializeField] protected ClickableGenericButton closeButton;
	
	/// <summary>
	/// Set once the close button is used; a pending ID download that finishes later then shows
	/// nothing.
	/// </summary>
	protected bool hasClosedPopup;
	protected string adIDToOpen = string.Empty;

	protected void Awake()
	{
	}

	protected void Start()
	{
		// Inits
		hasClosedPopup = false;
		
		// Check the server to see if we have an ad to show
		if (Game.DEBUG_BUILD)
		{
			Debug.Log("(" + GetType() + ")" + " - Checking the server for an ad ID.");
		}
		
		// Only the ID is requested here; the image request waits until OnIDDownloaded has decided
		// the ID is new.
		string url = serverURL + "?content=id";
		StartCoroutine(HelperFuncs.DownloadStringRoutine(url, OnIDDownloaded));
	}
	
	protected void OnEnable()
	{
		// Hook up the buttons
		closeButton.onClickedCallback += OnCloseButtonClicked;
		imageObj.onClickedCallback += OnAdClicked;
	}
	
	protected void OnDisable()
	{
		closeButton.onClickedCallback -= OnCloseButtonClicked;
		imageObj.onClickedCallback -= OnAdClicked;
	}
	
	protected void OnIDDownloaded(bool downloadSuccessul, string downloadedString)
	{
		if (downloadSuccessul && !hasClosedPopup)
		{
			string lastID = PersistentData.GetString(PersistentData.PROMOTION_LAST_ID);
			// Matching the stored ID means this ad was already shown, and an empty ID means the
			// server has no ad.
			if (lastID != downloadedString
			    && downloadedString != string.Empty)
			{
#region Debug
				if (Game.DEBUG_BUILD)
				{
					Debug.Log("(" + GetType() + ") - ad ID \"" + downloadedString + "\" found. Checking the server for a texture.");
				}
#endregion

				adIDToOpen = downloadedString;	// we're going to attempt to show this image
				
				// Download the prompt texture
				string url = serverURL + "?";
				url += "content=image";
				url += "&platform=" + Game.VERSION.ToString().ToLower();
				url += "&language=" + Game.GetSelectedLanguageInfo().code;
				url += "&version=" + Game.bundleVersion;
				StartCoroutine(HelperFuncs.DownloadTextureRoutine(url, OnTextureDownloaded));
			}
#region Debug
			else if (Game.DEBUG_BUILD)
			{
				if (lastID == downloadedString)
				{
					Debug.Log("(" + GetType() + ") - Not showing the AD \"" + downloadedString + "\" because it's been shown before.");
				}
				else if (downloadedString == string.Empty)
				{
					Debug.Log("(" + GetType() + ") - Not showing an AD \"" + downloadedString + "\" because it's an empty string.");
				}
			}
#endregion
		}
	}
	
	protected void OnTextureDownloaded(bool success, Texture2D downloadedTexture)
	{
		if (success)
		{
#region Debug
			if (Game.DEBUG_BUILD)
			{
				Debug.Log("(" + GetType() + ") - Ad texture found.");
			}
#endregion
			// The ID is saved only once the texture has arrived, so a failed image download allows
			// another attempt on a later start.
			PersistentData.SetString(PersistentData.PROMOTION_LAST_ID, adIDToOpen);
			
			// Center the popup and scale it correctly
			imageRenderer.material.mainTexture = downloadedTexture;
			Vector2 textureSize = new Vector2(downloadedTexture.width, downloadedTexture.height);

			// Reverse engineer the UI Sprite size and Sprite Properties
			textureSize /= 3f;

			Vector3 newScale = Vector3.one;
			newScale.x = textureSize.x * 0.01f;
			newScale.z = textureSize.y * 0.01f;
			imageObj.transform.localScale = newScale;
			
			// Move the close button so that it sits on the boarder of the popup
			Vector3 newPos = Vector2.zero;
			newPos.x = -(textureSize.x * 0.05f);
			newPos.y = textureSize.y * 0.05f;
			newPos.z = closeButton.transform.localPosition.z;
			closeButton.transform.localPosition = newPos;
			
			// Show it
			closeButton.Activate(false);
			backgroundObj.Activate(false);
			imageObj.Activate(false);
		}
#region Debug
		else if (Game.DEBUG_BUILD)
		{
			Debug.Log("(" + GetType() + ") - No AD texture found!");
		}
#endregion
	}
	
	protected void OnAdClicked()
	{
		// Uses the same query parameters as the image request but asks for content=link, then
		// opens that URL outside the game.
		string url = serverURL + "?";

		url += "content=link";
		url += "&platform=" + Game.VERSION.ToString().ToLower();
		url += "&language=" + Game.GetSelectedLanguageInfo().code;
		url += "&version=" + Game.bundleVersion;

		Application.OpenURL(url);
	}
	
	protected void OnCloseButtonClicked()
	{
		hasClosedPopup = true;
		backgroundObj.Deactivate(false);
		imageObj.Deactivate(false);
		closeButton.Deactivate(false);
	}
}
