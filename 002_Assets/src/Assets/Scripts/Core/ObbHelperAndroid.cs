using System.IO;
using UnityEngine;

/// <summary>
/// The Android build's main expansion file (main.&lt;version&gt;.&lt;package&gt;.obb): its path in the shared storage comes
/// from the game's Java helper (cc.telmeren.obbhelper), null when there is no shared storage.
/// </summary>
public static class ObbHelper
{
    public static string GetMainObbPath()
    {
        using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (var helper = new AndroidJavaClass("cc.telmeren.obbhelper.ObbHelper"))
        {
            return helper.CallStatic<string>("getMainObbPath", player.GetStatic<AndroidJavaObject>("currentActivity"));
        }
    }

    /// <summary> Deletes the main expansion files of every version from the folder of the current one. </summary>
    public static void DeleteAllMainObbFiles()
    {
        string path = GetMainObbPath();
        if (path == null || !Directory.Exists(Path.GetDirectoryName(path)))
            return;

        foreach (string file in Directory.GetFiles(Path.GetDirectoryName(path), "main.*.obb"))
            File.Delete(file);
    }
}
