// The start: does the engine's part for the game's scripts. It builds the scene they expect
// (SWCore with its screens and prefabs), runs the stand-in's frame loop, and stands in for the
// window with typed commands on standard input: screen, click N|name, key KeyCode, drag dx dy,
// wait seconds, quit. Standard output shows the screen and the URLs opened; logs go to standard
// error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	static SWCore core;
	static List<GameObject> clickables;

	public static int Main(string[] args)
	{
		Run(Console.In, Console.Out);
		return 0;
	}

	/// <summary>Builds the scene, then plays the commands read from input until they end or quit.</summary>
	public static void Run(TextReader input, TextWriter output)
	{
		var console = Console.Out;
		Console.SetOut(output);
		try {
			Play(input, output);
		} finally {
			Console.SetOut(console);
		}
	}

	static void Play(TextReader input, TextWriter output)
	{
		BuildScene();
		Settle();
		string line;
		while (!Engine.QuitRequested && (line = input.ReadLine()) != null) {
			var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			try {
				Command(words, output);
			} catch (Exception e) {
				output.WriteLine("error: " + e.Message);
			}
		}
		Engine.Quit();
	}

	static void Command(string[] words, TextWriter output)
	{
		string arg = string.Join(" ", words.Skip(1));
		switch (words[0]) {
			case "screen":
				output.Write(Screen());
				return;
			case "click":
				Engine.Click(Clickable(arg));
				break;
			case "key":
				Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
				break;
			case "drag":
				var handler = core.screenManager.currentScreen.transform.GetComponentsInChildren<IDragHandler>().First();
				Engine.Drag(((Component)handler).gameObject, float.Parse(words[1]), float.Parse(words[2]));
				break;
			case "wait":
				// Frames at the real pace, so the daily generator's worker threads keep up.
				for (float t = 0; t < float.Parse(arg) && !Engine.QuitRequested; t += Engine.FRAME_TIME) {
					Engine.Frame();
					Thread.Sleep(16);
				}
				return;
			case "quit":
				Application.Quit();
				return;
			default:
				output.WriteLine("commands: screen, click N|name, key KeyCode, drag dx dy, wait seconds, quit");
				return;
		}
		Settle();
	}

	/// <summary>A second of frames, then on while tweens play (ten seconds at most); one still
	/// waiting out a long delay, such as a warning's fade, is left for later.</summary>
	static void Settle()
	{
		for (int i = 0; i < 600 && !Engine.QuitRequested && (i < 60 || DG.Tweening.DOTween.TotalPlayingTweens() > 0); i++) Engine.Frame();
	}

	/// <summary>By the number the screen listing gives it, else by name or by its text.</summary>
	static GameObject Clickable(string which)
	{
		var all = Clickables(core.screenManager.transform);
		if (int.TryParse(which, out int n)) return all[n - 1];
		return all.FirstOrDefault(go => Name(go).Equals(which, StringComparison.OrdinalIgnoreCase))
			?? all.FirstOrDefault(go => Label(go).Equals(which, StringComparison.OrdinalIgnoreCase))
			?? all.FirstOrDefault(go => Label(go).StartsWith(which, StringComparison.OrdinalIgnoreCase))
			?? throw new ArgumentException("nothing to click named " + which);
	}

	static bool IsClickable(GameObject go)
	{
		return go.GetComponents<Behaviour>().Any(b => b.enabled && (b is IPointerClickHandler || b is IPointerDownHandler));
	}

	/// <summary>What a click can reach, in drawing order: nothing beneath the topmost screen
	/// blocker (an open popup's, or the one over a screen sliding away).</summary>
	static List<GameObject> Clickables(Transform root)
	{
		var shown = new List<GameObject>();
		Shown(root, shown);
		int top = shown.FindLastIndex(go => go.GetComponent<Blocker>() != null
			|| go.GetComponent<ScreenBlocker>() is ScreenBlocker b && b.tiledImage.raycastTarget);
		return shown.Skip(Math.Max(top, 0)).Where(IsClickable).ToList();
	}

	static void Shown(Transform t, List<GameObject> list)
	{
		if (!t.gameObject.activeInHierarchy) return;
		list.Add(t.gameObject);
		foreach (Transform child in t) Shown(child, list);
	}

	static string Name(GameObject go) { return go.name.Replace("(Clone)", ""); }

	static string Label(GameObject go)
	{
		var text = LabelText(go);
		return text == null ? "" : Plain(text.text);
	}

	/// <summary>The text on the object, else the text beside it.</summary>
	static TMP_Text LabelText(GameObject go)
	{
		var own = go.transform.GetComponentsInChildren<TMP_Text>().FirstOrDefault(t => t.text.Length > 0);
		if (own != null) return own;
		var parent = go.transform.parent;
		return parent == null ? null : parent.GetComponentsInChildren<TMP_Text>().FirstOrDefault(t => t.text.Length > 0 && t.transform.parent == parent);
	}

	static string Plain(string text)
	{
		return System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", "").Replace("\n", " / ");
	}

	/// <summary>The current screen and its open popups: texts in hierarchy order, clickables numbered.</summary>
	static string Screen()
	{
		var sb = new StringBuilder();
		clickables = Clickables(core.screenManager.transform);
		var screen = core.screenManager.currentScreen;
		sb.AppendLine("== " + screen.GetComponents<MonoBehaviour>().First().GetType().Name + " ==");
		Describe(screen.transform, sb, false);
		return sb.ToString();
	}

	static void Describe(Transform t, StringBuilder sb, bool insideClickable)
	{
		var go = t.gameObject;
		if (!go.activeInHierarchy) return;
		var popup = go.GetComponent<Popup>();
		if (popup != null) sb.AppendLine("-- " + popup.GetType().Name + " --");
		if (clickables.Contains(go)) {
			sb.AppendLine("[" + (clickables.IndexOf(go) + 1) + "] " + Name(go) + ": " + Label(go));
			insideClickable = true;
		} else if (!insideClickable) {
			var text = go.GetComponent<TMP_Text>();
			if (text != null && text.text.Length > 0 && !clickables.Any(c => LabelText(c) == text)) sb.AppendLine(Plain(text.text));
			// The reward icons: trinkets (where drawn, faded ones marked), trophies, suns and locks.
			var image = go.GetComponent<Image>();
			if (image != null && image.sprite != null && image.sprite.name.StartsWith("trinket") && image.color.a > 0) {
				sb.AppendLine("(" + image.sprite.name + (image.color.a < 1 ? ", faded)" : ")"));
			}
			if (image != null && (go.name == "trophy" || go.name == "sun")) sb.AppendLine("(" + go.name + ")");
			if (go.GetComponent<PuzLock>() != null) sb.AppendLine("(locked)");
		}
		foreach (Transform child in t) Describe(child, sb, insideClickable);
	}

	/// <summary>The scene: one root with AudioSystem, SFXPlayer and SWCore, and all they reference.</summary>
	public static void BuildScene()
	{
		Engine.Reset();
		Scene.arraySizes["PuzPackItem.keys"] = 6;
		Scene.arraySizes["PuzLock.trinkets"] = 6;
		Scene.arraySizes["SlideChip.tris"] = 4;
		Scene.arraySizes["SlideProgress.shapes"] = 5;

		var root = new GameObject("SWCore");
		root.SetActive(false);
		root.AddComponent<AudioSystem>();
		root.AddComponent<SFXPlayer>();
		core = root.AddComponent<SWCore>();
		var light = ScriptableObject.CreateInstance<Theme>();
		light.title = "Light";
		light.slug = "light";
		core.themes = new[] { light, NightTheme() };
		core.pixelPatterns = new[] { new Sprite { name = "pixelPattern" } };
		core.sprites = new SWSprites {
			trinketKey = new Sprite { name = "trinketKey" },
			trinketStar = new Sprite { name = "trinketStar" },
			trinketTrophy = new Sprite { name = "trinketTrophy" },
			trinketSun = new Sprite { name = "trinketSun" },
			singleLock = new Sprite { name = "singleLock" },
		};
		Scene.Fill(core);

		var screens = core.screenManager;
		screens.prefabs = core.prefabs;
		screens.readMeScreenPrefab.AddComponent<ReadMeScreen>();
		Scene.Fill(screens.readMeScreenPrefab.GetComponent<ReadMeScreen>());
		foreach (var f in typeof(ScreenManager).GetFields().Where(f => f.Name.EndsWith("Screen" + "Prefab"))) {
			var prefab = f.GetValue(screens);
			(prefab as GameObject ?? ((Component)prefab).gameObject).SetActive(false);
		}

		// The titles the scene gives buttons whose code never sets them.
		var menu = screens.mainMenuScreenPrefab;
		menu.solveButton.buttonTitleLabel.text = "SOLVE";
		menu.slideButton.buttonTitleLabel.text = "SLIDE";
		menu.optionsButton.buttonTitleLabel.text = "OPTIONS";
		menu.creditsButton.buttonTitleLabel.text = "CREDITS";
		menu.quitButton.buttonTitleLabel.text = "QUIT";

		// Children the code instantiates and shows itself stay hidden, as the scene keeps them.
		var slide = screens.slideScreenPrefab;
		slide.gameOverPopup.gameObject.SetActive(false);
		var hintHolder = new GameObject("hintHolder");
		hintHolder.transform.SetParent(slide.transform, false);
		slide.hintButton.transform.SetParent(hintHolder.transform, false);
		foreach (var popup in Scene.Assets.GetComponentsInChildren<OptionsPopup>(true)) {
			popup.buttonPrefab.transform.SetParent(popup.box.transform, false);
		}
		// Pack keys carry the key sprite; a lock's dot holds its icon under its circle.
		foreach (var item in Scene.Assets.GetComponentsInChildren<PuzPackItem>(true)) {
			foreach (var key in item.keys) key.trinket.sprite = core.sprites.trinketKey;
		}
		foreach (var puzLock in Scene.Assets.GetComponentsInChildren<PuzLock>(true)) {
			foreach (var dot in puzLock.trinkets) dot.trinket.transform.SetParent(dot.circle.transform, false);
		}

		root.SetActive(true);
	}

	static Theme NightTheme()
	{
		var theme = ScriptableObject.CreateInstance<Theme>();
		theme.title = "Night";
		theme.slug = "night";
		theme.backgroundColor = new Color(0.1f, 0.1f, 0.15f, 1f);
		theme.backgroundGridColor = new Color(0.15f, 0.15f, 0.2f, 1f);
		theme.bigWordColor = new Color(0.9f, 0.9f, 0.9f, 1f);
		theme.textColorStrong = new Color(1f, 1f, 1f, 0.8f);
		theme.textColorMedium = new Color(1f, 1f, 1f, 0.6f);
		theme.textColorWeak = new Color(1f, 1f, 1f, 0.3f);
		return theme;
	}
}
