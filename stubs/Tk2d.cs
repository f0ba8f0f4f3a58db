// Stand-in for the 2D Toolkit plug-in (tk2d, not rebuilt): the camera, the platform, the UI items
// and the text meshes the game's scripts use. Press, Release and Click are the host side.
using System;
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public static tk2dCamera Instance;
	public Vector2 TargetResolution = new Vector2(1024, 768);
	/// <summary>The screen in camera units, centred on the camera.</summary>
	public Rect ScreenExtents { get { return new Rect(-TargetResolution.x / 2f, -TargetResolution.y / 2f, TargetResolution.x, TargetResolution.y); } }
	void Awake() { Instance = this; }
}

public static class tk2dSystem
{
	public static string CurrentPlatform = "";
}

public class tk2dUIManager : MonoBehaviour
{
	public static tk2dUIManager Instance;
	public bool InputEnabled = true;
	void Awake() { Instance = this; }
}

public struct tk2dUITouch
{
	public int fingerId;
}

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown;
	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnUpUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;
	public tk2dUITouch Touch;

	public void Press(int fingerId)
	{
		Touch = new tk2dUITouch { fingerId = fingerId };
		if (OnDown != null) OnDown();
		if (OnDownUIItem != null) OnDownUIItem(this);
	}
	public void Release() { if (OnUpUIItem != null) OnUpUIItem(this); }
	public void Click()
	{
		Press(0);
		Release();
		if (OnClickUIItem != null) OnClickUIItem(this);
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public int maxChars = 16;
	public void Commit() { }
}

public class tk2dUIProgressBar : MonoBehaviour
{
	public float Value;
}
