/*
 * Helpers that build the scene in code. Spr and Clip keep one placeholder per name in dictionaries
 * that Scene.Build replaces on every build. Obj and Ui create an object under an optional parent
 * at a local position. Most extension helpers return the object or its new component, so calls can
 * be chained. Btn connects a click to a method and pointer entry to MainMenu.SetActiveButton, and
 * Label and Pic create the text and image elements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Small tools for building the scene in code, as the Unity scene file would hold it: objects,
/// components, blank placeholder sprites and sounds, and UI elements wired to their methods.
/// </summary>
public static partial class Scene
{
	/// <summary>
	/// Both caches are set up in Scene.Build, so Spr, Sprs and Clip must not be called before a
	/// build starts.
	/// </summary>
	private static Dictionary<string, Sprite> sprites;
	private static Dictionary<string, AudioClip> clips;

	// A blank placeholder sprite; one object per name within a build.
	public static Sprite Spr(string name)
	{
		// Asking for the same name twice returns the same Sprite object. This is why Host.Describe
		// can find a heart sprite with Array.IndexOf.
		if (!sprites.TryGetValue(name, out Sprite s))
			sprites[name] = s = new Sprite(name);
		return s;
	}

	public static Sprite[] Sprs(string prefix, int count, int first = 0, string format = "")
	{
		Sprite[] list = new Sprite[count];
		for (int i = 0; i < count; i++)
			list[i] = Spr(prefix + (first + i).ToString(format));
		return list;
	}

	// A silent placeholder sound.
	public static AudioClip Clip(string name)
	{
		if (!clips.TryGetValue(name, out AudioClip c))
			clips[name] = c = new AudioClip(name);
		return c;
	}

	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	public static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0)
	{
		return Obj(name, parent.transform, x, y);
	}

	public static T Add<T>(this GameObject go) where T : Component
	{
		return go.AddComponent<T>();
	}

	public static GameObject Tagged(this GameObject go, string tag, int layer = 0)
	{
		go.tag = tag;
		// The layer is always written, so leaving it out resets the object to layer 0.
		go.layer = layer;
		return go;
	}

	public static GameObject Off(this GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	public static SpriteRenderer Look(this GameObject go, string sprite)
	{
		SpriteRenderer r = go.AddComponent<SpriteRenderer>();
		r.sprite = Spr(sprite);
		return r;
	}

	public static CircleCollider2D Circle(this GameObject go, float radius, bool trigger)
	{
		CircleCollider2D c = go.AddComponent<CircleCollider2D>();
		c.radius = radius;
		c.isTrigger = trigger;
		return c;
	}

	public static AudioSource Sound(this GameObject go, string clip = null, float volume = 1)
	{
		AudioSource a = go.AddComponent<AudioSource>();
		a.clip = clip == null ? null : Clip(clip);
		a.volume = volume;
		return a;
	}

	public static GameObject Prefab(GameObject go)
	{
		Engine.MakePrefab(go);
		return go;
	}

	// ---- UI ----

	public static GameObject Ui(string name, GameObject parent, float x = 0, float y = 0)
	{
		// UI elements get a RectTransform from the start, unlike Obj.
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	public static Text Label(string name, GameObject parent, string text, float x = 0, float y = 0)
	{
		Text t = Ui(name, parent, x, y).AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static Image Pic(string name, GameObject parent, string sprite, float x = 0, float y = 0)
	{
		Image i = Ui(name, parent, x, y).AddComponent<Image>();
		i.sprite = sprite == null ? null : Spr(sprite);
		return i;
	}

	// A button whose click calls the method, and which becomes the selected one when the pointer
	// enters it (the scene's EventTrigger calls MainMenu.SetActiveButton).
	public static Button Btn(string name, GameObject parent, string label, UnityAction onClick, MainMenu menu, float x = 0, float y = 0)
	{
		GameObject go = Ui(name, parent, x, y);
		// Every button shows the shared "button" placeholder sprite.
		go.AddComponent<Image>().sprite = Spr("button");
		Button b = go.AddComponent<Button>();
		b.onClick.AddListener(onClick);
		EventTrigger trigger = go.AddComponent<EventTrigger>();
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerEnter;
		// The lambda captures both the menu and the button's own object.
		entry.callback.AddListener(data => menu.SetActiveButton(go));
		trigger.triggers.Add(entry);
		// The label child is named "Text". Host.Collect reads it with GetComponentInChildren to
		// print the button as [name: label].
		Label("Text", go, label);
		return b;
	}

	public static ShowTooltip Tip(this GameObject go, string text, string description, bool isInMenu)
	{
		ShowTooltip t = go.AddComponent<ShowTooltip>();
		t.text = text;
		t.description = description;
		t.isInMenu = isInMenu;
		return t;
	}
}
