/*
 * Builds the hero prefabs and their tracer templates, and registers each hero under Prefabs/Heroes
 * by its id. Register first makes one shared hit effect and three tracer templates. It then calls
 * Hero once per index, pairing the Ids entry at that index with a standard attack from Shot and a
 * special descriptor. Hero assembles the body: pivot parts, one muzzle used by both attacks,
 * looping walk clips with footstep events, and the Body fields, some written by reflection and
 * some directly. Tracer gives every kind except the plain bullet a collider and rigidbody before
 * its tracer component.
 */
using System.Linq;
using UnityEngine;
using static MenuScene;
using Special = FireEffect.SpecialAttackDescriptor;
using Standard = FireEffect.StandardAttackDescriptor;

/// <summary>
/// The hero prefabs under Prefabs/Heroes (the five default heroes of GameController, then one hero for
/// each special and lasting effect they leave out) and the tracers they fire. Each hero is a Body with
/// pivots, an attack origin and plain attack values; together their specials cover the special types
/// and the lasting effects.
/// </summary>
public static class HeroPrefabs
{
	/// <summary>
	/// A hero's position in this array is the index passed to Hero, so it picks the template name,
	/// the Body id, the registered path and the animation character type; reordering it changes all
	/// four together.
	/// </summary>
	public static readonly string[] Ids = { "americaneagle", "hoopla", "superdad", "limelight", "icecube", "captain", "beeman", "phoenix", "candyman", "heft", "cloudburst" };

	public static void Register()
	{
		// This one hit template is the destroy effect of all three tracers; its DestroyAfter is
		// flagged pooled with an after value of 0.5.
		GameObject hit = Host.CreatePrefabTemplate("TracerHit");
		hit.AddComponent<ParticleSystem>();
		Set(hit.AddComponent<DestroyAfter>(), "pooled", true, "after", 0.5f);
		// The needle and homing tracers can be held as BulletTracer because Tracer requires T to
		// derive from it; their speeds are 40, 15 and 12, and only the bullet is built without a
		// collider and rigidbody.
		BulletTracer bullet = Tracer<BulletTracer>("BulletTracer", 40f, hit), needle = Tracer<NeedleTracer>("NeedleTracer", 15f, hit), homing = Tracer<HomingTracer>("HomingTracer", 12f, hit);
		// Every standard shot is a plain bullet: only those hit the tutorial's holograms.
		Hero(0, "Eagle", "Rapid fire", Color.blue, Shot(bullet, 0.5f, 1, 6f),
			new Special { specialType = FireEffect.SpecialType.STANDARD, tracers = new[] { needle }, period = 0.1f, numProjectiles = 1, spreadAngle = 10f, duration = 3f, cooldown = 10f });
		Hero(1, "Hoopla", "Draining shots", Color.green, Shot(bullet, 0.4f, 1, 8f),
			new Special { specialType = FireEffect.SpecialType.DRAIN_FABFEM, lastingEffectType = FireEffect.LastingEffectType.BUNNY, tracers = new[] { bullet }, period = 0.3f, numProjectiles = 1, duration = 4f, cooldown = 12f });
		// Super Dad's standard shot is the only one with more than one projectile (3 over a 20
		// spread); its special sends 24 homing tracers around a full 360 with a 0.02 stagger.
		Hero(2, "Super Dad", "Spinning barrage", Color.red, Shot(bullet, 0.6f, 3, 20f),
			new Special { specialType = FireEffect.SpecialType.AREA_PROJECTILES, tracers = new[] { homing }, numProjectiles = 24, spreadAngle = 360f, stagger = 0.02f, cooldown = 8f });
		// Shield and wave specials get an empty tracer array rather than null.
		Hero(3, "Limelight", "Light shield", Color.white, Shot(bullet, 0.5f, 1, 4f),
			new Special { specialType = FireEffect.SpecialType.SHIELD_LIMELIGHT, tracers = new BulletTracer[0], duration = 3f, cooldown = 10f });
		Hero(4, "Ice Cube", "Freezing wave", Color.cyan, Shot(bullet, 0.7f, 1, 2f),
			new Special { specialType = FireEffect.SpecialType.AREA_WAVE, lastingEffectType = FireEffect.LastingEffectType.ICECUBE, tracers = new BulletTracer[0], damage = 0.3f, range = 6f, cooldown = 9f });
		Hero(5, "Captain", "Star shield", Color.blue, Shot(bullet, 0.5f, 1, 4f),
			new Special { specialType = FireEffect.SpecialType.SHIELD_CAPTAIN, tracers = new BulletTracer[0], duration = 3f, cooldown = 10f });
		Hero(6, "Bee Man", "Stinging cobwebs", Color.yellow, Shot(bullet, 0.4f, 1, 6f),
			new Special { specialType = FireEffect.SpecialType.AREA_PROJECTILES, lastingEffectType = FireEffect.LastingEffectType.BEEMAN, tracers = new[] { homing }, numProjectiles = 8, spreadAngle = 360f, stagger = 0.25f, cooldown = 10f });
		Hero(7, "Phoenix", "Fire burst", Color.red, Shot(bullet, 0.5f, 1, 6f),
			new Special { specialType = FireEffect.SpecialType.AREA_WAVE, lastingEffectType = FireEffect.LastingEffectType.PHOENIX, tracers = new BulletTracer[0], damage = 0.2f, range = 6f, cooldown = 9f });
		Hero(8, "Candy Man", "Sugar blast", new Color(1f, 0.5f, 0.8f), Shot(bullet, 0.5f, 1, 6f),
			new Special { specialType = FireEffect.SpecialType.AREA_WAVE, lastingEffectType = FireEffect.LastingEffectType.CANDYMAN, tracers = new BulletTracer[0], damage = 0.3f, range = 6f, cooldown = 9f });
		// Heft's wave has the shortest range, 4 against 6 for the other waves, and the highest
		// damage, 0.4.
		Hero(9, "Heft", "Ground pound", new Color(0.5f, 0.5f, 0.5f), Shot(bullet, 0.7f, 1, 4f),
			new Special { specialType = FireEffect.SpecialType.AREA_WAVE, lastingEffectType = FireEffect.LastingEffectType.HEFT, tracers = new BulletTracer[0], damage = 0.4f, range = 4f, cooldown = 10f });
		Hero(10, "Cloudburst", "Storm cloud", Color.white, Shot(bullet, 0.5f, 1, 6f),
			new Special { specialType = FireEffect.SpecialType.AREA_WAVE, lastingEffectType = FireEffect.LastingEffectType.CLOUDBURST, tracers = new BulletTracer[0], damage = 0.2f, range = 6f, cooldown = 9f });
	}

	/// <summary>
	/// Wraps one tracer type into a standard attack; Shot(bullet, 0.6f, 3, 20f) gives period 0.6,
	/// numProjectiles 3 and spreadAngle 20.
	/// </summary>
	private static Standard Shot(BulletTracer tracer, float period, int count, float spread)
	{
		return new Standard { tracers = new[] { tracer }, period = period, numProjectiles = count, spreadAngle = spread };
	}

	/// <summary>
	/// index must lie within Ids (0 to 10 here); anything else throws IndexOutOfRangeException on
	/// the first Ids lookup.
	/// </summary>
	private static void Hero(int index, string name, string power, Color color, Standard standard, Special special)
	{
		GameObject go = Host.CreatePrefabTemplate(Ids[index]);
		// Through the static import of MenuScene, Obj with a Transform parent makes RectTransform
		// children. Legs sit at 0.5 and the torso at 1.2 under the root; the head is 0.7 under the
		// torso, so it is 1.9 above the root.
		Transform legs = Part("Legs", go.transform, 0.5f), torso = Part("Torso", go.transform, 1.2f), head = Part("Head", torso, 0.7f);
		Transform muzzle = Obj("Muzzle", torso).transform;
		// The muzzle is 0.6 forward of the torso, which puts it at (0, 1.2, 0.6) from the root.
		muzzle.localPosition = new Vector3(0f, 0f, 0.6f);
		// The walking states step on both feet each cycle; the controller knows characters 0 to 7.
		go.AddComponent<Animator>().clips = new[] { "walk", "walkLeft", "walkRight", "run" }.Select(s => Clip(s, 0.5f, true, 0.1f, "PlayFootStep", 0.35f, "PlayFootStep")).ToArray();
		// The modulo keeps the type between 0 and 7, so heft at index 9 gets 1 and cloudburst at
		// 10 gets 2. Set writes these four fields by name; the fields after it are assigned
		// directly.
		Body body = Set(go.AddComponent<Body>(), "id", Ids[index], "standardAttack", standard, "specialAttack", special, "animationCharacterType", index % 8);
		body.characterName = name;
		body.characterPower = power;
		// One transform is both the standard and the special attack origin.
		body.standardAttackTransform = body.specialAttackTransform = muzzle;
		body.headPivot = head;
		body.bodyPivot = torso;
		body.legsPivot = legs;
		// The hero's single color goes to all three gib colors.
		body.topGibsColor = body.middleGibsColor = body.bottomGibsColor = color;
		// Registration comes last, after every component and field of the template is in place.
		Host.RegisterPrefab("Prefabs/Heroes/" + Ids[index], go);
	}

	/// <summary>A blank block of the model: a child with a renderer.</summary>
	private static Transform Part(string name, Transform parent, float height)
	{
		GameObject go = Obj(name, parent);
		go.transform.localPosition = Vector3.up * height;
		go.AddComponent<MeshRenderer>();
		return go.transform;
	}

	/// <summary>A tracer template, kept outside the scenes: attacks name it and the pool clones it.
	/// The homing kinds fly as bodies (collider and rigidbody).</summary>
	private static T Tracer<T>(string name, float speed, GameObject hit) where T : BulletTracer
	{
		// Each tracer kind is its own template, while the hit effect passed in is shared.
		GameObject go = Host.CreatePrefabTemplate(name);
		// The test is for the exact type, so any T other than BulletTracer itself, here
		// NeedleTracer and HomingTracer, gets a 0.2 sphere collider and a rigidbody.
		if (typeof(T) != typeof(BulletTracer))
		{
			Set(go.AddComponent<SphereCollider>(), "radius", 0.2f);
			go.AddComponent<Rigidbody>();
		}
		// The glow child is the one object listed in objectsToHide.
		GameObject glow = Obj("Glow", go.transform);
		glow.AddComponent<MeshRenderer>();
		// The mask sets bits 8 and 10 (256 + 1024 = 1280), the players and cover layers; shift
		// binds tighter than the bitwise or. T is added before the TrailRenderer because Set's
		// target argument is evaluated before its pairs array.
		return Set(go.AddComponent<T>(), "speed", speed, "timeToLive", 0.5f, "destroyEffect", hit, "trailRenderer", go.AddComponent<TrailRenderer>(),
			"objectsToHide", new[] { glow }, "layerMask", (LayerMask)(1 << LevelPrefabs.PlayersLayer | 1 << LevelPrefabs.CoverLayer));
	}
}
