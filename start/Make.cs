// Helpers the scene and prefab builders share: plain objects, the camera, the scene router, and UI elements built
// the way a Unity scene holds them (a RectTransform object with its component, a button's label as a child Text).
using UnityEngine;
using UnityEngine.UI;

public static class Make
{
	public static GameObject Object(string name, Transform parent = null)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	public static GameObject Object(string name, Transform parent, Vector3 localPosition)
	{
		var go = Object(name, parent);
		go.transform.localPosition = localPosition;
		return go;
	}

	public static T Component<T>(string name, Transform parent = null) where T : Component
	{
		return Object(name, parent).AddComponent<T>();
	}

	/// <summary>A sprite with blank art: missing art is a blank placeholder.</summary>
	public static SpriteRenderer Sprite(GameObject go, string sprite = null)
	{
		var sr = go.AddComponent<SpriteRenderer>();
		sr.sprite = UnityEngine.Sprite.Blank(sprite ?? go.name);
		return sr;
	}

	public static Camera MainCamera(float orthographicSize = 5f)
	{
		var go = Object("Main Camera");
		go.tag = "MainCamera";
		go.transform.position = new Vector3(0, 0, -10);
		var camera = go.AddComponent<Camera>();
		camera.orthographicSize = orthographicSize;
		return camera;
	}

	/// <summary>The scene router every scene holds, with the scene names as its inspector fields give them.</summary>
	public static SceneStateManager SceneState(bool isMainMenu)
	{
		var router = Component<SceneStateManager>("SceneStateManager");
		router.isMainMenu = isMainMenu;
		router.mainMenuScene = Scenes.MainMenu;
		router.lobbyScene = Scenes.Lobby;
		router.gameScene = Scenes.Game;
		router.campaignScene = Scenes.Campaign;
		return router;
	}
}

public static class Ui
{
	public static GameObject Object(string name, Transform parent)
	{
		var go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	public static Canvas Canvas(string name)
	{
		return Object(name, null).AddComponent<Canvas>();
	}

	public static Text Text(Transform parent, string name, string text = "")
	{
		var t = Object(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static Image Image(Transform parent, string name)
	{
		var image = Object(name, parent).AddComponent<Image>();
		image.sprite = UnityEngine.Sprite.Blank(name);
		return image;
	}

	/// <summary>A button with its label; when a target is given, its onClick calls target.method (with arg) as the
	/// inspector would wire it.</summary>
	public static Button Button(Transform parent, string name, string label, Object target = null, string method = null, object arg = null)
	{
		var go = Object(name, parent);
		go.AddComponent<Image>();
		var button = go.AddComponent<Button>();
		if (label != null) Text(go.transform, "Text", label);
		if (target != null)
		{
			if (arg == null) button.onClick.AddPersistentListener(target, method);
			else button.onClick.AddPersistentListener(target, method, arg);
		}
		return button;
	}

	public static Toggle Toggle(Transform parent, string name, string label, bool isOn)
	{
		var go = Object(name, parent);
		var toggle = go.AddComponent<Toggle>();
		toggle.isOn = isOn;
		if (label != null) Text(go.transform, "Label", label);
		return toggle;
	}

	public static Slider Slider(Transform parent, string name, float min, float max, float value)
	{
		var slider = Object(name, parent).AddComponent<Slider>();
		slider.minValue = min;
		slider.maxValue = max;
		slider.value = value;
		return slider;
	}

	public static InputField InputField(Transform parent, string name, string text = "")
	{
		var go = Object(name, parent);
		var field = go.AddComponent<InputField>();
		field.textComponent = Text(go.transform, "Text");
		field.text = text;
		return field;
	}
}
