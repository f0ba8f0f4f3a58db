/*
 * Downloads a map's icon texture into ServerData.map_icons, keyed by the full map name, through a
 * singleton component found in the scene or created on demand. Download attaches a LoadingBundle
 * to this GameObject. The texture and error handlers each fire DownloadComplete once, clear it,
 * remove the bundle and reset is_loading, and StopDownload triggers the error handler.
 */
using UnityEngine;
using System;

public class MapIconDownloader : MonoBehaviour
{
	private LoadingBundle m_iconLoadingBindle = null;
	public event System.Action DownloadComplete;
	private static MapIconDownloader m_Instance = null;
	private bool is_loading = false;
	
	public static MapIconDownloader Instance
	{
		get {
			if(m_Instance == null)
			{
				m_Instance = UnityEngine.Object.FindObjectOfType<MapIconDownloader>();
				if(m_Instance == null)
				{
					GameObject go = new GameObject("MapIconDownloader");
					m_Instance = go.AddComponent<MapIconDownloader>();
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
	
	public void Download(string map)
	{
		if(m_iconLoadingBindle == null)
		{
			m_iconLoadingBindle = gameObject.AddComponent<LoadingBundle>();
			m_iconLoadingBindle.zendActionName = "/index/getmapicon";
			m_iconLoadingBindle.dontUseMessages = true;
			m_iconLoadingBindle.autoInstantiate = false;
			m_iconLoadingBindle.contenttype = LoadingBundle.ContentTypes.Tex2D;
			is_loading = true;
			// The first three characters of map are dropped to form the asset name, so map
			// "abcdesert" gives "map_icon_desert". A map name shorter than three characters makes
			// Substring throw.
			m_iconLoadingBindle.formData = "dir=environment&name=map_icon_"+map.Substring(3);
			m_iconLoadingBindle.version = ManifestDownloader.Instance.GetHash("environment/map_icon_"+map.Substring(3));
			m_iconLoadingBindle.Download();
			m_iconLoadingBindle.OnDownloadedTex2D += delegate(System.Collections.Generic.List<Texture2D> objs) {
				ServerData.map_icons[map] = objs[0];

				if(DownloadComplete != null)
					DownloadComplete();
				DownloadComplete=null;
				Destroy(m_iconLoadingBindle);
				m_iconLoadingBindle = null;
				is_loading = false;
			};
			m_iconLoadingBindle.OnDownloadError+=delegate () {
				// On failure or cancel, any icon already stored under this map name is removed.
				if(ServerData.map_icons.ContainsKey(map))
					ServerData.map_icons.Remove(map);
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
