/*
 * Sets the TextMesh to the localized string for GamepadKey when a gamepad is connected, otherwise
 * for Key. The text is set at Start, on every UpdateGuiVisibilityEvent, and whenever
 * ForceTextChange replaces both keys.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class LocalizedTextMeshGamepad : GameBaseBehaviour
{
    public string Key;
    public string GamepadKey;

    private void Start()
    {
        EventManager.Register<UpdateGuiVisibilityEvent>(GuiVisibilityChanged);
        UpdateText();
    }

    private void OnDestroy()
    {
        // Unregisters so the event manager stops calling a destroyed component.
        EventManager.Unregister<UpdateGuiVisibilityEvent>(GuiVisibilityChanged);
    }

    private void GuiVisibilityChanged(UpdateGuiVisibilityEvent data)
    {
        UpdateText();
    }

    public void ForceTextChange(string key, string gamepadKey)
    {
        Key = key;
        GamepadKey = gamepadKey;
        UpdateText();
    }

    private void UpdateText()
    {
        GetComponent<TextMesh>().text = Language.Get(GameManager.Instance.GamepadConnected ? GamepadKey : Key);
    }
}
