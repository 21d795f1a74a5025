/*
 * Makes bare scene objects. Obj creates, parents and places a GameObject. Camera, Text, Sprite and
 * Button start from Obj and add one component each. Set writes an inspector field by reflection,
 * even a private one, and returns the component so that calls chain.
 */
using System;
using System.Reflection;
using UnityEngine;

// Scene-making helpers shared by the scene and prefab builders.
public static class Build
{
	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
	{
		var g = new GameObject(name);
		if (parent != null) g.transform.parent = parent;
		// This is set after parenting, so x and y are relative to the parent; with no parent they
		// are world coordinates.
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	public static GameObject Camera()
	{
		var g = Obj("Main Camera");
		g.tag = "MainCamera";
		g.transform.position = new Vector3(0, 0, -10);
		var c = g.AddComponent<Camera>();
		c.orthographic = true;
		c.orthographicSize = 3.2f;
		return g;
	}

	public static tk2dTextMesh Text(string name, Transform parent, float x = 0, float y = 0)
	{
		return Obj(name, parent, x, y).AddComponent<tk2dTextMesh>();
	}

	public static tk2dSprite Sprite(string name, Transform parent, float x = 0, float y = 0)
	{
		return Obj(name, parent, x, y).AddComponent<tk2dSprite>();
	}

	public static HTOButton Button(string name, Transform parent, float x, float y)
	{
		return Set(Obj(name, parent, x, y).AddComponent<HTOButton>(), "param0", 0.3f);
	}

	// Sets an inspector field (public or [SerializeField] private, also on base classes); returns the component.
	public static T Set<T>(T c, string field, object value)
	{
		// DeclaredOnly limits each lookup to one type, so the loop climbs the base types itself.
		// The field nearest the runtime type wins; if no type has it, Set throws.
		for (var t = c.GetType(); t != null; t = t.BaseType) {
			var f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(c, value); return c; }
		}
		throw new MissingFieldException(c.GetType().Name, field);
	}
}
