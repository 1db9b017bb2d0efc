/*
 * Loads the named scene as soon as this object wakes, either asynchronously or at once depending
 * on the async flag.
 */
using UnityEngine;

public class LoadSceneOnAwake : MonoBehaviour
{
    public string scene;
    public bool async;

    void Awake()
    {
        if(async)
        {
            Application.LoadLevelAsync(scene);
        }
        else
        {
            Application.LoadLevel(scene);
        }
    }
}
