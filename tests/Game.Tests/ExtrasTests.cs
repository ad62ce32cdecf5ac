using System.Linq;
using HighlightingSystem;
using NewtonVR;
using Poly2Tri;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ExtrasTests
{
	static T Child<T>(Transform parent, string name, Vector3 at) where T : Component
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = at;
		return go.AddComponent<T>();
	}

	// A G-man as the level spawns him: seated in a building, with a ragdoll to copy and a touch trigger.
	static GameObject Gman()
	{
		var go = new GameObject("Gman", typeof(InCar), typeof(Walker), typeof(InBuilding), typeof(CharacterController), typeof(SphereCollider));
		go.GetComponent<InCar>().enabled = false;
		go.GetComponent<SphereCollider>().isTrigger = true;
		Child<Animator>(go.transform, "Model", Vector3.zero);
		Child<MeshRenderer>(go.transform, "FaceDecal", Vector3.zero).sharedMaterial = new Material((Shader)null);
		Child<PersonCollider>(go.transform, "Touch", Vector3.zero);
		var bones = new GameObject("Bones");
		bones.transform.parent = go.transform;
		Child<BoxCollider>(bones.transform, "Hips_jnt", Vector3.zero).gameObject.AddComponent<Rigidbody>();
		var person = go.AddComponent<Person>();
		person.IsGMan = true;
		person.MainBones = bones;
		return go;
	}

	// The VR city: Engine (VR) with its streets as a sub-level, the player's rig with one hand, the VR score board.
	static void VRLevel()
	{
		Scenes.Register(System.IO.Path.GetTempFileName());
		EngineHost.Build(() =>
		{
			foreach (string path in new[] { "Vehicle_GlobalControl", "Destruct_GameManager", "Blood/BloodyHit", "BeamupEffects", "CapturedEffect" })
				EngineHost.Prefab(new GameObject(path), path);
			EngineHost.Prefab(new GameObject("ScoreTagLarge", typeof(GUIText), typeof(ObjectLabel)), "ScoreTagLarge");
			EngineHost.Prefab(new GameObject("FeetCollider", typeof(BoxCollider), typeof(Rigidbody)), "FeetCollider");
			EngineHost.Prefab(Gman(), "People/Gman");
		});
		EngineHost.Scene("VRCity", () =>
		{
			var engine = new GameObject("Engine").AddComponent<Engine>();
			engine.GameType = GameType.VR;
			engine.NoBuildingGeneration = engine.NoVehiclesAdded = true;
			engine.InBuilding = engine.GmenBuilding = 1;
			engine.VRMusic = Child<AudioSource>(engine.transform, "VRMusic", Vector3.zero).gameObject;
			engine.GmenSuckInSpot = Child<Transform>(engine.transform, "Ship", new Vector3(10, 40, 0));
			engine.gameObject.AddComponent<RandomLevel>().SubLevels.Add("VRStreets");
			new GameObject("UISounds").AddComponent<UISounds>();
			var score = new GameObject("VRScore").AddComponent<VRScore>();
			score.TimeDisplay = Child<Text>(score.transform, "Time", Vector3.zero);
			score.ScoreDisplay = Child<Text>(score.transform, "Score", Vector3.zero);
			score.BeamSound = Child<AudioSource>(score.transform, "Beam", Vector3.zero);
			score.EndgameSound = Child<AudioSource>(score.transform, "End", Vector3.zero);
			score.EndgameSound.clip = Scenes.Clip("Endgame", 5f);
			score.SpaceCraft = Child<Transform>(score.transform, "SpaceCraft", new Vector3(0, 50, 0)).gameObject;
			var player = new GameObject("NVRPlayer").AddComponent<NVRPlayer>();
			Child<MaxVREyeCamera>(player.transform, "Eye", new Vector3(0, 2, 0));
			var hand = Child<NVRHand>(player.transform, "Hand", new Vector3(0, 1, 0));
			hand.gameObject.AddComponent<MaxVR_Hand>();
			hand.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			Child<SphereCollider>(hand.transform, "Palm", new Vector3(0, 1, 0)).isTrigger = true;
			Child<VRMonsterFeet>(player.transform, "Feet", Vector3.zero);
			Image fade = Child<Image>(player.transform, "Fade", Vector3.zero);
			fade.color = Color.clear;
			fade.gameObject.AddComponent<VRFadeIn>();
		});
		EngineHost.Scene("VRStreets", () =>
		{
			var floor = new GameObject("Office").AddComponent<NewFloor>();
			Child<GuyPlacement>(floor.transform, "Desk", new Vector3(10, 10, 0));
			GameObject.CreatePrimitive(PrimitiveType.Cube).AddComponent<Rigidbody>().transform.position = new Vector3(3, 0.5f, 0);
			new GameObject("Ground", typeof(BoxCollider)).transform.localScale = new Vector3(100, 0.01f, 100);
		});
		EngineHost.Scene("VRintro", () => new GameObject("Intro"));
		((GameObject)Resources.Load("GameSettings")).GetComponent<GameSettings>().walkerNames = new[] { "Walker" };
		Maximum_GameManager manager = Maximum_GameManager.Instance;
		manager.StartCoroutine(manager.LoadScene("VRCity"));
		bool ok = EngineHost.RunUntil(() => Object.FindObjectOfType<Person>() != null, 5f);
		Assert.True(ok, EngineHost.ActiveScene + " " + string.Join("\n", EngineHost.Exceptions.Select(e => e.ToString())) + string.Join(",", Object.FindObjectsOfType<Transform>().Select(t => t.name)));
		EngineHost.Frame();
	}

	[Fact]
	public void VRLevelMakesBodiesGrabbableAndAHeldHandBeamsUpAGmanWhichEndsTheRoundOnce()
	{
		VRLevel();
		Assert.Equal(SelectedMode.GmanElimination, Maximum_GameManager.Instance.CurrentMode);
		Assert.Equal(-22f, Physics.gravity.y);
		Assert.True(GameObject.Find("Cube").GetComponent<NVRInteractableItem>().CanAttach);
		Person gman = Object.FindObjectOfType<Person>();
		Assert.Equal("0 / 1 GMEN", GameObject.Find("VRScore/Score").GetComponent<Text>().text);
		Assert.Equal("01:59", GameObject.Find("VRScore/Time").GetComponent<Text>().text);
		Assert.True(Engine.Instance.VRMusic.activeSelf);	// the round goes on

		// A touch without the hold button does nothing; with it he dies into the hand and is beamed up.
		Transform hand = GameObject.Find("NVRPlayer/Hand").transform;
		hand.position = gman.transform.position + Vector3.down;
		EngineHost.Run(0.2f);
		Assert.False(gman.dead);
		hand.position += Vector3.right * 5;
		EngineHost.Run(0.2f);
		EngineHost.Button("Grip", true);
		hand.position -= Vector3.right * 5;
		EngineHost.Run(0.2f);
		Assert.True(gman.dead);
		Assert.Equal(1, GameSettings.Instance.statKills);
		Assert.True(hand.GetComponent<NVRHand>().IsInteracting);
		EngineHost.Button("Grip", false);
		Assert.True(EngineHost.RunUntil(() => gman == null, 3f));
		Assert.Equal(1, VRScore.Instance.GmenCaptured);
		Assert.False(Engine.Instance.VRMusic.activeSelf);
		EngineHost.Frame();
		Assert.True(GameObject.Find("VRScore/End").GetComponent<AudioSource>().isPlaying);
		Assert.Single(Object.FindObjectsOfType<SteamVR_LoadLevel>());
		Assert.True(GameObject.Find("VRScore/SpaceCraft").transform.position.y < 50f);
		Assert.True(EngineHost.RunUntil(() => EngineHost.ActiveScene == "VRintro", 5f));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void VRFeetFollowTheFadeMovesThePlayerInTheDarkAndTimeUpEndsTheRound()
	{
		VRLevel();
		Transform feet = GameObject.Find("NVRPlayer/Feet").transform, body = GameObject.Find("FeetCollider(Clone)").transform;
		feet.position = new Vector3(2, 1, 0);
		feet.rotation = Quaternion.Euler(0, 60, 0);
		EngineHost.Run(0.2f);
		Assert.True(Vector3.Distance(feet.position, body.position) < 0.05f);
		Assert.True(Quaternion.Angle(feet.rotation, body.rotation) < 2f);

		VRFadeIn.NewPosition = new Vector3(30, 0, 0);
		VRFadeIn.FadingIn = true;
		Image fade = GameObject.Find("NVRPlayer/Fade").GetComponent<Image>();
		EngineHost.Frames(5);
		Assert.Equal(0.5f, fade.color.a, 3);
		Assert.Equal(Vector3.zero, NVRPlayer.Instance.transform.position);
		EngineHost.Frames(5);
		Assert.Equal(VRFadeIn.NewPosition, NVRPlayer.Instance.transform.position);
		Assert.True(EngineHost.RunUntil(() => !VRFadeIn.FadingOut, 0.25f));
		Assert.True(fade.color.a < 0.001f);

		Text time = GameObject.Find("VRScore/Time").GetComponent<Text>();
		Assert.True(EngineHost.RunUntil(() => time.text == "00:00", 120f));
		EngineHost.Run(1f);
		Assert.Single(Object.FindObjectsOfType<SteamVR_LoadLevel>());
		Assert.False(Engine.Instance.VRMusic.activeSelf);
		Assert.True(EngineHost.RunUntil(() => EngineHost.ActiveScene == "VRintro", 5f));
		Assert.Empty(EngineHost.Exceptions);
	}

	static NVRSlider Slider(float at)
	{
		var slider = new GameObject("Knob").AddComponent<NVRSlider>();
		slider.StartPoint = Child<Transform>(null, "Start", Vector3.zero);
		slider.EndPoint = Child<Transform>(null, "End", new Vector3(2, 0, 0));
		slider.transform.position = new Vector3(at, 0, 0);
		return slider;
	}

	[Fact]
	public void NewtonVRExamplesFollowTheirControlsAndTheSpawnerCopiesOncePerPush()
	{
		EngineHost.Reset();
		NVRSlider colourKnob = null;
		Renderer colour = null, rgb = null;
		Transform toggle = null, knob = null, spinner = null, cap = null, gun = null, hand = null;
		EngineHost.Build(() =>
		{
			var blend = new GameObject("Blend", typeof(MeshRenderer)).AddComponent<NewtonVR.Example.NVRExampleColorSlider>();
			blend.From = Color.black;
			blend.To = Color.white;
			blend.Slider = colourKnob = Slider(1);
			colour = blend.Result = blend.GetComponent<Renderer>();
			colour.sharedMaterial = new Material((Shader)null);
			var mix = new GameObject("Mix", typeof(MeshRenderer)).AddComponent<NewtonVR.Example.NVRExampleRGBResult>();
			mix.SliderRed = Slider(2);
			mix.SliderGreen = Slider(1);
			mix.SliderBlue = Slider(-1);
			rgb = mix.Result = mix.GetComponent<Renderer>();
			rgb.sharedMaterial = new Material((Shader)null);
			var lamp = new GameObject("Lamp", typeof(Light)).AddComponent<NewtonVR.Example.NVRExampleSwitchResult>();
			toggle = (lamp.Switch = new GameObject("Switch").AddComponent<NVRSwitch>()).transform;
			knob = (new GameObject("Degrees", typeof(TextMesh)).AddComponent<NewtonVR.Example.NVRExampleDegreeResult>().Knob = new GameObject("Dial").AddComponent<NVRInteractableItem>()).transform;
			spinner = (new GameObject("Letter", typeof(TextMesh)).AddComponent<NewtonVR.Example.NVRExampleLetterResult>().LetterSpinner = new GameObject("Spinner").AddComponent<NVRLetterSpinner>()).transform;

			var button = new GameObject("Button").AddComponent<NVRButton>();
			cap = button.Cap = Child<Transform>(button.transform, "Cap", Vector3.zero);
			var spawner = new GameObject("Spawner").AddComponent<NVRExampleSpawner>();
			spawner.Button = button;
			spawner.ToCopy = EngineHost.Prefab(new GameObject("Toy"));
			spawner.SpawnLocation = Child<Transform>(spawner.transform, "Spot", new Vector3(0, 3, 0));

			var shooter = GameObject.CreatePrimitive(PrimitiveType.Cube).AddComponent<NewtonVR.Example.NVRExampleGun>();
			gun = shooter.transform;
			gun.position = new Vector3(10, 1, 0);
			gun.rotation = Quaternion.Euler(0, 90, 0);
			shooter.gameObject.AddComponent<Rigidbody>().useGravity = false;
			shooter.FirePoint = Child<Transform>(gun, "Muzzle", new Vector3(10.6f, 1, 0));
			var shell = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			shell.AddComponent<Rigidbody>().useGravity = false;
			shooter.BulletPrefab = EngineHost.Prefab(shell);
			hand = Child<NVRHand>(null, "Hand", new Vector3(10, 1, 0)).transform;
			hand.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			Child<SphereCollider>(hand, "Palm", hand.position).isTrigger = true;
		});
		EngineHost.Frame();
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), colour.material.color);
		Assert.Equal(new Color(1, 0.5f, 0, 1), rgb.material.color);
		colourKnob.transform.position = new Vector3(5, 0, 0);	// past the end: held at To
		toggle.localRotation = Quaternion.Euler(30, 0, 0);
		knob.localRotation = Quaternion.Euler(0, 123.7f, 0);
		spinner.localRotation = Quaternion.Euler(360f / 26 * 2, 0, 0);
		EngineHost.Frame();
		Assert.Equal(Color.white, colour.material.color);
		Assert.True(GameObject.Find("Lamp").GetComponent<Light>().enabled);
		Assert.Equal("123", GameObject.Find("Degrees").GetComponent<TextMesh>().text);
		Assert.Equal("C", GameObject.Find("Letter").GetComponent<TextMesh>().text);
		toggle.localRotation = Quaternion.Euler(-30, 0, 0);
		EngineHost.Frame();
		Assert.False(GameObject.Find("Lamp").GetComponent<Light>().enabled);

		// A press short of DistanceToEngage spawns nothing; each full push one copy.
		foreach (float depth in new[] { 0.05f, 0.1f, 0f, 0.1f })
		{
			cap.localPosition = Vector3.down * depth;
			EngineHost.Frames(3);
		}
		GameObject[] toys = Object.FindObjectsOfType<Transform>().Where(t => t.name == "Toy(Clone)").Select(t => t.gameObject).ToArray();
		Assert.Equal(2, toys.Length);
		Assert.Equal(new Vector3(0, 3, 0), toys[1].transform.position);

		// The hand takes the gun with its hold button and fires it with the use button.
		EngineHost.Button("Grip", true);
		EngineHost.Frames(2);
		Assert.True(hand.GetComponent<NVRHand>().IsInteracting);
		EngineHost.Tap("Trigger");
		EngineHost.Frames(2);
		Rigidbody bullet = Object.FindObjectsOfType<Rigidbody>().Single(b => b.name == "Sphere(Clone)");
		Assert.True(bullet.velocity.x > 10f && Mathf.Abs(bullet.velocity.z) < 0.01f);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void HighlightingDemoControllersDriveTheirHighlighterAndTheDemoObjectsMove()
	{
		EngineHost.Reset();
		Highlighter flashing = null, spectrum = null, cs = null, occluder = null;
		Transform mover = null, spinner = null, flyer = null;
		EngineHost.Build(() =>
		{
			var flash = new GameObject("Flash").AddComponent<FlashingController>();
			flash.flashingDelay = 1;
			flashing = flash.gameObject.AddComponent<Highlighter>();
			var colours = new GameObject("Spectrum").AddComponent<SpectrumController>();
			colours.speed = 300 * 60;	// 300 steps a frame
			colours.seeThrough = false;
			spectrum = colours.gameObject.AddComponent<Highlighter>();
			cs = new GameObject("CS").AddComponent<CSHighlighterController>().gameObject.AddComponent<Highlighter>();
			occluder = new GameObject("Wall").AddComponent<HighlighterOccluder>().gameObject.AddComponent<Highlighter>();
			var move = Child<MovementController>(null, "Mover", new Vector3(1, 2, 3));
			move.moveX = true;
			move.amplitude = Vector3.one * 2;
			mover = move.transform;
			var turn = Child<RotationController>(null, "Spinner", Vector3.zero);
			turn.speedX = turn.speedZ = 0;
			turn.speedY = 90;
			spinner = turn.transform;
			flyer = Child<CameraFlyController>(null, "Flyer", Vector3.zero).transform;
			new GameObject("FPS").AddComponent<FPSCounter>();
		});
		EngineHost.Frame();
		Assert.True(flashing.SeeThrough && !flashing.Flashing);
		Assert.False(spectrum.SeeThrough);
		Assert.Equal(new Color(1, 0, 0, 1), spectrum.CurrentColor);
		EngineHost.Frame();
		Assert.Equal(new Color(210 / 255f, 1, 0, 1), spectrum.CurrentColor);
		Assert.True(cs.Flashing && occluder.Occluder);
		Assert.Equal(1f, cs.CurrentColor.r);	// red, flashing in alpha

		EngineHost.Key(KeyCode.W, true);
		EngineHost.Run(0.5f);
		EngineHost.Key(KeyCode.LeftShift, true);
		EngineHost.Run(0.5f);
		EngineHost.Key(KeyCode.W, false);
		EngineHost.Key(KeyCode.LeftShift, false);
		Assert.Equal(6f, flyer.position.z, 1);	// 4 units/s, then 8 with Shift
		EngineHost.Mouse(new Vector3(100, 100, 0));
		EngineHost.Key(KeyCode.Mouse1, true);
		EngineHost.Frame();
		EngineHost.Mouse(new Vector3(100 + Screen.width / 4f, 100, 0));
		EngineHost.Frame();
		EngineHost.Key(KeyCode.Mouse1, false);
		Assert.Equal(90f, flyer.eulerAngles.y, 1);	// a quarter of the screen is a quarter turn

		Assert.True(flashing.Flashing);
		float t = Time.time;
		Assert.Equal(1 + 2 * Mathf.Sin(1.2f * t), mover.position.x, 2);
		Assert.Equal(new Vector3(0, 2, 3), new Vector3(0, mover.position.y, mover.position.z));
		Assert.Equal(Mathf.Repeat(90 * t, 360), spinner.eulerAngles.y, 0);
		string fps = EngineHost.Drawn.Single(d => d.StartsWith("FPS: "));
		Assert.InRange(float.Parse(fps.Substring(5), System.Globalization.CultureInfo.InvariantCulture), 59f, 61f);
		Assert.Empty(EngineHost.Exceptions);
	}

	static double Area(TriangulationPoint a, TriangulationPoint b, TriangulationPoint c)
	{
		return ((b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X)) / 2;
	}

	static double Area(ITriangulatable shape)
	{
		Assert.All(shape.Triangles, t => Assert.True(Area(t.Points[0], t.Points[1], t.Points[2]) > 0));	// counter-clockwise, not flat
		return shape.Triangles.Sum(t => Area(t.Points[0], t.Points[1], t.Points[2]));
	}

	static bool InCircle(DelaunayTriangle t, TriangulationPoint d)
	{
		double[] m = t.Points.SelectMany(p => new[] { p.X - d.X, p.Y - d.Y, (p.X - d.X) * (p.X - d.X) + (p.Y - d.Y) * (p.Y - d.Y) }).ToArray();
		return m[0] * (m[4] * m[8] - m[5] * m[7]) - m[1] * (m[3] * m[8] - m[5] * m[6]) + m[2] * (m[3] * m[7] - m[4] * m[6]) > 1e-9;
	}

	static PolygonPoint[] Ring(params double[] xy)
	{
		return Enumerable.Range(0, xy.Length / 2).Select(i => new PolygonPoint(xy[2 * i], xy[2 * i + 1])).ToArray();
	}

	[Fact]
	public void Poly2TriCoversPolygonsPointSetsAndKeepsConstraintEdges()
	{
		// A concave L (area 3) clockwise, and a 4 x 4 square with a 1 x 1 hole.
		var l = new Polygon(Ring(0, 0, 0, 2, 1, 2, 1, 1, 2, 1, 2, 0));
		var framed = new Polygon(Ring(0, 0, 4, 0, 4, 4, 0, 4));
		framed.AddHole(new Polygon(Ring(1, 1, 2, 1, 2, 2, 1, 2)));
		var set = new PolygonSet();
		set.Polygons.AddRange(new[] { l, framed });
		P2T.Triangulate(set);
		Assert.Equal(4, l.Triangles.Count);
		Assert.Equal(3, Area(l), 9);
		Assert.Equal(15, Area(framed), 9);
		Assert.DoesNotContain(framed.Triangles, t => framed.Contains(t.Points.Average(p => p.X), t.Points.Average(p => p.Y)) == false);
		P2T.Triangulate(l);	// again: the old triangles make way
		Assert.Equal(4, l.Triangles.Count);

		// Loose points fill their hull (a 2 x 2 square) with Delaunay triangles: no point inside a circumcircle.
		var points = new PointSet(new[] { new TriangulationPoint(0, 0), new TriangulationPoint(2, 0), new TriangulationPoint(2, 2), new TriangulationPoint(0, 2), new TriangulationPoint(0.5, 1.2) });
		P2T.Triangulate(points);
		Assert.Equal(4, points.Triangles.Count);
		Assert.Equal(4, Area(points), 9);
		Assert.DoesNotContain(points.Triangles, t => points.Points.Any(d => InCircle(t, d)));

		// The short diagonal is Delaunay; the constraint forces the long one.
		var kite = new[] { new TriangulationPoint(0, 0), new TriangulationPoint(2, -0.2), new TriangulationPoint(4, 0), new TriangulationPoint(2, 1.2) };
		var free = new PointSet(kite);
		P2T.Triangulate(free);
		var tied = new ConstrainedPointSet(kite, new[] { 0, 2 });
		P2T.Triangulate(tied);
		System.Func<ITriangulatable, bool> hasLong = s => s.Triangles.Any(t => t.Points.Contains(kite[0]) && t.Points.Contains(kite[2]));
		Assert.False(hasLong(free));
		Assert.True(hasLong(tied));
		Assert.Equal(Area(free), Area(tied), 9);
		var two = new PointSet(kite.Take(2));
		P2T.Triangulate(two);
		Assert.Empty(two.Triangles);
	}
}
