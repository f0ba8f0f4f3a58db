/*
 * Fetches one helmet model bundle at a time through a singleton component and stores the first
 * downloaded GameObject on the helmet's bundle options. DownloadHelmet attaches a temporary
 * LoadingBundle to this GameObject. Its success and error handlers each fire DownloadComplete
 * once, clear it, remove the bundle and reset is_loading.
 */
using UnityEngine;
using System;

public class HelmetDownloader : MonoBehaviour
{
	private LoadingBundle m_helmetLoadingBindle = null;
	public event System.Action DownloadComplete;
	private static HelmetDownloader m_Instance = null;
	private bool is_loading = false;
	
	/// <summary>
	/// Returns the cached instance, else one already in the scene, else a new GameObject carrying
	/// this component.
	/// </summary>
	public static HelmetDownloader Instance
	{
		get {
			if(m_Instance == null)
			{
				m_Instance = UnityEngine.Object.FindObjectOfType<HelmetDownloader>();
				if(m_Instance == null)
				{
					GameObject go = new GameObject("HelmetDownloader");
					m_Instance = go.AddComponent<HelmetDownloader>();
				}
			}
			return m_Instance;
		}
	}
	
	public float Progress
	{
		get
		{
			return m_helmetLoadingBindle != null?m_helmetLoadingBindle.Progress:0f;
		}
	}
	
	public bool IsLoading()
	{
		return is_loading;
	}
	
	/// <summary>
	/// After stopping, this invokes the OnDownloadError delegate, so the error handler sets the
	/// model to null and still notifies subscribers.
	/// </summary>
	public void StopDownload()
	{
		if(m_helmetLoadingBindle != null)
		{
			m_helmetLoadingBindle.StopDownload();
			m_helmetLoadingBindle.OnDownloadError();
		}
	}
	
	public void DownloadHelmet(int type)
	{
		// A call made while a download is running is ignored, not queued.
		if(m_helmetLoadingBindle == null)
		{
			Helmet h = Helmets.GetHelmetViaType(type);
			m_helmetLoadingBindle = gameObject.AddComponent<LoadingBundle>();
			m_helmetLoadingBindle.zendActionName = "/index/getmainmenuhelmet";
			m_helmetLoadingBindle.dontUseMessages = true;
			m_helmetLoadingBindle.autoInstantiate = false;
			is_loading = true;
			m_helmetLoadingBindle.formData = "dir=menuhelmets&name="+h.name.ToLower();
			m_helmetLoadingBindle.version = ManifestDownloader.Instance.GetHash("menuhelmets/" + h.name.ToLower());
			m_helmetLoadingBindle.Download();
			m_helmetLoadingBindle.OnDownloadedGO += delegate(System.Collections.Generic.List<GameObject> objs) {
				h.bundleOptions.model = objs[0];
				if(DownloadComplete != null)
					DownloadComplete();
				// Subscribers are dropped after one notification, so callers must add their
				// handler again for each download.
				DownloadComplete=null;
				Destroy(m_helmetLoadingBindle);
				m_helmetLoadingBindle = null;
				is_loading = false;
			};
			m_helmetLoadingBindle.OnDownloadError+=delegate () {
				h.bundleOptions.model = null;
				if(DownloadComplete != null)
					DownloadComplete();
				DownloadComplete=null;
				DestroyImmediate(m_helmetLoadingBindle);
				m_helmetLoadingBindle = null;
				is_loading = false;
			};
		}
	}
}
