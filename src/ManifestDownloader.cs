using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Downloads the manifest, the hash of each bundle on the file server, as "dir/name hash" lines.
/// It is kept across scenes.
/// </summary>
public class ManifestDownloader : MonoBehaviour
{
	private Dictionary<string, Hash128> hashes = new Dictionary<string, Hash128>();
	public event System.Action DownloadComplete;
	private static ManifestDownloader m_Instance = null;

	public static ManifestDownloader Instance
	{
		get {
			if(m_Instance == null)
			{
				m_Instance = UnityEngine.Object.FindObjectOfType<ManifestDownloader>();
				if(m_Instance == null)
				{
					GameObject go = new GameObject("ManifestDownloader");
					m_Instance = go.AddComponent<ManifestDownloader>();
				}
			}
			return m_Instance;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// default(Hash128) for a bundle the manifest does not list.
	/// </summary>
	public Hash128 GetHash(string bundle)
	{
		Hash128 hash;
		return hashes.TryGetValue(bundle, out hash) ? hash : default(Hash128);
	}

	public void Download()
	{
		StartCoroutine(LoadManifest());
	}

	IEnumerator LoadManifest()
	{
		WWW download = WWW.LoadFromCacheOrDownload(SniperArena.FILESERVERADRESS + "/index/getunity5bundle?platform=" + NativePlugin.GetPlatformName() + "&dir=manifest&name=manifest", default(Hash128));
		yield return download;
		if(download.error != null)
		{
			Debug.LogError(download.error + download.url);
		}
		else
		{
			AssetBundle bundle = download.assetBundle;
			TextAsset manifest = (TextAsset)bundle.LoadAsset("manifest");
			bundle.Unload(false);
			foreach(string line in manifest.text.Split('\n'))
			{
				string[] parts = line.Trim().Split(' ');
				if(parts.Length == 2)
					hashes[parts[0]] = Hash128.Parse(parts[1]);
			}
		}
		download.Dispose();
		if(DownloadComplete != null)
			DownloadComplete();
		DownloadComplete = null;
	}
}
