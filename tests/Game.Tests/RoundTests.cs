/*
 * Drives whole rounds through the engine host and checks the camera, takeover, scoring and saved
 * state. Register stages the prefabs the engine loads and a Downtown scene with two machines and a
 * hidden scoring wall. Play walks the menus into that scene, and each test then feeds keys, axes
 * and mouse positions frame by frame before asserting on what changed. Every test calls Register
 * before its first LoadScene. NewPrefs runs first, so stored scores and initials begin from a new
 * set. Each test ends by asserting the host caught no exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using HighlightingSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static TestLevel;

/// <summary>The RTS camera and taking over machines, and the round with its score.</summary>
public class RoundTests
{
	/// <summary>
	/// Passes the component's whole GameObject, rather than the component, to EngineHost.Prefab
	/// under the given path.
	/// </summary>
	static void Prefab(Component c, string path) { EngineHost.Prefab(c.gameObject, path); }

	/// <summary>The start's scenes and prefabs, the prefabs Engine loads, and a "Downtown" level with a
	/// ground, a machine "Truck" at the origin and a "FarTruck" out of the Optimizer's range.</summary>
	static void Register(float roundSeconds, System.Action<Engine> level = null)
	{
		// New prefs come first so earlier tests' scores, initials and InvertControls don't carry
		// over.
		NewPrefs();
		// The settings asset is edited before any scene loads. TimeLeftInSeconds is the round
		// length, so Register(3) gives the Classic test a round short enough to end inside its
		// RunUntil window.
		GameSettings settings = Resources.Load<GameObject>("GameSettings").GetComponent<GameSettings>();
		settings.IncludeOptimizer = true;
		settings.TimeLeftInSeconds = roundSeconds;
		settings.walkerNames = new[] { "Walker" };
		// A bit mask with only the Vehicles layer set, the layer Machine puts every machine on.
		settings.EntitySelectIgnoreLayers = 1 << LayerMask.NameToLayer("Vehicles");
		settings.PlayerParticleIgnoreLayers = 1;
		EngineHost.Build(() =>
		{
			// Setting zoom, rotate and tilt speed to 60 gives round numbers in the gamepad test:
			// holding Gamepad Rotate at 1 for 0.5 s is expected to turn the camera 30 degrees.
			RTSCameraGamepad pad = RtsPrefabs().GetComponent<RTSCameraGamepad>();
			pad.ZoomSpeed = pad.RotateSpeed = pad.TiltSpeed = 60;
			Prefab(Add<Optimizer>("Optimizer"), "Optimizer");

			// The tutorial prefab carries its notifier manager and one notifier, whose Content
			// label and buttons the tests read back. The Next button is shared by the tutorial and
			// the notifier.
			Tutorial tutorial = Add<Tutorial>("Tutorial");
			tutorial.gameObject.AddComponent<bl_NotifierManager>();
			bl_Notifier notifier = Add<bl_Notifier>("Notifier", tutorial.transform);
			notifier.Title = Scenes.Label(notifier.transform, "Title");
			notifier.Content = Scenes.Label(notifier.transform, "Content");
			tutorial.XButton = Scenes.MakeButton(notifier.transform, "X", null).gameObject;
			tutorial.NextButton = notifier.NextButton = Scenes.MakeButton(notifier.transform, "Next", null).gameObject;
			Prefab(tutorial, "Tutorial");

			// Every text MainGameUI writes gets its own label, so the tests can read score,
			// multiplier, time, instructions and console separately.
			MainGameUI ui = Add<MainGameUI>("MainGameUI");
			Transform u = ui.transform;
			ui.ScoreText = Scenes.Label(u, "Score");
			ui.MultiplierText = Scenes.Label(u, "Multiplier");
			ui.TimeText = Scenes.Label(u, "Time");
			ui.InstructionsText = Scenes.Label(u, "Instructions");
			ui.ConsoleText = Scenes.Label(u, "Console");
			// This single instruction text is what the UI is expected to show once a Cars machine
			// is driven.
			ui.InstructionTexts = new[] { "Drive: W,A,S,D" };
			ui.Fullmap = Scenes.Label(u, "Fullmap").gameObject;
			ui.FullmapPlayerIcon = Scenes.Label(ui.Fullmap.transform, "PlayerIcon").gameObject;
			ui.MinimapPlayerIcon = Scenes.Label(u, "MinimapPlayerIcon").gameObject;
			// Health bar parts; the first test compares the bar's health with the truck's after
			// leaving it.
			HealthBar bar = Add<HealthBar>("HealthBar", u);
			bar.bar = Add<RectTransform>("Bar", bar.transform).gameObject.AddComponent<Image>();
			bar.sparks = Add<ParticleSystem>("Sparks", bar.transform);
			bar.fire = Add<ParticleSystem>("Fire", bar.transform);
			Add<SimpleCrosshair>("Crosshair", u).m_ImageCrosshair = new Texture2D(16, 16);
			// The minimap camera sits under the UI; the Optimizer test reads its position.
			Add<Camera>("MinimapCamera", u).gameObject.AddComponent<Minimap>();
			Prefab(ui, "MainGameUI");

			// Three letter labels, each a button with a Shadow child, make up the initials entry;
			// Initials joins their texts.
			PlayerNameInput input = Add<PlayerNameInput>("PlayerNameInput");
			Text[] letters = new Text[3];
			for (int i = 0; i < 3; i++)
			{
				letters[i] = Scenes.Label(input.transform, "Letter" + (i + 1));
				letters[i].gameObject.AddComponent<Button>();
				Scenes.Label(letters[i].transform, "Shadow");
			}
			input.Letter1 = letters[0];
			input.Letter2 = letters[1];
			input.Letter3 = letters[2];
			Prefab(input, "GUI/PlayerNameInput");
		});
		// In the Downtown scene, building and vehicle generation are switched off, so only the
		// objects placed here exist.
		EngineHost.Scene("Downtown", () =>
		{
			Engine engine = Add<Engine>("Engine");
			engine.NoBuildingGeneration = engine.NoVehiclesAdded = true;
			engine.RequiredBlocks = new List<GameObject>();
			// An event system with the game's input module, through which menu Submit and Vertical
			// reach the UI.
			EventSystem events = Add<EventSystem>("EventSystem");
			events.gameObject.AddComponent<CustomInputModule>();
			Add<UISounds>("UISounds").OnFollowEntity = Scenes.Clip("Override", 1f);
			Add<SteamManager>("Steam");
			// A 400 by 400 slab whose top face is at y 0 (centre -0.5, height 1).
			BoxCollider ground = Add<BoxCollider>("Ground");
			ground.size = new Vector3(400, 1, 400);
			ground.transform.position = new Vector3(0, -0.5f, 0);
			Child("CFX_GroundAura", Add<PlayerParticle>("PlayerParticle").transform);
			// Truck sits at the origin under the camera. FarTruck at x 95 starts outside the
			// Optimizer's range, so the cull test can bring it in by panning.
			Machine("Truck", new Vector3(0, 1, 0));
			Machine("FarTruck", new Vector3(95, 1, 0));
			// A score wall under an inactive Building; the scoring tests activate it so it scores.
			Add<ScoreAdder>("Wall", new GameObject("Building").transform).gameObject.SetActive(false);
			// The level callback runs last, after the defaults, so it can adjust the engine or add
			// components to it.
			if (level != null)
				level(engine);
		});
	}

	/// <summary>
	/// Builds a drivable Entity of type Cars on the Vehicles layer with a 4 by 2 by 4 collider. It
	/// also gets an aim target and lights that only turn on while followed, a first-person seat, a
	/// hidden wreck, a minimap icon and an achievement key of ACH_ plus its name. The first test
	/// checks each of these as the machine is taken over, left and destroyed.
	/// </summary>
	static void Machine(string name, Vector3 position)
	{
		Entity e = Add<Entity>(name);
		e.gameObject.layer = LayerMask.NameToLayer("Vehicles");
		e.transform.position = position;
		e.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 2, 4);
		e.Name = name;
		e.InstructionType = InstructionType.Cars;
		e.TutorialMessage = "Drive " + name;
		e.HasCrosshair = true;
		e.SteamAchievementOnUse = "ACH_" + name;
		e.EnableOnFollowList.Add(Add<ShootTarget>("Aim", e.transform));
		e.ActiveOnFollow.Add(Child("Lights", e.transform));
		e.FirstPersonCameraPosition = Child("Seat", e.transform).transform;
		e.destroyedFX = Child("Wreck", e.transform);
		e.destroyedFX.SetActive(false);
		Add<MinimapIconUp>("Icon", e.transform).gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Icon"));
	}

	/// <summary>
	/// Looks the truck up by name on every access instead of caching it, so it reads whatever
	/// instance the current scene holds.
	/// </summary>
	static Entity Truck { get { return GameObject.Find("Truck").GetComponent<Entity>(); } }

	/// <summary>
	/// The texts of the notifier manager's current notifications in queue order, used to check
	/// which tutorial steps have been queued.
	/// </summary>
	static List<string> Tutorials() { return bl_NotifierManager.Instance.Current.Select(n => n.m_Text).ToList(); }

	/// <summary>From the main menu through level select into Downtown; vertical picks the mode
	/// (0 Classic, 1 GmanElimination, -1 Zen).</summary>
	static void Play(float vertical)
	{
		// Loads the menus in order, waits a frame for level select to take input and submits the
		// city. It then holds Vertical before the second Submit to move the mode choice.
		EngineHost.LoadScene("MainMenu");
		EngineHost.LoadScene("LevelSelect");
		EngineHost.Frame();
		EngineHost.Tap("Submit");
		Hold("Vertical", vertical, 0.05f);
		EngineHost.Tap("Submit");
		// Waits up to 10 s for Downtown to be active with its loading screen hidden, then puts the
		// mouse at the screen centre.
		Assert.True(EngineHost.RunUntil(() => EngineHost.ActiveScene == "Downtown" && !Maximum_GameManager.Instance.LoadingScreen.gameObject.activeSelf, 10));
		EngineHost.Mouse(new Vector3(Screen.width / 2, Screen.height / 2));
	}

	static PlayerNameInput NameInput { get { return Object.FindObjectOfType<PlayerNameInput>(); } }

	static string Initials { get { return NameInput.Letter1.text + NameInput.Letter2.text + NameInput.Letter3.text; } }

	/// <summary>Level select's score panel: the GmanElimination list it opens on, or after Submit the
	/// Classic one.</summary>
	static string[] ListedScores(bool classic)
	{
		// Reloads level select on each call and drops empty labels, so only filled score rows are
		// returned.
		EngineHost.LoadScene("LevelSelect");
		EngineHost.Frame();
		if (classic)
			EngineHost.Tap("Submit");
		return GameObject.Find("LevelSelect/Scores").GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t != "").ToArray();
	}

	[Fact]
	public void TheCameraPansTiltsZoomsAndTakesOverAMachineUntilItExplodes()
	{
		Register(60);
		EngineHost.LoadScene("Downtown");
		EngineHost.Frame();
		RtsCamera cam = RtsCamera.Instance;
		Entity truck = Truck;
		// A high healthReductionRate makes the truck's health fall fast while followed, so later
		// it dies within the 4 s RunUntil.
		truck.healthReductionRate = 30;
		Assert.Equal(new[] { "Use W,A,S,D to move" }, Tutorials());
		// Panning with D for 0.5 s is expected to move LookAt to x 15, about 30 units per second.
		HoldKey(KeyCode.D, 0.5f);
		Assert.Equal(15f, cam.LookAt.x, 1);
		// Mouse pan and tilt only respond while the right mouse button is held.
		EngineHost.Key(KeyCode.Mouse1, true);
		Hold("Mouse Y", 2, 0.05f);
		Hold("Mouse X", 2, 0.05f);
		EngineHost.Key(KeyCode.Mouse1, false);
		Assert.Equal(75f, cam.Tilt, 1);
		Assert.Equal(30f, cam.Rotation, 1);
		// Scrolling out clamps the distance at MaxDistance instead of passing it.
		Hold("Mouse ScrollWheel", -1, 0.05f);
		Assert.Equal(cam.MaxDistance, cam.Distance);
		EngineHost.Frame();
		// One frame after the three camera actions, the tutorial has queued the next steps in
		// order while the notifier still shows the first.
		Assert.Equal(new[] { "Use W,A,S,D to move", "Use Right Mouse Button to pan / tilt", "Use Mouse Wheel to zoom in / out", "Use Left Mouse Button to override a machine" }, Tutorials());
		Assert.Equal("Use W,A,S,D to move", GameObject.Find("Tutorial(Clone)/Notifier/Content").GetComponent<Text>().text);

		// Puts the mouse over the truck's screen position. After a second the player particle is
		// within 1.5 of it, the truck is highlighted yellow and its name tag shows.
		Vector3 v = Camera.main.WorldToViewportPoint(truck.transform.position);
		EngineHost.Mouse(new Vector3(v.x * Screen.width, v.y * Screen.height));
		EngineHost.Run(1);
		Assert.True(Vector3.Distance(PlayerParticle.Instance.transform.position, truck.transform.position) < 1.5f);
		Assert.Equal(Color.yellow, truck.GetComponent<Highlighter>().CurrentColor);
		Assert.True(truck.transform.Find("NameTag(Clone)").gameObject.activeSelf);

		// Fire1 over the hovered machine takes it over. The camera follows at the machine's follow
		// distance, the machine moves to PlayerControlled and its follow-only parts switch on. The
		// round timer starts, the override is counted and the achievement key is stored.
		EngineHost.Tap("Fire1");
		Assert.True(cam.IsFollowing);
		Assert.Equal(truck.CameraFollowDist, cam.Distance);
		Assert.Equal(LayerMask.NameToLayer("PlayerControlled"), truck.gameObject.layer);
		Assert.True(truck.EnableOnFollowList[0].enabled && truck.ActiveOnFollow[0].activeSelf);
		Assert.Equal("Drive: W,A,S,D", MainGameUI.Instance.InstructionsText.text);
		Assert.True(GameSettings.Instance.StartTimer);
		Assert.Equal(1, GameSettings.Instance.statOverrides);
		Assert.Contains("ACH_Truck", Steamworks.SteamUserStats.Stored);
		// The highlight turns cyan and the crosshair appears only one frame after the takeover.
		EngineHost.Frame();
		Assert.Equal(Color.cyan, truck.GetComponent<Highlighter>().CurrentColor);
		Assert.True(SimpleCrosshair.Instance.enabled);
		Assert.Equal(new[] { "Drive Truck", "Use Q to exit a machine" }, Tutorials().Skip(4));

		// Switch Camera swaps to the first-person camera, where Mouse X turns the view away from
		// the seat's rotation, and a second tap swaps back.
		EngineHost.Tap("Switch Camera");
		Assert.Same(FirstPersonCamera.Instance.GetComponent<Camera>(), Camera.main);
		Hold("Mouse X", 10, 0.2f);
		Assert.NotEqual(truck.FirstPersonCameraPosition.rotation, Camera.main.transform.rotation);
		EngineHost.Tap("Switch Camera");
		Assert.Same(cam.GetComponent<Camera>(), Camera.main);

		// Leaving undoes the takeover and puts the truck back on Vehicles. Health has fallen from
		// 100 into 80–99 while driven, and the health bar shows the same value.
		EngineHost.Tap("Exit Vehicle");
		EngineHost.Frame();
		Assert.False(cam.IsFollowing || truck.EnableOnFollowList[0].enabled || truck.ActiveOnFollow[0].activeSelf || SimpleCrosshair.Instance.enabled);
		Assert.Equal(LayerMask.NameToLayer("Vehicles"), truck.gameObject.layer);
		Assert.InRange(truck.health, 80, 99);
		Assert.Equal(truck.health, HealthBar.Instance.health);

		// Space resumes following the truck; with health still falling it dies, which ends the
		// follow and shows the wreck.
		EngineHost.Tap(KeyCode.Space);
		Assert.True(cam.IsFollowing);
		Assert.True(EngineHost.RunUntil(() => truck.Dead, 4));
		Assert.False(cam.IsFollowing);
		Assert.True(truck.destroyedFX.activeSelf);
		// Even after the wreck has been shown for over a second, Fire1 does not take the dead
		// truck over again.
		EngineHost.Run(1.1f);
		EngineHost.Tap("Fire1");
		Assert.False(cam.IsFollowing);

		// A pop-up machine explodes once each time its health runs out.
		int destroyed = GameSettings.Instance.statVehiclesDestroyed;
		// The new machine's type is changed to PopUp after Machine set it to Cars. Its health is
		// zeroed after one frame, and three frames later exactly one more destruction has been
		// counted.
		Machine("PopUp", new Vector3(-20, 1, 0));
		Entity popUp = GameObject.Find("PopUp").GetComponent<Entity>();
		popUp.InstructionType = InstructionType.PopUp;
		EngineHost.Frame();
		popUp.health = 0;
		EngineHost.Frames(3);
		Assert.Equal(destroyed + 1, GameSettings.Instance.statVehiclesDestroyed);
		Assert.False(popUp.Dead);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheCameraStaysInBoundsFollowsBehindAndAlsoRunsOnAGamepadWithInvertedControls()
	{
		// InvertControls is set after the scene loads but before the first frame, and a joystick
		// named Pad is connected. The tutorial therefore opens on the joystick line, and the mouse
		// camera component is disabled.
		Register(60);
		EngineHost.LoadScene("Downtown");
		PlayerPrefs.SetInt("InvertControls", 1);
		EngineHost.Joysticks("Pad");
		EngineHost.Frame();
		RtsCamera cam = RtsCamera.Instance;
		Entity truck = Truck;
		Assert.Equal(new[] { "Use Left Joystick to move" }, Tutorials());
		Assert.False(cam.GetComponent<RtsCameraMouse>().enabled);
		// At speed 60, 0.5 s of rotate gives 30 degrees; 0.25 s each of zoom and tilt is expected
		// to leave distance 25 and tilt 30.
		Hold("Gamepad Rotate", 1, 0.5f);
		Hold("Gamepad Zoom", 1, 0.25f);
		Hold("Gamepad Tilt", 1, 0.25f);
		Assert.Equal(30f, cam.Rotation, 1);
		Assert.Equal(25f, cam.Distance, 1);
		Assert.Equal(30f, cam.Tilt, 1);

		EngineHost.Tap("Fire1");
		Assert.True(cam.IsFollowing);
		// While following, the camera copies the machine's position and yaw: moved to (20,1,5)
		// facing 90 degrees, LookAt equals that position and Rotation reads 90.
		truck.transform.position = new Vector3(20, 1, 5);
		truck.transform.rotation = Quaternion.Euler(0, 90, 0);
		EngineHost.Run(1);
		Assert.Equal(truck.transform.position, cam.LookAt);
		Assert.Equal(90f, cam.Rotation, 1);
		Assert.Equal(truck.CameraFollowDist, cam.Distance);
		// At x 150 the machine is past the camera bounds; within two frames the follow stops and
		// the distance goes back to 25.
		truck.transform.position = new Vector3(150, 1, 0);
		EngineHost.Frames(2);
		Assert.False(cam.IsFollowing);
		Assert.Equal(25f, cam.Distance, 1);

		// With the joystick removed, mouse and keyboard take over again. Inverted Mouse Y for 0.05
		// s lowers the tilt from 30 to 15.
		EngineHost.Joysticks();
		EngineHost.Tap("Exit Vehicle");
		EngineHost.Key(KeyCode.Mouse1, true);
		Hold("Mouse Y", 1, 0.05f);
		EngineHost.Key(KeyCode.Mouse1, false);
		Assert.Equal(15f, cam.Tilt, 1);
		// Rotation is still 90, so W pans along x; ten seconds of it stop LookAt at x 100, the
		// bound.
		HoldKey(KeyCode.W, 10);
		Assert.Equal(100f, cam.LookAt.x, 1);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheOptimizerCullsFarMachinesUntilTheCameraComesNearAndTheMinimapFollows()
	{
		Register(60);
		EngineHost.LoadScene("Downtown");
		GameObject far = GameObject.Find("FarTruck");
		Transform icon = far.transform.Find("Icon");
		// After two frames FarTruck is culled and its icon reparented under the Optimizer, so the
		// icon outlives the machine's deactivation.
		EngineHost.Frames(2);
		Assert.False(far.activeSelf);
		Assert.Same(Optimizer.ins.transform, icon.parent);
		// Panning toward x 95 for 1.5 s brings the camera in range: FarTruck comes back and takes
		// its icon back.
		HoldKey(KeyCode.D, 1.5f);
		EngineHost.Frame();
		Assert.True(far.activeSelf);
		Assert.Same(far.transform, icon.parent);
		// The icon is held 20 above the machine and follows its yaw: after a turn to 30 degrees it
		// sits at (95,20,0) with y angle 30.
		far.transform.rotation = Quaternion.Euler(0, 30, 0);
		EngineHost.Frame();
		Assert.Equal(new Vector3(95, 20, 0), icon.position);
		Assert.Equal(30f, icon.eulerAngles.y, 1);
		Transform minimap = Object.FindObjectOfType<Minimap>().transform;
		// The minimap camera tracks the RTS camera's LookAt x at height 40.
		Assert.Equal(new Vector3(RtsCamera.Instance.LookAt.x, 40, 0), minimap.position);

		// A long-distance object in view comes back within 1000.
		GameObject tower = new GameObject("Tower");
		tower.transform.position = new Vector3(0, 1, 1200);
		Optimizer.ins.AddToOptimizersDomain(Optimizer.CullTypes.Entity_LongDistanceCull, tower);
		EngineHost.Frame();
		Assert.False(tower.activeSelf);
		tower.transform.position = new Vector3(0, 1, 500);
		EngineHost.Frame();
		Assert.True(tower.activeSelf);
		// Stopping the Optimizer puts back what it has culled.
		far.transform.position = new Vector3(300, 1, 0);
		EngineHost.Frames(2);
		Assert.False(far.activeSelf);
		Optimizer.ins.Destroy();
		Assert.True(far.activeSelf);
		Assert.Same(far.transform, icon.parent);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AClassicRoundScoresEndsWhenTheTimeIsUpAndLevelSelectListsTheSavedScore()
	{
		// A 3-second Classic round reached through the menus with Play(0).
		Register(3);
		Play(0);
		Assert.Equal(SelectedMode.Classic, Maximum_GameManager.Instance.CurrentMode);
		// Fire1 takes over the truck and starts the timer; the wall then scores 3 at multiplier 1.
		EngineHost.Tap("Fire1");
		GameObject.Find("Building").transform.Find("Wall").gameObject.SetActive(true);
		EngineHost.Frame();
		Assert.Equal("3", MainGameUI.Instance.ScoreText.text);
		// The score appears as a tag that rises and fades within a second. The wall's ScoreAdder
		// is gone afterwards, so the wall scores only once.
		GUIText tag = GameObject.Find("ScoreTag(Clone)").GetComponent<GUIText>();
		Vector3 start = tag.transform.position;
		Assert.Equal("+3", tag.text);
		EngineHost.Run(1);
		Assert.True(tag.transform.position.y > start.y && tag.color.a < 0.5f);
		Assert.Null(GameObject.Find("Wall").GetComponent<ScoreAdder>());

		// The round ends on time: TimesUp is set, the clock reads 00:00, end music plays, the
		// camera orbits and the follow ends.
		Assert.True(EngineHost.RunUntil(() => Engine.Instance.GameOver, 3));
		Assert.True(Engine.Instance.TimesUp);
		Assert.Equal("00:00", MainGameUI.Instance.TimeText.text);
		Assert.Equal("EndGameMusic", Music.Instance.NewTrack.name);
		Assert.True(RtsCamera.Instance.GetComponent<EndOfLevelOrbit>().StartRotating);
		Assert.False(RtsCamera.Instance.IsFollowing);
		// The initials entry opens on AAA. Pushing up leaves it unchanged, while pushing down
		// moves the first letter to B.
		Assert.Equal("AAA", Initials);
		Hold("Vertical", 1, 0.05f);
		EngineHost.Frame();
		Assert.Equal("AAA", Initials);
		Hold("Vertical", -1, 0.05f);
		Assert.Equal("BAA", Initials);
		// Submit closes the entry and opens the in-game menu. It saves one Downtown Classic score,
		// BAA with 3, which is the only row level select lists.
		EngineHost.Tap("Submit");
		EngineHost.Frame();
		Assert.Null(NameInput);
		Assert.True(IngameMenu.Instance.gameObject.activeSelf);
		Score saved = HighScores.LoadFromPlayerPrefs("Downtown", "Classic").Scores.Single();
		Assert.Equal("BAA", saved.Username);
		Assert.Equal(3, saved.ScoreValue);
		Assert.Equal(new[] { "...3" }, ListedScores(true));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void GmanEliminationEndsOnceWhenTheLastGmanIsGone()
	{
		// InBuilding 2 and a RandomLevel using the DowntownStreets sublevel, whose floor has two
		// GuyPlacement spots; with the People/Gman prefab this yields the two gmen asserted below.
		Register(60, e =>
		{
			e.InBuilding = 2;
			e.gameObject.AddComponent<RandomLevel>().SubLevels.Add("DowntownStreets");
		});
		EngineHost.Scene("DowntownStreets", () =>
		{
			Transform floor = Add<NewFloor>("Floor").transform;
			Add<GuyPlacement>("Spot1", floor);
			Add<GuyPlacement>("Spot2", floor);
		});
		EngineHost.Build(() =>
		{
			Person gman = Add<Person>("Gman");
			gman.IsGMan = true;
			foreach (System.Type t in new[] { typeof(Walker), typeof(InBuilding), typeof(InCar), typeof(CharacterController) })
				gman.gameObject.AddComponent(t);
			gman.GetComponent<InCar>().enabled = false;
			Add<Animator>("Body", gman.transform);
			Add<MeshRenderer>("FaceDecal", gman.transform).sharedMaterial = new Material(Shader.Find("Face"));
			EngineHost.Prefab(gman.gameObject, "People/Gman");
		});
		Play(1);
		Person[] gmen = Object.FindObjectsOfType<Person>();
		Assert.Equal(2, gmen.Length);
		// Destroying one gman leaves one remaining on the console and the game running. Destroying
		// the last ends it without TimesUp and opens exactly one name entry.
		Object.Destroy(gmen[0].gameObject);
		EngineHost.Frames(2);
		Assert.Equal("1 Gman Remaining", MainGameUI.Instance.ConsoleText.text);
		Assert.False(Engine.Instance.GameOver);
		Object.Destroy(gmen[1].gameObject);
		EngineHost.Run(1);
		Assert.True(Engine.Instance.GameOver);
		Assert.False(Engine.Instance.TimesUp);
		Assert.Single(Object.FindObjectsOfType<PlayerNameInput>());
		// Submitting saves the score; the GmanElimination list that level select opens on shows it
		// as a percentage row.
		NameInput.Submit();
		Assert.Equal(new[] { "...100%" }, ListedScores(false));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheMultiplierLastsItsCooldownAndZenNeitherCountsDownNorScoresNorEnds()
	{
		// A 2-second Zen round with Play(-1). After 3 s the time left is untouched though elapsed
		// time still counts, the truck keeps full health, the wall scores nothing and keeps its
		// ScoreAdder, and the game does not end.
		Register(2);
		Play(-1);
		Assert.Equal(SelectedMode.Zen, Maximum_GameManager.Instance.CurrentMode);
		EngineHost.Tap("Fire1");
		GameObject.Find("Building").transform.Find("Wall").gameObject.SetActive(true);
		EngineHost.Run(3);
		Assert.Equal(2f, GameSettings.Instance.TimeLeftInSeconds);
		Assert.True(GameSettings.Instance.ElapsedTime > 2.9f);
		Assert.Equal(100f, Truck.health);
		Assert.Equal(0, GameSettings.Instance.Score);
		Assert.NotNull(GameObject.Find("Wall").GetComponent<ScoreAdder>());
		Assert.False(Engine.Instance.GameOver);

		// Play(0) goes back through the menus into Classic. With no takeover the timer has not
		// started, so the time left stays 2.
		Play(0);
		GameSettings settings = GameSettings.Instance;
		EngineHost.Run(1);
		Assert.Equal(2f, settings.TimeLeftInSeconds);
		// Two increments from 1 make x3, and scores then scale by 3. The wall adds 9. Destroying
		// the roof adds 15 (24 − 9), and the statue adds 60 (84 − 24) and counts a special.
		settings.multiplierCooldown = 0.5f;
		settings.AddToMultiplier();
		settings.AddToMultiplier();
		EngineHost.Frame();
		Assert.Equal("x3", MainGameUI.Instance.MultiplierText.text);
		GameObject.Find("Building").transform.Find("Wall").gameObject.SetActive(true);
		ScoreAdder roof = Add<ScoreAdder>("Roof");
		roof.type = ScoreAdder.types.Roof;
		roof.onDestruction = true;
		EngineHost.Frame();
		Assert.Equal(9, settings.Score);
		Object.Destroy(roof.gameObject);
		EngineHost.Frame();
		Assert.Equal(24, settings.Score);
		Add<ScoreAdder>("Statue").type = ScoreAdder.types.BuildingSpecial;
		EngineHost.Frame();
		Assert.Equal(84, settings.Score);
		Assert.Equal(1, settings.statSpecialsDestroyed);
		EngineHost.Tap("Fire1");
		// After 0.6 s, past the 0.5 s cooldown, the multiplier is back to 1, while statBestCombo
		// keeps 3.
		EngineHost.Run(0.6f);
		Assert.Equal(1, settings.scoreMultiplier);
		Assert.Equal(3, settings.statBestCombo);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void HighScoresKeepTheTopTenOfEachCityAndModeAndTheLastInitials()
	{
		Register(60);
		EngineHost.LoadScene("Downtown");
		Maximum_GameManager.Instance.CurrentMode = SelectedMode.Classic;
		// Twelve Classic scores arrive out of order under one set of initials. Only the top ten
		// are kept, sorted high to low, so 5 and 1 drop out.
		int[] scores = { 40, 10, 90, 20, 70, 5, 60, 30, 80, 50, 1, 100 };
		foreach (int score in scores)
		{
			GameSettings.Instance.Score = score;
			// Each round instantiates a fresh name input from the prefab. The first opens on AAA
			// and is changed to BAA; every later one opens on BAA, the last submitted initials.
			Object.Instantiate(Resources.Load("GUI/PlayerNameInput"));
			EngineHost.Frame();
			if (score == 40)
			{
				Assert.Equal("AAA", Initials);
				Hold("Vertical", -1, 0.05f);
			}
			Assert.Equal("BAA", Initials);
			EngineHost.Tap("Submit");
		}
		List<Score> table = HighScores.LoadFromPlayerPrefs("Downtown", "Classic").Scores;
		Assert.Equal(new[] { 100, 90, 80, 70, 60, 50, 40, 30, 20, 10 }, table.Select(s => s.ScoreValue));
		// Other modes and cities keep separate tables, which stay empty here.
		Assert.Empty(HighScores.LoadFromPlayerPrefs("Downtown", "Zen").Scores);
		Assert.Empty(HighScores.LoadFromPlayerPrefs("Snow", "Classic").Scores);
		Assert.Equal("BAA", HighScores.LoadPreviousUsername());
		Assert.Empty(EngineHost.Exceptions);
	}
}
