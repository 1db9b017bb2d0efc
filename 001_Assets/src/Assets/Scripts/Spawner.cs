/*
 * Base component for spawning a scene's objects. Spawn calls the OnPreSpawn hook, Spawning
 * instantiates the camera prefab and each spawnable, then OnPostSpawn runs and a SpawnEvent
 * carries the spawned objects by name. Subclasses fill spawnables in OnPreSpawn and set up the
 * results in OnPostSpawn. An exception from any step is logged and stops the later steps,
 * including the event and self-destruction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Spawner.
/// </summary>
public class Spawner : MonoBehaviour
{
    [Serializable]
    public class Spawnable
    {
        public string name;
        public GameObject prefab;
        public Transform transform;
    }

    /// <summary>
    /// Checked in Start, not in Awake.
    /// </summary>
    public bool spawnOnAwake;
    public bool autoDestroy;
    /// <summary>
    /// The instantiated camera must have a ChaseCam, which Spawning points at the player's car.
    /// </summary>
    public GameObject camera;
    public GameObject cameraPC;
    public Spawnable[] spawnables = new Spawnable[0];

    void Start()
    {
        if (spawnOnAwake)
        {
            Spawn();
        }
    }

    public void Spawn()
    {
        try
        {
            OnPreSpawn();
            Dictionary<string, GameObject> spawnedObjects = Spawning();
            OnPostSpawn(spawnedObjects);
            EventBus.Instance.Dispacth(this, new SpawnEvent(this, spawnedObjects));
            if (autoDestroy)
            {
                Destroy(gameObject);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            Debug.LogError(e.StackTrace);
        }
    }

    protected virtual void OnPreSpawn()
    {

    }

    protected virtual void OnPostSpawn(Dictionary<string, GameObject> spawnedObjects)
    {

    }

    // A skin of the list that no car of the field wears yet (any of them once all are worn, none if the list is empty);
    // it is counted as worn.
    protected Skin PickUnusedSkin(List<Skin> skins, List<int> usedSkins)
    {
        List<Skin> unusedSkins = skins.FindAll(s => !usedSkins.Contains(s.ID));
        if (unusedSkins.Count == 0)
        {
            unusedSkins = skins;
        }
        if (unusedSkins.Count == 0)
        {
            return null;
        }
        // Range with int arguments excludes the upper bound, so every index of the list can be
        // chosen.
        Skin skin = unusedSkins[UnityEngine.Random.Range(0, unusedSkins.Count)];
        usedSkins.Add(skin.ID);
        return skin;
    }

    protected Dictionary<string, GameObject> Spawning()
    {
        GameObject spawnedCam = Instantiate(camera, transform.position, transform.rotation) as GameObject;
        Dictionary<string, GameObject> spawnedObjects = new Dictionary<string, GameObject>();

        foreach (Spawnable spawnable in spawnables)
        {
            if (spawnable.prefab == null)
            {
                continue;
            }

            GameObject spawnedPrefab = (GameObject)Instantiate(spawnable.prefab, transform.position, transform.rotation);

            // With a transform, the world pose and scale are copied; without one, the car keeps
            // the spawner's pose and takes its local scale.
            if (spawnable.transform != null)
            {
                spawnedPrefab.transform.position = spawnable.transform.position;
                spawnedPrefab.transform.rotation = spawnable.transform.rotation;
                spawnedPrefab.transform.localScale = spawnable.transform.localScale;
            }
            else 
            {
                spawnedPrefab.transform.localScale = this.transform.localScale;
            }

            // An entry with an empty name, or a name already present as a key, is still
            // instantiated but not returned.
            if (!string.IsNullOrEmpty(spawnable.name) && !spawnedObjects.ContainsKey(spawnable.name))
            {
                spawnedPrefab.name = spawnable.name.Trim();
                spawnedObjects.Add(spawnedPrefab.name, spawnedPrefab);
            }
        }

        ChaseCam chaseCam = spawnedCam.GetComponent<ChaseCam>();
        // Needs a spawned player entry with a child named "Target"; otherwise it throws, so
        // OnPostSpawn and the event are skipped.
        chaseCam.Target = spawnedObjects[Constants.PLAYER_GO_NAME].transform.Find("Target");
        SingletonBehaviour<Fusion.Gui.GuiManager3D>.Instance.Invalidate();

        return spawnedObjects;
    }
}
