/*
 * Reuses LoadingBundle's fields, Download and StopDownload, but replaces the coroutine so the
 * bundle yields one text asset instead of a typed asset list. Polling and error handling match the
 * base coroutine. On success it loads the asset named "localizations", unloads the bundle and
 * passes the asset to OnDownloadedText, or raises OnDownloadError when it cannot. contenttype,
 * autoInstantiate and the result lists play no part in this coroutine.
 */
using System.Collections;
using UnityEngine;

public class LocalizationBundle : LoadingBundle
{
    /// <summary>
    /// Download reaches this override because it starts the virtual LoadBundle by name.
    /// </summary>
    public override IEnumerator LoadBundle()
    {
        this.loading = true;
        using (this.download = WWW.LoadFromCacheOrDownload(SniperArena.FILESERVERADRESS + this.parseFormData(), this.version))
        {
            if (this.download != null)
            {
                // Same loop as the base coroutine: the text and progress bar refresh every 0.1
                // seconds while the request runs.
                while (this.download != null && !this.download.isDone)
                {
                    if (!this.dontUseMessages)
                    {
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
                    if (this.download.error != null)
                    {
                        // Same failure path as the base coroutine, and no text callback follows.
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
                        AssetBundle assetBundle = this.download.assetBundle;
                        // The URL is copied first because ClearDownload disposes the request, and
                        // the error message below still needs it.
                        string url = this.download.url;
                        this.ClearDownload();
                        // Stays null on every failure path, which the single check below turns
                        // into the error callback.
                        TextAsset textXML = null;
                        // If the bundle is missing, the load or the cast throws, or the text asset
                        // is missing, the error handler runs and OnDownloadedText is not called.
                        try
                        {
                            // The name is looked up exactly as given, so every bundle sent to this
                            // component must hold a TextAsset under it.
                            textXML = (TextAsset)assetBundle.LoadAsset("localizations");
                            // Freed as in LoadingBundle, so the next download can load it again.
                            assetBundle.Unload(false);
                        }
                        catch
                        {
                        }
                        // Example: a bundle without a "localizations" asset returns null, textXML
                        // stays null, and this branch logs the URL and ends the coroutine.
                        if (textXML == null)
                        {
                            Debug.LogError("Map not found: " + url);
                            this.loading = false;
                            if (this.OnDownloadError != null)
                            {
                                this.OnDownloadError();
                            }
                            yield break;
                        }
                        // loading is cleared only after the callback, so isLoading is still true
                        // inside it, as in the base class.
                        if (this.OnDownloadedText != null)
                        {
                            this.OnDownloadedText(textXML);
                        }
                        this.loading = false;
                    }
                }
            }
        }
        yield break;
    }
}
