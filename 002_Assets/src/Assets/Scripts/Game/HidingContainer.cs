/*
 * Door-like container driven by the Animator bool "Open". Open and Close flip it and play a sound,
 * and return false when that state was already requested. IsOpen and IsClosed read the Animator's
 * current state on layer 0, while IsOpening and IsClosing always report false. The requested state
 * is serialized and pushed back to the Animator in OnDeserialized.
 */
using UnityEngine;

public class HidingContainer : GameBaseBehaviour, IDoor
{
    public AudioSource HidingContainerAudio;

    private Animator animator;

    private int animVarOpen;
    private int animStateOpened;
    private int animStateClosed;

    [SerializeThis]
    private bool animOpen;

    public HidingContainer()
        : base()
    {
    }

    /// <summary>
    /// The setter keeps the saved field and the Animator parameter in step. It needs animator
    /// assigned, which is why Awake fetches it first.
    /// </summary>
    private bool AnimOpen
    {
        get { return animOpen; }
        set
        {
            animOpen = value;
            animator.SetBool(animVarOpen, value);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        animator = GetComponentInChildren<Animator>();
        animVarOpen = Animator.StringToHash("Open");
        animStateOpened = Animator.StringToHash("Base Layer.Opened");
        animStateClosed = Animator.StringToHash("Base Layer.Closed");

        // During loading the saved animOpen is kept, and OnDeserialized applies it instead of
        // resetting the container to closed.
        if (this.IsBeingDeserialized())
        {
            return;
        }

        AnimOpen = false;
    }

    private void OnDeserialized()
    {
        animator.SetBool(animVarOpen, animOpen);
    }

    public bool IsOpen
    {
        // Reads the Animator's current state rather than the requested bool, so right after Open
        // or Close it can still report the old state.
        get { return animator.GetCurrentAnimatorStateInfo(0).nameHash == animStateOpened; }
    }

    public bool IsClosed
    {
        get { return animator.GetCurrentAnimatorStateInfo(0).nameHash == animStateClosed; }
    }

    public bool IsOpening
    {
        get { return false; }
    }

    public bool IsClosing
    {
        get { return false; }
    }

    /// <summary>
    /// Returns false without playing audio when opening was already requested; Close mirrors this.
    /// </summary>
    public bool Open()
    {
        if (AnimOpen)
            return false;

        HidingContainerAudio.Play();
        AnimOpen = true;
        return true;
    }

    public bool Close()
    {
        if (!AnimOpen)
            return false;

        HidingContainerAudio.Play();
        AnimOpen = false;
        return true;
    }
}
