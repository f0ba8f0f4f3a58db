using System.Collections.Generic;
using UnityEngine;

public static class ServerData
{
	/// <summary>
	/// Map icons by the map's full name.
	/// </summary>
	public static Dictionary<string, Texture2D> map_icons = new Dictionary<string, Texture2D>();
}
