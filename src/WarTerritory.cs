using UnityEngine;

public class WarTerritory
{
	public int id;
	public Texture2D territory_icon;
}
