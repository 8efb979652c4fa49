using System;
using System.Collections;
using System.Globalization;
using System.IO;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class Screenshoter : GameBaseBehaviour
{
    public GUISkin skin;
    private void Update ()
    {
        if( Input.GetKeyDown( KeyCode.Tab ) )
        {
            StartCoroutine(ScreenshotEncode());

        }
    }

    IEnumerator ScreenshotEncode()
    {
        // wait for rendering to complete
        yield return new WaitForEndOfFrame();
 
        // create a texture the size of the screen, RGB24 format
        var width = Screen.width;
        var height = Screen.height;
        var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
 
        // read screen contents into the texture
        tex.ReadPixels(new Rect(0,0,Screen.width,Screen.height),0,0);
        tex.Apply();

        // encode texture into PNG
        yield return 0;
        var bytes = tex.EncodeToPNG();
        
        // The name only goes down to the minute, so a second capture in the same minute writes
        // over the first.
        var filename = "log-" +DateTime.Now.ToString("yyyy-MM-dd-HH-mm", CultureInfo.InvariantCulture)+ ".png";
        // save the image
        System.IO.File.WriteAllBytes(Application.dataPath + "/../"+filename, bytes);
        UnityEngine.Object.DestroyObject(tex);
        Logger.Log("<img src=\""+filename+"\"/>", null, Logger.LogEventCategory.System, Logger.LogEventLevel.Debug);
   }
}
