/*
 * A Unity component holding a list of prefabs whose positions, rotations, scales and lightmap
 * settings are stored relative to its own transform. It instantiates them either all at once or
 * one per frame. PrefabInfo.StoreLightmapData walks a prefab hierarchy and records each renderer's
 * lightmap index and tiling offset by child path. LoadLightmap then writes those values back onto
 * the matching children of each new instance. With autodestroy set, instances are attached to the
 * loader's parent and the loader's own GameObject is destroyed afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace RenreTo.AssetBundles {
  public class PrefabLoader : MonoBehaviour {
    [System.Serializable]
    public class LightmapData {
      /// <summary>
      /// Transform path of the renderer below the instance root; null or empty means the root
      /// itself.
      /// </summary>
      public string path;
      public int index;
      public Vector4 tilingOffset;

      public LightmapData(string path, int index, Vector4 tilingOffset) {
        this.path = path;
        this.index = index;
        this.tilingOffset = tilingOffset;
      }
    }

    [System.Serializable]
    public class PrefabInfo {
      public GameObject prefab;
      public Vector3 position;
      public Quaternion rotation;
      public Vector3 scale;
      public List<LightmapData> lightmapData;

      public PrefabInfo(GameObject prefab, Vector3 position, Quaternion rotation, Vector3 scale) {
        this.prefab = prefab;
        this.position = position;
        this.rotation = rotation;
        this.scale = scale;
        this.lightmapData = new List<LightmapData>();
      }

      /// <summary>
      /// Recurses depth-first, extending path with "/" and each child's name, so LoadLightmap can
      /// find nested renderers later with Transform.Find.
      /// </summary>
      public void StoreLightmapData(string path, GameObject prefab) {
        if (prefab.renderer != null) {
          lightmapData.Add(new LightmapData(path, prefab.renderer.lightmapIndex, prefab.renderer.lightmapTilingOffset));
        }

        for (int i = 0; i < prefab.transform.childCount; i++) {
          GameObject child = prefab.transform.GetChild(i).gameObject;
          StoreLightmapData(path + "/" + child.name, child);
        }
      }
    }

    public bool loadOnAwake = false;
    public bool autodestroy = false;
    public PrefabInfo[] prefabs = new PrefabInfo[0];

    public static PrefabInfo CreateInfo(GameObject prefab, Vector3 position, Quaternion rotation, Vector3 scale) {
      return new PrefabInfo(prefab, position, rotation, scale);
    }

    void Awake() {
      if(loadOnAwake)
        Load();
    }

    /// <summary>
    /// FindObjectsOfType returns only loaders on active objects, so inactive loaders are not
    /// counted in the total.
    /// </summary>
    public static PrefabLoader[] GetPrefabLoaders() {
      return FindObjectsOfType( typeof(PrefabLoader) ) as PrefabLoader[];
    }

    public static int TotalPrefabsToBeLoaded {
      get {
        int additive = 0;

        PrefabLoader[] prefabLoaders = GetPrefabLoaders();

        for(int i = 0; i < prefabLoaders.Length; i++) {
          additive += prefabLoaders[i].PrefabsToBeLoaded;
        }

        return additive;
      }
    }

    public int PrefabsToBeLoaded {
      get {
        return prefabs.Length;
      }
    }

    public void Load() {
      for(int i = 0; i < prefabs.Length; i++) {
        PrefabInfo info = prefabs[i];
        // The stored position and rotation are local to the loader: both are rotated by its
        // rotation, and the position is then offset by its position.
        GameObject instance = (GameObject)Instantiate(
            info.prefab,
            transform.rotation * info.position + transform.position, 
            transform.rotation * info.rotation
        );
        instance.transform.localScale = info.scale;
        instance.name = info.prefab.name;
        // Assigning transform.parent keeps the world position, rotation and scale, so the scale
        // set above stays the world scale.
        instance.transform.parent = autodestroy ? transform.parent : transform;
        LoadLightmap(instance, info.lightmapData);
      }

      if(autodestroy) DestroyObject(gameObject);
    }

    public IEnumerator LoadAsync() {
      for(int i = 0; i < prefabs.Length; i++) {
        PrefabInfo prefabInfo = prefabs[i];
        GameObject instantiatedPrefab = (GameObject)Instantiate(
            prefabInfo.prefab,
            transform.rotation * prefabInfo.position + transform.position, 
            transform.rotation * prefabInfo.rotation
        );
        instantiatedPrefab.transform.localScale = prefabInfo.scale;
        instantiatedPrefab.name = prefabInfo.prefab.name;
        instantiatedPrefab.transform.parent = autodestroy ? transform.parent : transform;
        LoadLightmap(instantiatedPrefab, prefabInfo.lightmapData);

        // Yields after each prefab, spreading instantiation over frames.
        yield return null;
      }

      if(autodestroy) Destroy(gameObject);
    }

    /// <summary>
    /// Destroys every child object of the loader, which is where instances land when autodestroy is
    /// off. It then asks Unity to unload assets that nothing references.
    /// </summary>
    public void Destroy() {
      // Destroy prefabs instances...
      for(int i = transform.childCount - 1; i >= 0; i--) {
        Destroy(transform.GetChild(i).gameObject);
      }

      // Unload assets...
      Resources.UnloadUnusedAssets().priority = 0;
    }

    /// <summary>
    /// Entries whose path isn't found, or whose target has no renderer, are skipped.
    /// </summary>
    public void LoadLightmap(GameObject prefab, List<LightmapData> lightmapData) {
      foreach(LightmapData data in lightmapData) {
        if(string.IsNullOrEmpty(data.path)) {
          if(prefab.renderer != null) {
            prefab.renderer.lightmapIndex = data.index;
            prefab.renderer.lightmapTilingOffset = data.tilingOffset;
          }
        } else {
          Transform target = prefab.transform.Find(data.path);
          if(target != null && target.renderer != null) {
            target.renderer.lightmapIndex = data.index;
            target.renderer.lightmapTilingOffset = data.tilingOffset;
          }
        }
      }
    }
  }
}
