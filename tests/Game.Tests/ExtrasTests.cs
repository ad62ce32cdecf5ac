/*
 * Exercises the VR round, the NewtonVR examples, the highlighting demo, Poly2Tri triangulation and
 * the small scene helper scripts. Each case builds objects through the EngineHost world, advances
 * frames or seconds, and checks the outcome. Every case ends by requiring that no component threw.
 * The VR tests go through the game manager's scene loading, so VRCity, VRStreets and VRintro are
 * first registered as build lambdas. The tests then wait with RunUntil and a time limit for the
 * spawned Person or the scene change, rather than counting frames.
 */
using System.Linq;
using HighlightingSystem;
using NewtonVR;
using Poly2Tri;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ExtrasTests
{
	/// <summary>
	/// The object is parented first and positioned second, so at is a world position; a null parent
	/// leaves the object at the root.
	/// </summary>
	static T Child<T>(Transform parent, string name, Vector3 at = default) where T : Component
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = at;
		return go.AddComponent<T>();
	}

	static Material Mat() { return new Material((Shader)null); }

	// A G-man as the level spawns him: seated in a building, with a ragdoll to copy and a touch trigger.
	static GameObject Gman()
	{
		// Built the way the level spawns him: InCar is present but off, and the sphere collider is
		// a trigger that the hand's touch can enter.
		var go = new GameObject("Gman", typeof(InCar), typeof(Walker), typeof(InBuilding), typeof(CharacterController), typeof(SphereCollider));
		go.GetComponent<InCar>().enabled = false;
		go.GetComponent<SphereCollider>().isTrigger = true;
		Child<Animator>(go.transform, "Model");
		Child<MeshRenderer>(go.transform, "FaceDecal").sharedMaterial = Mat();
		Child<PersonCollider>(go.transform, "Touch");
		var bones = new GameObject("Bones");
		bones.transform.parent = go.transform;
		// The Bones object, with a Hips_jnt collider and Rigidbody, is what MainBones points at.
		Child<BoxCollider>(bones.transform, "Hips_jnt").gameObject.AddComponent<Rigidbody>();
		var person = go.AddComponent<Person>();
		person.IsGMan = true;
		person.MainBones = bones;
		return go;
	}

	// The VR city: Engine (VR) with its streets as a sub-level, the player's rig with one hand, the VR score board.
	static void VRLevel()
	{
		TestLevel.NewPrefs();
		EngineHost.Build(() =>
		{
			// These prefabs are made available before the scene loads, so the level code can spawn
			// the score tag, the feet body and the G-man by their resource names.
			TestLevel.Bare("Vehicle_GlobalControl", "Destruct_GameManager", "Blood/BloodyHit", "BeamupEffects", "CapturedEffect");
			EngineHost.Prefab(new GameObject("ScoreTagLarge", typeof(GUIText), typeof(ObjectLabel)), "ScoreTagLarge");
			EngineHost.Prefab(new GameObject("FeetCollider", typeof(BoxCollider), typeof(Rigidbody)), "FeetCollider");
			EngineHost.Prefab(Gman(), "People/Gman");
		});
		EngineHost.Scene("VRCity", () =>
		{
			var engine = new GameObject("Engine").AddComponent<Engine>();
			engine.GameType = GameType.VR;
			engine.NoBuildingGeneration = engine.NoVehiclesAdded = true;
			// InBuilding and GmenBuilding are both set to 1, and building and vehicle generation
			// are turned off, so the only person in the level comes from the G-man prefab.
			engine.InBuilding = engine.GmenBuilding = 1;
			engine.VRMusic = Child<AudioSource>(engine.transform, "VRMusic").gameObject;
			engine.GmenSuckInSpot = Child<Transform>(engine.transform, "Ship", new Vector3(10, 40, 0));
			// RandomLevel loads VRStreets as a sub-level; that scene holds the office desk, a
			// loose cube and a ground plane.
			engine.gameObject.AddComponent<RandomLevel>().SubLevels.Add("VRStreets");
			new GameObject("UISounds").AddComponent<UISounds>();
			var score = new GameObject("VRScore").AddComponent<VRScore>();
			Transform board = score.transform;
			(score.TimeDisplay, score.ScoreDisplay) = (Child<Text>(board, "Time"), Child<Text>(board, "Score"));
			(score.BeamSound, score.EndgameSound) = (Child<AudioSource>(board, "Beam"), Child<AudioSource>(board, "End"));
			// The end sound gets a 5-second clip, long enough to still be playing a frame after
			// the round ends.
			score.EndgameSound.clip = Scenes.Clip("Endgame", 5f);
			score.SpaceCraft = Child<Transform>(board, "SpaceCraft", new Vector3(0, 50, 0)).gameObject;
			var player = new GameObject("NVRPlayer").AddComponent<NVRPlayer>();
			Child<MaxVREyeCamera>(player.transform, "Eye", new Vector3(0, 2, 0));
			var hand = Child<NVRHand>(player.transform, "Hand", new Vector3(0, 1, 0));
			hand.gameObject.AddComponent<MaxVR_Hand>();
			hand.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			Child<SphereCollider>(hand.transform, "Palm", new Vector3(0, 1, 0)).isTrigger = true;
			Child<VRMonsterFeet>(player.transform, "Feet");
			// The fade image starts clear, and VRFadeIn drives its alpha.
			Image fade = Child<Image>(player.transform, "Fade");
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
		// The scene loads through the game manager's coroutine. RunUntil then steps frames for up
		// to 5 seconds until a Person exists, returning false on timeout. One more frame lets the
		// new objects start.
		Maximum_GameManager manager = Maximum_GameManager.Instance;
		manager.StartCoroutine(manager.LoadScene("VRCity"));
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<Person>() != null, 5f));
		EngineHost.Frame();
	}

	[Fact]
	public void VRLevelMakesBodiesGrabbableAndAHeldHandBeamsUpAGmanWhichEndsTheRoundOnce()
	{
		VRLevel();
		Assert.Equal(SelectedMode.GmanElimination, Maximum_GameManager.Instance.CurrentMode);
		// VR mode sets gravity to −22.
		Assert.Equal(-22f, Physics.gravity.y);
		// Loose bodies in the level gain an NVRInteractableItem, so the hand can hold them.
		Assert.True(GameObject.Find("Cube").GetComponent<NVRInteractableItem>().CanAttach);
		Person gman = Object.FindObjectOfType<Person>();
		Assert.Equal("0 / 1 GMEN", GameObject.Find("VRScore/Score").GetComponent<Text>().text);
		Assert.Equal("01:59", GameObject.Find("VRScore/Time").GetComponent<Text>().text);
		Assert.True(Engine.Instance.VRMusic.activeSelf);	// the round goes on

		// A touch without the hold button does nothing; with it he dies into the hand and is beamed up.
		Transform hand = GameObject.Find("NVRPlayer/Hand").transform;
		// The hand is placed one unit below the G-man with the grip released; a touch alone must
		// not kill him.
		hand.position = gman.transform.position + Vector3.down;
		EngineHost.Run(0.2f);
		Assert.False(gman.dead);
		// The grip is pressed while the hand is away, so the kill comes from the hand entering
		// with the button already held.
		hand.position += Vector3.right * 5;
		EngineHost.Run(0.2f);
		EngineHost.Button("Grip", true);
		hand.position -= Vector3.right * 5;
		EngineHost.Run(0.2f);
		Assert.True(gman.dead);
		Assert.Equal(1, GameSettings.Instance.statKills);
		// The hand is left holding the dead body.
		Assert.True(hand.GetComponent<NVRHand>().IsInteracting);
		EngineHost.Button("Grip", false);
		// Releasing the grip starts the beam-up. gman == null waits on Unity's destroyed check
		// rather than on a C# null.
		Assert.True(EngineHost.RunUntil(() => gman == null, 3f));
		Assert.Equal(1, VRScore.Instance.GmenCaptured);
		Assert.False(Engine.Instance.VRMusic.activeSelf);
		EngineHost.Frame();
		Assert.True(GameObject.Find("VRScore/End").GetComponent<AudioSource>().isPlaying);
		// A single SteamVR_LoadLevel is created to leave for VRintro, and the space craft has
		// started moving down from 50.
		Assert.Single(Object.FindObjectsOfType<SteamVR_LoadLevel>());
		Assert.True(GameObject.Find("VRScore/SpaceCraft").transform.position.y < 50f);
		Assert.True(EngineHost.RunUntil(() => EngineHost.ActiveScene == "VRintro", 5f));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void VRFeetFollowTheFadeMovesThePlayerInTheDarkAndTimeUpEndsTheRound()
	{
		VRLevel();
		// The FeetCollider clone is the physical body that follows the Feet transform.
		Transform feet = GameObject.Find("NVRPlayer/Feet").transform, body = GameObject.Find("FeetCollider(Clone)").transform;
		feet.position = new Vector3(2, 1, 0);
		feet.rotation = Quaternion.Euler(0, 60, 0);
		EngineHost.Run(0.2f);
		Assert.True(Vector3.Distance(feet.position, body.position) < 0.05f);
		Assert.True(Quaternion.Angle(feet.rotation, body.rotation) < 2f);
		feet.rotation = Quaternion.Euler(0, -75, 0);	// a turn, then the feet stand still: the body stays on them
		EngineHost.Run(0.5f);
		// For ten frames after the feet stop, the body stays within 1 degree of them, so it
		// settles on them rather than swinging past.
		for (int frame = 0; frame < 10; frame++, EngineHost.Frame())
			Assert.True(Quaternion.Angle(feet.rotation, body.rotation) < 1f);

		// NewPosition and the fading flags are static, so the test sets them directly.
		VRFadeIn.NewPosition = new Vector3(30, 0, 0);
		VRFadeIn.FadingIn = true;
		Image fade = GameObject.Find("NVRPlayer/Fade").GetComponent<Image>();
		EngineHost.Frames(5);
		// After five frames the fade is half way, and the player has not moved yet.
		Assert.Equal(0.5f, fade.color.a, 3);
		Assert.Equal(Vector3.zero, NVRPlayer.Instance.transform.position);
		EngineHost.Frames(5);
		// By the tenth frame the screen is fully dark, and the player has been moved to
		// NewPosition.
		Assert.Equal(VRFadeIn.NewPosition, NVRPlayer.Instance.transform.position);
		Assert.True(EngineHost.RunUntil(() => !VRFadeIn.FadingOut, 0.25f));
		Assert.True(fade.color.a < 0.001f);

		Text time = GameObject.Find("VRScore/Time").GetComponent<Text>();
		// The test allows up to 120 seconds of frames for the clock to run out from 01:59.
		Assert.True(EngineHost.RunUntil(() => time.text == "00:00", 120f));
		EngineHost.Run(1f);
		Assert.Single(Object.FindObjectsOfType<SteamVR_LoadLevel>());
		Assert.False(Engine.Instance.VRMusic.activeSelf);
		Assert.True(EngineHost.RunUntil(() => EngineHost.ActiveScene == "VRintro", 5f));
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// Start is at the origin and End at x 2, both at the root. A knob at x reads as x / 2 along
	/// that line, clamped, so 1 gives 0.5 and −1 gives 0.
	/// </summary>
	static NVRSlider Slider(float at)
	{
		var slider = new GameObject("Knob").AddComponent<NVRSlider>();
		slider.StartPoint = Child<Transform>(null, "Start");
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
		Transform toggle = null, knob = null, spinner = null, cap = null, gun = null;
		EngineHost.Build(() =>
		{
			var blend = new GameObject("Blend", typeof(MeshRenderer)).AddComponent<NewtonVR.Example.NVRExampleColorSlider>();
			blend.From = Color.black;
			blend.To = Color.white;
			blend.Slider = colourKnob = Slider(1);
			(colour = blend.Result = blend.GetComponent<Renderer>()).sharedMaterial = Mat();
			var mix = new GameObject("Mix", typeof(MeshRenderer)).AddComponent<NewtonVR.Example.NVRExampleRGBResult>();
			(mix.SliderRed, mix.SliderGreen, mix.SliderBlue) = (Slider(2), Slider(1), Slider(-1));
			(rgb = mix.Result = mix.GetComponent<Renderer>()).sharedMaterial = Mat();
			var lamp = new GameObject("Lamp", typeof(Light)).AddComponent<NewtonVR.Example.NVRExampleSwitchResult>();
			toggle = (lamp.Switch = new GameObject("Switch").AddComponent<NVRSwitch>()).transform;
			knob = (new GameObject("Degrees", typeof(TextMesh)).AddComponent<NewtonVR.Example.NVRExampleDegreeResult>().Knob = new GameObject("Dial").AddComponent<NVRInteractableItem>()).transform;
			spinner = (new GameObject("Letter", typeof(TextMesh)).AddComponent<NewtonVR.Example.NVRExampleLetterResult>().LetterSpinner = new GameObject("Spinner").AddComponent<NVRLetterSpinner>()).transform;

			var button = new GameObject("Button").AddComponent<NVRButton>();
			cap = button.Cap = Child<Transform>(button.transform, "Cap");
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
			Transform hand = Child<NVRHand>(null, "Hand", new Vector3(10, 1, 0)).transform;
			hand.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			Child<SphereCollider>(hand, "Palm", hand.position).isTrigger = true;
		});
		EngineHost.Frame();
		// Worked: the knob at 1 of 2 gives 0.5 between black and white, a mid grey. The RGB knobs
		// at 2, 1 and −1 give 1, 0.5 and 0.
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), colour.material.color);
		Assert.Equal(new Color(1, 0.5f, 0, 1), rgb.material.color);
		colourKnob.transform.position = new Vector3(2, 0, 0);
		toggle.localRotation = Quaternion.Euler(30, 0, 0);
		// 123.7 degrees reads as 123, and two 26ths of a turn reads as the third letter, C.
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
			// Depths 0.05, 0.1, 0 and 0.1, three frames each: the first is too shallow, the second
			// spawns a copy, 0 releases the button, and the last spawns again.
			cap.localPosition = Vector3.down * depth;
			EngineHost.Frames(3);
		}
		Transform[] toys = Object.FindObjectsOfType<Transform>().Where(t => t.name == "Toy(Clone)").ToArray();
		Assert.Equal(2, toys.Length);
		// Copies appear at the Spot child, 3 units above the spawner.
		Assert.Equal(new Vector3(0, 3, 0), toys[1].position);

		// The hand takes the gun with its hold button and fires it with the use button.
		EngineHost.Button("Grip", true);
		EngineHost.Frames(2);
		// The hand sits on the gun, so the held grip picks it up, and a Trigger tap fires a shell
		// from the muzzle.
		EngineHost.Tap("Trigger");
		EngineHost.Frames(2);
		Rigidbody bullet = Object.FindObjectsOfType<Rigidbody>().Single(b => b.name == "Sphere(Clone)");
		// The gun is yawed 90 degrees, so its forward axis is +x: the shell moves fast along x and
		// barely at all along z.
		Assert.True(bullet.velocity.x > 10f && Mathf.Abs(bullet.velocity.z) < 0.01f);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void HighlightingDemoControllersDriveTheirHighlighterAndTheDemoObjectsMove()
	{
		EngineHost.Reset();
		Highlighter flashing = null, spectrum = null, cs = null;
		Transform mover = null, spinner = null, flyer = null;
		EngineHost.Build(() =>
		{
			flashing = new GameObject("Flash").AddComponent<Highlighter>();
			// With a flashing delay of 1, the highlighter is see-through but not yet flashing on
			// the first frame, and it is flashing after the second of movement below.
			flashing.gameObject.AddComponent<FlashingController>().flashingDelay = 1;
			spectrum = new GameObject("Spectrum").AddComponent<Highlighter>();
			var colours = spectrum.gameObject.AddComponent<SpectrumController>();
			colours.speed = 300 * 60;	// 300 steps a frame
			colours.seeThrough = false;
			cs = new GameObject("CS").AddComponent<CSHighlighterController>().gameObject.AddComponent<Highlighter>();
			new GameObject("Wall").AddComponent<HighlighterOccluder>();
			var move = Child<MovementController>(null, "Mover", new Vector3(1, 2, 3));
			move.moveX = true;
			move.amplitude = Vector3.one * 2;
			mover = move.transform;
			var turn = Child<RotationController>(null, "Spinner");
			turn.speedX = turn.speedZ = 0;
			turn.speedY = 90;
			spinner = turn.transform;
			flyer = Child<CameraFlyController>(null, "Flyer").transform;
			new GameObject("FPS").AddComponent<FPSCounter>();
		});
		EngineHost.Frame();
		Assert.True(flashing.SeeThrough && !flashing.Flashing);
		Assert.False(spectrum.SeeThrough);
		Assert.Equal(new Color(1, 0, 0, 1), spectrum.CurrentColor);
		EngineHost.Frame();
		// Worked: starting from red, 300 steps first raise green from 0 to 255, then spend the
		// remaining 45 lowering red to 210.
		Assert.Equal(new Color(210 / 255f, 1, 0, 1), spectrum.CurrentColor);
		Assert.True(cs.Flashing && GameObject.Find("Wall").GetComponent<Highlighter>().Occluder);
		Assert.Equal(1f, cs.CurrentColor.r);	// red, flashing in alpha

		// W held for 0.5 s at 4 units/s gives 2, then 0.5 s at 8 units/s with Shift gives 4 more,
		// 6 in all. ResetInputAxes then clears the held keys.
		EngineHost.Key(KeyCode.W, true);
		EngineHost.Run(0.5f);
		EngineHost.Key(KeyCode.LeftShift, true);
		EngineHost.Run(0.5f);
		Input.ResetInputAxes();
		Assert.Equal(6f, flyer.position.z, 1);	// 4 units/s, then 8 with Shift
		EngineHost.Mouse(new Vector3(100, 100, 0));
		EngineHost.Key(KeyCode.Mouse1, true);
		EngineHost.Frame();
		// The mouse moves a quarter of the screen width while the right button is held.
		EngineHost.Mouse(new Vector3(100 + Screen.width / 4f, 100, 0));
		EngineHost.Frame();
		Assert.Equal(90f, flyer.eulerAngles.y, 1);	// a quarter of the screen is a quarter turn

		Assert.True(flashing.Flashing);
		float t = Time.time;
		// Worked: the mover starts at x 1 and swings with amplitude 2 at 1.2 radians a second. The
		// spinner turns 90 degrees a second, wrapped to 0–360.
		Assert.Equal(1 + 2 * Mathf.Sin(1.2f * t), mover.position.x, 2);
		Assert.Equal(Mathf.Repeat(90 * t, 360), spinner.eulerAngles.y, 0);
		// FPSCounter draws a line starting with "FPS: ", and the host's frame rate should read
		// about 60.
		string fps = EngineHost.Drawn.Single(d => d.StartsWith("FPS: "));
		Assert.InRange(float.Parse(fps.Substring(5), System.Globalization.CultureInfo.InvariantCulture), 59f, 61f);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Total area of the triangles, each counter-clockwise and not flat.
	static double Area(ITriangulatable shape)
	{
		// Computes each triangle's signed area as half the cross product of ab and ac. Every
		// triangle must come out positive, so a clockwise or flat one fails the test.
		return shape.Triangles.Sum(t =>
		{
			TriangulationPoint a = t.Points[0], b = t.Points[1], c = t.Points[2];
			double area = ((b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X)) / 2;
			Assert.True(area > 0);
			return area;
		});
	}

	static bool InCircle(DelaunayTriangle t, TriangulationPoint d)
	{
		// Builds rows of (dx, dy, dx² + dy²) for each corner relative to d. The 3 × 3 determinant
		// is positive when d lies strictly inside the circumcircle of a counter-clockwise
		// triangle. The 1e-9 margin lets a point lying on a shared circle pass.
		double[] m = t.Points.SelectMany(p => new[] { p.X - d.X, p.Y - d.Y, (p.X - d.X) * (p.X - d.X) + (p.Y - d.Y) * (p.Y - d.Y) }).ToArray();
		return m[0] * (m[4] * m[8] - m[5] * m[7]) - m[1] * (m[3] * m[8] - m[5] * m[6]) + m[2] * (m[3] * m[7] - m[4] * m[6]) > 1e-9;
	}

	static PolygonPoint[] Ring(params double[] xy)
	{
		// Reads the flat list as x, y pairs, so Ring(0, 0, 0, 2) gives (0, 0) and (0, 2).
		return Enumerable.Range(0, xy.Length / 2).Select(i => new PolygonPoint(xy[2 * i], xy[2 * i + 1])).ToArray();
	}

	[Fact]
	public void Poly2TriCoversPolygonsPointSetsAndKeepsConstraintEdges()
	{
		// A concave L (area 3) clockwise.
		var l = new Polygon(Ring(0, 0, 0, 2, 1, 2, 1, 1, 2, 1, 2, 0));
		var set = new PolygonSet();
		set.Polygons.Add(l);
		P2T.Triangulate(set);
		// A simple polygon with 6 vertices splits into 6 − 2 = 4 triangles. Their areas must add
		// up to the L's 3, even though the ring was given clockwise.
		Assert.Equal(4, l.Triangles.Count);
		Assert.Equal(3, Area(l), 9);

		// Loose points fill their hull (a 2 x 2 square) with Delaunay triangles: no point inside a circumcircle.
		var points = new PointSet(new[] { new TriangulationPoint(0, 0), new TriangulationPoint(2, 0), new TriangulationPoint(2, 2), new TriangulationPoint(0, 2), new TriangulationPoint(0.5, 1.2) });
		P2T.Triangulate(points);
		// Worked: 5 points with 4 on the hull give 2 × 5 − 4 − 2 = 4 triangles, covering the 2 × 2
		// square's area of 4.
		Assert.Equal(4, points.Triangles.Count);
		Assert.Equal(4, Area(points), 9);
		Assert.DoesNotContain(points.Triangles, t => points.Points.Any(d => InCircle(t, d)));

		// The short diagonal is Delaunay; the constraint forces the long one.
		var kite = new[] { new TriangulationPoint(0, 0), new TriangulationPoint(2, -0.2), new TriangulationPoint(4, 0), new TriangulationPoint(2, 1.2) };
		// The short diagonal, from (2, −0.2) to (2, 1.2), is 1.4 long, against 4 for (0, 0)–(4,
		// 0); the free triangulation picks the short one.
		var free = new PointSet(kite);
		P2T.Triangulate(free);
		// The constraint is given as a pair of indices into the points, here 0 and 2, which is the
		// long diagonal.
		var tied = new ConstrainedPointSet(kite, new[] { 0, 2 });
		P2T.Triangulate(tied);
		System.Func<ITriangulatable, bool> hasLong = s => s.Triangles.Any(t => t.Points.Contains(kite[0]) && t.Points.Contains(kite[2]));
		Assert.False(hasLong(free));
		Assert.True(hasLong(tied));
		// Both triangulations cover the same quadrilateral, so their areas match.
		Assert.Equal(Area(free), Area(tied), 9);
		var two = new PointSet(kite.Take(2));
		// Two points make no triangle, and triangulating them gives an empty list rather than an
		// error.
		P2T.Triangulate(two);
		Assert.Empty(two.Triangles);
	}

	/// <summary>
	/// Counts OnMouseDown calls, so the test can see how many clicks TouchToMouse produced from
	/// touches.
	/// </summary>
	class Clicks : MonoBehaviour { public int Count; void OnMouseDown() { Count++; } }

	[Fact]
	public void SceneHelpersDoTheirPart()
	{
		EngineHost.Reset();
		// Next is registered as a scene that the loader can switch to.
		EngineHost.Scene("Next", () => new GameObject("Next"));
		GameObject loader = null, hairA = null, hairB = null, icon = null, earth = null;
		CryVFX cry = null;
		Text source = null, target = null;
		Rigidbody ghost = null, solid = null;
		Material face = Mat();
		Renderer skin = null, river = null;
		RandomCharacter guy = null;
		EngineHost.Build(() =>
		{
			loader = new GameObject("Loader");
			loader.SetActive(false);
			// The loader starts inactive; its scene load should happen only when it is activated
			// at the end of the test.
			loader.AddComponent<LoadSceneOnActivate>().LevelName = "Next";
			Child<SpawnPrefab>(null, "Spawn", new Vector3(1, 2, 3)).SpawnOnAwake = EngineHost.Prefab(new GameObject("Crate"));
			var pick = new GameObject("Pick").AddComponent<RandomActivate>();
			pick.objects = new[] { hairA = new GameObject("A"), hairB = new GameObject("B") };
			hairA.SetActive(false);
			hairB.SetActive(false);
			// An empty object list must not make RandomActivate throw.
			new GameObject("None").AddComponent<RandomActivate>().objects = new GameObject[0];
			source = new GameObject("Source").AddComponent<Text>();
			source.text = "42";
			target = new GameObject("Target").AddComponent<Text>();
			var clone = source.gameObject.AddComponent<TextClone>();
			clone.sourceText = source;
			clone.targetText = target;
			guy = new GameObject("Guy").AddComponent<RandomCharacter>();
			skin = guy.CharacterMesh = guy.gameObject.AddComponent<SkinnedMeshRenderer>();
			skin.sharedMaterial = Mat();
			guy.FaceDecal = Child<MeshRenderer>(guy.transform, "Face");
			guy.HairMeshes = new GameObject[0];
			guy.SkinColours = new[] { Color.green };
			// Empty colour lists must be accepted; only the skin has a choice, and that choice is
			// green.
			guy.HairColours = guy.TopColours = guy.BottomColours = guy.ShoeColours = new Color[0];
			guy.Faces = new[] { face };
			new GameObject("Nvidia").AddComponent<UseGraphics>();

			var floor = GameObject.CreatePrimitive(PrimitiveType.Cube);
			floor.transform.localScale = new Vector3(10, 1, 10);
			solid = GameObject.CreatePrimitive(PrimitiveType.Sphere).AddComponent<Rigidbody>();
			solid.transform.position = new Vector3(-2, 2, 0);
			ghost = GameObject.CreatePrimitive(PrimitiveType.Sphere).AddComponent<Rigidbody>();
			ghost.transform.position = new Vector3(2, 2, 0);
			// The ghost ignores the floor from the start and falls through it, while the solid
			// sphere lands on it.
			ghost.gameObject.AddComponent<IgnoreCollision>().IgnoreAtStart = new System.Collections.Generic.List<Collider> { floor.GetComponent<Collider>() };

			var eye = Child<Camera>(null, "Eye", new Vector3(20, 0, -10));
			eye.tag = "MainCamera";
			eye.gameObject.AddComponent<TouchToMouse>();
			// The camera at (20, 0, −10) looks along +z at this cube, so the screen centre lands
			// on it.
			GameObject.CreatePrimitive(PrimitiveType.Cube).AddComponent<Clicks>().transform.position = new Vector3(20, 0, 0);
			cry = Child<CryVFX>(null, "Cry", new Vector3(20, 0, -5));
			cry.frames = new[] { Child<Transform>(cry.transform, "F0").gameObject, Child<Transform>(cry.transform, "F1").gameObject };
			river = GameObject.CreatePrimitive(PrimitiveType.Quad).GetComponent<Renderer>();
			river.sharedMaterials = new[] { Mat(), Mat() };
			var scroll = river.gameObject.AddComponent<ScrollingUVs>();
			scroll.materialIndex = 1;
			scroll.uvAnimationRate = new Vector2(0, 0.5f);
			earth = new GameObject("Earth", typeof(EarthMove));
			var car = Child<Transform>(null, "Car", new Vector3(5, 1, 5));
			car.rotation = Quaternion.Euler(10, 30, 0);
			icon = Child<MinimapIconUp>(car, "Icon").gameObject;
		});
		// TextClone has already copied "42", and RandomCharacter has already applied the skin and
		// face, during the build and before any frame.
		Assert.Equal("42", target.text);
		Assert.Equal(new Color(0, 1, 0, 1), skin.material.GetColor("_Skin"));
		Assert.Same(face, guy.FaceDecal.sharedMaterial);
		EngineHost.Frame();
		Assert.Equal(new Vector3(1, 2, 3), GameObject.Find("Crate(Clone)").transform.position);
		Assert.True(hairA.activeSelf ^ hairB.activeSelf);
		source.text = "43";
		// The frames after this run one, one, then two, so Earth moves on four frames.
		EarthMove.Instance.StartMove = true;
		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		EngineHost.Mouse(centre);
		EngineHost.Touches(new Touch { phase = TouchPhase.Began, position = centre });
		EngineHost.Frame();
		EngineHost.Touches(new Touch { phase = TouchPhase.Stationary, position = centre });
		EngineHost.Frame();
		EngineHost.Touches(new Touch { phase = TouchPhase.Began });	// off the button, with the mouse still on it
		EngineHost.Frames(2);
		EngineHost.Touches();
		// Only the touch that began at the centre counts. The stationary touch and the off-button
		// touch add nothing, even though the mouse stays on the cube.
		Assert.Equal(1, Object.FindObjectOfType<Clicks>().Count);
		Assert.Equal("43", target.text);
		Assert.Equal(1.2f * 4, earth.transform.position.x, 3);	// 1.2 a frame
		Assert.True(Quaternion.Angle(Quaternion.Euler(90, 30, 0), icon.transform.rotation) < 0.01f);	// flat, the car's yaw only
		// The icon keeps the car's x and z and sits at height 20.
		Assert.True(new Vector3(5, 20, 5) == icon.transform.position);

		bool first = cry.frames[0].activeSelf;
		Assert.True(first ^ cry.frames[1].activeSelf);
		// After 0.25 s the active frame has swapped, and the cry has turned to 90 degrees about y.
		EngineHost.Run(0.25f);
		Assert.Equal(!first, cry.frames[0].activeSelf);
		Assert.Equal(90f, cry.transform.localEulerAngles.y, 3);
		EngineHost.Run(1f);
		Assert.True(ghost.position.y < 0f);
		// A sphere of radius 0.5 resting on the floor's top at 0.5 keeps its centre at 1.
		Assert.True(solid.position.y > 0.9f);
		// Only material 1 scrolls, by 0.5 a second in v; material 0 keeps a zero offset.
		Assert.Equal(Time.time * 0.5f, river.materials[1].GetTextureOffset("_MainTex").y, 2);
		Assert.Equal(Vector2.zero, river.materials[0].GetTextureOffset("_MainTex"));
		// Activating the loader switches to Next within one frame.
		loader.SetActive(true);
		EngineHost.Frame();
		Assert.Equal("Next", EngineHost.ActiveScene);
		Assert.Empty(EngineHost.Exceptions);
	}
}
