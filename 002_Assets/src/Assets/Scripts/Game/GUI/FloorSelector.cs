/*
 * Drives a five-slot floor panel. Awake finds each ButtonN, LabelN and BracketsN child, styles
 * them from ActiveFloors and DefaultFloorIndex, and subscribes to each button's click. A click
 * plays the panel sound and starts a short coroutine. The coroutine moves the bracket highlight to
 * the clicked button and flashes its tint. Only then does it raise OnFloorSelected with that
 * button's own ButtonNumber.
 */
using UnityEngine;

public class FloorSelector : GameBaseBehaviour
{
    public delegate void ClickedEventHandler(object sender, FloorSelectedEventArgs e);

    public event ClickedEventHandler OnFloorSelected;

    public AudioSource FloorSelectorAudio;

    /// <summary>
    /// One flag per slot 0–4. Awake reads it to pick the material, show the label and enable the
    /// button.
    /// </summary>
    public bool[] ActiveFloors = new bool[5];

    public Material ButtonOn;

    public Material ButtonOff;

    public int DefaultFloorIndex;

    private Transform[] _buttons;

    private Transform[] _labels;

    private Transform[] _brackets;

    private GUIButtonNumbered[] _numberedButtons;

    protected override void Awake()
    {
        base.Awake();

        _buttons = new Transform[5];
        _labels = new Transform[5];
        _brackets = new Transform[5];
        _numberedButtons = new GUIButtonNumbered[5];

        // Index i ties the four arrays to the child names, so Button2, Label2 and Brackets2 all
        // belong to slot 2.
        for (int i = 0; i < 5; i++)
        {
            _buttons[i] = FindChildRecursive("Button" + i);
            _labels[i] = FindChildRecursive("Label" + i);
            _brackets[i] = FindChildRecursive("Brackets" + i);

            _buttons[i].gameObject.renderer.material = ActiveFloors[i] ? ButtonOn : ButtonOff;
            _labels[i].gameObject.SetActive(ActiveFloors[i]);
            _brackets[i].gameObject.SetActive(i == DefaultFloorIndex);
            
            _numberedButtons[i] = _buttons[i].GetComponent<GUIButtonNumbered>();
            _numberedButtons[i].SetActive(ActiveFloors[i]);
            _numberedButtons[i].OnClicked += FloorSelector_OnClicked;
        }
    }

    void FloorSelector_OnClicked(object sender, System.EventArgs e)
    {
        // find the index
        int buttonIndex = -1;
        // Matches the sender against the stored buttons. The slot index drives the bracket and
        // tint, but the reported floor is the button's ButtonNumber, which need not equal the
        // slot.
        for (int i = 0; i < _numberedButtons.Length; ++i)
        {
            if ((sender as GUIButtonNumbered).Equals(_numberedButtons[i]))
            {
                buttonIndex = i;
            }
        }
        StartCoroutine(SelectionFeedback(buttonIndex, (sender as GUIButtonNumbered).ButtonNumber));
        FloorSelectorAudio.Play();
    }

    System.Collections.IEnumerator SelectionFeedback(int buttonIndex, int floorValue)
    {
        for (int i = 0; i < 5; i++)
        {
            if (i == buttonIndex)
            {
                _brackets[i].gameObject.SetActive(true);
            }
            else
            {
                _brackets[i].gameObject.SetActive(false);   
            }
        }

        // The button shows a dark tint for 0.1 s, then a light tint for 0.1 s, so subscribers hear
        // about the choice about 0.2 s after the click.
        _buttons[buttonIndex].renderer.material.SetColor("_Color",new Color32(0x42, 0x25, 0x25, 0x80));
        yield return new WaitForSeconds(0.1f);
        _buttons[buttonIndex].renderer.material.SetColor("_Color", new Color32(0xFF, 0xD2, 0xD2, 0xFF));
        yield return new WaitForSeconds(0.1f);
        if (OnFloorSelected != null)
        {
            OnFloorSelected(this, new FloorSelectedEventArgs { Number = floorValue });
        }
    }

    private void OnDestroy()
    {
        // Detaches from every button so clicks stop reaching this destroyed selector.
        for (int i = 0; i < _numberedButtons.Length; i++)
        {
            _numberedButtons[i].OnClicked -= FloorSelector_OnClicked;
        }
    }
}
