using UnityEngine;

public class Helmet
{
	public class Attributes
	{
		/// <summary>
		/// Seconds of thermal vision.
		/// </summary>
		public float battery;
		/// <summary>
		/// Seconds between two thermal scans.
		/// </summary>
		public float frequencyTech;
	}

	public class BundleOptions
	{
		public GameObject model;
	}

	public string name;
	public int type;
	public int aero_type;
	public bool active;
	public Attributes attributes = new Attributes();
	public BundleOptions bundleOptions = new BundleOptions();
}
