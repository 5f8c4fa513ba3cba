using UnityEngine;

/// <summary>
/// Its Start and Update are empty, so it behaves exactly like the base Menu.
/// </summary>
public class MenuLevelSelectSP : Menu {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}
}
