// The engine's part of the start: builds the objects that the game's first scene holds, with the game's
// own classes, as the Unity editor would have saved them. Used by the player program and the tests.
using System.Collections.Generic;
using Parse;
using UnityEngine;

public static class Scene
{
	/// <summary>
	/// Creates the first scene's objects. Each is built inactive, given the references the scene holds, then
	/// activated, so its Awake sees them as after a scene load.
	/// </summary>
	public static void Load()
	{
		var gameField = new GameObject("GameField");
		gameField.tag = "GameField";
		var field = gameField.AddComponent<UIWidget>();
		field.width = Screen.width;
		field.height = Screen.height;

		var uiRoot = new GameObject("UI Root");
		uiRoot.AddComponent<UIRoot>();
		var canvas = new GameObject("Canvas");
		canvas.transform.SetParent(uiRoot.transform, false);
		canvas.AddComponent<Canvas>();
		var preload = new GameObject("PreloadPanel");
		preload.transform.SetParent(uiRoot.transform, false);
		new GameObject("Preloader").transform.SetParent(preload.transform, false);
		new GameObject("Text", typeof(UILabel)).transform.SetParent(preload.transform, false);
		new GameObject("Sprite", typeof(UIEventListener)).transform.SetParent(preload.transform, false);
		preload.SetActive(false);

		var helperObject = new GameObject("UIHelper");
		helperObject.transform.SetParent(uiRoot.transform, false);
		helperObject.SetActive(false);
		var helper = helperObject.AddComponent<UIHelper>();
		Set(helper, "_canvasTransform", canvas.transform);
		Set(helper, "PreloadPanel", preload);
		// The screens the scene lists in UIHelper's Menus (its inspector), which GetScreen reuses: the story
		// mode screen is asked for again by a battle's "next battle" while the first one is still shown.
		Set(helper, "Menus", new List<UIHelper.MenuItem> { Menu(uiRoot, PrefabName.StoryModeScreen, "StoryModeScreen") });
		Set(helper, "DeckSelectionSprites", Blanks(5).ToArray());
		Set(helper, "_smallCardTypeSprites", Blanks(5));
		Set(helper, "_largeCardTypeSprites", Blanks(5));
		Set(helper, "_seriesSprites", Blanks(5));
		EngineHost.FillPlaceholders(helperObject);
		helperObject.SetActive(true);

		Make("StoreSelector", typeof(StoreSelector));
		Make("AudioController", typeof(AudioController));
		Make("AnimationController", typeof(AnimationController));
		Make("DebugLogWriter", typeof(DebugLogWriter));
		Make("MultiplayerManager", typeof(MultiplayerManager));
		Make("MainController", typeof(ParseInitializeBehaviour), typeof(MainController));
	}

	/// <summary>A scene object with these components, its references filled, then activated.</summary>
	private static GameObject Make(string name, params System.Type[] components)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		foreach (var type in components)
		{
			go.AddComponent(type);
		}
		EngineHost.FillPlaceholders(go);
		go.SetActive(true);
		return go;
	}

	/// <summary>A screen the scene holds, inactive under UI Root until GetScreen shows it.</summary>
	private static UIHelper.MenuItem Menu(GameObject uiRoot, PrefabName name, string prefabName)
	{
		var prefab = Resources.Load<GameObject>("Prefabs/" + prefabName);
		prefab.SetActive(false);
		var screen = Object.Instantiate(prefab);
		prefab.SetActive(true);
		screen.transform.SetParent(uiRoot.transform, false);
		return new UIHelper.MenuItem { PrefabName = name, MenuObject = screen };
	}

	private static List<Sprite> Blanks(int count)
	{
		var list = new List<Sprite>();
		for (int i = 0; i < count; i++)
		{
			list.Add(Resources.Load<Sprite>("Scene/Blank" + i));
		}
		return list;
	}

	private static void Set(object target, string name, object value)
	{
		var type = target.GetType();
		var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
		            System.Reflection.BindingFlags.NonPublic;
		type.GetField(name, flags).SetValue(target, value);
	}
}
