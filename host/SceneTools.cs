// The host's part of the engine: what a scene file would hold is built here in code.
// These helpers set serialized fields (private ones too) and make objects the way a scene does.
using System;
using System.Reflection;
using UnityEngine;

public static class SceneTools {
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// Sets a field by name, searching the object's type and its base types.
	public static T Set<T>(this T target, string field, object value) {
		Field(target, field).SetValue(target, value);
		return target;
	}

	public static object Get(this object target, string field) {
		return Field(target, field).GetValue(target);
	}

	static FieldInfo Field(object target, string field) {
		for (Type t = target.GetType(); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
			if (f != null) {
				return f;
			}
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	// Creates an instance of a nested serializable class, public or not.
	public static object New(Type owner, string nestedClass) {
		return Activator.CreateInstance(owner.GetNestedType(nestedClass, BindingFlags.Public | BindingFlags.NonPublic), true);
	}

	public static GameObject Make(string name, Transform parent = null, Vector3? localPosition = null) {
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.parent = parent;
		}
		go.transform.localPosition = localPosition ?? Vector3.zero;
		return go;
	}

	// An object with a renderer, as a quad with a material.
	public static GameObject Quad(string name, Transform parent = null, Vector3? localPosition = null) {
		GameObject go = Make(name, parent, localPosition);
		go.AddComponent<Renderer>();
		return go;
	}

	// A prefab: an object outside every scene that Instantiate copies.
	public static GameObject Prefab(string name) {
		return Engine.Prefab(Quad(name));
	}
}
