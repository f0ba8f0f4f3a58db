using UnityEngine;

public class MenuSquad : MonoBehaviour
{
	public enum Sections { squad }

	/// <summary>
	/// The squad and section the squad menu opens on.
	/// </summary>
	public static int squadID;
	public static Sections currentSection;
}
