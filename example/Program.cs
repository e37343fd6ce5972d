/*
 * Starts the scenes, then reads lines from standard input, echoing each non-blank one and handing
 * it to Commands.execute, until input ends or a command sets Host.quit. execute dispatches on the
 * first word and then runs a second of frames. find and search pick active objects by the tail of
 * their hierarchy path. tap and show, and the tests, rely on that lookup, and show walks the same
 * tree to print texts, buttons, tile colours and scroller positions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

// The start: loads "main", then plays the host's typed commands, a second of frames after each.
public static class Program {

	public static void Main () {
		Scenes.start();
		string line;
		while (!Host.quit && (line = Console.ReadLine()) != null) {
			if (line.Trim().Length == 0) continue;
			Console.WriteLine("> " + line);
			Commands.execute(line);
		}
	}
}

public static class Commands {

	// tap NAME|PATH, key KEYCODE, wait SECONDS, show [NAME], cloud KEY VALUE, net on|off, drag X Y, quit
	public static void execute (string line) {
		// At most two parts, so the argument keeps its inner spaces: "tap Reef Knot/Play" gives
		// "tap" and "Reef Knot/Play".
		string[] words = line.Trim().Split(new[] { ' ' }, 2);
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0]) {
			case "tap":
				tap(arg);
				break;
			case "key":
				Host.press((KeyCode)Enum.Parse(typeof(KeyCode), arg));
				break;
			case "wait":
				Host.run(float.Parse(arg, CultureInfo.InvariantCulture));
				break;
			case "show":
				Console.Write(show(arg));
				break;
			case "cloud":
				// The last space splits key from value, so keys may hold spaces: "Achievement
				// Solver 12" gives key "Achievement Solver" and value "12". Without a space the
				// usage text is printed.
				int split = arg.LastIndexOf(' ');
				if (split < 0) goto default;
				NPBinding.CloudServices.changeFromAnotherDevice(arg.Substring(0, split), arg.Substring(split + 1));
				break;
			case "net":
				NPBinding.NetworkConnectivity.setConnected(arg == "on");
				break;
			case "drag":
				drag(arg);
				break;
			case "quit":
				Host.quit = true;
				return;
			default:
				Console.WriteLine("Commands: tap NAME|PATH, key KEYCODE, wait SECONDS, show [NAME], cloud KEY VALUE, net on|off, drag X Y, quit");
				return;
		}
		// Every command except quit and the usage text ends here, so "wait 2" runs three seconds
		// of frames in all.
		Host.run(1);
	}

	// a button that is active and enabled, newest scene first
	public static bool tap (string path) {
		GameObject go = find(path, true);
		if (!go) {
			Console.WriteLine("No button to tap: " + path);
			return false;
		}
		Button b = go.GetComponent<Button>();
		// The object found holds a Button, since find was asked for one; a disabled one is refused
		// without invoking it.
		if (!b.enabled) {
			Console.WriteLine("Not enabled: " + path);
			return false;
		}
		b.onClick.Invoke();
		return true;
	}

	// the pointer moves over the level's grid; the editor's gizmo shows the tile found
	static void drag (string arg) {
		string[] xy = arg.Split(' ');
		LevelHandler lh = UnityEngine.Object.FindObjectOfType<LevelHandler>();
		if (!lh) {
			Console.WriteLine("No level to drag over");
			return;
		}
		lh.dragTile(new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
		// The gizmo method leaves its last cube in Gizmos.lastCube, which is read before the tile
		// is released.
		lh.SendMessage("OnDrawGizmos");
		Rect r = Gizmos.lastCube;
		Console.WriteLine(string.Format("Tile under the pointer: centre {0}, size {1}", r.center, r.size));
		lh.releaseTile();
	}

	// an active object whose path ends with the given names
	public static GameObject find (string path, bool button = false) {
		List<GameObject> roots = Host.roots();
		for (int i = roots.Count - 1; i >= 0; i--) {
			GameObject hit = search(roots[i].transform, roots[i].name, path, button);
			if (hit) return hit;
		}
		return null;
	}

	static GameObject search (Transform t, string full, string path, bool button) {
		if (!t.gameObject.activeInHierarchy) return null;
		// The "/" keeps matches to whole names: "Play" matches ".../Reef Knot/Play" but not
		// ".../Replay". A node is tested before its children, depth first, and the first hit wins.
		if ((full == path || full.EndsWith("/" + path)) && (!button || t.GetComponent<Button>() != null)) return t.gameObject;
		foreach (Transform child in t) {
			GameObject hit = search(child, full + "/" + child.name, path, button);
			if (hit) return hit;
		}
		return null;
	}

	// the active objects with their texts, buttons and tile colours, then the GUI labels
	public static string show (string name) {
		List<string> lines = new List<string>();
		if (name.Length > 0) {
			GameObject go = find(name);
			if (go) list(go.transform, go.name, lines);
		}
		else {
			foreach (GameObject root in Host.roots()) list(root.transform, root.name, lines);
			foreach (string label in Host.labels) lines.Add("GUI: " + label);
		}
		return lines.Count == 0 ? "Nothing shown\n" : string.Join("\n", lines) + "\n";
	}

	static void list (Transform t, string path, List<string> lines) {
		if (!t.gameObject.activeInHierarchy) return;
		TileContents tile = t.GetComponent<TileContents>();
		if (tile) {
			lines.Add(describe(tile, path));
			return;
		}
		string line = path;
		Text text = t.GetComponent<Text>();
		if (text && text.text.Length > 0) line += " \"" + clean(text.text) + "\"";
		Button b = t.GetComponent<Button>();
		if (b) line += b.enabled ? " [button]" : " [disabled]";
		else if (line == path && t.GetComponent<Image>()) line += " [image]";
		// a scroller's content: its x position (+ 0f: no "-0.0")
		PagedScroll scroll = t.parent ? t.parent.GetComponent<PagedScroll>() : null;
		if (scroll && scroll.content == t) line += string.Format(" at x {0:0.0}", scroll.content.anchoredPosition.x + 0f);
		// Objects with no text, button, image or scroller position stay out, but their children
		// are still walked.
		if (line != path) lines.Add(line);
		foreach (Transform child in t) list(child, path + "/" + child.name, lines);
	}

	static string describe (TileContents tile, string path) {
		string line = path;
		if (tile.textLabel && tile.textLabel.text.Length > 0) line += " \"" + tile.textLabel.text + "\"";
		// A tile without a button, such as a blank, is named by its Image colour.
		line += " " + colourName(tile.thisTile ? tile.thisTile.colors.normalColor : tile.GetComponent<Image>().color);
		if (tile.thisTile && !tile.thisTile.enabled) line += " [disabled]";
		if (tile.linkIn.IsActive()) line += " link-in@" + Mathf.RoundToInt(tile.linkIn.transform.eulerAngles.z);
		if (tile.linkOut.IsActive()) line += " link-out@" + Mathf.RoundToInt(tile.linkOut.transform.eulerAngles.z);
		if (tile.dot.IsActive()) line += " dot";
		return line + " at " + (Vector2)tile.transform.position;
	}

	static string colourName (Color c) {
		// Theme colours are tried in enum order by exact equality; with no GM or no match the raw
		// colour is printed.
		if (GM.instance)
			foreach (GM.themeColours t in Enum.GetValues(typeof(GM.themeColours)))
				if (GM.instance.getTheme(t, true) == c) return t.ToString();
		return c.ToString();
	}

	static string clean (string s) {
		// Rich-text tags such as <b> are removed, then each newline with its surrounding
		// whitespace becomes " / ", so "Keys\n  Unlock" reads "Keys / Unlock".
		s = Regex.Replace(s, "<[^>]+>", "");
		return Regex.Replace(s.Trim(), @"\s*\n\s*", " / ");
	}
}
