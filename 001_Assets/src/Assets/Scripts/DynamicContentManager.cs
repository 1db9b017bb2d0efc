/*
 * Hands a texture to the callback by URL: from the dictionary when it was already loaded,
 * otherwise after a coroutine downloads the asset bundle and loads the Texture2D named by the
 * URL's file name without extension.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Textures downloaded in asset bundles (the race previews), kept once loaded.
public class DynamicContentManager : SingletonBehaviour<DynamicContentManager>
{
    private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

    public void GetTexture(string url, Action<Texture2D> onLoaded) {
        if (textures.ContainsKey(url)) {
            onLoaded(textures[url]);
            return;
        }
        StartCoroutine(Download(url, onLoaded));
    }

    private IEnumerator Download(string url, Action<Texture2D> onLoaded) {
        WWW www = WWW.LoadFromCacheOrDownload(url, 1);
        yield return www;

        Texture2D texture = null;
        if (string.IsNullOrEmpty(www.error) && www.assetBundle != null) {
            AssetBundle bundle = www.assetBundle;
            texture = bundle.Load(Path.GetFileNameWithoutExtension(url), typeof(Texture2D)) as Texture2D;
            bundle.Unload(false);
            // Only successful loads are cached, so after an error the callback gets null and a
            // later call for the same URL downloads again.
            textures[url] = texture;
        }
        www.Dispose();
        onLoaded(texture);
    }
}
