// Tiny scenes for the online tests: a main camera and clickable objects, made as a scene holds them.
// Call inside Engine.Build, so fields can be set before Awake.
using UnityEngine;

public static class OnlineScene {
	public static Camera MainCamera() {
		GameObject cam = SceneTools.Make("camera");
		cam.tag = "MainCamera";
		return cam.AddComponent<Camera>();
	}

	// A clickable quad with a box collider, shown or hidden at start, that shows and hides at once.
	public static T Clickable<T>(string name, bool hidden = false) where T : ClickableObject {
		GameObject go = SceneTools.Quad(name);
		go.AddComponent<BoxCollider>();
		if (typeof(T) == typeof(TextField)) {
			go.AddComponent<TextMesh>().text = name;
		}
		T clickable = go.AddComponent<T>();
		clickable.disabled = hidden;
		clickable.fade = ClickableObject.Fade.INSTANT;
		return clickable;
	}
}
