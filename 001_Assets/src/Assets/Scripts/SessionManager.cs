using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Session manager.
/// </summary>	
public class SessionManager : MonoBehaviour
{
    /// <summary>
    /// Keys fall into three groups: persistent keys survive every level load; modified keys survive
    /// only the next one; all others are dropped at the next load.
    /// </summary>
    private static SessionManager instance;
    private Dictionary<string, object> data = new Dictionary<string, object>();

    private List<string> persistentKeys = new List<string>();

    private List<string> modifiedKeys = new List<string>();

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>
    /// The instance.
    /// </value>
    public static SessionManager Instance
    {
        get
        {
            if (instance == null)
            {
                // The fallback object is named "_SessionManager", a name SceneUtils keeps alive
                // across scene changes.
                instance = FindObjectOfType(typeof(SessionManager)) as SessionManager;
                if (instance == null)
                {
                    GameObject go = new GameObject("_SessionManager");
                    instance = go.AddComponent<SessionManager>();
                }
            }

            return instance;
        }
    }
    /// <summary>
    /// Raises the Awake event.
    /// </summary>
    void Awake()
    {
        SessionManager.instance = this;
        DontDestroyOnLoad(this);
    }
    // Use this for initialization
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
    }

    void OnLevelWasLoaded(int level)
    {
        // A non-persistent value set in scene A can still be read in scene B; it is gone in scene
        // C unless it is set again.
        ClearNonModifiedData();
    }
    /// <summary>
    /// Contains the key.
    /// </summary>
    /// <param name="key">Key.</param>
    public bool ContainsKey(string key)
    {
        return data.ContainsKey(key);
    }

    /// <summary>
    /// Set the specified key and val.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="val">Value.</param>
    public void Set(string key, object val)
    {
        Set(key, val, false);
    }

    /// <summary>
    /// Set the specified key and val.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="val">Value.</param>
    /// <param name="persistent">If persistent is <code>true</code>, this value will be stored after calling ClearNonPersistent method.</param>
    public void Set(string key, object val, bool persistent)
    {

        if (!data.ContainsKey(key))
        {
            data.Add(key, val);
            // A key that was once persistent stays persistent on later Set(key, val, false) calls,
            // until Remove or Clear.
            if (persistent || persistentKeys.Contains(key))
            {
                if (!persistentKeys.Contains(key))
                {
                    persistentKeys.Add(key);
                    modifiedKeys.Remove(key);
                }
            }
            else
            {
                if (!modifiedKeys.Contains(key))
                {
                    modifiedKeys.Add(key);
                }
            }
        }
        else
        {
            data[key] = val;
            if (persistent && !persistentKeys.Contains(key))
            {
                persistentKeys.Add(key);
                modifiedKeys.Remove(key);
            }
            else if (!persistentKeys.Contains(key) && !modifiedKeys.Contains(key))
            {
                modifiedKeys.Add(key);
            }
        }
    }

    /// <summary>
    /// Get the specified key.
    /// </summary>
    /// <param name="key">Key.</param>
    public T Get<T>(string key)
    {
        try
        {
            // A missing key or a value of another type yields default(T), so a missing bool reads
            // the same as a stored false.
            object val = data[key];
            if (val is T)
            {
                return (T)val;
            }
        }
        catch (System.Exception)
        {
            return default(T);
        }

        return default(T);
    }
    /// <summary>
    /// Remove the specified key.
    /// </summary>
    /// <param name="key">Key.</param>
    public bool Remove(string key)
    {
        bool res = data.Remove(key);
        persistentKeys.Remove(key);
        modifiedKeys.Remove(key);
        return res;
    }
    /// <summary>
    /// Clear this instance.
    /// </summary>
    public void Clear()
    {
        data.Clear();
        persistentKeys.Clear();
        modifiedKeys.Clear();
    }
    /// <summary>
    /// Clears all but persistent data.
    /// </summary>
    public void ClearNonPersistent()
    {
        List<string> keys = new List<string>(data.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            // Modified but non-persistent keys are dropped here as well.
            if (!persistentKeys.Contains(keys[i]))
            {
                data.Remove(keys[i]);
                modifiedKeys.Remove(keys[i]);
            }
        }
    }

    public void ClearNonModifiedData()
    {
        List<string> keys = new List<string>(data.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            if (!persistentKeys.Contains(keys[i]) && !modifiedKeys.Contains(keys[i]))
            {
                data.Remove(keys[i]);
            }
        }
        // Reset after each load so that only keys set during the new scene survive the following
        // load.
        modifiedKeys.Clear();
    }
}
