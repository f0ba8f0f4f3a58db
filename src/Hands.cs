using UnityEngine;

/// <summary>
/// The player's hands model.
/// </summary>
public class Hands
{
	public static Hands hands = new Hands();

	public GameObject model;
}
