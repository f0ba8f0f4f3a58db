using System.Collections.Generic;
using UnityEngine;

public class Weapon
{
	public class BundleOptions
	{
		public GameObject model;
		public List<GameObject> gameModel = new List<GameObject>();
		public GameObject caseModel;
	}

	public string name;
	public int type;
	public int camo_type;
	/// <summary>
	/// Seconds the weapon adds to the helmet's thermal battery.
	/// </summary>
	public float ir_bonus;
	public bool active;
	public Texture noCamoTexture;
	public BundleOptions bundleOptions = new BundleOptions();

	/// <summary>
	/// The name of the weapon's camo tuning, which its camo textures' names contain.
	/// </summary>
	public string CamoName
	{
		get { return Tunings.GetTuning(Tunings.TuningGroups.WeaponCamo, type, camo_type).name; }
	}
}
