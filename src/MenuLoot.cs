using UnityEngine;

public class MenuLoot : Menu {
	[SerializeField]
	private LootBox lootbox;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Starts the loot box on every open, after menuObj is active.
	/// </summary>
	public override void OpenMenu(){
		base.OpenMenu();
		lootbox.StartLootBox();
	}
}
