using UnityEngine;

/// <summary>
/// A message dialog with a header and a text.
/// </summary>
public class MessageGirl02Dialog : MonoBehaviour
{
	public tk2dTextMesh header;
	public tk2dTextMesh message;

	public void SetHeader(string text)
	{
		header.text = text;
		header.Commit();
	}

	public void SetMessage(string text)
	{
		message.text = text;
		message.Commit();
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}
}
