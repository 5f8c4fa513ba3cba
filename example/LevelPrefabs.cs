/*
 * Registers the player prefabs, the coin pickup and the effects they share, and holds the building
 * helpers used across the level builders. Register names the two layers and builds the hit, spawn,
 * gibs and bunny projectile templates. It passes them to Player for both the networked and the AI
 * player, and the AI copy gets a NavMeshAgent and a LineRenderer before it registers. The coin
 * registers at CoinPath, which its Pickup stores and the arena builder loads. The Obj here makes
 * plain-Transform objects at a local position, unlike MenuScene.Obj.
 */
using System;
using System.Reflection;
using UnityEngine;
using static MenuScene;

/// <summary>
/// The prefabs of the level scenes: the player and the bot, the coin pickup, gibs and effects (the
/// tracers come with the heroes); and the building helpers the example's builders share. Art is
/// blank placeholders: a renderer, particles, a sound source.
/// </summary>
public static class LevelPrefabs
{
	/// <summary>
	/// Players sit on layer 8 and cover on layer 10; the tracer layer masks, the player layer, the
	/// cover wall and the sliding door's trigger mask are all built from these two values.
	/// </summary>
	public const int PlayersLayer = 8;
	public const int CoverLayer = 10;
	/// <summary>
	/// The registered coin path, the Pickup's prefabPath and the arena builder's Resources.Load all
	/// use this one string, so they cannot drift apart.
	/// </summary>
	public const string CoinPath = "Prefabs/Pickups/Coin";

	public static void Register()
	{
		LayerMask.SetLayerName(PlayersLayer, "Players");
		LayerMask.SetLayerName(CoverLayer, "Cover");

		// The hit effect becomes the bunny effect's explosion; the spawn effect is shared by both
		// players and the coin.
		GameObject hitEffect = Template("HitEffect"), spawnEffect = Template("SpawnEffect");
		hitEffect.AddComponent<ParticleSystem>();
		Add<DestroyAfter>(hitEffect, "pooled", true, "after", 0.5f);
		spawnEffect.AddComponent<ParticleSystem>();
		Add<SpawnEffect>(spawnEffect, "ttl", 1f, "velocity", Vector3.up);
		GameObject gibs = Template("PlayerGibs"), projectile = Template("BunnyProjectile");
		// Each gib group is an array holding one child with a renderer and a rigidbody.
		Add<PlayerGibs>(gibs, "topGibs", Gibs(gibs, "Top"), "middleGibs", Gibs(gibs, "Middle"), "bottomGibs", Gibs(gibs, "Bottom"));
		projectile.AddComponent<MeshRenderer>();

		// The networked player registers as soon as it is built; the AI player needs two more
		// components and its destLR field first, so it registers afterwards.
		Host.RegisterPrefab("Prefabs/NetworkedPlayer", Player("NetworkedPlayer", typeof(NetworkedPlayer), spawnEffect, gibs, projectile, hitEffect));
		GameObject ai = Player("AIPlayer", typeof(AIPlayer), spawnEffect, gibs, projectile, hitEffect);
		ai.AddComponent<NavMeshAgent>();
		Set(ai.GetComponent<AIPlayer>(), "destLR", ai.AddComponent<LineRenderer>());
		Host.RegisterPrefab("Prefabs/AIPlayer", ai);

		GameObject coin = Template("Coin");
		coin.AddComponent<PhotonView>();
		coin.AddComponent<MeshRenderer>();
		coin.AddComponent<Rigidbody>();
		// The coin's sphere is a trigger of radius 0.75.
		Add<SphereCollider>(coin, "isTrigger", true, "radius", 0.75f);
		Add<Pickup>(coin, "prefabPath", CoinPath, "pickupType", PickupType.COIN, "spawnEffect", spawnEffect);
		Host.RegisterPrefab(CoinPath, coin);
	}

	/// <summary>
	/// type must be NetworkedPlayer or derive from it, or the cast below throws
	/// InvalidCastException; explosion goes to the bunny effect.
	/// </summary>
	static GameObject Player(string name, Type type, GameObject spawnEffect, GameObject gibs, GameObject projectile, GameObject explosion)
	{
		GameObject p = Template(name);
		// Putting the player on PlayersLayer is what the tracers' layer mask bit matches.
		p.layer = PlayersLayer;
		p.AddComponent<PhotonView>();
		NetworkedPlayer np = (NetworkedPlayer)p.AddComponent(type);
		// The health bar floats 2.2 above the root with the shield under it; the cloud effect
		// starts inactive and gets a HideAfter of 2.
		GameObject bar = Obj("HealthBar", p, 0f, 2.2f, 0f), shield = Obj("Shield", bar), bunny = Obj("BunnyEffect", p), cloud = Effect(p, "CloudBurst");
		cloud.SetActive(false);
		Add<HideAfter>(cloud, "after", 2f);
		// The collider's center at 0.75 with radius 0.75 puts its bottom at the root's y of 0. The
		// fire effect sits at (0, 1.2, 0.6), the same offset as a hero's muzzle from its root. The
		// bunny arc runs 0, then 1 at half time, then 0 again.
		Set(np, "spawnEffect", spawnEffect, "gibsObject", gibs, "aimIndicator", Art("AimIndicator", p), "anim", p.AddComponent<Animation>(),
			"sphereCollider", Add<SphereCollider>(p, "center", new Vector3(0f, 0.75f, 0f), "radius", 0.75f),
			"fireEffect", Add<FireEffect>(Obj("FireEffect", p, 0f, 1.2f, 0.6f), "shooter", np),
			"shieldParticles", Obj("ShieldParticles", p).AddComponent<ParticleSystem>(), "healthParticles", Add<HealEffect>(Obj("HealthParticles", p), "speed", 4f).gameObject.AddComponent<ParticleSystem>(),
			"healthBar", Add<HealthBar>(bar, "healthBar", Art("Health", bar), "networkedPlayer", np, "shieldBar", Art("ShieldBar", shield),
				"shieldContainer", shield, "baseIndicatorTransform", Obj("Indicators", bar).transform,
				"spreadIndicator", Indicator(bar, "Spread"), "laserIndicator", Indicator(bar, "Laser"), "needleIndicator", Indicator(bar, "Needle")),
			"beeEffect", Effect(p, "Bee"), "phoenixEffect", Effect(p, "Phoenix"), "iceCubeEffect", Effect(p, "IceCube"),
			"candyManEffect", Effect(p, "CandyMan"), "heftEffect", Effect(p, "Heft"), "cloudBurstEffect", cloud,
			"limelightEffect", Effect(p, "Limelight"), "captainEffect", Effect(p, "Captain"),
			"fabFemmeEffect_main", Effect(p, "FabFemme"), "fabFemmeEffect_drain", Effect(p, "FabFemmeDrain"),
			"bunnyEffect", Add<BunnyEffect>(bunny, "projectile", projectile, "explosion", explosion, "explosionSound", bunny.AddComponent<AudioSource>(),
				"arc", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f))));
		return p;
	}

	/// <summary>
	/// Builds five bars, Bar0 to Bar4, each becoming a ProgressBarInfo whose gameObject field is
	/// set, through Elements on PickupIndicator's nested type.
	/// </summary>
	static PickupIndicator Indicator(GameObject bar, string name)
	{
		GameObject i = Obj(name + "Indicator", bar);
		object[][] bars = new object[5][];
		for (int b = 0; b < bars.Length; b++)
		{
			bars[b] = new object[] { "gameObject", Art("Bar" + b, i) };
		}
		return Add<PickupIndicator>(i, "progressBars", Elements(typeof(PickupIndicator), "ProgressBarInfo", bars));
	}

	static GameObject[] Gibs(GameObject parent, string name)
	{
		GameObject g = Art(name, parent);
		g.AddComponent<Rigidbody>();
		return new[] { g };
	}

	/// <summary>
	/// A placeholder effect: particles and a looping sound.
	/// </summary>
	static GameObject Effect(GameObject parent, string name)
	{
		GameObject e = Obj(name + "Effect", parent);
		e.AddComponent<ParticleSystem>();
		// 44100 samples on one channel at 44100 Hz gives a one-second clip, set to loop.
		Add<AudioSource>(e, "clip", AudioClip.Create(name, 44100, 1, 44100, false), "loop", true);
		return e;
	}

	// Building helpers shared by the example's builders.

	/// <summary>
	/// A prefab template (outside every scene).
	/// </summary>
	public static GameObject Template(string name)
	{
		return Host.CreatePrefabTemplate(name);
	}

	/// <summary>
	/// A child object, parented before it gets components: under a template or while a scene builds,
	/// their Awake waits.
	/// </summary>
	public static GameObject Obj(string name, GameObject parent, float x = 0f, float y = 0f, float z = 0f)
	{
		// A plain GameObject gets an ordinary Transform; a null parent leaves it at the scene
		// root.
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
		}
		// The position is set after SetParent with worldPositionStays false, so x, y and z are
		// local to the parent.
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// A child with a blank renderer.
	/// </summary>
	public static GameObject Art(string name, GameObject parent)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<MeshRenderer>();
		return go;
	}

	public static T Add<T>(GameObject go, params object[] fields) where T : Component
	{
		// The component is added first, then its fields are set by name through MenuScene.Set, and
		// it is returned for chaining.
		return Set(go.AddComponent<T>(), fields);
	}

	/// <summary>
	/// An array of the owner's private serializable class, one element per list of field pairs.
	/// </summary>
	public static Array Elements(Type owner, string nested, object[][] items)
	{
		// Only non-public nested types are searched, so a public one comes back null and
		// CreateInstance then throws ArgumentNullException.
		Type t = owner.GetNestedType(nested, BindingFlags.NonPublic);
		Array array = Array.CreateInstance(t, items.Length);
		for (int i = 0; i < items.Length; i++)
		{
			// The true argument lets Activator use a non-public constructor; each row of items is
			// a name and value list for Set, and an empty items array gives a zero-length array.
			array.SetValue(Set(Activator.CreateInstance(t, true), items[i]), i);
		}
		return array;
	}
}
