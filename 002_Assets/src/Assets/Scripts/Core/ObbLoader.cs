/*
 * Downloads the Android main expansion file and reports progress, failure and completion through
 * events. MainObbExists must run first, because it stores the path that DownloadMainObb writes to.
 * After a successful download, a coroutine launches a helper activity, and DownloadComplete is
 * raised only when the app next resumes from pause.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using UnityEngine;
using System.ComponentModel;

public class ObbLoader : MonoBehaviour
{
    public event Action DownloadComplete;
    public event Action<int> DownloadProgress;
    public event Action<string> DownloadError;

    /// <summary>
    /// Set after the helper activity is launched; the next resume raises DownloadComplete once and
    /// clears the flag.
    /// </summary>
    private bool waitForResume;
    private string obbPath;

    private void OnApplicationPause(bool paused)
    {
        Debug.LogWarning(paused ? "Paused" : "Resumed");
        if (waitForResume && !paused)
        {
            waitForResume = false;

            if (DownloadComplete != null)
                DownloadComplete();
        }
    }
    public bool MainObbExists()
    {
        obbPath = ObbHelper.GetMainObbPath();
        // A null path from the helper is reported as missing shared storage.
        if (obbPath == null)
            throw new NotSupportedException("Shared storage not available");

        return File.Exists(obbPath);
    }

    public void DownloadMainObb(string url)
    {
        // Every main.*.obb file in the target folder is removed before the new download starts.
        ObbHelper.DeleteAllMainObbFiles();

        var client = new WebClient();
        client.DownloadFileCompleted += client_DownloadFileCompleted;
        client.DownloadProgressChanged += client_DownloadProgressChanged;

        Uri uri = new Uri(url);
        client.DownloadFileAsync(uri, obbPath);
    }

    IEnumerator Refresh()
    {
        yield return null;
        waitForResume = true;
        RunDummyActivity();
    }

    void RunDummyActivity()
    {
        using (var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            var activity = up.GetStatic<AndroidJavaObject>("currentActivity");
            var dummy = new AndroidJavaClass("cc.telmeren.obbhelper.DummyActivity");
            dummy.CallStatic("Launch", activity);
        }
    }

    void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        if (DownloadProgress != null)
            DownloadProgress(e.ProgressPercentage);
    }

    void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
    {
        if (e.Error != null)
        {
            // After a failed download no partial file is left at the path, so a later
            // MainObbExists returns false.
            if (File.Exists(obbPath))
                File.Delete(obbPath);

            if (DownloadError != null)
                DownloadError(e.Error.Message);
        }
        else
            StartCoroutine(Refresh());
    }
}
