/*
 * Makes a scene object into a selectable, player-controllable entity. Awake and Start prepare it:
 * they clone materials, create a hidden name tag, attach a highlighter, spawn an optional driver
 * and can drop it onto the ground. OnFollow and OnEndFollow switch it in and out of player
 * control, both through SetFollowScripts. Update runs the per-frame work: hover highlight, culling
 * registration, camera switching, health drain and the FX thresholds. When health reaches zero,
 * Update calls Explode, which runs Die and then breaks the object apart. The callbacks OnDeath,
 * OnExit, OnFollowFunc and OnEndFollowFunc let other components hook into these steps.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.Vehicles.Car;
using DestroyIt;
using HighlightingSystem;

public class Entity : MonoBehaviour
{
	/// <summary>
	/// Callback signatures; the fields near the end of the member list hold the actual hooks, and
	/// each hook is only invoked when non-null.
	/// </summary>
	public delegate void OnDeathDelegate();
	public delegate void OnExitDelegate();
	public delegate void OnFollowDelegate();
	public delegate void OnEndFollowDelegate();

	public Sprite Icon;
	public bool Dead = false;
	/// <summary>
	/// PopUp changes behaviour in several places: OnFollow refills health, and Die refills health
	/// instead of marking the entity Dead.
	/// </summary>
	public InstructionType InstructionType = InstructionType.Normal;
	public bool PositionOnGround;
	public float PositionOnGroundHeight;
	public bool Hit;
	public GameObject MinimapIcon;
	public MonoBehaviour EnableOnFollow;
	public List<MonoBehaviour> EnableOnFollowList = new List<MonoBehaviour>();
	public List<MonoBehaviour> DisableOnFollowList = new List<MonoBehaviour>();
	public List<GameObject> ActiveOnFollow = new List<GameObject>();
	public List<GameObject> DeactiveOnFollow = new List<GameObject>();
	public List<MonoBehaviour> DisableOnFirstPerson = new List<MonoBehaviour>();
	public List<Renderer> DisableMeshesOnFirstPerson = new List<Renderer>();
	public List<GameObject> DeactiveOnDeath = new List<GameObject>();
	public List<GameObject> ActiveOnDeath = new List<GameObject>();
	public List<GameObject> DetachOnDeath = new List<GameObject>();
	public List<GameObject> DeparentOnDeath = new List<GameObject>();
	public float NewMassOnDeath = 0f;
	public bool TurnOffSoundsOnUnFollow = false;
	public bool IgnoreDieZone;
	public bool ExplodeOnJointBreak;
	public Joint BreakableJoint;
	public bool IgnoreCulling = false;
	public Transform FirstPersonCameraPosition;
	public bool FirstPersonModeOn;
	public bool OnlyHighlightOnHover = false;
	public bool DestroyOnTouch = false;

	public float DeformMultiply = 1f;
	public float DamageStrength = 0.25f;
	public bool IsScary = true;
	public float CameraFollowDist = 10f;
	public float TimeHumanMultiply = 1f;
	public Transform GuyPosition;
	public GameObject GuyPrefab;

	public float MinNonPlayerDestroyVelocity;

	public string Name;
	public string TutorialMessage;
	public string TutorialMessageGamepad;
	public bool AutoFirstPerson;
	public bool HasCrosshair = false;
	public GameObject HighlightedObject;
	public float SetAudioMinDistance = 0f;
	public float SetAudioMinDistanceFollowing = 0f;
	public bool NoShootingAt = false;
	public bool NoFollowBehind = false;
	public bool FollowBehindRotation = true;
	public bool AllowInCarExplosionDeaths = true;
	public bool DestroysRoads = false;
	public bool NoGravGunPickup = false;

	public Transform CameraFocus;

	/// <summary>
	/// Hidden until Hover is called; Update hides it again once MouseOverTime has passed.
	/// </summary>
	internal GameObject NameTag;
	internal double MouseOverTime;
	internal Highlighter Highlighter;
	internal LayerMask OldLayer;
	bool healthReduction = false;
	HealthBar healthBar;
	public GameObject damageFX;
	public GameObject criticalFX;
	public GameObject destroyedFX;
	public GameObject overrideEffect;
	bool hasBeenOverriden;

	public bool IsBike;
	WheelCollider[] Wheels;
	AudioSource OnFollowAudioSource;

	public bool Grabbed;
	public float recentlyThrownTimer = 0;

	/// <summary>
	/// Drained by healthReductionRate per second while followed. For example, at 0.3 it takes about
	/// 333 seconds to go from 100 to 0, after which Update calls Explode.
	/// </summary>
	public float health = 100;
	public float maxHealth = 100;
	public float healthReductionRate = 0.3f;

	public bool DontExplodeOnExit;
	public bool HasGman;
	public bool KeepParent = false;
	public bool AutoSleep = true;

	public string SteamAchievementOnUse;

	public OnDeathDelegate OnDeath;
	public OnExitDelegate OnExit;
	public OnFollowDelegate OnFollowFunc;
	public OnEndFollowDelegate OnEndFollowFunc;

	internal Rigidbody body;
	bool CanExplode;
	bool MouseOver;
	bool SetupSound;
	/// <summary>
	/// Set from Time.time in Die; Update uses it to remove the entity from play four seconds after
	/// death.
	/// </summary>
	double DieTime;
	bool GamepadSwitchCamera;
	bool GamepadSwitchCameraDown;

	/// <summary>
	/// Static and shared by every Entity; when false, Awake skips all of its setup.
	/// </summary>
	public static bool runAwake = true;
	
	public void Awake() {
		if (!runAwake) {
			return;
		}
		
		// Gives every child MeshRenderer its own material instances cloned from the shared ones,
		// so later tint or material changes affect only this entity.
		foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>()) {
			Material[] materials = mr.sharedMaterials;
			for (int i = 0; i < materials.Length; i++) {
				materials[i] = new Material(materials[i]);
			}
			// The array is assigned back, since materials hands out a copy.
			mr.materials = materials;
		}

		body = GetComponent<Rigidbody>();

		if (!KeepParent) {
			transform.parent = null;
		}
		
		// The tag is created here for every entity, so Hover and Update can assume NameTag exists.
		NameTag = Instantiate(Resources.Load("NameTag"), transform.position, transform.rotation) as GameObject;
		NameTag.transform.parent = transform;
		NameTag.transform.position = Vector3.zero;
		NameTag.GetComponent<GUIText>().text = Name;
		NameTag.SetActive(false);

		// Falls back to a child named "Icon" when no minimap icon was assigned.
		if (MinimapIcon == null && transform.FindChild("Icon") != null) {
			MinimapIcon = transform.FindChild("Icon").gameObject;
		}

		if (MinimapIcon != null && Engine.Instance.GameType == GameType.VR) {
			Destroy(MinimapIcon);
		}

		Highlighter = GetComponent<Highlighter>();

		// Reuses a Highlighter already on this object; otherwise adds one to HighlightedObject,
		// which defaults to this object.
		if (Highlighter == null) {
			if (HighlightedObject == null) {
				HighlightedObject = gameObject;
			}
			Highlighter = HighlightedObject.AddComponent<Highlighter>();
		}

		Highlighter.SeeThroughOn();

		// Puts all follow-only components and objects into their not-followed state before play
		// begins.
		SetFollowScripts(false);

		healthBar = HealthBar.Instance;
		
		Wheels = GetComponentsInChildren<WheelCollider>();

		// In VR, each entity with a Rigidbody gets a grabbable interactable, unless one already
		// exists somewhere in its children.
		if (Engine.Instance.GameType == GameType.VR && body != null) {
			if (gameObject.GetComponentInChildren<NewtonVR.NVRInteractableItem>() == null) {
				var interactable = gameObject.AddComponent<NewtonVR.NVRInteractableItem>();
				interactable.CanAttach = true;
			}
		}
	}

	void Start() {

		CanExplode = true;

		// Spawns a seated occupant; GuyPosition must be set whenever GuyPrefab is. The occupant's
		// walking and building behaviours are switched off, and InCar is switched on so Die can
		// find and kill it.
		if (GuyPrefab != null) {
			var guy = Instantiate(GuyPrefab);
			var anim = guy.GetComponentInChildren<Animator>();

			guy.GetComponent<Walker>().enabled = false;
			guy.GetComponent<InBuilding>().enabled = false;
			guy.GetComponent<InCar>().enabled = true;

			guy.transform.position = GuyPosition.transform.position;
			guy.transform.rotation = GuyPosition.transform.rotation;
			guy.transform.parent = GuyPosition;

			if (IsBike) {
				anim.SetBool("OnBike_b", true);
			} else {
				anim.SetBool("InCar_b", true);
			}
		}

		OnFollowAudioSource = UISounds.CreateAudioSource(transform, UISounds.Instance.OnFollowEntity, false);
		OnFollowAudioSource.playOnAwake = false;

		SetFollowScripts(false);

		// The object is deactivated during the raycast so its own colliders cannot be hit. The ray
		// starts 1 unit above the object and reaches 100 units down. For example, at y=5 over
		// ground at y=0.2 with a height of 0.5, the object moves to y=0.7.
		if (PositionOnGround) {
			gameObject.SetActive(false);
			RaycastHit hit;
			Ray ray = new Ray(transform.position + new Vector3(0, 1f, 0), Vector3.down);
			if (Physics.Raycast(ray, out hit, 100f)) {
				if (hit.collider != null) {
					transform.position = new Vector3(transform.position.x, hit.point.y + PositionOnGroundHeight, transform.position.z);
					Hit = true;
				}
			}
			gameObject.SetActive(true);
		}
		if (GetComponent<VehicleParent>() != null) {
			GetComponent<VehicleParent>().LoadTowVehicle();
		}
	}

	/// <summary>
	/// Entering requires FirstPersonCameraPosition and otherwise does nothing. The first-person
	/// camera is parented to the mount, and the RTS camera and its AudioListener are disabled so
	/// that only one camera and listener are active. Leaving reverses each of these steps.
	/// </summary>
	public void FirstPerson(bool On) {
		if (On) {
			if (FirstPersonCameraPosition == null) {
				return;
			}
			FirstPersonModeOn = true;
			FirstPersonCamera.Instance.transform.position = FirstPersonCameraPosition.position;
			FirstPersonCamera.Instance.transform.rotation = FirstPersonCameraPosition.rotation;
			FirstPersonCamera.Instance.transform.parent = FirstPersonCameraPosition;
			if (FirstPersonCamera.Instance.GetComponent<SimpleSmoothMouseLook>() != null) {
				FirstPersonCamera.Instance.GetComponent<SimpleSmoothMouseLook>().Reset();
			}
			RtsCamera.Instance.GetComponent<Camera>().enabled = false;
			RtsCamera.Instance.GetComponent<AudioListener>().enabled = false;
			FirstPersonCamera.Instance.gameObject.SetActive(true);
			foreach (MonoBehaviour mb in DisableOnFirstPerson) {
				mb.enabled = false;
			}
			foreach (Renderer rend in DisableMeshesOnFirstPerson) {
				rend.enabled = false;
			}
		} else {
			Screen.lockCursor = false;
			FirstPersonModeOn = false;
			FirstPersonCamera.Instance.transform.parent = null;
			FirstPersonCamera.Instance.gameObject.SetActive(false);
			RtsCamera.Instance.GetComponent<AudioListener>().enabled = true;
			RtsCamera.Instance.GetComponent<Camera>().enabled = true;
			foreach (MonoBehaviour mb in DisableOnFirstPerson) {
				mb.enabled = true;
			}
			foreach (Renderer rend in DisableMeshesOnFirstPerson) {
				rend.enabled = true;
			}
		}
	}

	/// <summary>
	/// Switches everything that differs between followed and not followed; OnFollow calls it with
	/// true and OnEndFollow calls it with false.
	/// </summary>
	void SetFollowScripts(bool On) {

		if (MainGameUI.Instance != null) {
			if (On) {
				MainGameUI.Instance.UpdateInstructions(InstructionType);
				MainGameUI.Instance.FullmapToggle(false);
			}

			if (MinimapIcon != null) {
				// The followed entity's minimap icon turns orange and replaces the player icons on
				// both maps.
				if (On) {
					MinimapIcon.GetComponent<MeshRenderer>().material.SetColor("_TintColor", new Color(1, .64f, 0));
				} else {
					MinimapIcon.GetComponent<MeshRenderer>().material.SetColor("_TintColor", Color.white);
				}
				MainGameUI.Instance.FullmapPlayerIcon.SetActive(!On);
				MainGameUI.Instance.MinimapPlayerIcon.SetActive(!On);
			}
		}

		
		if (On && !string.IsNullOrEmpty(SteamAchievementOnUse) && SteamManager.Initialized) {
			Steamworks.SteamUserStats.SetAchievement(SteamAchievementOnUse);
			Steamworks.SteamUserStats.StoreStats();
		}
		var carController = GetComponent<CarController>();
		// While followed, a car gets ten times its full torque, a 0.95 slip limit and a reverse
		// torque of 1000; a torque of 2500, for instance, becomes 25000. The original values are
		// saved first. On release they are restored only if a saved reverse torque exists, so a
		// release without a prior follow keeps the current values.
		if (carController != null) {
			GetComponent<Rigidbody>().centerOfMass = Vector3.zero;
			if (On) {
				carController.originalReverseTorque = carController.m_ReverseTorque;
				carController.originalFullTorque = carController.m_FullTorqueOverAllWheels;
				carController.m_FullTorqueOverAllWheels *= 10;
				carController.m_SlipLimit = 0.95f;
				carController.m_ReverseTorque = 1000f;
			} else {
				if (carController.originalReverseTorque != 0) {
					carController.m_ReverseTorque = carController.originalReverseTorque;
					carController.m_FullTorqueOverAllWheels = carController.originalFullTorque;
					carController.m_SlipLimit = .4f;
				}
			}
		}

		if (EnableOnFollow != null) {
			EnableOnFollow.enabled = On;
		}

		foreach (MonoBehaviour mb in EnableOnFollowList) {
			if (mb != null) {
				mb.enabled = On;
			}
		}

		foreach (MonoBehaviour mb in DisableOnFollowList) {
			if (mb != null) {
				mb.enabled = !On;
			}
		}

		foreach (GameObject obj in ActiveOnFollow) {
			obj.SetActive(On);
		}

		foreach (GameObject obj in DeactiveOnFollow) {
			obj.SetActive(!On);
		}

		// Makes FixedUpdate rerun its audio setup on the next physics step, so wheel sounds match
		// the new follow state.
		SetupSound = false;

		if (AutoFirstPerson && On) {
			FirstPerson(true);
		}
	}

	/// <summary>
	/// Must be called every frame while the pointer is over the entity, because each call keeps the
	/// name tag alive for only 0.1 seconds. Calls are ignored in the first second after level load,
	/// on dead entities, and while the camera is following anything.
	/// </summary>
	public void Hover() {
		if (Dead) {
			return;
		}
		if (Time.timeSinceLevelLoad < 1) {
			return;
		}
		if (RtsCamera.Instance != null) {
			if (RtsCamera.Instance.IsFollowing) {
				return;
			}
		}
		
		MouseOverTime = Time.timeSinceLevelLoad + 0.1f;
		NameTag.SetActive(true);
		MouseOver = true;
	}

	public void OnFollow() {
		if (Dead) {
			return;
		}

		if (!KeepParent && transform.parent != null) {
			transform.parent = null;
		}

		if (!GameSettings.Instance.StartTimer) {
			GameSettings.Instance.StartTimer = true;
		}

		// The layer is saved before it is changed so OnEndFollow can restore it.
		OldLayer = gameObject.layer;

		gameObject.layer = LayerMask.NameToLayer("PlayerControlled");

		SetFollowScripts(true);

		// For cars, the whole hierarchy is moved to the Vehicles layer, which overrides the
		// PlayerControlled layer set just above.
		if (GetComponent<CarController>() != null) {
			MiscFunc.SetLayer(LayerMask.NameToLayer("Vehicles"), transform, true);
		}
		if (!string.IsNullOrEmpty(TutorialMessage)) {
			if (Engine.Instance.GamepadMode) {
				MiscFunc.MakeTutorialMessage(TutorialMessageGamepad, 0, Name);
			} else {
				MiscFunc.MakeTutorialMessage(TutorialMessage, 0, Name);
			}
		}
		if (OnFollowAudioSource != null) {
			OnFollowAudioSource.Play();
		}

		if (InstructionType == InstructionType.PopUp) {
			health = maxHealth;
		}

		// Health drains only while followed, and never in Zen mode.
		healthBar.maxHealth = maxHealth;
		healthReduction = true;

		if (Maximum_GameManager.Instance.CurrentMode == SelectedMode.Zen) {
			healthReduction = false;
		}

		if (overrideEffect != null) {
			GameObject effect = Instantiate(overrideEffect);
			effect.transform.parent = transform;
			effect.transform.localPosition = Vector3.zero;
		}

		// Counts each entity toward statOverrides once, however many times it is followed.
		if (!hasBeenOverriden) {
			hasBeenOverriden = true;
			GameSettings.Instance.statOverrides++;
		}

		if (OnFollowFunc != null) {
			OnFollowFunc();
		}
		GameSettings.Instance.NewEntityScore(Name);
	}

	/// <summary>
	/// First-person mode is left before the layer is restored and the follow scripts are switched
	/// off, so the camera is unparented while the entity is still set up as followed.
	/// </summary>
	public void OnEndFollow() {
		if (FirstPersonModeOn) {
			FirstPerson(false);
		}
		gameObject.layer = OldLayer;
		SetFollowScripts(false);
		if (OnExit != null) {
			OnExit();
		}
		if (GetComponent<CarController>() != null && GetComponent<CarController>().enabled) {
			GetComponent<CarController>().Disable();
		}
		if (OnEndFollowFunc != null) {
			OnEndFollowFunc();
		}
		healthReduction = false;
	}

	void FixedUpdate() {

		// Keeps the RTS camera at the first-person camera's position, so leaving first person
		// starts from the same place.
		if (FirstPersonModeOn) {
			RtsCamera.Instance.transform.position = FirstPersonCamera.Instance.transform.position;
		}

		// Runs once after each SetupSound reset. It makes every non-explosion audio source fully
		// 3D, and enables wheel audio only on the followed entity.
		if (!SetupSound) {
			var sounds = GetComponentsInChildren<AudioSource>();
			foreach (AudioSource src in sounds) {
				if (src.GetComponent<Explosion>()) {
					continue;
				}
				src.spatialBlend = 1f;
				if (src.GetComponent<WheelCollider>()) {
					if (Engine.Instance.IsFollowingEnt(this)) {
						src.enabled = true;
					} else {
						src.enabled = false;
					}
				}
			}
			SetupSound = true;
		}

		// A broken joint is destroyed, so a null BreakableJoint means it snapped.
		if (ExplodeOnJointBreak) {
			if (BreakableJoint == null) {
				Explode();
			}
		}
	}

	public void Die() {
		if (Engine.Instance.IsFollowingEnt(this)) {
			RtsCamera.Instance.EndFollow();
		}
		// PopUp entities never become Dead, so they can explode again and are never culled by the
		// death timer; their health is refilled so they explode once each time it runs out.
		if (InstructionType != InstructionType.PopUp) {
			Dead = true;
			DieTime = Time.time;
		} else {
			health = maxHealth;
		}
		GameSettings.Instance.statVehiclesDestroyed++;

		// The true argument includes inactive occupants, so hidden passengers die as well.
		var seatedPeople = GetComponentsInChildren<InCar>(true);
		foreach (InCar guy in seatedPeople) {
			guy.Die(Vector3.zero);
		}

		var animals = GetComponentsInChildren<Animal>();
		foreach (Animal animal in animals) {
			animal.Die();
		}

		healthReduction = false;

		// Driving, AI and engine-audio components are removed, not just disabled, so the wreck can
		// no longer be driven.
		if (gameObject.GetComponent<Max_CarAIControl>()) {
			Destroy(gameObject.GetComponent<Max_CarAIControl>());
		}

		if (gameObject.GetComponent<CarUserControl>()) {
			Destroy(gameObject.GetComponent<CarUserControl>());
		}

		if (gameObject.GetComponent<CarAudio>()) {
			Destroy(gameObject.GetComponent<CarAudio>());
		}

		if (gameObject.GetComponent<CarController>()) {
			Destroy(gameObject.GetComponent<CarController>());
		}

		var sounds = GetComponentsInChildren<AudioSource>();
		// Every child audio source is silenced except the VehicleDamage crash sound, which is left
		// on.
		foreach (AudioSource src in sounds) {
			if (GetComponent<VehicleDamage>() != null) {
				if (GetComponent<VehicleDamage>().crashSnd == src) {
					continue;
				}
			}
			src.enabled = false;
		}

		var skids = GetComponentsInChildren<SkidTrail>();
		foreach (SkidTrail skid in skids) {
			skid.gameObject.SetActive(false);
		}

		if (gameObject.GetComponent<VehicleParent>()) {
			var parent = gameObject.GetComponent<VehicleParent>();
			// Unhooks a towed vehicle by clearing its inherited input and removing its tow joint.
			if (parent.currentTow != null) {
				parent.currentTow.GetComponent<VehicleParent>().inputInherit = null;
				Destroy(parent.currentTow.GetComponent<Joint>());
			}
			parent.enabled = false;
		}

		if (gameObject.GetComponent<ParentPeopleOnHit>() != null) {
			foreach (GameObject attachedPerson in gameObject.GetComponent<ParentPeopleOnHit>().Attached) {
				Destroy (attachedPerson);
			}
		}

		if (MinimapIcon != null) {
			MinimapIcon.SetActive(false);
		}
	}

	/// <summary>
	/// Turns off collisions on every child Rigidbody and destroys the whole object 10 seconds
	/// later.
	/// </summary>
	public void Sink() {
		Debug.Log("SINKED");
		var bodies = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody body in bodies) {
			body.detectCollisions = false;
		}
		Destroy(gameObject, 10f);
	}

	public void Explode() {
		// Dead entities do nothing; PopUp entities never become Dead, so they can explode again.
		if (Dead) {
			return;
		}
		// OnDeath fires before Die runs, while the entity is still in its living state.
		if (OnDeath != null) {
			OnDeath();
		}
		var deadMaterials = GetComponentsInChildren<DeadMaterials>();
		foreach (DeadMaterials deadMaterial in deadMaterials) {
			deadMaterial.Dead = true;
		}
		Die();
		if (NewMassOnDeath != 0) {
			GetComponent<Rigidbody>().mass = NewMassOnDeath;
		}
		foreach (GameObject obj in DeparentOnDeath) {
			obj.transform.parent = null;
		}
		foreach (GameObject obj in DetachOnDeath) {
			// Start is called directly so the new part is ready before the Detach loop below,
			// which also picks up these added components when they sit under this object.
			var detacher = obj.AddComponent<DetachablePart>();
			detacher.CreateCollider = true;
			detacher.Start();
		}
		foreach (GameObject obj in DeactiveOnDeath) {
			obj.SetActive(false);
		}
		foreach (GameObject obj in ActiveOnDeath) {
			obj.SetActive(true);
		}
		if (damageFX != null) {
			damageFX.SetActive(false);
		}
		if (criticalFX != null) {
			criticalFX.SetActive(false);
		}

		var detaches = GetComponentsInChildren<DetachablePart>();
		foreach (DetachablePart detacher in detaches) {
			detacher.Detach(false, true);
		}
		var shatters = GetComponentsInChildren<ShatterPart>();
		foreach (ShatterPart shatter in shatters) {
			shatter.Shatter();
		}
		if (destroyedFX != null) {
			destroyedFX.SetActive(true);
		}

		var wheels = GetComponentsInChildren<WheelCollider>();
		foreach (WheelCollider wheel in wheels) {
			wheel.enabled = false;
		}
	}

	void OnDisable() {
	}

	void Update() {

		// The entity re-registers with the Optimizer every frame. Once it has been dead for more
		// than 4 seconds it becomes RemoveOnCull; for example, after dying at t=10 it is removed
		// from t=14 onward. Otherwise it is PauseOnCull while recently thrown, and FreeOnCull when
		// not.
		if (Optimizer.ins != null && !IgnoreCulling) {
			if (Dead && DieTime < Time.time - 4f) {
				Optimizer.ins.AddToOptimizersDomain(Optimizer.CullTypes.RemoveOnCull, gameObject);
			} else {
				Optimizer.ins.AddToOptimizersDomain(recentlyThrownTimer <= 0 ? Optimizer.CullTypes.FreeOnCull : Optimizer.CullTypes.PauseOnCull, gameObject);
			}
		}

		if (AutoSleep) {
			// Unfollowed bodies with no AI driver are put to sleep once they slow below 1 unit per
			// second.
			if (body != null && !Engine.Instance.IsFollowingEnt(this) && GetComponent<Max_CarAIControl>() == null) {
				if (body.velocity.magnitude < 1) {
					body.Sleep();
				}
			}
		}

		for (var i = 0; i < Wheels.Length; i++) {
			Wheels[i].gameObject.layer = LayerMask.NameToLayer("WheelCollider");
		}

		if (MouseOverTime < Time.timeSinceLevelLoad) {
			NameTag.SetActive(false);
			MouseOver = false;
		}

		// Edge detection on the gamepad axis: GamepadSwitchCamera is true only on the first frame
		// the axis reaches -1, and holding the axis does not repeat it.
		GamepadSwitchCamera = false;
		if (Input.GetAxis("Switch Camera Gamepad") <= -1) {
			if (!GamepadSwitchCameraDown) {
				GamepadSwitchCamera = true;
			}
			GamepadSwitchCameraDown = true;
		} else {
			GamepadSwitchCameraDown = false;
		}

		if (!Engine.Instance.IsFollowingEnt(this)) {
			if (TurnOffSoundsOnUnFollow) {
				foreach (AudioSource source in GetComponentsInChildren<AudioSource>()) {
					if (GetComponent<VehicleDamage>() != null) {
						if (source == GetComponent<VehicleDamage>().crashSnd) {
							continue;
						}
					}
					// Each frame keeps volume times (1 - 2·deltaTime); at 60 fps that is about
					// 96.7% per frame, a fade of roughly half a second.
					source.volume = Mathf.Lerp(source.volume, 0, Time.deltaTime * 2);
				}
			}
		} else {
			if (Input.GetButtonDown("Switch Camera") || GamepadSwitchCamera) {
				FirstPerson(!FirstPersonModeOn);
			}
			// CameraBounds holds full extents centred on the origin, so each axis is checked
			// against half its value. For example, with bounds x = 1000, following ends once |x|
			// exceeds 500.
			if (Mathf.Abs(transform.position.x) > Engine.Instance.CameraBounds.x / 2 ||
				Mathf.Abs(transform.position.y) > Engine.Instance.CameraBounds.y / 2 ||
				Mathf.Abs(transform.position.z) > Engine.Instance.CameraBounds.z / 2) {
				RtsCamera.Instance.EndFollow();
			}
		}

		// Highlight priority, from highest: grabbed (left as is), followed (cyan), menu open or
		// camera following something else (off), Gman present (off), then for living entities
		// yellow on hover, off if OnlyHighlightOnHover, otherwise green.
		if (Grabbed) {
			// Do Nothing
		} else if (Engine.Instance.IsFollowingEnt(this)) {
			Highlighter.SeeThroughOff();
			Highlighter.On(Color.cyan);
		} else if (Engine.Instance.InGameMenuUp || RtsCamera.Instance == null || RtsCamera.Instance.IsFollowing) {
			Highlighter.Off();
		} else if (HasGman) {
			Highlighter.Off();
		} else if (!Dead) {
			Highlighter.SeeThroughOff();
			if (MouseOver) {
				Highlighter.On(Color.yellow);
			} else if (OnlyHighlightOnHover) {
				Highlighter.Off();
			} else {
				Highlighter.On(Color.green);
			}
		}

		// While this timer is above zero, the culling registration above uses PauseOnCull.
		if (recentlyThrownTimer > 0) {
			recentlyThrownTimer -= Time.deltaTime;
		}

		// Health at or below zero triggers Explode on every frame outside VR. Dead entities ignore
		// the call, and PopUp entities regain health in Die.
		if (Engine.Instance.GameType != GameType.VR && health <= 0) {
			Explode();
		}

		if (Engine.Instance.InGameMenuUp) {
			CanExplode = false;
		} else {
			CanExplode = true;
		}

		if (Engine.Instance.IsFollowingEnt(this)) {
			// Pressing Explode either just ends the follow, when DontExplodeOnExit is set, or sets
			// health to 0 so the health check on the next frame runs Explode.
			if (Input.GetButtonDown("Explode") && CanExplode) {
				if (DontExplodeOnExit) {
					RtsCamera.Instance.EndFollow();
				} else {
					health = 0;
				}
			} else if (Input.GetButtonUp("Explode") && !CanExplode) {
				CanExplode = true;
			}
		}

		if (healthReduction) {
			// Health is reduced per second, not per frame, and the result is mirrored to the
			// shared health bar.
			health -= healthReductionRate * Time.deltaTime;
			healthBar.health = health;
		}

		// Below 20% of maxHealth only the critical effect shows, and between 20% and 50% only the
		// damage effect shows. At or above 50% both are left as they were.
		if (Engine.Instance.GameType != GameType.VR && damageFX != null && criticalFX != null) {
			if (health < .2f * maxHealth) {
				damageFX.SetActive(false);
				criticalFX.SetActive(true);
			} else if (health < .5f * maxHealth) {
				damageFX.SetActive(true);
				criticalFX.SetActive(false);
			}
		}
	}
}
