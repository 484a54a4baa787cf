/*
 * Fetches a news feed when the scene starts and shows an item's text in this object's TextMesh.
 * Selecting the object opens that item's link.
 */
using UnityEngine;
using System.Collections;

public class NewsReader : ClickableObject {
	public string url = "http://news.example/gamefeed/android.php";
	private string link = string.Empty;
	private string content = string.Empty;

	private IEnumerator Start () {
		base.Start();

		// Sets x to aspect times (1 minus orthographic size). For example, size 5 and aspect 1.5
		// give -6.
		transform.position = new Vector3(-Camera.main.orthographicSize * Camera.main.aspect + 1.0f * Camera.main.aspect, transform.position.y, transform.position.z);

		WWW www = new WWW(url);
		yield return www;
		if (www.error == null) {
			TinyXmlReader reader = new TinyXmlReader(www.text);
			while (reader.Read()) {
				// Nested reads scan each item inside news. Later items overwrite earlier ones, so
				// only the last text and link remain.
				if (reader.isOpeningTag && reader.tagName == "news") {
					while (reader.Read("news")) {
						if (reader.isOpeningTag && reader.tagName == "item") {
							while (reader.Read("item")) {
								if (reader.isOpeningTag && reader.tagName == "text") {
									content = reader.content;
								}
								else if (reader.isOpeningTag && reader.tagName == "link") {
									link = reader.content;
								}
							}
						}
					}
				}
			}
		}
		else {
			Debug.Log("News request failed because: " + www.error);
		}
		
		// Also runs after a failed request, which leaves the text empty. The collider is added
		// only at this point.
		UpdateDisplay();
	}
	
	private void UpdateDisplay() {
		GetComponent<TextMesh>().text = content;
		gameObject.AddComponent<BoxCollider>();
	}

  public override bool Select () {
    if (link != string.Empty) {
		  Application.OpenURL(link);
    }
    return true;
	}
}
