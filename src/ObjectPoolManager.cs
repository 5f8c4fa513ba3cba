using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One ObjectPool per prefab. A released object goes back to the pool it came from; objects that
/// came from no pool are destroyed.
/// </summary>
public class ObjectPoolManager : MonoBehaviour
{
	private static ObjectPoolManager instance;

	private Dictionary<GameObject, ObjectPool> pools = new Dictionary<GameObject, ObjectPool>();
	private Dictionary<GameObject, ObjectPool> pooledFrom = new Dictionary<GameObject, ObjectPool>();

	public static ObjectPoolManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("ObjectPoolManager").AddComponent<ObjectPoolManager>();
			}
			return instance;
		}
	}

	public static GameObject CreatePooled(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		ObjectPoolManager m = Instance;
		ObjectPool pool;
		if (!m.pools.TryGetValue(prefab, out pool) || pool == null)
		{
			pool = new GameObject(prefab.name + "Pool").AddComponent<ObjectPool>();
			pool.transform.parent = m.transform;
			pool.Prefab = prefab;
			m.pools[prefab] = pool;
		}
		GameObject obj = pool.Instantiate(position, rotation);
		m.pooledFrom[obj] = pool;
		return obj;
	}

	public static void DestroyPooled(GameObject obj)
	{
		if (obj == null)
			return;
		ObjectPool pool;
		if (instance != null && instance.pooledFrom.TryGetValue(obj, out pool) && pool != null)
		{
			// Already idle in its pool: releasing twice would queue it twice.
			if (obj.transform.parent != pool.transform)
				pool.Recycle(obj);
		}
		else
		{
			Destroy(obj);
		}
	}

	public static void DestroyPooled(GameObject obj, float delay)
	{
		Instance.StartCoroutine(DestroyPooledAfter(obj, delay));
	}

	private static IEnumerator DestroyPooledAfter(GameObject obj, float delay)
	{
		yield return new WaitForSeconds(delay);
		DestroyPooled(obj);
	}

	/// <summary>
	/// Destroys every pool with its idle objects; objects still in use are destroyed when released.
	/// </summary>
	public void Purge()
	{
		foreach (ObjectPool pool in pools.Values)
		{
			if (pool != null)
				Destroy(pool.gameObject);
		}
		pools.Clear();
		pooledFrom.Clear();
	}
}
