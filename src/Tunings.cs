using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tunings the player owns, by group, item type and tuning type, and the textures downloaded
/// for them.
/// </summary>
public static class Tunings
{
	public enum TuningGroups { WeaponCamo, HelmetAero }

	public class Tuning
	{
		public TuningGroups group;
		public int itemType;
		public int type;
		public string name;
		public string special;
	}

	public class BundleOptions
	{
		public List<Texture2D> tex2D = new List<Texture2D>();
	}

	public class TuningBundle
	{
		public TuningGroups group;
		public int itemType;
		public int type;
		public BundleOptions bundleOptions = new BundleOptions();
	}

	public static List<Tuning> tunings = new List<Tuning>();
	public static List<TuningBundle> tuningsbundle = new List<TuningBundle>();

	public static Tuning GetTuning(TuningGroups group, int itemType, int type)
	{
		return tunings.Find(t => t.group == group && t.itemType == itemType && t.type == type);
	}

	/// <summary>
	/// An empty bundle is added for a tuning that has none yet.
	/// </summary>
	public static BundleOptions GetTuningBundle(TuningGroups group, int itemType, int type)
	{
		TuningBundle bundle = tuningsbundle.Find(b => b.group == group && b.itemType == itemType && b.type == type);
		if(bundle == null)
		{
			bundle = new TuningBundle { group = group, itemType = itemType, type = type };
			tuningsbundle.Add(bundle);
		}
		return bundle.bundleOptions;
	}

	/// <summary>
	/// The item's first bundle in that group; the bundle of type 0 is added when it has none.
	/// </summary>
	public static BundleOptions GetTuningBundle(TuningGroups group, int itemType)
	{
		TuningBundle bundle = tuningsbundle.Find(b => b.group == group && b.itemType == itemType);
		return bundle != null ? bundle.bundleOptions : GetTuningBundle(group, itemType, 0);
	}
}
