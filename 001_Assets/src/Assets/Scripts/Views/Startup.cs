/*
 * Boot-time setup. It quits on a non-genuine build, registers the social platforms, starts the ad
 * services, sets the GUI relative size, quality and session counter, and keeps the screen awake.
 * It then makes sure the local database exists; when it is missing, it copies it out of streaming
 * assets and starts an OBB vehicle import. Readiness is reported by SendMessage to
 * SetStreamingAssetsImportSuccessful, which reaches components on this GameObject that define it
 * (Splash defines one).
 */
using System.IO;
using Fusion.Social;
using RenreTo.GUI;
using UnityEngine;

public class Startup : MonoBehaviour {

	public int relativeHeight;
	public int relativeWidth;

    private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
    {
        DirectoryInfo dir = new DirectoryInfo(sourceDirName);
        DirectoryInfo[] dirs = dir.GetDirectories();

        // Directories whose names start with a dot are skipped along with their contents.
        if(dir.Name.StartsWith("."))
        {
            return;
        }

        if (!dir.Exists)
        {
            throw new DirectoryNotFoundException(
                "Source directory does not exist or could not be found: "
                + sourceDirName);
        }

        if (!Directory.Exists(destDirName))
        {
            Directory.CreateDirectory(destDirName);
        }

        FileInfo[] files = dir.GetFiles();
        foreach (FileInfo file in files)
        {
            string temppath = Path.Combine(destDirName, file.Name);
            // Passing false makes CopyTo throw if the destination file already exists.
            file.CopyTo(temppath, false);
        }

        if (copySubDirs)
        {
            foreach (DirectoryInfo subdir in dirs)
            {
                string temppath = Path.Combine(destDirName, subdir.Name);
                DirectoryCopy(subdir.FullName, temppath, copySubDirs);
            }
        }
    }

	void Awake() {
		if(Application.genuineCheckAvailable && !Application.genuine) {
			Application.Quit();
			return;
		}

		//	Register all social platforms this game supports
		RegisterSocialPlatforms();

		GoogleAdMobPlugin.InitAds();
        
        //Unity ADS
        if (UnityEngine.Advertisements.Advertisement.isSupported) 
		{
            UnityEngine.Advertisements.Advertisement.allowPrecache = true;
            UnityEngine.Advertisements.Advertisement.Initialize(Constants.UNITY_ADS_GAME_ID);
        }
        
	    QualityManager.SetGarageQuality(true);
        SessionManager.Instance.Set(Constants.LOSE_RACE_COUNT, 0);

		// SocialPanel reads RelativeHeight once for its scale factors, so this must be set before
		// that class is first used.
		GUIManager.RelativeHeight = relativeHeight;
		GUIManager.RelativeWidth = relativeWidth;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
        
        //  Check if we have imported assets.
		if(!File.Exists(Application.persistentDataPath + "/Rusher.db"))
		{
			// Android
            string filepath = Application.persistentDataPath + "/Rusher.db";
            string goodpath=Application.streamingAssetsPath+"/Rusher.db";
            // Streaming assets are read through WWW, and the loop holds Awake until the whole file
            // is in memory.
            WWW o=new WWW(goodpath);
            while(!o.isDone){
            	
            }
            System.IO.File.WriteAllBytes(filepath, o.bytes);
            StreamingAssetsImportAndroidManager.streamingAssetsImportSuccessfulEvent += StreamingAssetsImportSuccessfulEvent;
            StreamingAssetsImportAndroidManager.streamingAssetsImportFailedEvent += StreamingAssetsImportFailedEvent;
		    StreamingAssetsImport.ImportAssetsFromOBB("Vehicles", Application.persistentDataPath, 12, 1);
		} else {
			//	No, we have all assets already
			SendMessage("SetStreamingAssetsImportSuccessful", true);
		}
		
		
	}
	
	private void StreamingAssetsImportSuccessfulEvent() {
		SendMessage("SetStreamingAssetsImportSuccessful", true);
	}
	
	private void StreamingAssetsImportFailedEvent(string error) {
		Debug.LogError("Streaming assets import failed: " + error);
		// The failure is logged but still reported as true, so startup continues either way.
		SendMessage("SetStreamingAssetsImportSuccessful", true);
	}

	/// <summary>
	/// Registers the different social platforms.
	/// </summary>
	private void RegisterSocialPlatforms() {
		// Register calls Init on each platform, which may start an automatic login.
		Singleton<SocialManager>.Instance.Register(new FacebookPlatform());
		Singleton<SocialManager>.Instance.Register(new GoogleGamesPlatform());
	}
}
