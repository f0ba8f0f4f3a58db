using UnityEngine;

/// <summary>
/// The spawn points; enemies are spawned under them.
/// </summary>
public class GameSpawnPoints : MonoBehaviour
{
	public GameEnemy[] GetEnemies()
	{
		return GetComponentsInChildren<GameEnemy>();
	}
}
