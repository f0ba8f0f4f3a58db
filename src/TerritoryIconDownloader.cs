using UnityEngine;
using System;

/// <summary>
/// Downloads one territory icon at a time into the given WarTerritory.
/// </summary>
public class TerritoryIconDownloader : MonoBehaviour
{
	private LoadingBundle m_camoLoadingBindle = null;
	public event System.Action DownloadComplete;
	private static TerritoryIconDownloader m_Instance = null;
	private bool is_loading = false;
	
	public static TerritoryIconDownloader Instance
	{
		get {
			if(m_Instance == null)
			{
				m_Instance = UnityEngine.Object.FindObjectOfType<TerritoryIconDownloader>();
				if(m_Instance == null)
				{
					GameObject go = new GameObject("TerritoryIconDownloader");
					m_Instance = go.AddComponent<TerritoryIconDownloader>();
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
	
	/// <summary>
	/// Invokes the error handler itself, so the icon is nulled and listeners still get
	/// DownloadComplete.
	/// </summary>
	public void StopDownload()
	{
		if(m_camoLoadingBindle != null)
		{
			m_camoLoadingBindle.StopDownload();
			m_camoLoadingBindle.OnDownloadError();
		}
	}
	
	public void Download(WarTerritory t)
	{
		// Calls during a running download are ignored, territory included.
		if(m_camoLoadingBindle == null)
		{
			m_camoLoadingBindle = gameObject.AddComponent<LoadingBundle>();
			m_camoLoadingBindle.zendActionName = "/index/getterritoryicon";
			m_camoLoadingBindle.dontUseMessages = true;
			m_camoLoadingBindle.autoInstantiate = false;
			m_camoLoadingBindle.contenttype = LoadingBundle.ContentTypes.Tex2D;
			is_loading = true;
			// Id is zero-padded to two digits: 7 gives territory_icon_07, 123 stays
			// territory_icon_123.
			m_camoLoadingBindle.formData = "dir=territory&name=territory_icon_"+string.Format("{0:D2}",t.id);
			m_camoLoadingBindle.version = ManifestDownloader.Instance.GetHash("territory/territory_icon_"+string.Format("{0:D2}",t.id));
			m_camoLoadingBindle.Download();
			m_camoLoadingBindle.OnDownloadedTex2D += delegate(System.Collections.Generic.List<Texture2D> objs) {
				t.territory_icon = objs[0];			
				
				if(DownloadComplete != null)
					DownloadComplete();
				// Listeners fire once, on success and failure alike.
				DownloadComplete=null;
				Destroy(m_camoLoadingBindle);
				m_camoLoadingBindle = null;
				is_loading = false;
			};
			m_camoLoadingBindle.OnDownloadError+=delegate () {
				t.territory_icon = null;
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
