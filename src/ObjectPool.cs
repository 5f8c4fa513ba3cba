using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
	private GameObject prefab;
	public GameObject Prefab { get { return prefab; } set { prefab = value; } }
	
	private Queue<GameObject> pool;
	public int Count { get { return pool.Count; } }
	
	public void Awake()
	{
		pool = new Queue<GameObject>();
	}
	
	public GameObject Instantiate(Vector3 position, Quaternion rotation)
	{
		GameObject obj = null;
		
		// An empty pool creates a fresh copy of the prefab instead of failing.
		if (pool.Count < 1)
		{
			obj = Instantiate(prefab, position, rotation) as GameObject;
		}
		else
		{
			obj = pool.Dequeue();
			
			obj.transform.parent = null;
			obj.transform.position = position;
			obj.transform.rotation = rotation;
			// Be sure to activate recursively
			obj.SetActiveRecursively(true);
			
			// Send a message to reinititialize the object
			obj.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
		}
		
		return obj;
	}
	
	public void Recycle(GameObject obj)
	{
		// A recycled object stays inactive and parented under the pool until Instantiate reverses
		// both.
		obj.active = false;
		
		// Be sure to make the object a child of the object pool
		obj.transform.parent = gameObject.transform;
		
		pool.Enqueue(obj);
	}
}
