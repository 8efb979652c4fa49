using System.IO;
using UnityEngine;

public static class ObbHelper
{
    /// <summary>
    /// Android only; the path may be null, and callers treat null as no shared storage.
    /// </summary>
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

        // The pattern matches the main file of every version in that folder, the current one
        // included.
        foreach (string file in Directory.GetFiles(Path.GetDirectoryName(path), "main.*.obb"))
            File.Delete(file);
    }
}
