using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>What the level tests share: a new prefs file, the prefabs Engine.Awake loads for an RTS level,
/// objects and materials made in one call, held input and the fields the game keeps private.</summary>
public static class TestLevel
{
	/// <summary>Starts the game over with a new, empty player prefs file; returns the file.</summary>
	public static string NewPrefs()
	{
		string file = Path.Combine(Path.GetTempPath(), "prefs-" + Path.GetRandomFileName());
		Scenes.Register(file);
		return file;
	}

	public static Material Mat(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

	public static GameObject Child(string name, Component parent = null, Vector3 position = default)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = position;
		return go;
	}

	public static T Add<T>(string name, Component parent = null, Vector3 position = default) where T : Component
	{
		return Child(name, parent, position).AddComponent<T>();
	}

	/// <summary>Registers an empty object, named as the last part of its path, for each Resources path.</summary>
	public static void Bare(params string[] paths)
	{
		foreach (string path in paths)
			EngineHost.Prefab(new GameObject(Path.GetFileName(path)), path);
	}

	/// <summary>Registers the prefabs Engine.Awake loads for an RTS level, but for Tutorial and MainGameUI, which
	/// the tests make to their needs. keys gives the camera its keyboard and end-of-level scripts, particle the
	/// PlayerParticle (else the level has it), more further components. Returns the RTS camera.</summary>
	public static GameObject RtsPrefabs(bool keys = true, bool particle = false, params System.Type[] more)
	{
		EngineHost.Prefab(Add<IngameMenu>("IngameMenu").gameObject, "GUI/IngameMenu");
		Bare("Vehicle_GlobalControl", "Destruct_GameManager");
		EngineHost.Prefab(Add<GUIText>("NameTag").gameObject, "NameTag");
		foreach (string tag in new[] { "ScoreTag", "ScoreTagLarge" })
			EngineHost.Prefab(new GameObject(tag, typeof(GUIText), typeof(ObjectLabel)), tag);
		var cam = new GameObject("RTSCamera", typeof(Camera), typeof(AudioListener), typeof(RtsCamera), typeof(RtsCameraMouse)) { tag = "MainCamera" };
		if (keys)
			cam.AddComponent<RtsCameraKeys>();
		cam.AddComponent<RTSCameraGamepad>();
		if (keys)
			cam.AddComponent<EndOfLevelOrbit>();
		foreach (System.Type t in more)
			cam.AddComponent(t);
		if (particle)
			Child("CFX_GroundAura", Add<PlayerParticle>("PlayerParticle", cam.transform));
		EngineHost.Prefab(cam, "RTSCamera");
		var fp = new GameObject("FirstPersonCamera", typeof(Camera), typeof(FirstPersonCamera), typeof(SimpleSmoothMouseLook)) { tag = "MainCamera" };
		EngineHost.Prefab(fp, "FirstPersonCamera");
		return cam;
	}

	public static void Hold(string axis, float value, float seconds)
	{
		EngineHost.Axis(axis, value);
		EngineHost.Run(seconds);
		EngineHost.Axis(axis, 0);
	}

	public static void HoldKey(KeyCode key, float seconds)
	{
		EngineHost.Key(key, true);
		EngineHost.Run(seconds);
		EngineHost.Key(key, false);
	}

	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

	public static T Field<T>(object o, string name) { return (T)o.GetType().GetField(name, Fields).GetValue(o); }

	public static void Set(object o, string name, object value) { o.GetType().GetField(name, Fields).SetValue(o, value); }
}
