using UnityEngine;

/// <summary>
/// Spawns one pickup at this point over the network, chosen at random with each type's chance in
/// proportion to its weight.
/// </summary>
public class PickupSpawn : Photon.MonoBehaviour 
{
	[System.Serializable]
	private class WeightedPickup
	{
		public Pickup pickup;
		public float weight;
	}

	[SerializeField] private WeightedPickup[] availablePickups;

	public void SpawnPickup()
	{
		// Nothing spawns without a current arena, once the arena's pickup limit is reached, or
		// while another pickup is within one unit of this point.
		if (Arena.Current() == null || FindObjectsOfType<Pickup>().Length >= Arena.Current().maxConcurrentPickups || PickupExists()) 
			return;
		
		if (availablePickups.Length > 0)
		{
			float totWeight = 0;
			
			foreach (WeightedPickup wp in availablePickups)
			{
				totWeight += wp.weight;
			}
			
			// The random value picks the first entry whose running total reaches it. With weights
			// 1 and 3 the total is 4, and a value of 2.5 selects the second entry.
			float weightedGuess = Random.Range(0f, totWeight);
			
			float runningWeight = 0.0f;
			
			for (int i = 0; i < availablePickups.Length; i++)
			{
				WeightedPickup w = availablePickups[i];
				
				runningWeight += w.weight;
				
				if (weightedGuess <= runningWeight)
				{
					PhotonNetwork.Instantiate(w.pickup.prefabPath, transform.position, transform.rotation, 0);
					
					return;
				}
			}

			// If no entry was chosen, for example after float rounding, a uniformly random entry
			// is used.
			PhotonNetwork.Instantiate(availablePickups[Random.Range(0, availablePickups.Length)].pickup.prefabPath, transform.position, transform.rotation, 0);
		}
	}

	private bool PickupExists()
	{
		Pickup[] pickups = GameObject.FindObjectsOfType<Pickup>();
		
		foreach (Pickup pick in pickups)
		{
			if (Vector3.Distance(pick.transform.position, transform.position) < 1f)
				return true;
		}

		return false;
	}
}
