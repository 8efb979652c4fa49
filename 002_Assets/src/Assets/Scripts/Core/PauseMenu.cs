/*
 * Toggles a pause state with the P key and, while paused, draws a menu for saving and loading
 * games. Pausing sets the time scale to zero, shows the optional paused texture and disables
 * Gestures; unpausing reverses all three. The menu saves to a slot named checkpoint through
 * JSONLevelSerializer or LevelSerializer, makes a checkpoint, and lists a load button for each of
 * the current player's saved games.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;
using System.Diagnostics;

[DoNotSerializePublic]
public class PauseMenu : GameBaseBehaviour
{
    /// <summary>
    /// Tagged SerializeThis, unlike the other public fields, which the class attribute leaves out
    /// of serialization.
    /// </summary>
    [SerializeThis]
    public bool paused;
    public GUITexture pausedGUI;
    public bool UseCompression;
    public string gameName = "Your Game";
    public bool UseJSON = true;

    // Use this for initialization
    public void Start()
    {
        // The paused texture is optional, so every use checks it first.
        if (pausedGUI)
            pausedGUI.enabled = false;
    }
    public void Update()
    {
        // p to toggle pause.
        if (Input.GetKeyUp(KeyCode.P))
        {
            paused = !paused;
            if (paused)
            {
                Time.timeScale = 0;
                if (pausedGUI)
                    pausedGUI.enabled = true;
                Gestures.Instance.enabled = false;
            }
            else
            {
                Time.timeScale = 1;
                if (pausedGUI)
                    pausedGUI.enabled = false;
                Gestures.Instance.enabled = true;
            }
        }
    }

    public void OnGUI()
    {
        // When not paused, only an empty layout area is drawn before returning.
        if (!paused)
        {
            GUILayout.BeginArea(new Rect(200, 10, 400, 20));
            GUILayout.BeginVertical();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.EndArea();
            return;
        }

        // Render the pause GUI
        GUIStyle gui = "box";
        // A 400 by 600 box centred on screen: its left edge is half the screen width minus 200,
        // and its top is half the height minus 300.
        GUILayout.BeginArea(new Rect(Screen.width / 2 - 200, Screen.height / 2 - 300, 400, 600), gui);
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("Save Game"))
        {
            var sw = Stopwatch.StartNew();
            if (UseJSON)
            {
                JSONLevelSerializer.SaveGame("checkpoint");
            }
            else
            {
                // Compression applies only to the LevelSerializer path and is set again before
                // every save.
                LevelSerializer.useCompression = UseCompression;
                LevelSerializer.SaveGame("checkpoint");
            }
            Debug.Log("Saving took: " + sw.ElapsedMilliseconds + " ms");
        }
        GUILayout.Space(30);
        if (GUILayout.Button("Save Checkpoint"))
        {
            var sw = Stopwatch.StartNew();
            LevelSerializer.Checkpoint();
            Debug.Log("Saving took: " + sw.ElapsedMilliseconds + " ms");
        }
        GUILayout.Space(60);

        // Saved entries are looked up by the current PlayerName, and each gets a button that loads
        // it when clicked.
        foreach (var saveEntry in LevelSerializer.SavedGames[LevelSerializer.PlayerName])
        {
            if (GUILayout.Button(saveEntry.Caption))
            {
                saveEntry.Load();
            }
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }
}
