// Test support: each test starts from a reset engine, fresh game statics and its own PlayerPrefs file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable {
	protected readonly string prefsFile;

	protected GameTest() {
		prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
		Engine.EchoLog = false;
		Engine.Reset();
		ResetGameStatics();
	}

	public void Dispose() {
		Engine.Reset();
		File.Delete(prefsFile);
	}

	// The game keeps state in statics for the life of the program; a test starts it anew from
	// the values they had before any game code ran.
	static Dictionary<FieldInfo, object> initialStatics;

	static void ResetGameStatics() {
		if (initialStatics == null) {
			initialStatics = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(Game).Assembly.GetTypes()) {
				if (t.ContainsGenericParameters) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!f.IsLiteral) initialStatics[f] = Copy(f.GetValue(null), new Dictionary<object, object>());
				}
			}
			return;
		}
		foreach (var pair in initialStatics) {
			object fresh = Copy(pair.Value, new Dictionary<object, object>());
			if (!pair.Key.IsInitOnly) {
				pair.Key.SetValue(null, fresh);
			} else if (fresh != null && Copied(fresh.GetType())) {
				object current = pair.Key.GetValue(null);
				foreach (FieldInfo f in Fields(current.GetType())) f.SetValue(current, f.GetValue(fresh));
			}
		}
	}

	// Collections and the game's own objects are copied deeply; anything else is shared.
	static bool Copied(Type t) {
		return t.IsArray || (t.Namespace == "System.Collections.Generic" && !t.IsValueType) || (t.Assembly == typeof(Game).Assembly && !t.IsValueType && !typeof(UnityEngine.Object).IsAssignableFrom(t));
	}

	static IEnumerable<FieldInfo> Fields(Type t) {
		for (; t != null && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
	}

	static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

	static object Copy(object value, Dictionary<object, object> done) {
		if (value == null) return null;
		Type type = value.GetType();
		if (type.IsValueType) {
			// A boxed struct is already a copy; the references it holds are copied in it.
			if (type.IsGenericType && type.Namespace == "System.Collections.Generic") {
				foreach (FieldInfo f in Fields(type)) f.SetValue(value, Copy(f.GetValue(value), done));
			}
			return value;
		}
		if (!Copied(type)) return value;
		object copy;
		if (done.TryGetValue(value, out copy)) return copy;
		copy = memberwiseClone.Invoke(value, null);
		done[value] = copy;
		if (copy is Array array) {
			for (int i = 0; i < array.Length; i++) array.SetValue(Copy(array.GetValue(i), done), i);
		} else {
			foreach (FieldInfo f in Fields(copy.GetType())) f.SetValue(copy, Copy(f.GetValue(copy), done));
		}
		return copy;
	}

	// Restarts the program: what was saved stays in the PlayerPrefs file.
	protected void Relaunch() {
		PlayerPrefs.Save();
		Engine.Reset();
		ResetGameStatics();
	}

	// Runs frames at about real speed until the condition holds, since a server's replies come in real time.
	protected static bool RunRealTime(Func<bool> condition, float seconds = 5f) {
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!condition()) {
			if (clock.Elapsed.TotalSeconds > seconds) return false;
			System.Threading.Thread.Sleep((int)(Engine.FrameTime * 1000));
			Engine.Frame();
		}
		return true;
	}

	// Runs with Resources read from a copy of the data folder that fill changes.
	protected static void WithResources(Action<string> fill, Action run) {
		string folder = Path.Combine(Path.GetTempPath(), "res-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		foreach (string file in Directory.GetFiles(Resources.Folder)) {
			File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
		}
		fill(folder);
		Environment.SetEnvironmentVariable("UNITY_RESOURCES", folder);
		try {
			run();
		} finally {
			Environment.SetEnvironmentVariable("UNITY_RESOURCES", null);
			Directory.Delete(folder, true);
		}
	}

	protected static bool Logged(string part) {
		return Engine.Logs.Exists(l => l.Contains(part));
	}
}
