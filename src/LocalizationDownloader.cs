/*
 * Downloads the localization bundle and hands the resulting text asset to
 * SniperArena.LoadLocalizations, using a singleton component found in the scene or created on
 * demand. Download adds a LocalizationBundle to this GameObject. Its text and error handlers each
 * notify DownloadComplete once, drop those subscribers, remove the bundle and reset is_loading.
 */
using UnityEngine;
using System;

public class LocalizationDownloader : MonoBehaviour
{
	private LocalizationBundle m_textLoadingBindle = null;
	public event System.Action DownloadComplete;
	private static LocalizationDownloader m_Instance = null;
	private bool is_loading = false;
	
	public static LocalizationDownloader Instance
	{
		get {
			if(m_Instance == null)
			{
				m_Instance = UnityEngine.Object.FindObjectOfType<LocalizationDownloader>();
				if(m_Instance == null)
				{
					GameObject go = new GameObject("LocalizationDownloader");
					m_Instance = go.AddComponent<LocalizationDownloader>();
				}
			}
			return m_Instance;
		}
	}
	
	public float Progress
	{
		get
		{
			return m_textLoadingBindle != null?m_textLoadingBindle.Progress:0f;
		}
	}
	
	public bool IsLoading()
	{
		return is_loading;
	}
	
	/// <summary>
	/// Stopping routes through the OnDownloadError delegate, so subscribers still receive
	/// DownloadComplete after a cancel.
	/// </summary>
	public void StopDownload()
	{
		if(m_textLoadingBindle != null)
		{
			m_textLoadingBindle.StopDownload();
			m_textLoadingBindle.OnDownloadError();
		}
	}
	
	public void Download()
	{
		// Only one bundle runs at a time; calling again while loading does nothing.
		if(m_textLoadingBindle == null)
		{
			m_textLoadingBindle = gameObject.AddComponent<LocalizationBundle>();
			m_textLoadingBindle.zendActionName = "/index/getunity5bundle";
			m_textLoadingBindle.dontUseMessages = true;
			m_textLoadingBindle.autoInstantiate = false;
			m_textLoadingBindle.contenttype = LoadingBundle.ContentTypes.Tex2D;
			is_loading = true;
			m_textLoadingBindle.formData = "dir=localizations&name=localizations";
			// The version is the manifest hash for the same dir/name pair sent in formData.
			m_textLoadingBindle.version = ManifestDownloader.Instance.GetHash("localizations/localizations");
			m_textLoadingBindle.Download();
			m_textLoadingBindle.OnDownloadedText += delegate(TextAsset t) {
				SniperArena.LoadLocalizations(t);
				if(DownloadComplete != null)
					DownloadComplete();
				DownloadComplete=null;
				Destroy(m_textLoadingBindle);
				m_textLoadingBindle = null;
				is_loading = false;
			};
			m_textLoadingBindle.OnDownloadError+=delegate () {
				if(DownloadComplete != null)
					DownloadComplete();
				DownloadComplete=null;
				DestroyImmediate(m_textLoadingBindle);
				m_textLoadingBindle = null;
				is_loading = false;
			};
		}
	}
}
