/*
 * Holds a single shop section value, declared static so every ShopTab component shares it.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class ShopTab : MonoBehaviour
{

	static public MenuShopBase.Sections tabWhenShopOpen;
}
