using UnityEngine;

public class GameActionButtons : MonoBehaviour
{
	/// <summary>
	/// The thermal-vision button; it holds a SpecialButton.
	/// </summary>
	public tk2dUIItem hideButton;
}
