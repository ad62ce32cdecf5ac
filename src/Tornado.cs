/*
 * Moves a tornado that hovers above the ground and drains its Entity's health, and each physics
 * step it swirls nearby objects. FixedUpdate rebuilds a stack of sphere zones through CreateZone.
 * It sorts what each zone overlaps into movable rigidbodies (tornadoFodder) and static or
 * kinematic destructibles (nonRbodyDestructibles), kills any Person it finds, and sends each
 * object through DoTornado for force and damage. Start has to run before Die, because Die fades
 * out the sound object that Start spawns. Die also kills the Entity, lets the particles finish,
 * and fades the mesh out over 5 seconds before destroying it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DestroyIt;

public class Tornado : MonoBehaviour
{
	struct Sphere
	{
		public Vector3 center;
		public float radius;

		public Sphere (Vector3 center, float radius)
		{
			this.center = center;
			this.radius = radius;
		}
	}

	/// <summary>
	/// destructible is null for plain rigidbodies, and animal is null for destructibles; zone
	/// supplies the centre and radius used for that object.
	/// </summary>
	struct Fodder
	{
		public Sphere zone;
		public Destructible destructible;
		public Animal animal;

		public Fodder (Sphere sphere, Destructible destructible, Animal animal)
		{
			zone = sphere;
			this.destructible = destructible;
			this.animal = animal;
		}
	}

	[System.NonSerialized]
	public Rigidbody rbody;
	[System.NonSerialized]
	public CapsuleCollider tornadoColl;
	[System.NonSerialized]
	public Entity entity;
	[Header("Zone")]
	public AnimationCurve zoneCurve;
	public bool dead;
	[Header("Sound")]
	public TornadoSoundMan tornadoSoundMan;

	[Header("Settings")]
	public float heightOffGround = 2f;
	public float constantHealthReductionRate = 10f;
	public int zoneCount = 3;
	public float zoneRadius = 3f;
	public float zoneHeight = 20f;
	List<Sphere> zones = new List<Sphere>();

	[Header("Tornadoey-ness")]
	public int constantDestructionDamage = 1;
	public int closenessDestructionDamage = 1;
	public float constantEntityDamage = 0.1f;
	public float tornadoPower = 5f;
	[Range (0, 90)]
	public float spinAngle = 40f;
	[Range (0, 1)]
	public float upwardFactor = 0.3f;
	/// <summary>
	/// Keying by rigidbody means an object caught by several colliders or zones is pushed once,
	/// using the first zone that found it.
	/// </summary>
	Dictionary<Rigidbody, Fodder> tornadoFodder = new Dictionary<Rigidbody, Fodder>();
	public List<Destructible> nonRbodyDestructibles = new List<Destructible>();

	void Start ()
	{
		rbody = GetComponent<Rigidbody> ();
		entity = GetComponent<Entity> ();
		tornadoColl = GetComponent<CapsuleCollider>();
		// The prefab reference is replaced by a spawned instance, which then follows this tornado
		// through myTornado.
		tornadoSoundMan = Instantiate (tornadoSoundMan.gameObject, transform.position, Quaternion.identity).GetComponent<TornadoSoundMan>();
		tornadoSoundMan.myTornado = this;
	}

	void Update ()
	{
		if (dead)
			return;
		// With the default rate, health drops by 10 per second.
		entity.health -= constantHealthReductionRate * Time.deltaTime;
	}

	void FixedUpdate ()
	{
		if (dead)
			return;

		// Control the position of the tornado.
		Vector3 velocity = rbody.velocity;

		if (!dead)
		{
			// Falling below y -30 or losing the Entity triggers Die, but the rest of this step
			// still runs.
			if (transform.position.y < -30f || entity.Dead)
			{
				Die ();
			}
		}

		// The ray starts at the absolute height zoneHeight above the tornado's x and z, and the
		// first returned hit that is not the tornado's own collider sets the hover target.
		RaycastHit[] rcs = Physics.RaycastAll (new Vector3 (transform.position.x, zoneHeight, transform.position.z), Vector3.down, 1000f);
		for (int i = 0; i < rcs.Length; i ++)
		{
			if (rcs[i].collider != tornadoColl)
			{				
				Vector3 hitPoint = rcs[i].point;
				if (hitPoint.y < 0f)
					hitPoint.y = 0f;
				Vector3 toHover = (hitPoint + Vector3.up * heightOffGround) - transform.position;
				// The vertical velocity closes a third of the gap per second. Example: 6 units
				// below the target gives a y velocity of 2.
				toHover = toHover / 3;
				velocity.y = toHover.y;
				break;
			}
		}
		rbody.velocity = new Vector3 (rbody.velocity.x, velocity.y, rbody.velocity.z);

		// All three collections are rebuilt from scratch every step.
		tornadoFodder.Clear ();
		nonRbodyDestructibles.Clear ();
		zones.Clear ();
		for (int i = 0; i < zoneCount; i ++)
		{
			// Make a sphere zone to impact.
			Sphere currentZone = CreateZone (i);
			// zones[i] is the sphere CreateZone has just appended, the same value as currentZone.
			Collider[] cs = Physics.OverlapSphere (zones[i].center, zones[i].radius);
			for (int j = 0; j < cs.Length; j ++)
			{
				// Check for destructible so we at least destroy it if we can't tornado it.
				Destructible d = cs[j].GetComponentInParent<Destructible> ();
				if (d != null)
				{
					// Tornado can actually move the object, so apply ourselves.
					Rigidbody dRbody = d.GetComponent<Rigidbody>();
					if (dRbody != null && !dRbody.isKinematic)
					{
						Fodder f = new Fodder (currentZone, d, null);
						if (!tornadoFodder.ContainsKey(dRbody))
							tornadoFodder.Add (dRbody, f);
					}
					else
					{
						// Several colliders or zones find the same destructible; it is damaged once.
						if (!nonRbodyDestructibles.Contains (d))
							nonRbodyDestructibles.Add (d);
					}
				}
				else
				{
					// Any Person overlapped by a zone dies, whether or not it has a rigidbody.
					Person p = cs[j].GetComponentInParent<Person>();
					if (p != null)
					{
						p.Die();
					}
					Animal a = cs[j].GetComponentInParent<Animal>();
					Rigidbody r = cs[j].GetComponentInParent<Rigidbody>();
					if (r != null && !r.isKinematic)
					{
						Fodder fodder;
						fodder = new Fodder();
						fodder.zone = currentZone;
						fodder.animal = a;
						if (!tornadoFodder.ContainsKey(r))
							tornadoFodder.Add (r, fodder);
					}
				}
			}
		}
		foreach (KeyValuePair<Rigidbody, Fodder> f in tornadoFodder)
		{
			Vector3 objToMe = transform.position - f.Key.transform.position;
			objToMe.y = 0f;
			// objToMe points from the object to the tornado on the ground plane, and its length is
			// clamped to the zone radius before it is eased into closeness.
			float closeness = ValbeMex.SineIn (0f, 1f, Mathf.Clamp (objToMe.magnitude, 0f, f.Value.zone.radius), f.Value.zone.radius);
			DoTornado (objToMe, f.Key.transform.position, closeness, f.Value.zone.center, f.Value.zone.radius, f.Value.destructible, f.Key);
			if (f.Value.animal != null)
			{
				f.Value.animal.inTornado = true;
			}
		}

		// Non rigidbody destructibles.
		for (int i = 0; i < nonRbodyDestructibles.Count; i ++)
		{
			Vector3 objToMe = transform.position - nonRbodyDestructibles[i].transform.position;
			objToMe.y = 0f;
			// Static destructibles use the top zone's radius, or zoneRadius when there is only one
			// zone, and they are centred on the tornado's position rather than on a zone.
			float radius = (zones.Count > 1) ? zones[zones.Count - 1].radius : zoneRadius;
			float closeness = ValbeMex.SineIn (0f, 1f, Mathf.Clamp (objToMe.magnitude, 0f, radius), radius);
			DoTornado (objToMe, nonRbodyDestructibles[i].transform.position, closeness, transform.position, radius, nonRbodyDestructibles[i], null);
		}
	}

	void DoTornado (Vector3 objToMe, Vector3 objPos, float closeness, Vector3 tornadoCenter, float tornadoRadius, Destructible destructible, Rigidbody body)
	{
		// Determine tornado force direction.
		Vector3 tornadoForce = objPos - tornadoCenter;
		tornadoForce.y = 0f;
		// Crossing the outward direction with up gives the tangent, and the -spinAngle turn tilts
		// it toward the centre. Example: an object on +x gets tangent +z, which is turned 40°
		// toward -x.
		tornadoForce = Vector3.Cross (tornadoForce.normalized, Vector3.up);
		tornadoForce = Quaternion.AngleAxis (-spinAngle, Vector3.up) * tornadoForce;
		// Change with zones and closeness.
		tornadoForce = (Vector3.up * upwardFactor + tornadoForce * (1f - upwardFactor)) * closeness * tornadoPower;

		if (destructible != null)
		{
			ImpactInfo impact = new ImpactInfo ();
			// Only bodiless destructibles get explicit damage; movable ones get an impact with the
			// default Damage and an inward velocity scaled by radius and closeness.
			if (body == null)
				impact.Damage = constantDestructionDamage + Mathf.RoundToInt (closeness * closenessDestructionDamage);
			impact.ImpactObjectVelocityFrom = tornadoForce + (-objToMe * tornadoRadius * closeness);
			destructible.ApplyImpactDamage (impact);
		}

		if (body != null)
		{
			// Acceleration mode applies the same push whatever the body's mass.
			body.AddForce (tornadoForce, ForceMode.Acceleration);
			// The torque spins the body about up and adds a random wobble on x and z, scaled by
			// closeness.
			body.AddTorque ((Vector3.up * closeness * tornadoPower) + new Vector3 (Random.Range (-tornadoPower, tornadoPower) * closeness, 0f, Random.Range (-tornadoPower, tornadoPower) * closeness), ForceMode.Acceleration);
				
			Entity e = body.GetComponentInParent<Entity> ();
			// Entities lose constantEntityDamage on every fixed step they are caught.
			if (e) e.health -= constantEntityDamage;
		}
	}

	public void Die ()
	{
		if (dead)
			return;

		dead = true;
		tornadoSoundMan.Die();
		entity.Die();
		ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem> ();
		for (int i = 0; i < pss.Length; i ++)
			pss[i].loop = false;
		StartCoroutine (DeathFadeOut (GetComponentInChildren<SkinnedMeshRenderer> ().material));
	}

	IEnumerator DeathFadeOut (Material mat)
	{
		float initialAlpha = mat.color.a;
		float timer = 0f;
		// Alpha eases from its starting value to 0 over 5 seconds, and then the tornado object is
		// destroyed.
		while (timer < 5f)
		{
			mat.color = new Color (mat.color.r, mat.color.g, mat.color.b, ValbeMex.SineOut (initialAlpha, 0f, timer, 5f));
			yield return null;
			timer += Time.deltaTime;
		}
		Destroy (gameObject);
	}

	Sphere CreateZone (int i)
	{
		// The curve is sampled at i / zoneCount, so with 3 zones it reads 0, 0.333 and 0.667 and
		// never reaches 1.
		float curveMulti = zoneCurve.Evaluate ((float)i / (float)zoneCount);
		// Radius grows as zoneRadius * (1 + i * curve). Example: zoneRadius 3 at i = 2 gives 3 + 6
		// * curve.
		Sphere sphere = new Sphere (transform.position + Vector3.up * ValbeMex.Linear (-zoneHeight * 0.3f, zoneHeight, i, zoneCount), zoneRadius + zoneRadius * i * curveMulti);
		// FixedUpdate reads zones[i] straight after this call, so the zone has to be appended
		// here.
		zones.Add (sphere);
		return sphere;
	}
}
