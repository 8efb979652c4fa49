/*
 * Saves the orthographic camera's render texture as a numbered JPEG each time space is pressed.
 */
using System.IO;
using UnityEngine;

public class OrtoShotTaker : MonoBehaviour {
    public Camera OrthoCam;
    public int ScreenshotIndex = 0;
    public string FilePath = @"D:\";

    void Update()
    {
        if(Input.GetKeyDown("space"))
        {
            TakeScreenshot();
        }
    }

    void TakeScreenshot()
    {
        Texture2D screenshot = new Texture2D(OrthoCam.targetTexture.width, OrthoCam.targetTexture.height);
        // ReadPixels reads from the active render texture, so the camera's target has to be made
        // active first.
        RenderTexture.active = OrthoCam.targetTexture;
        screenshot.ReadPixels(new Rect(0, 0, OrthoCam.targetTexture.width, OrthoCam.targetTexture.height), 0, 0);
        screenshot.Apply();
        byte[] bytes = screenshot.EncodeToJPG(100);
        Destroy(screenshot);
        // For example, index 3 writes Screenshot3.jpg under FilePath; the index then increments so
        // the next shot does not overwrite it.
        File.WriteAllBytes(FilePath + "\\Screenshot" + ScreenshotIndex + ".jpg", bytes);
        Debug.Log("Saved screenshot: " + FilePath + "\\Screenshot" + ScreenshotIndex + ".jpg");
        ScreenshotIndex++;
    }
}
