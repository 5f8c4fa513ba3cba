/// <summary>
/// Members take implicit values 0 to 36 in declaration order. Appending keeps existing numbers, but
/// inserting or reordering shifts every later member's integer value.
/// </summary>
public enum GameSound
{
	Gameplay_HealthRegen,
	Gameplay_ShieldHit,
	Gameplay_GunShot_Standard,
	Gameplay_Gunshot_Spread,
	Gameplay_Gunshot_Laser,
	Menu_Coin_Ching,
	Tutorial_ShortBeep,
	Tutorial_LongBeep,
	Menu_SettingsOpen,
	Menu_SettingsClose,
	Gameplay_Player_Hurt,
	Gameplay_Player_Die,
	Gameplay_Laser_Hurt,
	Gameplay_Player_Spawn,
	Gameplay_Pickup_Spawn,
	Gameplay_Pickup_Pickup,
	Gameplay_Pickup_Expire,
	Gameplay_SnowDoor_Open,
	Gameplay_SnowDoor_Close,
	Gameplay_Step_Metal1,
	Gameplay_Step_Metal2,
	Gameplay_Step_Grass1,
	Gameplay_Step_Grass2,
	Gameplay_Step_Sand1,
	Gameplay_Step_Sand2,
	Gameplay_Step_Snow1,
	Gameplay_Step_Snow2,
	Gameplay_MatchEnd,
	Menu_Swish,
	Menu_Tada,
	Menu_CrateOpen,
	Menu_TitleSound,
	Gameplay_Gunshot_Needle,
	Gameplay_Needle_Hurt,
	Menu_Forward,
	Menu_Back,
	Menu_Ratchet
}
