/*
 * Drives the game from typed text. Start resets the engine and loads scene 0, and after that each
 * Execute call reads one line, acts on the scene and then moves it on by whole frames through
 * Frame, so game time passes only while a command runs. Commands find objects by name, and only
 * among the objects IsShown accepts. Look and Collect use the same check when they turn the screen
 * into text. The only state kept from one command to the next is aim, which Frame turns back into
 * a mouse position on every frame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads the scene, steps the engine and turns typed commands into keys, mouse,
/// clicks and pointer moves; `look` prints the screen as text. Everything goes out through
/// Engine.LogHandler, one line at a time, with what Debug.Log prints.
/// </summary>
public static class Host
{
	/// <summary>
	/// The world point the mouse stays on. When this is null, the mouse stays wherever the engine
	/// last put it. The aim command sets it and Start clears it.
	/// </summary>
	private static Vector3? aim;

	/// <summary>
	/// Shown after any line that no case accepts, including a known command with the wrong number
	/// of words or a value that does not parse.
	/// </summary>
	public const string Commands = "Commands: press KEY[+KEY], hold KEY[+KEY] SECONDS, click BUTTON, aim X Y, hover NAME, unhover NAME, slide NAME VALUE, wait SECONDS, look, quit.";

	public static void Start(string saveFolder)
	{
		// Reset runs first, so the save folder, the registered scene and the cleared aim all
		// belong to this run.
		Engine.Reset();
		Engine.SaveFolder = saveFolder;
		aim = null;
		Engine.RegisterScene(0, Scene.Build);
		Engine.LoadScene(0);
		// The menu takes a moment to come up; the menu ignores presses within 0.1 s of loading.
		Wait(0.5f);
	}

	private static void Say(string line)
	{
		Engine.LogHandler(line);
	}

	// One frame; a mouse aimed at a world point follows the camera so it stays on that point.
	public static void Frame()
	{
		if (aim.HasValue && Camera.main != null)
			Engine.MousePosition = Camera.main.WorldToScreenPoint(aim.Value);
		// A scene reloaded at the end of the frame is seen once its scripts have started, as Unity
		// draws it only after its first frame.
		if (Engine.Step())
			Engine.Step();
	}

	private static void Wait(float seconds)
	{
		// The time is counted in fixed steps. With a 0.02 s step, 0.5 s gives 25 frames. Zero or
		// negative times round to zero or fewer frames, so no frame runs.
		int frames = (int)Math.Round(seconds / Time.fixedDeltaTime);
		// Stops early once the game asks to quit, so a long wait does not keep running frames
		// after the game has quit.
		for (int i = 0; i < frames && !Engine.QuitRequested; i++)
			Frame();
	}

	/// <summary>Runs one typed command; false once the game has quit.</summary>
	public static bool Execute(string line)
	{
		// Tabs and runs of spaces split the same way. So "click  Start   game" gives three words,
		// and rest joins them back with single spaces.
		string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		// A blank line does nothing, and input carries on.
		if (words.Length == 0)
			return true;
		// Only the command word is lowercased. Names and key names are matched without regard to
		// case further down.
		string command = words[0].ToLowerInvariant();
		string rest = words.Length > 1 ? string.Join(" ", words, 1, words.Length - 1) : "";
		float number;
		List<KeyCode> keys;
		// The when guards also check word counts and parsing. A line that fails them falls through
		// to default, the same as an unknown word.
		switch (command)
		{
			case "quit":
				return false;
			case "look":
				Say(Look());
				break;
			case "wait" when words.Length == 2 && Number(words[1], out number):
				Wait(number);
				break;
			// A press is a hold of zero seconds, so the keys stay down for one frame and are
			// released on the next (see Hold).
			case "press" when words.Length == 2 && Keys(words[1], out keys):
				Hold(keys, 0);
				break;
			case "hold" when words.Length == 3 && Keys(words[1], out keys) && Number(words[2], out number):
				Hold(keys, number);
				break;
			// The aim point lies on the world plane z = 0, and from here on Frame keeps the mouse
			// on it.
			case "aim" when words.Length == 3 && Number(words[1], out float x) && Number(words[2], out float y):
				aim = new Vector3(x, y, 0);
				Frame();
				break;
			case "click" when words.Length >= 2:
				Button button = Shown<Button>(rest);
				// A button that cannot be interacted with is reported the same way as a button
				// that does not exist.
				if (button == null || !button.interactable)
				{
					Say("There is no button \"" + rest + "\" on screen.");
					return true;
				}
				// This calls the click listeners directly, with no pointer events, so the
				// pointer-enter trigger that Scene.Btn adds does not fire.
				Engine.Guard(button.onClick.Invoke);
				Frame();
				break;
			case "hover" when words.Length >= 2:
			case "unhover" when words.Length >= 2:
				// Hover and unhover search the same way. Only objects with a pointer-enter handler
				// count, and that holds for unhover too.
				GameObject target = ShownObject(rest, o => o.GetComponent<IPointerEnterHandler>() != null);
				if (target == null)
				{
					Say("There is nothing called \"" + rest + "\" on screen to point at.");
					return true;
				}
				if (command == "hover")
					Engine.PointerEnter(target, target.transform.position);
				else
					Engine.PointerExit(target, target.transform.position);
				Frame();
				break;
			// The last word is the value, and every word between the command and the value forms
			// the name. For example, "slide VolumeSlider 0.25" finds VolumeSlider and sets 0.25.
			case "slide" when words.Length >= 3 && Number(words[words.Length - 1], out number):
				string name = string.Join(" ", words, 1, words.Length - 2);
				Slider slider = Shown<Slider>(name);
				if (slider == null)
				{
					Say("There is no slider \"" + name + "\" on screen.");
					return true;
				}
				Engine.Guard(() => slider.value = number);
				Frame();
				break;
			default:
				Say("Unknown command \"" + line.Trim() + "\". " + Commands);
				return true;
		}
		// The game may ask to quit during a command that otherwise worked. Returning false then
		// ends the caller's input loop.
		return !Engine.QuitRequested;
	}

	/// <summary>
	/// The keys go down on one frame and are released after that many seconds. With a 0.02 s step,
	/// "hold W 1" runs 1 frame plus Wait(0.98), which is 49 frames, and then one release frame.
	/// </summary>
	private static void Hold(List<KeyCode> keys, float seconds)
	{
		foreach (KeyCode key in keys)
			Engine.PressKey(key);
		Frame();
		Wait(seconds - Time.fixedDeltaTime);
		foreach (KeyCode key in keys)
			Engine.ReleaseKey(key);
		Frame();
	}

	private static bool Number(string word, out float value)
	{
		// The invariant culture makes "0.5" parse the same way on any system locale.
		return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}

	private static bool Keys(string word, out List<KeyCode> keys)
	{
		keys = new List<KeyCode>();
		foreach (string part in word.Split('+'))
		{
			// Enum.TryParse accepts any numeric string as a raw value, so parts made only of
			// digits are refused. An empty part, as in "A+", fails to parse.
			if (!Enum.TryParse(part, true, out KeyCode key) || int.TryParse(part, out _))
				return false;
			keys.Add(key);
		}
		return true;
	}

	// ---- What is on screen ----

	// Active, and not slid out of view by its panel's animation.
	public static bool IsShown(GameObject go)
	{
		if (go == null || !go.activeInHierarchy)
			return false;
		// Walks from the object up through all its ancestors. A panel that has slid out hides
		// everything under it, even children that are still active.
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			Animator anim = t.GetComponent<Animator>();
			if (anim != null && anim.currentState != null && anim.currentState.EndsWith("SlideOut"))
				return false;
		}
		return true;
	}

	private static GameObject ShownObject(string name, Func<GameObject, bool> filter)
	{
		// Returns the first match in scene order. With two ExitButton objects, the hidden one is
		// skipped and the shown one is returned.
		foreach (GameObject go in Engine.SceneObjects())
		{
			if (string.Equals(go.name, name, StringComparison.OrdinalIgnoreCase) && filter(go) && IsShown(go))
				return go;
		}
		return null;
	}

	private static T Shown<T>(string name) where T : Component
	{
		GameObject go = ShownObject(name, o => o.GetComponent<T>() != null);
		return go == null ? null : go.GetComponent<T>();
	}

	public static string Look()
	{
		StringBuilder s = new StringBuilder();
		EventSystem events = EventSystem.current;
		s.Append("== Time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s");
		if (Time.timeScale == 0)
			s.Append(", time stopped");
		if (events != null && events.currentSelectedGameObject != null)
			s.Append(", selected: " + events.currentSelectedGameObject.name);
		s.AppendLine(" ==");
		foreach (GameObject canvas in new[] { GameObject.Find("HUDCanvas"), GameObject.Find("MainMenuCanvas") })
		{
			if (canvas == null)
				continue;
			foreach (Transform panel in canvas.transform)
			{
				// Popup returns null for anything that is not a popup, so only popups that have
				// expired are skipped here.
				if (!IsShown(panel.gameObject) || Popup(panel.gameObject) == false)
					continue;
				string content = Describe(panel.gameObject);
				if (content.Length > 0)
					s.AppendLine(panel.name + ": " + content);
			}
		}
		// World.Describe adds the world below the panels. TrimEnd then removes the newline left
		// after the last line.
		World.Describe(s);
		return s.ToString().TrimEnd();
	}

	// A popup text shows for two seconds after its animation was played; null for other objects.
	private static bool? Popup(GameObject go)
	{
		Animator anim = go.GetComponent<Animator>();
		if (anim == null || !go.name.EndsWith("Popup"))
			return null;
		// A popup played at 10.0 s still shows at 11.5 s but no longer shows at 12.0 s.
		return anim.currentState == "PopupText" && Time.time - anim.playedTime < 2;
	}

	private static string Describe(GameObject panel)
	{
		List<string> parts = new List<string>();
		if (panel.name == "HealthPanel" || panel.name == "HealthMorePanel")
		{
			StringBuilder hearts = new StringBuilder();
			RTInterface rt = RTInterface.Instance;
			foreach (Image heart in panel.GetComponentsInChildren<Image>())
			{
				// The index is the same in both heart tables: 0 is full and 4 is empty. So "#3210"
				// prints '#' for a full heart and '0' for an empty one. A sprite found in neither
				// table gives -1 and is skipped.
				int fill = Math.Max(Array.IndexOf(rt.hearts, heart.sprite), Array.IndexOf(rt.topHearts, heart.sprite));
				if (heart.color.a > 0 && fill >= 0)
					hearts.Append("#3210"[fill]);
			}
			return hearts.Length > 0 ? "hearts [" + hearts + "]" : "";
		}
		Collect(panel, parts, true);
		return string.Join("; ", parts);
	}

	private static void Collect(GameObject go, List<string> parts, bool isPanel)
	{
		if (!IsShown(go))
			return;
		Button button = go.GetComponent<Button>();
		Text text = go.GetComponent<Text>();
		ShowTooltip tip = go.GetComponent<ShowTooltip>();
		Image image = go.GetComponent<Image>();
		// A button below the panel becomes one bracketed entry made of its name and first label,
		// and its children are not visited. A button on the panel itself, such as TutorialPanel,
		// is read like any other object.
		if (button != null && !isPanel)
		{
			Text label = go.GetComponentInChildren<Text>();
			parts.Add("[" + go.name + (label != null ? ": " + label.text : "") + "]");
			return;
		}
		// Text on the panel itself is printed without the panel's name, because the panel name
		// already starts the line.
		if (text != null && !string.IsNullOrEmpty(text.text) && text.color.a > 0)
			parts.Add((isPanel ? "" : go.name + " ") + "\"" + text.text.Replace("\n", " ") + "\"");
		// An image is listed only if it has a tooltip or its name contains Image or Portrait. An
		// empty tooltip prints as "-".
		if (tip != null && image != null && image.color.a > 0)
			parts.Add("(" + go.name + ": " + (string.IsNullOrEmpty(tip.text) ? "-" : tip.text) + ")");
		else if (image != null && image.sprite != null && image.color.a > 0 && !isPanel && (go.name.Contains("Image") || go.name.Contains("Portrait")))
			parts.Add(go.name + " <" + image.sprite.name + ">");
		Slider slider = go.GetComponent<Slider>();
		if (slider != null)
			parts.Add("{" + go.name + " " + slider.value.ToString("0.00", CultureInfo.InvariantCulture) + "}");
		foreach (Transform child in go.transform)
		{
			// Children are visited only while they are shown, since the recursive call checks
			// IsShown first. Popups that have expired are skipped, and other objects get null from
			// Popup and are kept.
			if (Popup(child.gameObject) != false)
				Collect(child.gameObject, parts, false);
		}
	}
}
