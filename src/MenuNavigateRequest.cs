using UnityEngine;
using DankoKozar.Unity.Utils;

/// <summary>
/// Sits on the object that holds the menu screens as its children.
/// </summary>
public class MenuNavigateRequest : MonoBehaviour
{
	private static MenuNavigateRequest m_Instance = null;

	void Awake()
	{
		m_Instance = this;
	}

	/// <summary>
	/// Shows the menu screen of that name and hides the others.
	/// </summary>
	public static void ShowMenu(string name)
	{
		GameObjectUtil.IterateChildren(m_Instance.gameObject, (GameObject screen) => screen.SetActive(screen.name == name), false);
	}
}
