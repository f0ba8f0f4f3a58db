using UnityEngine;

public class GameEnemy : MonoBehaviour
{
	public int team;
	/// <summary>
	/// 0 to 100: the higher, the more often a thermal scan misses the enemy.
	/// </summary>
	public float hideChance;
}
