// Stand-in for the Android OBB import plugin (StreamingAssetsImport, StreamingAssetsImportAndroidManager): copies the
// named folder of StreamingAssets (when there is one) into the destination and raises the success event.
using System;
using System.IO;
using UnityEngine;

public static class StreamingAssetsImport {
    public static void ImportAssetsFromOBB(string folder, string destination, int versionCode, int mainOrPatch) {
        string source = Path.Combine(Application.streamingAssetsPath, folder);
        try {
            if (Directory.Exists(source)) Copy(source, Path.Combine(destination, folder));
        } catch (IOException e) {
            StreamingAssetsImportAndroidManager.Raise(false, e.Message);
            return;
        }
        StreamingAssetsImportAndroidManager.Raise(true, null);
    }

    static void Copy(string from, string to) {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
        foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
    }
}

public static class StreamingAssetsImportAndroidManager {
    public static event Action streamingAssetsImportSuccessfulEvent;
    public static event Action<string> streamingAssetsImportFailedEvent;

    internal static void Raise(bool successful, string error) {
        if (successful) { if (streamingAssetsImportSuccessfulEvent != null) streamingAssetsImportSuccessfulEvent(); }
        else if (streamingAssetsImportFailedEvent != null) streamingAssetsImportFailedEvent(error);
    }
}
