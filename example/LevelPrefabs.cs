using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The prefabs of the level scenes: the player and the bot, the tracers, the coin pickup, gibs and
/// effects. Art is blank placeholders (a renderer, particles, a sound source).
/// </summary>
public static class LevelPrefabs
{
	public const int PlayersLayer = 8;
	public const int CoverLayer = 10;
	public const string CoinPath = "Prefabs/Pickups/Coin";
	public const string TracerPath = "Prefabs/Tracers/";

	public static void Register()
	{
		LayerMask.SetLayerName(PlayersLayer, "Players");
		LayerMask.SetLayerName(CoverLayer, "Cover");

		GameObject hitEffect = Template("HitEffect");
		Add<ParticleSystem>(hitEffect);
		Add<DestroyAfter>(hitEffect, "pooled", true, "after", 0.5f);
		int mask = 1 << PlayersLayer | 1 << CoverLayer;
		Tracer<BulletTracer>("Bullet", 40f, hitEffect, mask, false);
		Tracer<HomingTracer>("Homing", 12f, hitEffect, mask, true);
		Tracer<NeedleTracer>("Needle", 15f, hitEffect, mask, true);

		GameObject spawnEffect = Template("SpawnEffect");
		Add<ParticleSystem>(spawnEffect);
		Add<SpawnEffect>(spawnEffect, "ttl", 1f, "velocity", Vector3.up);

		GameObject gibs = Template("PlayerGibs");
		Add<PlayerGibs>(gibs, "topGibs", Gibs(gibs, "Top"), "middleGibs", Gibs(gibs, "Middle"), "bottomGibs", Gibs(gibs, "Bottom"));

		GameObject bunnyProjectile = Template("BunnyProjectile");
		Add<MeshRenderer>(bunnyProjectile);

		Host.RegisterPrefab("Prefabs/NetworkedPlayer", Player("NetworkedPlayer", typeof(NetworkedPlayer), spawnEffect, gibs, bunnyProjectile, hitEffect));
		GameObject ai = Player("AIPlayer", typeof(AIPlayer), spawnEffect, gibs, bunnyProjectile, hitEffect);
		Add<NavMeshAgent>(ai);
		Set(ai.GetComponent<AIPlayer>(), "destLR", Add<LineRenderer>(ai));
		Host.RegisterPrefab("Prefabs/AIPlayer", ai);

		GameObject coin = Template("Coin");
		Add<PhotonView>(coin);
		Add<MeshRenderer>(coin);
		Add<SphereCollider>(coin, "isTrigger", true, "radius", 0.75f);
		Add<Rigidbody>(coin);
		Add<Pickup>(coin, "prefabPath", CoinPath, "pickupType", PickupType.COIN, "spawnEffect", spawnEffect);
		Host.RegisterPrefab(CoinPath, coin);
	}

	/// <summary>
	/// A registered tracer prefab (Bullet, Homing or Needle) for the heroes' attack descriptors.
	/// </summary>
	public static BulletTracer Tracer(string kind)
	{
		return ((GameObject)Resources.Load(TracerPath + kind)).GetComponent<BulletTracer>();
	}

	static void Tracer<T>(string kind, float speed, GameObject hitEffect, int mask, bool body) where T : BulletTracer
	{
		GameObject t = Template(kind + "Tracer");
		if (body)
		{
			Add<SphereCollider>(t, "radius", 0.2f);
			Add<Rigidbody>(t);
		}
		Add<T>(t, "layerMask", (LayerMask)mask, "speed", speed, "timeToLive", 0.5f, "destroyEffect", hitEffect,
			"trailRenderer", Add<TrailRenderer>(t), "objectsToHide", new[] { Art("Glow", t) });
		Host.RegisterPrefab(TracerPath + kind, t);
	}

	static GameObject Player(string name, Type type, GameObject spawnEffect, GameObject gibs, GameObject projectile, GameObject explosion)
	{
		GameObject p = Template(name);
		p.layer = PlayersLayer;
		Add<PhotonView>(p);
		NetworkedPlayer np = (NetworkedPlayer)p.AddComponent(type);
		GameObject bar = Obj("HealthBar", p, 0f, 2.2f, 0f), shield = Obj("Shield", bar);
		GameObject bunny = Obj("BunnyEffect", p), cloud = Effect(p, "CloudBurst");
		cloud.SetActive(false);
		Add<HideAfter>(cloud, "after", 2f);
		Set(np, "spawnEffect", spawnEffect, "gibsObject", gibs, "aimIndicator", Art("AimIndicator", p), "anim", Add<Animation>(p),
			"sphereCollider", Add<SphereCollider>(p, "center", new Vector3(0f, 0.75f, 0f), "radius", 0.75f),
			"fireEffect", Add<FireEffect>(Obj("FireEffect", p, 0f, 0.75f, 0.4f), "shooter", np),
			"shieldParticles", Add<ParticleSystem>(Obj("ShieldParticles", p)), "healthParticles", Add<ParticleSystem>(Obj("HealthParticles", p)),
			"healthBar", Add<HealthBar>(bar, "healthBar", Art("Health", bar), "networkedPlayer", np, "shieldBar", Art("ShieldBar", shield),
				"shieldContainer", shield, "baseIndicatorTransform", Obj("Indicators", bar).transform,
				"spreadIndicator", Indicator(bar, "Spread"), "laserIndicator", Indicator(bar, "Laser"), "needleIndicator", Indicator(bar, "Needle")),
			"beeEffect", Effect(p, "Bee"), "phoenixEffect", Effect(p, "Phoenix"), "iceCubeEffect", Effect(p, "IceCube"),
			"candyManEffect", Effect(p, "CandyMan"), "heftEffect", Effect(p, "Heft"), "cloudBurstEffect", cloud,
			"limelightEffect", Effect(p, "Limelight"), "captainEffect", Effect(p, "Captain"),
			"fabFemmeEffect_main", Effect(p, "FabFemme"), "fabFemmeEffect_drain", Effect(p, "FabFemmeDrain"),
			"bunnyEffect", Add<BunnyEffect>(bunny, "projectile", projectile, "explosion", explosion, "explosionSound", Add<AudioSource>(bunny),
				"arc", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f))));
		return p;
	}

	static PickupIndicator Indicator(GameObject bar, string name)
	{
		GameObject i = Obj(name + "Indicator", bar);
		object[] bars = new object[5];
		for (int b = 0; b < bars.Length; b++)
		{
			bars[b] = new object[] { "gameObject", Art("Bar" + b, i) };
		}
		return Add<PickupIndicator>(i, "progressBars", bars);
	}

	static GameObject[] Gibs(GameObject parent, string name)
	{
		GameObject g = Art(name, parent);
		Add<Rigidbody>(g);
		return new[] { g };
	}

	/// <summary>
	/// A placeholder effect: particles and a looping sound.
	/// </summary>
	static GameObject Effect(GameObject parent, string name)
	{
		GameObject e = Obj(name + "Effect", parent);
		Add<ParticleSystem>(e);
		Add<AudioSource>(e, "clip", AudioClip.Create(name, 44100, 1, 44100, false), "loop", true);
		return e;
	}

	// Building helpers shared by the level scenes.

	/// <summary>
	/// A prefab template (outside every scene).
	/// </summary>
	internal static GameObject Template(string name)
	{
		return Host.CreatePrefabTemplate(name);
	}

	/// <summary>
	/// A child object; parented before it gets components, so an inactive parent delays their Awake.
	/// </summary>
	internal static GameObject Obj(string name, GameObject parent, float x = 0f, float y = 0f, float z = 0f, bool ui = false)
	{
		GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
		}
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// A child with a blank renderer.
	/// </summary>
	internal static GameObject Art(string name, GameObject parent)
	{
		GameObject go = Obj(name, parent);
		Add<MeshRenderer>(go);
		return go;
	}

	internal static T Add<T>(GameObject go, params object[] fields) where T : Component
	{
		return Set(go.AddComponent<T>(), fields);
	}

	/// <summary>
	/// Sets fields by name at any access level (the inspector's part): name, value, name, value...
	/// An object[] given for an array field makes that array; an object[] item of another type makes
	/// a new element with those fields.
	/// </summary>
	internal static T Set<T>(T target, params object[] fields)
	{
		for (int i = 0; i < fields.Length; i += 2)
		{
			FieldInfo f = null;
			for (Type t = target.GetType(); f == null; t = t.BaseType)
			{
				f = t.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			}
			object value = fields[i + 1];
			object[] items = value as object[];
			if (items != null && f.FieldType.IsArray && !f.FieldType.IsInstanceOfType(value))
			{
				Type element = f.FieldType.GetElementType();
				Array array = Array.CreateInstance(element, items.Length);
				for (int j = 0; j < items.Length; j++)
				{
					array.SetValue(element.IsInstanceOfType(items[j]) ? items[j] : Set(Activator.CreateInstance(element, true), (object[])items[j]), j);
				}
				value = array;
			}
			f.SetValue(target, value);
		}
		return target;
	}
}
