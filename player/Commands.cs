// The player's typed commands: what a person sees (labels, clickable objects by path) and does (click,
// double click, drag, type, the back key), on the scene the engine stand-in runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Commands
{
	/// <summary>Runs one command line; false on quit.</summary>
	public static bool Run(string line, TextWriter output)
	{
		var parts = line.Split(new[] { ' ' }, 2);
		var rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
		switch (parts[0])
		{
			case "wait":
				EngineHost.Run(float.Parse(rest, CultureInfo.InvariantCulture));
				break;
			case "screen":
				Screen(output);
				break;
			case "click":
				UICamera.Notify(FindClickable(rest), "OnClick", null);
				EngineHost.Frame();
				break;
			case "dclick":
				var target = FindClickable(rest);
				UICamera.Notify(target, "OnClick", null);
				UICamera.Notify(target, "OnDoubleClick", null);
				EngineHost.Frame();
				break;
			case "drag":
				var ends = SplitAfterPath(rest);
				Drag(Find(ends[0]), Find(ends[1]));
				break;
			case "type":
				var words = SplitAfterPath(rest);
				var input = Find(words[0]).GetComponent<UIInput>();
				input.value = words[1];
				input.Submit();
				EngineHost.Frame();
				break;
			case "back":
				EngineHost.KeyUp(KeyCode.Escape);
				EngineHost.Frame();
				break;
			case "quit":
				return false;
			default:
				output.WriteLine("unknown command: " + parts[0]);
				break;
		}
		return !EngineHost.QuitRequested;
	}

	/// <summary>Paths may hold spaces: splits after the longest leading path that names an object.</summary>
	private static string[] SplitAfterPath(string text)
	{
		for (int i = text.LastIndexOf(' '); i > 0; i = text.LastIndexOf(' ', i - 1))
		{
			if (TryFind(text.Substring(0, i)) != null)
			{
				return new[] { text.Substring(0, i), text.Substring(i + 1).Trim() };
			}
		}
		return new[] { text, string.Empty };
	}

	/// <summary>Drags an item onto a target the way the touch input does.</summary>
	public static void Drag(GameObject item, GameObject target)
	{
		UICamera.Notify(item, "OnPress", true);
		UICamera.Notify(item, "OnDragStart", null);
		// A finger takes about a second to carry a card across the board: frames pass before the drop.
		EngineHost.Run(1f);
		UICamera.hoveredObject = target;
		UICamera.Notify(item, "OnDragEnd", null);
		UICamera.Notify(target, "OnDrop", item);
		UICamera.Notify(item, "OnPress", false);
		UICamera.hoveredObject = null;
		EngineHost.Frame();
	}

	/// <summary>Prints each active label's text and each clickable object's path.</summary>
	public static void Screen(TextWriter output)
	{
		foreach (var root in EngineHost.RootObjects.Where(r => r.activeInHierarchy))
		{
			Walk(root.transform, output);
		}
	}

	private static void Walk(Transform node, TextWriter output)
	{
		if (!node.gameObject.activeInHierarchy)
		{
			return;
		}
		var label = node.GetComponent<UILabel>();
		if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
		{
			output.WriteLine("label  " + PathOf(node) + " = " + label.text.Replace("\n", "\\n"));
		}
		if (IsClickable(node.gameObject))
		{
			output.WriteLine("click  " + PathOf(node));
		}
		for (int i = 0; i < node.childCount; i++)
		{
			Walk(node.GetChild(i), output);
		}
	}

	private static GameObject FindClickable(string path)
	{
		var go = Find(path);
		var cover = CoverOf(go);
		if (cover != null)
		{
			return cover;
		}
		if (!IsClickable(go))
		{
			throw new ArgumentException(path + " is not clickable now");
		}
		return go;
	}

	/// <summary>What a touch reaches: an NGUI input component whose collider, if it has one, is on.</summary>
	public static bool IsClickable(GameObject go)
	{
		var collider = go.GetComponent<Collider>();
		if (collider != null && !collider.enabled || CoverOf(go) != null)
		{
			return false;
		}
		var button = go.GetComponent<UIButton>();
		if (button != null)
		{
			return button.isEnabled;
		}
		return go.GetComponent<UIEventListener>() != null || go.GetComponent<UIDragDropItem>() != null ||
		       go.GetComponent<UIInput>() != null || go.GetComponent<UIPopupList>() != null;
	}

	/// <summary>
	/// An active child whose collider takes the touches meant for the object under it, as a lock does. A child
	/// that is clickable itself (a deck's name, the card on the deck pile) covers only a part: both stay clickable.
	/// </summary>
	private static GameObject CoverOf(GameObject go)
	{
		return Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject)
			.FirstOrDefault(c => c.activeInHierarchy && c.GetComponent<Collider>() != null && c.GetComponent<Collider>().enabled && !IsClickable(c));
	}

	/// <summary>
	/// A path of names from the root; a name repeated among siblings (active ones counted apart from
	/// inactive ones) gets #2, #3...
	/// </summary>
	public static string PathOf(Transform node)
	{
		var names = new List<string>();
		for (var t = node; t != null; t = t.parent)
		{
			names.Insert(0, NameOf(t));
		}
		return string.Join("/", names);
	}

	private static string NameOf(Transform t)
	{
		var siblings = t.parent != null
			? Enumerable.Range(0, t.parent.childCount).Select(i => t.parent.GetChild(i))
			: EngineHost.RootObjects.Select(g => g.transform);
		int index = 1;
		foreach (var s in siblings)
		{
			if (s == t)
			{
				break;
			}
			if (s.name == t.name && s.gameObject.activeSelf == t.gameObject.activeSelf)
			{
				index++;
			}
		}
		return index > 1 ? t.name + "#" + index : t.name;
	}

	/// <summary>Finds an active object by the path that <see cref="Screen"/> prints.</summary>
	public static GameObject Find(string path)
	{
		var found = TryFind(path);
		if (found == null)
		{
			throw new ArgumentException("no object at " + path);
		}
		return found;
	}

	private static GameObject TryFind(string path)
	{
		var found = All().FirstOrDefault(t => t.gameObject.activeInHierarchy && PathOf(t) == path)
		            ?? All().FirstOrDefault(t => PathOf(t) == path);
		return found != null ? found.gameObject : null;
	}

	private static IEnumerable<Transform> All()
	{
		var stack = new Stack<Transform>(EngineHost.RootObjects.Select(g => g.transform));
		while (stack.Count > 0)
		{
			var t = stack.Pop();
			yield return t;
			for (int i = 0; i < t.childCount; i++)
			{
				stack.Push(t.GetChild(i));
			}
		}
	}
}
