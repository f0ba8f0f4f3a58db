/*
 * Downloads the camouflage textures for a weapon and stores them on the matching tuning bundle
 * options, through a singleton component found in the scene or created on demand. DownloadCamo
 * first resolves the weapon and the tuning entry, then attaches a LoadingBundle to this
 * GameObject. The texture and error handlers each fire DownloadComplete once, clear it, remove the
 * bundle and reset is_loading.
 */
using UnityEngine;
using System;

public class WeaponCamoDownloader : MonoBehaviour
{
	private LoadingBundle m_camoLoadingBindle = null;
	public event System.Action DownloadComplete;
	private static WeaponCamoDownloader m_Instance = null;
	private bool is_loading = false;
	
	public static WeaponCamoDownloader Instance
	{
		get {
			if(m_Instance == null)
			{
				m_Instance = UnityEngine.Object.FindObjectOfType<WeaponCamoDownloader>();
				if(m_Instance == null)
				{
					GameObject go = new GameObject("WeaponCamoDownloader");
					m_Instance = go.AddComponent<WeaponCamoDownloader>();
				}
			}
			return m_Instance;
		}
	}

	public float Progress
	{
		get
		{
			return m_camoLoadingBindle != null?m_camoLoadingBindle.Progress:0f;
		}
	}

	public bool IsLoading()
	{
		return is_loading;
	}

	public void StopDownload()
	{
		if(m_camoLoadingBindle != null)
		{
			m_camoLoadingBindle.StopDownload();
			m_camoLoadingBindle.OnDownloadError();
		}
	}

	public void DownloadCamo(int type,int camo_type)
	{
		if(m_camoLoadingBindle == null)
		{
			Weapon w = Weapons.GetWeaponViaType(type);
			// The tuning entry is looked up before the download and captured by both handlers,
			// which write their result into it.
			Tunings.BundleOptions selectedcamobundle = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo,type,camo_type);
			
			m_camoLoadingBindle = gameObject.AddComponent<LoadingBundle>();
			m_camoLoadingBindle.zendActionName = "/index/gettuning";
			m_camoLoadingBindle.dontUseMessages = true;
			m_camoLoadingBindle.autoInstantiate = false;
			m_camoLoadingBindle.contenttype = LoadingBundle.ContentTypes.Tex2D;
			is_loading = true;
			// The asset name is the lowercased weapon name plus a two-digit camo index, so name
			// "M4" with camo_type 3 gives "m4_cam_03".
			m_camoLoadingBindle.formData = "dir=weaponcamouflages&name="+string.Format("{0}_cam_{1:D2}",w.name.ToLower(),camo_type);
			m_camoLoadingBindle.version = ManifestDownloader.Instance.GetHash("weaponcamouflages/"+string.Format("{0}_cam_{1:D2}",w.name.ToLower(),camo_type));
			m_camoLoadingBindle.Download();
			m_camoLoadingBindle.OnDownloadedTex2D += delegate(System.Collections.Generic.List<Texture2D> objs) {
				selectedcamobundle.tex2D = objs;
				if(DownloadComplete != null)
					DownloadComplete();
				DownloadComplete=null;
				Destroy(m_camoLoadingBindle);
				m_camoLoadingBindle = null;
				is_loading = false;
			};
			m_camoLoadingBindle.OnDownloadError+=delegate () {
				// On failure or cancel, the entry's existing texture list is emptied in place
				// rather than replaced.
				selectedcamobundle.tex2D.Clear();
				if(DownloadComplete != null)
					DownloadComplete();
				DownloadComplete=null;
				DestroyImmediate(m_camoLoadingBindle);
				m_camoLoadingBindle = null;
				is_loading = false;
			};
		}

	}
}
