using UnityEngine;
using Facebook.Unity;

/// <summary>
/// Put on a bonus dialog's share button: a click shares the dialog's header.
/// </summary>
public class FacebookRankUpShare : MonoBehaviour
{
	void Awake()
	{
		GetComponent<tk2dUIItem>().OnClickUIItem += Share;
	}

	void Share(tk2dUIItem item)
	{
		// The button sits two levels below the dialog, as Menu.BonusClick expects.
		FB.ShareLink(item.transform.parent.parent.GetComponent<BonusDialog>().header.text);
	}
}
