/*
 * Loads image files into Texture2D objects, either synchronously from bytes or through WWW
 * coroutines. The coroutines run on a TextureLoader component that is found or created on first
 * use. Asynchronous calls report back through a callback that receives the requested path along
 * with the result.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class TextureLoader : MonoBehaviour {
  private static TextureLoader instance;

  public static TextureLoader Instance {
    get {
      if(instance == null) {
        instance = (TextureLoader)FindObjectOfType( typeof(TextureLoader) );

        if(instance == null) {
          instance = new GameObject("_TextureLoader").AddComponent<TextureLoader>();
        }
      }

      return instance;
    }
  }

  public static void Load(string path, Action<string, Texture2D> callback) {
    TextureLoader loader = TextureLoader.Instance;
    loader.LoadTexture(path, callback);
  }

  // This syncs load texture ..
  public static Texture2D Load(string path, bool generateMipmaps) {
    // The 4x4 size is only a placeholder; LoadImage resizes the texture to fit the image.
    Texture2D texture = new Texture2D( 4, 4, TextureFormat.RGB24, generateMipmaps);
    byte[] data = File.ReadAllBytes(path);
    texture.LoadImage(data);

    return texture;
  }

  public static void LoadAll(string path, string searchPattern, Action<string, Texture2D[]> callback) {
    TextureLoader loader = TextureLoader.Instance;
    loader.LoadTextures(path, searchPattern, callback);
  }

  void LoadTexture(string path, Action<string, Texture2D> callback) {
    StartCoroutine( LoadTextureCoroutine(path, callback) );
  }

  IEnumerator LoadTextureCoroutine(string path, Action<string, Texture2D> callback) {
    // Local File path should be checked before creating www
    string filePath;
    // A path without a scheme is treated as a local file and prefixed with "file:"; URLs pass
    // through unchanged.
    if(!path.Contains("://")) {
      filePath = "file:" + path;
    } else {
      filePath = path;
    }

    WWW www = new WWW(filePath);
    www.threadPriority = ThreadPriority.Low;
    yield return www;
    // The callback receives the caller's path, not the prefixed one.
    callback(path, www.texture);
    www.Dispose();
  }

  void LoadTextures(string path, string searchPattern, Action<string, Texture2D[]> callback) {
    StartCoroutine( LoadTexturesCoroutine(path, searchPattern, callback) );
  }

  IEnumerator LoadTexturesCoroutine(string path, string searchPattern, Action<string, Texture2D[]> callback) {
    string[] texturePaths = Directory.GetFiles(path, searchPattern);
    List<Texture2D> textures = new List<Texture2D>();
    // Files load one after another, each awaited before the next starts, and the callback fires
    // once with all of them.
    foreach(string texturePath in texturePaths) {
      string filePath = "file:" + texturePath;
      WWW w = new WWW(filePath);
      w.threadPriority = ThreadPriority.Low;
      yield return w;
      Texture2D texture = new Texture2D( 4, 4, TextureFormat.ARGB32, false);
      w.LoadImageIntoTexture(texture);

      texture.name = Path.GetFileName(texturePath);
      // Names lose everything from the first dot, so "grass.v2.png" becomes "grass".
      texture.name = texture.name.Substring(0, texture.name.IndexOf("."));
      textures.Add(texture);

      w.Dispose();
    }
    callback(path, textures.ToArray());
  }
}
