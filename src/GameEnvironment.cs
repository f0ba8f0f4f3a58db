using UnityEngine;

/// <summary>
/// The map of each game scene, kept from the loading scene until the game scene uses it.
/// </summary>
public class GameEnvironment
{
	public static GameEnvironment environmentGame = new GameEnvironment();
	public static GameEnvironment environmentGame2 = new GameEnvironment();
	public static GameEnvironment environmentGame3 = new GameEnvironment();
	public static GameEnvironment environmentGame5 = new GameEnvironment();

	public GameObject mapPrefab;
}
