using System.Collections.Generic;

/// <summary>
/// The player's weapons, as the login gives them.
/// </summary>
public static class Weapons
{
	public static List<Weapon> weapons = new List<Weapon>();

	public static Weapon GetActiveWeapon()
	{
		return weapons.Find(w => w.active);
	}

	public static Weapon GetWeaponViaType(int type)
	{
		return weapons.Find(w => w.type == type);
	}
}
