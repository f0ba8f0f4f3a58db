using UnityEngine;

public class MenuShopBase : MonoBehaviour
{
	/// <summary>
	/// One shop section for each money type.
	/// </summary>
	public enum Sections { Dollars, Crystals, Boosters }
}
