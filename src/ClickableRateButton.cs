/*
 * Handles a click by acting on the store page for the current Game.VERSION, in place of the base
 * ClickableObject selection behaviour.
 */
using UnityEngine;

public class ClickableRateButton : ClickableObject {

	protected override void Start()
	{
		base.Start ();
	}

	// function to execute instead of LoadContents if the "rate" button is clicked 
	public override bool Select()
	{
		switch (Game.VERSION)
		{
			case VersionType.IOS:
				// clicked at rate button in iOS
				Application.OpenURL("https://itunes.apple.com/en/app/the-silent-age/id580991034?mt=8");
			break;
		
			case VersionType.ANDROID:
				// clicked at rate button in Android
				Application.OpenURL("https://play.google.com/store/apps/details?id=dk.lorvario.android.thesilentage");
			break;

			case VersionType.WP8_PHONE:
				// clicked at rate button in Windows Phone
				Application.OpenURL("http://www.windowsphone.com/en-us/store/app/the-silent-age/32a4782c-8a4c-4502-a5f6-bdcf867745ac");
			break;

			case VersionType.AMAZON:
				// For the AMAZON version no page is opened; a log line is written only when not
				// running on Android.
				if (Application.platform != RuntimePlatform.Android)
				{
					// clicked at rate button in Amazon
					Debug.Log("OPEN Amazon store for rating");
				}
			break;
		
			default:
				// clicked at rate button in Windows 
				Debug.Log("OPEN App Store or Android Market for rating");
				break;
		}


		// Returns true on every branch, including those that only log.
		return true;
	}
}
