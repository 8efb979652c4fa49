/*
 * Board that can take camera focus, showing a text and an OK button built from optional children.
 * Awake wires those children, hooks the button's click, calls Init for subclasses and sets the
 * first text visibility unless loading. FocusBegins captures input and may reveal the text. While
 * this board holds captured input, Update turns the Action control into a click. TextVisible
 * chooses between the main text and AlternativeText by gamepad presence and is re-run on device
 * changes and after loading.
 */
using System;
using System.Text;
using Assets.Scripts.Game;
using UnityEngine;

public class HoverBoard : Trigger, IFocusable
{
    /// <summary>
    /// Character budget per line used by SplitText.
    /// </summary>
    private const int MaxTextLength = 28;
    public AudioSource TextRevealAudio;
    public bool RevealTextAfterFocus;
    public GameObject AlternativeText;

    protected ActiveObject _activeObject;
    protected GameObject _textOK;
    private MeshRenderer _text;
    private TextMesh _textMesh;

    /// <summary>
    /// Saved so that loading and device changes re-apply the same visibility.
    /// </summary>
    [SerializeThis]
    private bool _textIsEnabled;

    [SerializeThis]
    private bool _handleInput;

    public HoverBoard()
        : base()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        // Text, RailRight and TextOK are optional. When one is absent its field stays null and the
        // related steps are skipped.
        Transform txt = FindChildRecursive("Text");
        if (txt != null)
        {
            _text = txt.GetComponent<MeshRenderer>();
            _textMesh = txt.GetComponent<TextMesh>();
        }

        Transform railRight = FindChildRecursive("RailRight");
        if (railRight != null)
        {
            GUIButtonObject button = railRight.GetComponent<GUIButtonObject>();
            _activeObject = railRight.GetComponent<ActiveObject>();
            if (button != null)
            {
                button.OnClicked += ButtonOnClicked;
            }
        }

        Transform textOk = FindChildRecursive("TextOK");
        if (textOk != null)
        {
            _textOK = textOk.gameObject;
        }
        // Init runs before the first visibility is set, and on loads as well.
        Init();

        if (this.IsBeingDeserialized())
        {
            return;
        }
        
        // Boards that reveal on focus start with their text hidden, and others show it at once.
        TextVisible(!RevealTextAfterFocus);
    }

    private void Start()
    {
        InControl.InputManager.OnDeviceAttached += DeviceModified;
        InControl.InputManager.OnDeviceDetached += DeviceModified;
    }

    private void OnDestroy()
    {
        InControl.InputManager.OnDeviceAttached -= DeviceModified;
        InControl.InputManager.OnDeviceDetached -= DeviceModified;
    }

    private void DeviceModified(InControl.InputDevice obj)
    {
        // Re-applies the current visibility so the text, AlternativeText and OK label follow the
        // gamepad state. No reveal sound plays, since visibility does not change.
        TextVisible(_textIsEnabled);
    }

    protected virtual void Init()
    {
    }

    private void OnDeserialized()
    {
        TextVisible(_textIsEnabled);
    }

    /// <summary>
    /// Grays the active object, unfocuses the camera and fires the trigger target only when the
    /// trigger is enabled. Update calls this with null arguments for the Action control.
    /// </summary>
    protected virtual void ButtonOnClicked(object sender, EventArgs eventArgs)
    {
        if (_activeObject != null)
        {
            _activeObject.TurnOff(Color.gray, true);
        }
        GameManager.Instance.UnfocusCamera();

        if (TriggerEnabled)
        {
            TriggerTarget(null);
        }
    }

    private void TextVisible(bool isVisible)
    {
        // True only on a hidden-to-visible change, so the reveal sound plays once rather than on
        // every refresh.
        bool revealed = isVisible && !_textIsEnabled;
        _textIsEnabled = isVisible;
        
        if (_text != null)
        {
            // With AlternativeText set and a gamepad connected, the alternative object replaces
            // the main text.
            _text.enabled = isVisible && (AlternativeText == null || !GameManager.Instance.GamepadConnected);
        }

        if (AlternativeText != null)
        {
            AlternativeText.SetActive( isVisible && GameManager.Instance.GamepadConnected );
        }
        

        if (_textOK != null)
        {
            if (isVisible)
            {
                // The label shows the gamepad button prompt only when a gamepad is connected.
                _textOK.GetComponent<TextMesh>().text = GameManager.Instance.GamepadConnected ? "[A] OK" : "OK";
            }
            _textOK.SetActive(isVisible);
        }

        if (_activeObject != null)
        {
            _activeObject.enabled = isVisible;
        }

	if (TextRevealAudio && revealed && _text != null && _text.enabled)
	  {
	    TextRevealAudio.Play();
	  }
    }

    /// <summary>
    /// The text stays visible after focus ends; only the OK label is hidden and the button grayed.
    /// </summary>
    public void FocusEnds()
    {
        GameManager.Instance.ReleaseInput();

        if (_activeObject != null)
        {
            _activeObject.TurnOff(Color.gray, true);
        }

        if (_textOK != null)
        {
            _textOK.SetActive(false);
        }
    }

    protected void SplitText(TextMesh textMesh)
    {
        string txt = textMesh.text;

        // Texts up to MaxTextLength characters are left as they are.
        if (txt.Length > MaxTextLength)
        {
            string[] words = txt.Split(new char[] { ' ' });
            StringBuilder sb = new StringBuilder();
            int line = 1;
            foreach (string word in words)
            {
                // The budget is cumulative, so line n ends once the built length would reach
                // MaxTextLength * n. For example, four 10-character words give ' w1 w2\n  w3 w4':
                // 22 + 10 is not below 28, but 35 + 10 is below 56. Every word gets a leading
                // space, the first one included.
                if (sb.Length + word.Length < MaxTextLength * line)
                {
                    sb.Append(' ');
                    sb.Append(word);
                }
                else
                {
                    sb.Append("\n  ");
                    sb.Append(word);
                    line++;
                }
            }

            txt = sb.ToString();
        }

        textMesh.text = txt;
    }

    public void FocusBegins()
    {
        GameManager.Instance.CaptureInput(this);

        if (!RevealTextAfterFocus)
            return;

        TextVisible(true);
    }

    public void ChangeText(string text)
    {
        // Sets the text as given, without SplitText, and does nothing when there is no Text child.
        if (_textMesh != null)
        {
            _textMesh.text = text;
        }
    }

    private void Update()
    {
        if (LevelSerializer.IsDeserializing)
        {
            return;
        }

        // Only the board holding captured input reacts to the Action control.
        if (GameManager.Instance.GetCapturedInput(true) != this)
        {
            return;
        }

        if (GameManager.Instance.Controls.Action())
        {
            ButtonOnClicked(null, null);
        }
    }
}
