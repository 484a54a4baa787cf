// The host's part of the engine: the first scene of the build. Its scene file is not in the
// project, so its objects are made here: the splash "logo" with ShowSplashImages and ExpireBeta,
// the "fade", Game, and the persistent controllers.
using System;
using System.Collections;
using UnityEngine;

public static class BootScene {
	public const string Name = "boot";

	public static void Register() {
		Engine.RegisterScene(Name, Build);
	}

	public static void Build() {
		GameObject logo = SceneTools.Quad("logo");
		object image = SceneTools.New(typeof(ShowSplashImages), "SplashImages");
		image.Set("image", new Material((Shader)null) { name = "splash_logo" });
		Array images = Array.CreateInstance(image.GetType(), 1);
		images.SetValue(image, 0);
		logo.AddComponent<ShowSplashImages>().Set("imagesToShow", images);
		logo.AddComponent<ExpireBeta>();

		Fade(null);

		SceneTools.Make("Game").AddComponent<Game>();
		PersistentControllers();
	}

	// A "fade" with its FadeController and the one child it scales as an input blocker.
	public static FadeController Fade(Transform parent) {
		GameObject fade = SceneTools.Quad("fade", parent, new Vector3(0, 0, 1));
		SceneTools.Make("blocker", fade.transform).AddComponent<BoxCollider>();
		return fade.AddComponent<FadeController>();
	}

	// The controllers that live across scenes: cursor (its click markers are Pointers), controller
	// input, voice, store and achievements.
	public static void PersistentControllers() {
		GameObject cursor = SceneTools.Make("cursor");
		Transform cursorParent = SceneTools.Make("cursorParent", cursor.transform).transform;
		object cursors = SceneTools.New(typeof(CursorController), "Cursors");
		foreach (string field in new[] { "noObjectPrefab", "hoveringPrefab", "withObjectPrefab", "touchPrefab" }) {
			cursors.Set(field, Highlight("cursor_" + field));
		}
		object pointers = SceneTools.New(typeof(CursorController), "Pointers");
		foreach (string field in new[] { "noObjectPrefab", "withObjectPrefab", "touchPrefab", "touchDoublePrefab" }) {
			GameObject prefab = SceneTools.Prefab("pointer_" + field);
			prefab.AddComponent<Pointer>();
			pointers.Set(field, prefab);
		}
		cursor.AddComponent<CursorController>().Set("cursorParent", cursorParent).Set("cursors", cursors).Set("pointers", pointers);

		GameObject console = SceneTools.Make("console");
		console.AddComponent<RewiredInputController>();
		console.AddComponent<ConsoleController>()
			.Set("highlightPrefab", Highlight("highlight"))
			.Set("menuHighlightPrefab", Highlight("menuHighlight"))
			.Set("menuEpisodeHighlightPrefab", Highlight("menuEpisodeHighlight"));

		GameObject voice = SceneTools.Make("voice");
		voice.AddComponent<AudioSource>();
		voice.AddComponent<VoiceController>();

		SceneTools.Make("store").AddComponent<StoreController>();
		SceneTools.Make("achievements").AddComponent<GameCenterController>();
	}

	// The cursor and highlight prefabs: a quad that fades and scales.
	static GameObject Highlight(string name) {
		GameObject prefab = SceneTools.Prefab(name);
		prefab.AddComponent<ConsoleObjectHighlight>().Set("fadeSpeed", 4f);
		return prefab;
	}
}
