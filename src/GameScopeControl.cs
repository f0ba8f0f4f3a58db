using UnityEngine;

public class GameScopeControl : MonoBehaviour
{
	public Camera mainCamera;
	/// <summary>
	/// True while the player looks through the scope.
	/// </summary>
	public bool scoped;

	public bool InScope()
	{
		return scoped;
	}
}
