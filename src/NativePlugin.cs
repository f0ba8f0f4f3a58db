using UnityEngine;

/// <summary>
/// The platform and the store the game was installed from.
/// </summary>
public static class NativePlugin
{
	public static bool IsAmazon()
	{
		return Application.platform == RuntimePlatform.Android && Application.installerName == "com.amazon.venezia";
	}

	public static bool IsGoogle()
	{
		return Application.platform == RuntimePlatform.Android && Application.installerName == "com.android.vending";
	}

	public static bool IsIOS()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer;
	}

	/// <summary>
	/// The platform whose bundles the file server sends.
	/// </summary>
	public static string GetPlatformName()
	{
		if(IsIOS())
			return "ios";
		if(Application.platform == RuntimePlatform.Android)
			return "android";
		return "standalone";
	}
}
