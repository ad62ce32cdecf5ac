/*
 * Controls one walker character: its physics-driven death, gunfire, voice clips, face expression
 * and, in VR, the pull of a dead G-man toward a capture point. Start clones the animated skeleton
 * into a hidden ragdoll copy and removes physics from the original. Die swaps in that ragdoll,
 * matches its pose and awards score. Update then drives the face texture, fire damage, shooting
 * and the G-man pull every frame. GmanDeath and OnDestroy both read the GmanCounted flag, so each
 * G-man is counted at most once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Person : MonoBehaviour
{
	internal HighlightingSystem.Highlighter Highlighter;
	/// <summary>
	/// Time.time before which Shoot and ShootDirected will not fire; each shot and each SetShooting
	/// call moves it FireRate seconds ahead.
	/// </summary>
	private float NextShot;
	private AudioSource VoiceAudio;
	public Material FaceDecal;
	public AudioClip[] ScreamClips;
	public AudioClip[] DeathClips;
	public AudioClip[] GunshotClips; 
	public WalkerGunType GunType;
	public bool ShootWhenScared;
	public float deathFromCollVelocity = 3.0f;
	public float turningSpeed = 5.0f;
	public GameObject BulletPrefab;
	public GameObject GunEnd;
	public float FireRate;
	internal bool IsShooting;
	public int points = 100;
	public bool IsGMan;
	public bool dead;
	public bool scared;
	public bool beingControlled;
	/// <summary>
	/// Die does nothing while this level time is still in the future.
	/// </summary>
	public double NoDieTime;
	public bool TestDeath;
	public float NextBoneHitSound;
	public Entity LastAttacker;
	public GameObject deathEffect;
	public GameObject RagdollBones;
	public GameObject MainBones;
	private Animator _anim;
	internal CharacterController controller;
	public bool OnFire;
	public GameObject FireObject;
	public float OnFireHealth = 100;
	private bool DeadFireMaterialsSet;
	private NewtonVR.NVRHand VRHand;
	/// <summary>
	/// Zero means the pull is not scheduled; Die sets it to a level time, and from then on Update
	/// calls GmenSuckIn every frame.
	/// </summary>
	private double StartGmenSuckin;
	private bool SuckInStarted;
	/// <summary>
	/// Ragdoll body whose name contains "Hips_jnt", found in Die; GmenSuckIn and the VR grab need
	/// it set first.
	/// </summary>
	internal Rigidbody Hips;
	/// <summary>
	/// Set by GmanDeath and by a finished capture so that OnDestroy does not count the same G-man
	/// again.
	/// </summary>
	internal bool GmanCounted;

	public void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		if (MainBones != null)
		{
			// The copy is made before the original's colliders, joints and rigidbodies are
			// removed, so the ragdoll keeps them.
			RagdollBones = Instantiate(MainBones, MainBones.transform.position, MainBones.transform.rotation);
			RagdollBones.transform.parent = MainBones.transform.parent;
			RagdollBones.transform.localScale = MainBones.transform.localScale;
			//remove physics components from MainBones
			foreach (Collider collider in MainBones.GetComponentsInChildren<Collider>()) Destroy(collider);
			foreach (Joint joint in MainBones.GetComponentsInChildren<Joint>()) Destroy(joint);
			foreach (Rigidbody rigid in MainBones.GetComponentsInChildren<Rigidbody>()) Destroy(rigid);
			// Because the ragdoll is now inactive, the GetComponentsInChildren call below does not
			// reach its bodies; Die changes them once it activates the ragdoll.
			RagdollBones.SetActive(false);
		}
		VoiceAudio = GetComponent<AudioSource>();
		_anim = GetComponentInChildren<Animator>();
		controller = GetComponent<CharacterController>();
		// Makes every active body kinematic with no collisions, so the animated walker is not
		// moved by physics until Die turns it loose.
		foreach (Rigidbody rigid in GetComponentsInChildren<Rigidbody>())
		{
			rigid.detectCollisions = false;
			rigid.isKinematic = true;
		}
		gameObject.layer = LayerMask.NameToLayer("WalkerController");
		Highlighter = _anim.gameObject.AddComponent<HighlightingSystem.Highlighter>();
		Highlighter.SeeThroughOn();
		FaceDecal = MiscFunc.GetChildGameObject(gameObject, "FaceDecal").GetComponent<MeshRenderer>().material;
		// The "Icon" child stays visible only for a non-VR G-man; in VR it is hidden for everyone.
		if (Engine.Instance.GameType == GameType.VR && transform.FindChild("Icon") != null)
		{
			transform.FindChild("Icon").gameObject.SetActive(false);
		}
		else if (!IsGMan && transform.FindChild("Icon") != null)
		{
			transform.FindChild("Icon").gameObject.SetActive(false);
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		if (!enabled) return;
		if (dead) return;
		// Ignores colliders from this walker's own hierarchy; PersonCollider forwards its hits
		// here as well.
		if (transform.root == other.transform.root) return;
		if (GetComponent<InCar>().enabled) return;
		if (other.gameObject.transform.name == "RearTrigger") return;
		// In VR, a hand trigger kills only while its hold button is down, and the hand is kept so
		// that Die can put the body into it.
		if (Engine.Instance.GameType == GameType.VR && other.transform.parent != null && other.transform.parent.GetComponent<NewtonVR.NVRHand>() != null)
		{
			VRHand = other.transform.parent.GetComponent<NewtonVR.NVRHand>();
			if (VRHand.HoldButtonDown)
			{
				Die();
			}
		}
		else if (other.attachedRigidbody != null)
		{
			if (other.attachedRigidbody.velocity.magnitude > deathFromCollVelocity)
			{
				if (other.GetComponent<Entity>() != null) LastAttacker = other.GetComponent<Entity>();
				if (other.GetComponent<FromEntity>() != null) LastAttacker = other.GetComponent<FromEntity>().Entity;
				Rigidbody rigid = GetComponent<Rigidbody>();
				// Example with deathFromCollVelocity 3: a body above 6 always kills; one at 4
				// kills only if this object has no Rigidbody, or if this Rigidbody is not
				// kinematic and the relative speed is over 1.5.
				if (rigid == null || other.attachedRigidbody.velocity.magnitude > deathFromCollVelocity * 2 || (!rigid.isKinematic && (other.attachedRigidbody.velocity - rigid.velocity).magnitude > deathFromCollVelocity / 2)) Die();
			}
		}
	}

	public void RotateTowards(Vector3 dir)
	{
		if (dir == Vector3.zero) return;
		Quaternion targetRot = _anim.transform.rotation;
		Quaternion lookRot = Quaternion.LookRotation(dir);
		// Covers turningSpeed * deltaTime of the remaining angle each frame, e.g. 5 * 0.02 = 0.1,
		// which gives a smooth, frame-rate-scaled turn.
		targetRot = Quaternion.Slerp(targetRot, lookRot, turningSpeed * Time.deltaTime);
		Vector3 Euler = targetRot.eulerAngles;
		// Pitch and roll are cleared so the model only yaws and stays upright.
		Euler.z = 0;
		Euler.x = 0;
		targetRot = Quaternion.Euler(Euler);
		_anim.transform.rotation = targetRot;
	}

	public void GmenSuckIn()
	{
		// Runs only after the 0.75 s delay that Die sets; the one-time setup below then removes
		// gravity and collisions so forces alone move the body.
		if (StartGmenSuckin < Time.timeSinceLevelLoad)
		{
			if (!SuckInStarted)
			{
				foreach (Rigidbody rigid in GetComponentsInChildren<Rigidbody>())
				{
					rigid.detectCollisions = false;
					rigid.useGravity = false;
				}
				SuckInStarted = true;
				GameObject BeamupEffect = Instantiate(Resources.Load("BeamupEffects"), Hips.transform.position, Quaternion.identity) as GameObject;
				BeamupEffect.transform.parent = Hips.transform;
				// The music stops when the count of captured G-men is already at least
				// StartPopulation - 1 before this one is added.
				if (VRScore.Instance.GmenCaptured >= Engine.Instance.StartPopulation - 1)
					{Engine.Instance.VRMusic.SetActive(false);}
			}

			Vector3 diff = Vector3.Normalize(Engine.Instance.GmenSuckInSpot.position - Hips.transform.position) * (30f);
			float distance = Vector3.Distance(Engine.Instance.GmenSuckInSpot.position, Hips.transform.position);

			// Each frame adds 30 units of velocity toward the spot. Inside 20 units it adds
			// another 30, and farther out it adds 30 as acceleration instead.
			Hips.AddForce(diff, ForceMode.VelocityChange);
			if (distance < 20f)
			{
				Hips.AddForce(diff, ForceMode.VelocityChange);
			}
			else
			{
				Hips.AddForce(diff, ForceMode.Acceleration);
			}

			// Within 15 units the capture is counted here and GmanCounted is set, so OnDestroy
			// does not count it a second time.
			if (distance < 15f)
			{
				VRScore.Instance.GmenCaptured += 1;
				Instantiate(Resources.Load("CapturedEffect"), Hips.transform.position, Quaternion.identity);
				GmanCounted = true;
				Destroy(gameObject);
			}
		}
	}


	public void Die()
	{
		if (dead) return;
		if (NoDieTime > Time.timeSinceLevelLoad) return;
		// A walker riding a car passes the death to InCar and is not marked dead here.
		if (GetComponent<InCar>() != null && GetComponent<InCar>().enabled)
		{
			GetComponent<InCar>().Die(Vector3.zero);
			return;
		}
		// Setting dead first makes repeated calls from Update, for example while TestDeath is on,
		// return early.
		dead = true;
		if (deathEffect != null) deathEffect.SetActive(true);
		if (_anim != null) _anim.enabled = false;
		Destroy(GetComponentInChildren<PersonCollider>().gameObject);
		if (controller != null) controller.enabled = false;
		GameObject Blood = Instantiate(Resources.Load("Blood/BloodyHit"), transform.position, Quaternion.identity) as GameObject;
		RaycastHit hit;
		Ray ray = new Ray(transform.position + new Vector3(0, 1, 0), Vector3.down);
		// Casts 100 units down from 1 unit above the feet; the puddle is placed 0.1 above the hit
		// point so it does not sink into the ground.
		if (Physics.Raycast(ray, out hit, 100, (int)GameSettings.Instance.GroundBloodLayers))
		{
			if (hit.collider != null)
			{
				Vector3 bloodSpot = new Vector3(transform.position.x, hit.point.y + 0.1f, transform.position.z);
				GameObject Puddle = Instantiate(Resources.Load("Blood/Puddle"), bloodSpot, Quaternion.identity) as GameObject;
			}
		}

		MiscFunc.SetLayer(LayerMask.NameToLayer("Walker"), transform, false);
		if (RagdollBones != null)
		{
			RagdollBones.SetActive(true);
			MainBones.SetActive(false);
			//copy transforms to ragdoll bones
			CopyTransformsRecurse(MainBones.transform, RagdollBones.transform, controller.velocity);
		}
		Rigidbody Head = null;
		// The ragdoll is active now, so this reaches its bodies and makes them collide, respond to
		// physics and carry double mass.
		foreach (Rigidbody rigid in GetComponentsInChildren<Rigidbody>())
		{
			if (rigid.gameObject != gameObject)
			{
				if (rigid.gameObject.name.Contains("Hips_jnt"))
				{ Hips = rigid; }
				if (rigid.gameObject.name.Contains("Head")) { Head = rigid; }
				rigid.detectCollisions = true;
				rigid.isKinematic = false;
				rigid.mass *= 2;
				rigid.gameObject.AddComponent<RagdollBone>();
			}
		}
		foreach (SkinnedMeshRenderer renderer in GetComponentsInChildren<SkinnedMeshRenderer>()) renderer.updateWhenOffscreen = true;

		// A VR G-man is kept for the capture pull. Every other walker gets breakable limbs and is
		// removed after 20 seconds.
		if (Engine.Instance.GameType == GameType.VR && IsGMan)
		{
			StartGmenSuckin = Time.timeSinceLevelLoad + .75f;
		}
		else
		{
			foreach (CharacterJoint joint in GetComponentsInChildren<CharacterJoint>())
			{
				joint.breakForce = 30000;
				joint.enablePreprocessing = true;
				joint.gameObject.AddComponent<LimbRagdoll>();
			}
			Destroy(gameObject, 20);
		}
		
		// GmanElimination only counts G-men, Zen scores nothing, and every other mode awards points.
		if (Maximum_GameManager.Instance.CurrentMode == SelectedMode.GmanElimination)
		{
			if (IsGMan)
			{
				GmanDeath();
			}
		}
		else if (Maximum_GameManager.Instance.CurrentMode != SelectedMode.Zen)
		{
			GameSettings.Instance.UpdateScore(points);
			GameSettings.Instance.AddToMultiplier();
			GameSettings.Instance.statKills++;
			GameObject TargetLabel = Instantiate(Resources.Load("ScoreTag") as GameObject);
			ObjectLabel label = TargetLabel.GetComponent<ObjectLabel>();
			GUIText labelText = TargetLabel.GetComponent<GUIText>();
			label.Target = transform;
			labelText.text =  "+" + points.ToString();
		}
		if (transform.FindChild("Icon") != null) transform.FindChild("Icon").gameObject.SetActive(false);

		PlayDeath();
		// Puts the hips into the VR hand that touched the walker, but only when that hand is not
		// already holding something.
		if (Engine.Instance.GameType == GameType.VR && VRHand != null && Hips != null && !VRHand.IsInteracting)
		{
			NewtonVR.NVRInteractableItem NVRI = Hips.gameObject.AddComponent<NewtonVR.NVRInteractableItem>();
			NVRI.Start();
			VRHand.BeginInteraction(NVRI);
		}
		Entity entity = GetComponent<Entity>();
		if (entity != null)
		{
			entity.Die();
			Destroy(controller);
			Destroy(GetComponent<Rigidbody>());
		}
	}

	/// <summary>
	/// Walks the destination tree and pairs children by name, so bones with no same-named source
	/// child keep their own pose. Only bodies that are not kinematic at copy time get the velocity
	/// and gravity.
	/// </summary>
	void CopyTransformsRecurse(Transform src, Transform dst, Vector3 velocity)
	{
		Rigidbody rb = dst.GetComponent<Rigidbody>();
		if (rb != null && !rb.isKinematic)
		{
			rb.velocity = velocity;
			rb.useGravity = true;
		}
		dst.position = src.position;
		dst.rotation = src.rotation;
		foreach (Transform child in dst)
		{
			var curSrc = src.Find(child.name);
			if (curSrc)
			{
				CopyTransformsRecurse(curSrc, child, velocity);
			}
		}
	}


	public void GmanDeath()
	{
		// Returns early if the G-man was already counted, because both Die and OnDestroy can reach
		// this method.
		if (GmanCounted) return;
		GmanCounted = true;
		Engine.Instance.TotalPopulation--;
		GameSettings.Instance.statKills++;
		GameObject TargetLabel = Instantiate(Resources.Load("ScoreTagLarge") as GameObject);
		ObjectLabel label = TargetLabel.GetComponent<ObjectLabel>();
		GUIText labelText = TargetLabel.GetComponent<GUIText>();
		label.Target = transform;
		labelText.text = "+1";
		// The message is shown only while G-men remain and a MainGameUI exists.
		if (Engine.Instance.TotalPopulation > 0 && MainGameUI.Instance != null)
			MainGameUI.Instance.AddConsoleMessage(Engine.Instance.TotalPopulation + " Gman Remaining", 3);
		AudioSource gmanDeathSound = UISounds.CreateAudioSource(transform, UISounds.Instance.OnGManDeath, false);
		if (gmanDeathSound != null)
			gmanDeathSound.Play();
	}

	void OnDestroy()
	{
		// Skips counting while the engine is missing or quitting, so objects torn down at shutdown
		// do not change the score.
		if (Engine.Instance == null || Engine.Instance.IsQuiting) return;
		// A G-man destroyed before it was counted is still counted: in VR as captured, otherwise
		// through GmanDeath.
		if (IsGMan && !GmanCounted)
		{
			if (Engine.Instance.GameType == GameType.VR)
			{
				VRScore.Instance.GmenCaptured++;
			}
			else
			{
				GmanDeath();
			}
		}
	}


	private double MinNextScream;
	public void PlayScream()
	{
		// Allows at most one scream every 5 seconds. The integer Random.Range excludes its upper
		// bound, so the index stays inside the array.
		if (VoiceAudio != null && ScreamClips.Length > 0 && MinNextScream < Time.timeSinceLevelLoad)
		{
			VoiceAudio.clip = ScreamClips[Random.Range(0, ScreamClips.Length)];
			VoiceAudio.volume = 0.7f;
			VoiceAudio.Play();
			MinNextScream = Time.timeSinceLevelLoad + 5;
		}
	}
	public void PlayDeath()
	{
		if (VoiceAudio != null && DeathClips.Length > 0)
		{
			VoiceAudio.clip = DeathClips[Random.Range(0, DeathClips.Length)];
			VoiceAudio.volume = 0.7f;
			VoiceAudio.Play();
		}
	}
	public void PlayShootSound()
	{
		if (VoiceAudio != null && GunshotClips.Length > 0)
		{
			VoiceAudio.clip = GunshotClips[Random.Range(0, GunshotClips.Length)];
			VoiceAudio.volume = 0.85f;
			VoiceAudio.Play();
		}
	}
	public void SetShooting(bool value)
	{
		IsShooting = value;
		// The combat animation bool depends on GunType; a gun type with no matching branch only
		// sets IsShooting.
		if (GunType == WalkerGunType.Pistol) _anim.SetBool("CombatPistol_b", value);
		else if (GunType == WalkerGunType.Rifle) _anim.SetBool("CombatRifle_b", value);
		else if (GunType == WalkerGunType.Bazooka) _anim.SetBool("CombatBazooka_b", value);
		// Delays the first shot by FireRate after shooting starts or stops.
		NextShot = Time.time + FireRate;
	}
	public void Shoot()
	{
		// Aims at the camera's follow target, and at its ShootTarget child if it has one; with no
		// follow target, nothing fires.
		if (RtsCamera.Instance != null && NextShot < Time.time && RtsCamera.Instance._followTarget != null)
		{
			Vector3 targetPos = RtsCamera.Instance._followTarget.transform.position;
			ShootTarget target = RtsCamera.Instance._followTarget.GetComponentInChildren<ShootTarget>();
			if (target != null)
				targetPos = target.transform.position;
			GameObject Bullet = Instantiate(BulletPrefab);
			Bullet.transform.position = GunEnd.transform.position;
			Bullet.transform.LookAt(targetPos);
			PlayShootSound();
			NextShot = Time.time + FireRate;
		}
	}
	public void ShootDirected(Vector3 shootTarget)
	{
		if (NextShot < Time.time)
		{
			StartCoroutine(ShootDirected_IEnum(shootTarget));
			NextShot = Time.time + FireRate;
		}
	}

	IEnumerator ShootDirected_IEnum(Vector3 shootTarget)
	{
		SetShooting(true);
		// IsShooting is cleared again at once so that Update's Shoot does not fire while the
		// animation plays.
		IsShooting = false;
		// Runs the animation at ten times speed for the 0.5 s wait, then sets it back to normal.
		_anim.speed = 10;
		yield return new WaitForSeconds(0.5f);
		// The follow may have ended during the wait.
		Vector3 targetPos = RtsCamera.Instance._followTarget != null ? RtsCamera.Instance._followTarget.transform.position : shootTarget;
		GameObject Bullet = Instantiate(BulletPrefab);
		Bullet.transform.position = GunEnd.transform.position;
		Bullet.transform.LookAt(shootTarget);

		_anim.speed = 1f;
		PlayShootSound();
		SetShooting(false);
	}

	void Update()
	{
		if (StartGmenSuckin != 0) {
			GmenSuckIn(); }
		// The face offset moves by thirds of the texture: 0.666 when dead, 0.333 when scared, 0
		// otherwise.
		if (dead) {
			FaceDecal.SetTextureOffset("_MainTex", new Vector2(0.666f, 0));
		}
		else if (scared) {
			FaceDecal.SetTextureOffset("_MainTex", new Vector2(0.333f, 0));
		}
		else {
			FaceDecal.SetTextureOffset("_MainTex", new Vector2(0f, 0));
		}

		if (!dead) {
			// A living walker that falls below y = -30 is killed.
			if (transform.position.y < -30)
			{
				Die();
			}
		}

		if (TestDeath)
		{
			Die();
		}
		if (OnFire)
		{
			if (FireObject == null)
			{
				FireObject = Instantiate(Resources.Load("Fire/OnFire")) as GameObject;
				FireObject.transform.position = transform.position;
				FireObject.transform.parent = transform;
				FireObject.transform.localPosition = new Vector3(0, 2.61f, 0.33f);
			}
		scared = true;
		ShootWhenScared = false;
		// Fire takes 0.1 health per frame, so from 100 the walker dies after about a thousand
		// frames.
		OnFireHealth -= .1f;
			if (OnFireHealth < 0)
			{
				if (!dead) Die();
				if (!DeadFireMaterialsSet)
				{
					SkinnedMeshRenderer render = GetComponentInChildren<SkinnedMeshRenderer>();
					render.material = GameSettings.Instance.DeadPersonMaterial;
				}
			}	
		}

		if (!dead && IsGMan)
		{
			// Repeated every frame, so a living G-man always keeps its red see-through outline.
			Highlighter.On(Color.red);
		}
		// A dead walker is taken out of the shooting state once. A living one tries Shoot every
		// frame, and NextShot limits how often it actually fires.
		if (dead && IsShooting)
		{
			SetShooting(false);
		}
		else if (!dead && IsShooting)
		{
			Shoot();
		}
	}
}
