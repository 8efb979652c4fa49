/*
 * Reference-counts cinematic sequences and, while any is active, shows the letterbox stripes,
 * flags the game manager and blocks control of the active character object. Callers pair
 * TurnCinematicsOn with TurnCinematicsOff, and when the sequence is skippable, Update counts down
 * a short input block before revealing the skip button.
 */
using UnityEngine;

public class CinematicsCamera : GameBaseBehaviour {
    private enum UpdateType { Store, Load }
    public bool Cinematics { get { return _cinematics > 0; } }

    [SerializeThis]
    private int _cinematics;
    [SerializeThis]
    private float _inputBlockTime;
    public float InputBlockTime = 1.5f;
    [SerializeThis]
    private bool _canBeSkipped = true;

    private CinematicsStripes Stripes;
    public GameObject SkipButton;

    protected override void Awake() {
        base.Awake();

        Stripes = GetComponentInChildren<CinematicsStripes>();
    }

    /// <summary>
    /// Nested calls increment the count, and only the first call, from zero, decides skippability.
    /// Example: On, On, then Off leaves the count at 1, so cinematics stay on.
    /// </summary>
    public void TurnCinematicsOn(bool canBeSkipped = true) {
        if (_cinematics == 0)
            _canBeSkipped = canBeSkipped;
        _cinematics++;
        UpdateCinematics(UpdateType.Store);
    }

    public void TurnCinematicsOff() {
        // Clamped so surplus Off calls cannot drive the count below zero.
        _cinematics = Mathf.Max(0, _cinematics - 1);
        UpdateCinematics(UpdateType.Load);
    }

    private void UpdateCinematics(UpdateType updateType) {
        Stripes.StripesPresent = Cinematics;
        // Every state change re-arms the input block while cinematics stay on and skippable.
        _inputBlockTime = Cinematics && _canBeSkipped ? InputBlockTime : 0;
        Singleton<GameManager>.Instance.ActiveSellerio.BlockControlByCinematics = Cinematics;
        // Shown at once only if InputBlockTime is zero or less; otherwise Update reveals it when
        // the countdown runs out.
        SkipButton.SetActive(Cinematics && _canBeSkipped && _inputBlockTime <= 0);
        Singleton<GameManager>.Instance.CinematicsDisplayed = Cinematics;
    }

    private void Update() {
        // #SERIALIZATION#
        if (LevelSerializer.IsDeserializing)
            return;

        if (_inputBlockTime > 0) {
            _inputBlockTime -= Time.deltaTime;
            SkipButton.SetActive(_canBeSkipped && _inputBlockTime <= 0);
        }
    }

    public void SkipCinematics() {
        if (!_canBeSkipped)
            return;

        // Clears the whole nesting count rather than one level, then drops any temporary camera
        // target.
        _cinematics = 0;
        UpdateCinematics(UpdateType.Load);
        SpringCamera camera = Singleton<GameManager>.Instance.ActiveCamera;
        if (camera != null && camera.TempTarget != null)
            camera.SetTempTarget(null, 0);
    }
}
