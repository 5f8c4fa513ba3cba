using UnityEngine;
using Special = FireEffect.SpecialAttackDescriptor;
using Standard = FireEffect.StandardAttackDescriptor;

/// <summary>
/// The hero prefabs under Prefabs/Heroes: the five default heroes of GameController, each a Body with
/// pivots, an attack origin and plain attack values; together their specials cover the special types.
/// </summary>
public static class HeroPrefabs
{
	public static readonly string[] Ids = { "americaneagle", "hoopla", "superdad", "limelight", "icecube" };

	public static void Register()
	{
		BulletTracer bullet = Tracer<BulletTracer>("BulletTracer", 0.1f);
		Hero(0, "Eagle", "Rapid fire", Color.blue, Shot(bullet, 0.5f, 1, 6f),
			new Special { specialType = FireEffect.SpecialType.STANDARD, tracers = new[] { bullet }, period = 0.1f, numProjectiles = 1, spreadAngle = 10f, duration = 3f, cooldown = 10f });
		Hero(1, "Hoopla", "Draining shots", Color.green, Shot(bullet, 0.4f, 1, 8f),
			new Special { specialType = FireEffect.SpecialType.DRAIN_FABFEM, lastingEffectType = FireEffect.LastingEffectType.FABFEM, tracers = new[] { bullet }, period = 0.3f, numProjectiles = 1, duration = 4f, cooldown = 12f });
		Hero(2, "Super Dad", "Spinning barrage", Color.red, Shot(bullet, 0.6f, 3, 20f),
			new Special { specialType = FireEffect.SpecialType.AREA_PROJECTILES, tracers = new[] { bullet }, numProjectiles = 24, spreadAngle = 360f, stagger = 0.02f, cooldown = 8f });
		Hero(3, "Limelight", "Light shield", Color.white, Shot(bullet, 0.5f, 1, 4f),
			new Special { specialType = FireEffect.SpecialType.SHIELD_LIMELIGHT, tracers = new BulletTracer[0], duration = 3f, cooldown = 10f });
		Hero(4, "Ice Cube", "Freezing wave", Color.cyan, Shot(bullet, 0.7f, 1, 2f),
			new Special { specialType = FireEffect.SpecialType.AREA_WAVE, lastingEffectType = FireEffect.LastingEffectType.ICECUBE, tracers = new BulletTracer[0], damage = 0.3f, range = 6f, cooldown = 9f });
	}

	private static Standard Shot(BulletTracer tracer, float period, int count, float spread)
	{
		return new Standard { tracers = new[] { tracer }, period = period, numProjectiles = count, spreadAngle = spread };
	}

	private static void Hero(int index, string name, string power, Color color, Standard standard, Special special)
	{
		GameObject go = Host.CreatePrefabTemplate(Ids[index]);
		Transform legs = Part("Legs", go.transform, 0.5f), torso = Part("Torso", go.transform, 1.2f), head = Part("Head", torso, 0.7f);
		Transform muzzle = new GameObject("Muzzle").transform;
		muzzle.SetParent(torso, false);
		muzzle.localPosition = new Vector3(0f, 0f, 0.6f);
		go.AddComponent<Animator>();
		Body body = go.AddComponent<Body>();
		body.characterName = name;
		body.characterPower = power;
		body.standardAttackTransform = body.specialAttackTransform = muzzle;
		body.headPivot = head;
		body.bodyPivot = torso;
		body.legsPivot = legs;
		body.topGibsColor = body.middleGibsColor = body.bottomGibsColor = color;
		MenuScene.Set(body, "id", Ids[index], "standardAttack", standard, "specialAttack", special, "animationCharacterType", index);
		Host.RegisterPrefab("Prefabs/Heroes/" + Ids[index], go);
	}

	/// <summary>A blank block of the model: a child with a renderer.</summary>
	private static Transform Part(string name, Transform parent, float height)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = Vector3.up * height;
		go.AddComponent<MeshRenderer>();
		return go.transform;
	}

	/// <summary>A tracer template, kept outside the scenes; attacks name it and the pool clones it.</summary>
	public static T Tracer<T>(string name, float damage) where T : BulletTracer
	{
		T tracer = Host.CreatePrefabTemplate(name).AddComponent<T>();
		return MenuScene.Set(tracer, "damage", damage, "speed", 40f, "objectsToHide", new GameObject[0],
			"layerMask", (LayerMask)(LayerMask.GetMask("Default", "Players") | 1 << 10));
	}
}
