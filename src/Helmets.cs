using System.Collections.Generic;

/// <summary>
/// The player's helmets, as the login gives them.
/// </summary>
public static class Helmets
{
	public static List<Helmet> helmets = new List<Helmet>();

	public static Helmet GetActiveHelmet()
	{
		return helmets.Find(h => h.active);
	}

	public static Helmet GetHelmetViaType(int type)
	{
		return helmets.Find(h => h.type == type);
	}
}
