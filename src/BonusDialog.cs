using UnityEngine;

/// <summary>
/// A reward dialog: its texts, the amount and currency or three booster counts, and the Get and
/// share buttons, each two levels below this root.
/// </summary>
public class BonusDialog : MonoBehaviour
{
	public tk2dUIItem getButton;
	public tk2dUIItem facebookButton;
	public tk2dTextMesh header;
	public tk2dTextMesh subHeader;
	public tk2dTextMesh getButtonText;
	public tk2dTextMesh facebookButtonText;
	public tk2dTextMesh valueText;

	public void SetHeader(string text) { SetText(header, text); }

	public void SetSubHeader(string text) { SetText(subHeader, text); }

	public void SetGetButtonText(string text) { SetText(getButtonText, text); }

	public void SetFacebookButtonText(string text) { SetText(facebookButtonText, text); }

	public void SetBonusValue(Money.MoneyTypes moneytype, int value)
	{
		SetText(valueText, value + " " + moneytype);
	}

	public void SetBoosterValue(int first, int second, int third)
	{
		SetText(valueText, first + " / " + second + " / " + third + " " + Money.MoneyTypes.Boosters);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		Destroy(gameObject);
	}

	void SetText(tk2dTextMesh mesh, string text)
	{
		mesh.text = text;
		mesh.Commit();
	}
}
