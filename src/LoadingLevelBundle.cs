/*
 * Downloads a level bundle using the same URL scheme as LoadingBundle, showing progress on an
 * optional bar. The result is stored in the static levelAssetBundle, so other code can reach it
 * without this component. DownloadLevel starts the coroutine, which polls every 0.1 seconds and
 * raises onDownloadComplete on success.
 */
using System;
using System.Collections;
using UnityEngine;

public class LoadingLevelBundle : MonoBehaviour
{
    [Serializable]
    public class LevelFormData
    {
        public string label;

        public string value;
    }

    public delegate void DownloadComplete();

    public LoadingLevelBundle.DownloadComplete onDownloadComplete;

    public Hash128 version = default(Hash128);

    public string zendActionName = "/index/";

    public tk2dUIProgressBar progressBar;

    public string formData;

    /// <summary>
    /// Static, so it outlives this component and is replaced by each successful download.
    /// </summary>
    public static AssetBundle levelAssetBundle;

    protected WWW download;

    public void DownloadLevel()
    {
        base.StartCoroutine("LoadLevelBundle");
    }

    public IEnumerator LoadLevelBundle()
    {
        Debug.Log("Started LEVEL bundle download " + this.parseFormData());
        this.download = WWW.LoadFromCacheOrDownload(SniperArena.FILESERVERADRESS + this.parseFormData(), this.version);
        while (this.download != null && !this.download.isDone)
        {
            if (this.progressBar != null)
            {
                this.progressBar.Value = this.download.progress;
            }
            yield return new WaitForSeconds(0.1f);
        }
        yield return this.download;
        // A failed download keeps the bundle loaded before and reports no completion.
        if (this.download.error != null)
        {
            Debug.LogError(this.download.error + this.download.url);
            yield break;
        }
        // The bundle itself is kept loaded rather than having its assets extracted, so callers
        // load what they need from levelAssetBundle.
        LoadingLevelBundle.levelAssetBundle = this.download.assetBundle;
        Debug.Log("+++++ LEVEL IS LOADED +++++");
        if (this.onDownloadComplete != null)
        {
            this.onDownloadComplete();
        }
        yield break;
    }

    public string parseFormData()
    {
        return "/index/getunity5bundle?platform=" + NativePlugin.GetPlatformName() + "&" + this.formData;
    }
}
