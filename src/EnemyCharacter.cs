using UnityEngine;

/// <summary>
/// The enemy prefabs in their three poses.
/// </summary>
public class EnemyCharacter
{
	public static EnemyCharacter enemy = new EnemyCharacter();

	public GameObject standPrefab;
	public GameObject sitPrefab;
	public GameObject lyingPrefab;
}
