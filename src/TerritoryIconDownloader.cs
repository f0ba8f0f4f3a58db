/*
 * Downloads a war territory's icon texture and stores it on the territory object, through a
 * singleton component found in the scene or created on demand. Download adds a LoadingBundle to
 * this GameObject. The texture and error handlers each notify DownloadComplete once, drop its
 * subscribers, remove the bundle and reset is_loading, and StopDownload runs the error handler.
 */
using UnityEngine;
using System;

public class TerritoryIconDownloader : MonoBehaviour
{
	private LoadingBundle m_iconLoadingBindle = null;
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
			return m_iconLoadingBindle != null?m_iconLoadingBindle.Progress:0f;
		}
	}
	
	public bool IsLoading()
	{
		return is_loading;
	}
	
	public void StopDownload()
	{
		if(m_iconLoadingBindle != null)
		{
			m_iconLoadingBindle.StopDownload();
			m_iconLoadingBindle.OnDownloadError();
		}
	}
	
	public void Download(WarTerritory t)
	{
		// Calls made while a download is in progress are ignored, not queued.
		if(m_iconLoadingBindle == null)
		{
			m_iconLoadingBindle = gameObject.AddComponent<LoadingBundle>();
			m_iconLoadingBindle.zendActionName = "/index/getterritoryicon";
			m_iconLoadingBindle.dontUseMessages = true;
			m_iconLoadingBindle.autoInstantiate = false;
			m_iconLoadingBindle.contenttype = LoadingBundle.ContentTypes.Tex2D;
			is_loading = true;
			// The id is zero-padded to two digits: id 7 gives "territory_icon_07", id 12 gives
			// "territory_icon_12", and id 123 stays three digits.
			m_iconLoadingBindle.formData = "dir=territory&name=territory_icon_"+string.Format("{0:D2}",t.id);
			m_iconLoadingBindle.version = ManifestDownloader.Instance.GetHash("territory/territory_icon_"+string.Format("{0:D2}",t.id));
			m_iconLoadingBindle.Download();
			m_iconLoadingBindle.OnDownloadedTex2D += delegate(System.Collections.Generic.List<Texture2D> objs) {
				t.territory_icon = objs[0];			
				
				if(DownloadComplete != null)
					DownloadComplete();
				DownloadComplete=null;
				Destroy(m_iconLoadingBindle);
				m_iconLoadingBindle = null;
				is_loading = false;
			};
			m_iconLoadingBindle.OnDownloadError+=delegate () {
				// Failure or cancel leaves the territory with a null icon.
				t.territory_icon = null;
				if(DownloadComplete != null)
					DownloadComplete();
				DownloadComplete=null;
				DestroyImmediate(m_iconLoadingBindle);
				m_iconLoadingBindle = null;
				is_loading = false;
			};
		}
	}
}
