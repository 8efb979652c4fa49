/*
 * Extends PushButton so that its action also starts a full-screen movie when video playback is
 * switched on in the config and a file name is set.
 */
using System.Collections;
using UnityEngine;

public class VideoPushButton : PushButton 
{
    [SerializeField]
    private string videoFile;

    public override void DoAction()
    {
        if (Singleton<GameConfig>.Instance.VideoPlaybackEnabled && !string.IsNullOrEmpty(videoFile))
            StartCoroutine(PlayMovie(videoFile));
     
        // The movie starts even when ActionEnabled is false, because only the base action is
        // gated.
        if(ActionEnabled)
            base.DoAction();
    }

    IEnumerator PlayMovie(string url)
    {
        Handheld.PlayFullScreenMovie(url, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        if(Debug.isDebugBuild) Debug.Log("Video playback completed.");
    }
}
