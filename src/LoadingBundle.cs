/*
 * Downloads an asset bundle through Unity's WWW cache, keyed by version, from a URL built from the
 * platform name and formData, and hands its assets to the callback chosen by contenttype. Download
 * empties the three result lists, raises OnStartDownload and starts the LoadBundle coroutine. The
 * coroutine polls the request every 0.1 seconds to refresh the text mesh and progress bar, then
 * either reports OnDownloadError or loads every asset, casts it to the configured type, optionally
 * clones it, unloads the bundle and calls the matching callback. The loading flag and the download
 * field are shared with StopDownload and ClearDownload, which can cancel or dispose a running
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingBundle : MonoBehaviour
{
    [Serializable]
    public class FormData
    {
        public string label;

        public string value;
    }

    /// <summary>
    /// Callback types, one per content type; each receives the list the coroutine has just filled,
    /// while OnDownloadDgt carries no data and is used for the start and error events.
    /// </summary>
    public delegate void OnBundleGoDownloaded(List<GameObject> objs);

    public delegate void OnBundleACDownloaded(List<AudioClip> objs);

    public delegate void OnBundleTex2DDownloaded(List<Texture2D> objs);

    public delegate void OnBundleTextDownloaded(TextAsset t);

    public delegate void OnDownloadDgt();

    /// <summary>
    /// Selects which cast LoadBundle applies to every loaded asset and which callback fires; an
    /// asset of another type makes the cast throw, which ends the coroutine before any callback.
    /// </summary>
    public enum ContentTypes
    {
        GO,
        AC,
        Tex2D
    }

    public LoadingBundle.OnBundleGoDownloaded OnDownloadedGO;

    public LoadingBundle.OnBundleACDownloaded OnDownloadedAC;

    public LoadingBundle.OnBundleTex2DDownloaded OnDownloadedTex2D;

    public LoadingBundle.OnBundleTextDownloaded OnDownloadedText;

    public LoadingBundle.OnDownloadDgt OnStartDownload;

    public LoadingBundle.OnDownloadDgt OnDownloadError;

    /// <summary>
    /// Cache version for LoadFromCacheOrDownload: the same URL with the same hash is served from
    /// the cache, while a different hash downloads again.
    /// </summary>
    public Hash128 version = default(Hash128);

    public string zendActionName = "/index/";

    public string loadingText = "LOADING";

    public LoadingBundle.ContentTypes contenttype;

    public bool yieldfunction;

    /// <summary>
    /// When true, each loaded asset is replaced in the result list by a clone whose name has the
    /// "(Clone)" suffix removed.
    /// </summary>
    public bool autoInstantiate = true;

    /// <summary>
    /// When true, textMesh is never touched and may be left unset; when false, textMesh must be
    /// assigned or the polling loop throws.
    /// </summary>
    public bool dontUseMessages;

    public uint crc32;

    /// <summary>
    /// Appended raw after "&amp;" in parseFormData, so any separators between its own pairs must
    /// already be part of it.
    /// </summary>
    public string formData;

    public tk2dTextMesh textMesh;

    public tk2dUIProgressBar progressBar;

    public List<GameObject> gameobjects;

    public List<AudioClip> audioclips;

    public List<Texture2D> textures2d;

    /// <summary>
    /// True from the start of LoadBundle until an error, the end of a successful load or
    /// StopDownload; read through isLoading.
    /// </summary>
    protected bool loading;

    /// <summary>
    /// The active request; ClearDownload disposes it and sets it to null, which the polling loop
    /// checks.
    /// </summary>
    protected WWW download;

    /// <summary>
    /// Returns 0 whenever no request exists, including after ClearDownload, so it reads 0 both
    /// before a download and while assets are being loaded.
    /// </summary>
    public float Progress
    {
        get
        {
            if (this.download != null)
            {
                return this.download.progress;
            }
            return 0f;
        }
    }

    /// <summary>
    /// The lists are created here so that Download can clear them before the first request.
    /// </summary>
    private void Awake()
    {
        this.gameobjects = new List<GameObject>();
        this.audioclips = new List<AudioClip>();
        this.textures2d = new List<Texture2D>();
    }

    public bool isLoading()
    {
        return this.loading;
    }

    /// <summary>
    /// The coroutine is started by name, which lets StopDownload stop it by the same string and
    /// lets a subclass override of LoadBundle run instead.
    /// </summary>
    public virtual void Download()
    {
        this.gameobjects.Clear();
        this.audioclips.Clear();
        this.textures2d.Clear();
        if (this.OnStartDownload != null)
        {
            this.OnStartDownload();
        }
        base.StartCoroutine("LoadBundle");
    }

    /// <summary>
    /// Each step is guarded on its own, so a failure to stop or dispose still lets loading be
    /// reset.
    /// </summary>
    public void StopDownload()
    {
        try
        {
            base.StopCoroutine("LoadBundle");
        }
        catch
        {
            Debug.Log("LoadBundle method missing, but is ok");
        }
        try
        {
            this.ClearDownload();
        }
        catch
        {
            Debug.Log("Dispose fail, but is ok on iOS");
        }
        this.loading = false;
    }

    public void ClearDownload()
    {
        if (this.download != null)
        {
            this.download.Dispose();
            this.download = null;
        }
    }

    public virtual IEnumerator LoadBundle()
    {
        Debug.Log("Downloading " + this.parseFormData());
        this.loading = true;
        // Example: with formData "id=5" the URL is the file server address followed by
        // /index/getunity5bundle?platform=<platform name>&id=5.
        using (this.download = WWW.LoadFromCacheOrDownload(SniperArena.FILESERVERADRESS + this.parseFormData(), this.version))
        {
            if (this.download != null)
            {
                // Polls every 0.1 seconds rather than every frame; the null check ends the wait if
                // ClearDownload ran meanwhile.
                while (this.download != null && !this.download.isDone)
                {
                    if (!this.dontUseMessages)
                    {
                        // maxChars is sized to the translated text's length so the mesh can hold
                        // the whole string.
                        this.textMesh.maxChars = Localization.GetTranslationForWord(Localization.GetWord(this.loadingText)).Length;
                        this.textMesh.text = Localization.GetTranslationForWord(Localization.GetWord(this.loadingText));
                    }
                    if (this.progressBar != null)
                    {
                        this.progressBar.Value = this.download.progress;
                    }
                    if (!this.dontUseMessages)
                    {
                        this.textMesh.Commit();
                    }
                    yield return new WaitForSeconds(0.1f);
                }
                yield return this.download;
                if (this.download != null)
                {
                    // A non-null error is the failure case: the error text is shown, loading drops
                    // and OnDownloadError fires, and no asset callback runs.
                    if (this.download.error != null)
                    {
                        Debug.LogError(this.download.error + this.download.url);
                        if (!this.dontUseMessages)
                        {
                            this.textMesh.text = this.download.error;
                        }
                        this.loading = false;
                        if (this.OnDownloadError != null)
                        {
                            this.OnDownloadError();
                        }
                    }
                    else
                    {
                        if (!this.dontUseMessages)
                        {
                            this.textMesh.text = string.Empty;
                        }
                        if (this.progressBar != null)
                        {
                            this.progressBar.Value = this.download.progress;
                        }
                        // Keep the bundle before ClearDownload disposes the request it comes from.
                        AssetBundle assetBundle = this.download.assetBundle;
                        this.ClearDownload();
                        Debug.Log("Found assets: " + string.Join(", ", assetBundle.GetAllAssetNames()));
                        // Every asset is taken in the order the bundle returns them; a bundle with
                        // no assets gives an empty list, and the callback still fires.
                        UnityEngine.Object[] objs = assetBundle.LoadAllAssets();
                        switch (this.contenttype)
                        {
                            case LoadingBundle.ContentTypes.GO:
                                // A new list replaces the one cleared in Download, so a list a
                                // caller kept from an earlier callback is left as it was.
                                this.gameobjects = new List<GameObject>();
                                for (int i = 0; i < objs.Length; i++)
                                {
                                    GameObject go = (GameObject)objs[i];
                                    if (this.autoInstantiate)
                                    {
                                        go = (GameObject)UnityEngine.Object.Instantiate(go);
                                        // Instantiate gives the copy a "(Clone)" suffix; Replace
                                        // strips it, so a clone of "Tree" is still named "Tree".
                                        go.name = go.name.Replace("(Clone)", string.Empty);
                                    }
                                    this.gameobjects.Add(go);
                                    Debug.Log("GameObject: " + go.name);
                                }
                                break;
                            case LoadingBundle.ContentTypes.AC:
                                // Same steps as the GameObject case, applied to AudioClip.
                                this.audioclips = new List<AudioClip>();
                                for (int i = 0; i < objs.Length; i++)
                                {
                                    AudioClip audioClip = (AudioClip)objs[i];
                                    if (this.autoInstantiate)
                                    {
                                        audioClip = (AudioClip)UnityEngine.Object.Instantiate(audioClip);
                                        audioClip.name = audioClip.name.Replace("(Clone)", string.Empty);
                                    }
                                    this.audioclips.Add(audioClip);
                                    Debug.Log("AudioClip: " + audioClip.name);
                                }
                                break;
                            case LoadingBundle.ContentTypes.Tex2D:
                                // Same steps again, applied to Texture2D.
                                this.textures2d = new List<Texture2D>();
                                for (int i = 0; i < objs.Length; i++)
                                {
                                    Texture2D texture2D = (Texture2D)objs[i];
                                    if (this.autoInstantiate)
                                    {
                                        texture2D = (Texture2D)UnityEngine.Object.Instantiate(texture2D);
                                        texture2D.name = texture2D.name.Replace("(Clone)", string.Empty);
                                    }
                                    this.textures2d.Add(texture2D);
                                    Debug.Log("Texture2D: " + texture2D.name);
                                }
                                break;
                        }
                        // Unload(false) frees the bundle but keeps the assets already loaded, so
                        // the lists stay usable and the same bundle can be loaded on a later
                        // download.
                        assetBundle.Unload(false);
                        // The callbacks are delayed to the end of the frame in which the assets
                        // were loaded.
                        yield return new WaitForEndOfFrame();
                        switch (this.contenttype)
                        {
                            case LoadingBundle.ContentTypes.GO:
                                if (this.OnDownloadedGO != null)
                                {
                                    this.OnDownloadedGO(this.gameobjects);
                                }
                                break;
                            case LoadingBundle.ContentTypes.AC:
                                if (this.OnDownloadedAC != null)
                                {
                                    this.OnDownloadedAC(this.audioclips);
                                }
                                break;
                            case LoadingBundle.ContentTypes.Tex2D:
                                if (this.OnDownloadedTex2D != null)
                                {
                                    this.OnDownloadedTex2D(this.textures2d);
                                }
                                break;
                        }
                        // loading is cleared only after the callback returns, so isLoading is
                        // still true inside it.
                        this.loading = false;
                    }
                }
            }
        }
        yield break;
    }

    /// <summary>
    /// Builds the request path without the server address; LoadBundle puts FILESERVERADRESS in
    /// front of it.
    /// </summary>
    public string parseFormData()
    {
        return "/index/getunity5bundle?platform=" + NativePlugin.GetPlatformName() + "&" + this.formData;
    }
}
