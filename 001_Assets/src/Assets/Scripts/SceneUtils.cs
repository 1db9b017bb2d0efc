/*
 * Switches scenes in two stages through a helper object that outlives level loads. LoadScene
 * stores the target scene and bundle path in static fields, clears both event buses and, once the
 * GUI is torn down, destroys every GameObject not on a keep list, then loads an empty scene. When
 * the empty scene arrives, OnLevelWasLoaded either shows an interstitial ad and waits for it to
 * close or fail, or starts Load at once. Load downloads the scene's asset bundle when needed,
 * loads the scene and an optional "-Logic" scene, then destroys the helper. Update reports
 * download progress from the shared www field.
 */
using System;
using UnityEngine;
using System.Collections;
using RenreTo.GUI;
/// <summary>
/// Scene utilities.
/// </summary>
public class SceneUtils : MonoBehaviour
{
    /// <summary>
    /// The same field is used both to load the empty scene and to recognise it in OnLevelWasLoaded.
    /// </summary>
    private static readonly string EMPTY_SCENE = "EmptyScene";

    /// <summary>
    /// Static because the static LoadScene writes them and the helper instance's coroutine reads
    /// them later.
    /// </summary>
    private static string loadingScene;
    private static string bundleURL;
    private static WWW www;

    public static void LoadQuickRace(Race race)
    {
        if (race.Vehicle == null)
        {
            race.Vehicle = new RaceDAO().GetVehicle(race);
        }
        // Stored as persistent so SessionManager keeps them through level loads, which drop its
        // other unmodified keys.
        SessionManager.Instance.Set(Constants.QUICKRACE, true, true);
        SessionManager.Instance.Set(Constants.RACE, race, true);
        LoadScene(race.Place.Scene, QualityManager.Place.Track, race.ItemPath);
    }

    public static void LoadRace(Race race)
    {
        SessionManager.Instance.Set(Constants.QUICKRACE, false, true);
        SessionManager.Instance.Set(Constants.RACE, race, true);
        LoadScene(race.Place.Scene, QualityManager.Place.Track, race.ItemPath);
    }

    public static void LoadScene(string nameScene, QualityManager.Place place, string bundleURL = "")
    {
        // The helper carries this component and survives the level loads; its name is on the keep
        // list below so the cleanup spares it.
        GameObject go = new GameObject("__SceneUtils", new Type[] { typeof(SceneUtils) });
        DontDestroyOnLoad(go);
        SceneUtils.loadingScene = nameScene;
        SceneUtils.bundleURL = bundleURL;
        // Not persistent, so the key survives the load of the empty scene and is dropped on the
        // next load unless set again.
        SessionManager.Instance.Set(Constants.SCENE_NAME, nameScene);
        Loading.Instance.enabled = true;
        // Drops every subscription so no handler from the outgoing scene stays registered.
        EventBus.Instance.UnsubscribeAll();
        Fusion.EventBus.Instance.UnsubscribeAll();

        GUIManager.SharedInstance.DestroyAll(() =>
        {
            GUIManager.SharedInstance.DetachAll();
            GameObject[] gameObjects = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));
            for (int i = 0; i < gameObjects.Length; i++)
            {
                // Objects are kept by exact name; everything else goes, including other objects
                // marked to survive level loads.
                if (!gameObjects[i].name.Equals("UnityFacebookSDKPlugin") && !gameObjects[i].name.Equals("__UnityThreading") && !gameObjects[i].name.Equals("_Updater") && !gameObjects[i].name.Equals("_AirPlay") && !gameObjects[i].name.Equals("__SceneUtils") && !gameObjects[i].name.Equals("_Loading") && !gameObjects[i].name.Equals("_Music") && !gameObjects[i].name.Equals("_SessionManager") && !gameObjects[i].name.Equals("_AudioManager"))
                {
                    Destroy(gameObjects[i]);
                }
            }

            QualityManager.SetQuality(place, false);
            // The rest of the switch continues in OnLevelWasLoaded once this scene is in.
            Application.LoadLevelAsync(EMPTY_SCENE);
        });
    }

    /// <summary>
    /// If a download is still held when the helper goes away, its bundle and everything loaded from
    /// it are unloaded.
    /// </summary>
    void OnDestroy()
    {
        UnloadPreviousBundle();        
    }

    void Update()
    {
        if (www == null) return;
        Loading.Instance.SetProgress(www.progress);
    }

    void OnLevelWasLoaded(int level)
    {
        // Only the empty scene matters; the load of the target scene also calls this and is
        // ignored.
        if (EMPTY_SCENE.Equals(Application.loadedLevelName))
        {
            if (!new GameInfoDAO().GetGameInfo().RemoveAdvertising)
            {
                GoogleAdMobPluginManager.interstitialAdFailedToLoadEvent += InterstitialAdFailedToLoadEvent;
                GoogleAdMobPluginManager.interstitialAdClosedEvent += InterstitialAdClosedEvent;
                GoogleAdMobPlugin.ShowInterstitial();
            }
            else
            {
                StartCoroutine(Load());
            }
        }
    }

    void InterstitialAdFailedToLoadEvent(string error)
    {
        // Both handlers drop both subscriptions, so only the first ad event starts Load and later
        // ones do nothing.
        GoogleAdMobPluginManager.interstitialAdFailedToLoadEvent -= InterstitialAdFailedToLoadEvent;
        GoogleAdMobPluginManager.interstitialAdClosedEvent -= InterstitialAdClosedEvent;
        StartCoroutine(Load());
    }

    void InterstitialAdClosedEvent(string result)
    {
        GoogleAdMobPluginManager.interstitialAdFailedToLoadEvent -= InterstitialAdFailedToLoadEvent;
        GoogleAdMobPluginManager.interstitialAdClosedEvent -= InterstitialAdClosedEvent;
        StartCoroutine(Load());
    }

    IEnumerator Load()
    {
        UnloadPreviousBundle();
        //Initialize the game looader
        Application.backgroundLoadingPriority = ThreadPriority.High;

        //Unload resources
        yield return Resources.UnloadUnusedAssets();

        // Stays null unless the download succeeded; it is unloaded once the scene has loaded.
        AssetBundle bundle = null;

        //Stream the scene bundle prior to level loading
        if (!string.IsNullOrEmpty(bundleURL) && !Application.CanStreamedLevelBeLoaded(loadingScene))
        {
            // Downloads only when a bundle path was given and the scene cannot already be loaded.
            Loading.Instance.SetCursorText(Localize.Instance.LocalizeKey("@{Loading.Downloading}"));
            //Wait for the Caching system to be ready
            while (!Caching.ready)
                yield return null;

            // The platform name loses "Player" and is lowercased, so WindowsPlayer gives
            // "windows"; with a fixed version of 1, a cached copy is reused.
            www = WWW.LoadFromCacheOrDownload(string.Format(Constants.BUNDLES_URL, Application.platform.ToString().Replace("Player", string.Empty).ToLower()) + "/" + bundleURL, 1);

            yield return www;

            // After a failed download nothing is loaded, so the check below fails and the message
            // box appears.
            if (string.IsNullOrEmpty(www.error))
            {
                Loading.Instance.SetCursorText(Localize.Instance.LocalizeKey("@{Loading.Loading}"));
                //Get downloaded bundle
                bundle = www.assetBundle;
                bundle.Load(loadingScene);
            }
            
            // Clearing www stops the progress updates and keeps UnloadPreviousBundle from touching
            // the download again; the local bundle still holds the bundle.
            www.Dispose();
            www = null;
        }

        if (Application.CanStreamedLevelBeLoaded(loadingScene))
        {
            Loading.Instance.SetCursorText(Localize.Instance.LocalizeKey("@{Loading.Loading}"));
            GC.Collect();
            //Load level
            AsyncOperation asyncOp = Application.LoadLevelAsync(loadingScene);

            yield return asyncOp;

            // An optional companion scene named after the target, so "Track1" adds "Track1-Logic"
            // on top.
            if (Application.CanStreamedLevelBeLoaded(loadingScene + "-Logic"))
            {
                asyncOp = Application.LoadLevelAdditiveAsync(loadingScene + "-Logic");
                yield return asyncOp;
            }

            if (bundle != null)
            {
                // Unload(false) frees the bundle but keeps the objects already loaded from it in
                // the scene.
                bundle.Unload(false);
            }

            Destroy(gameObject);
        }
        else
        {
            // Returns to the garage through a new LoadScene call, which makes a new helper, then
            // destroys this one.
            Messagebox.Show("@{SceneUtils.CannotDownloadScene_Title}", "@{SceneUtils.CannotDownloadScene_Message}", "@{Strings.Ok}", delegate {
                LoadScene("_Garage", QualityManager.Place.Garage, string.Empty);
                Destroy(gameObject);
            });
        }
    }

    private void UnloadPreviousBundle()
    {
        if (www != null)
        {
            if (www.assetBundle != null)
            {
                www.assetBundle.Unload(true);
            }
            www.Dispose();
        }
    }
}
