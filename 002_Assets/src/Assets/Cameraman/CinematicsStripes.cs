/*
 * Animates the letterbox stripes in and out. StripesPresent, set by CinematicsCamera, drives a
 * growth factor between 0 and 1. Every frame the two stripe objects are placed just outside the
 * viewport's lower and upper edges and scaled to a fraction of the visible height. Both fields are
 * serialized, and updates pause while a level is deserializing.
 */
using UnityEngine;

public class CinematicsStripes : GameBaseBehaviour {
    private const float _maxStripeHeight = 0.125f; // Percent

    [SerializeThis]
    public bool StripesPresent;
    [SerializeThis]
    private float _currHeight;

    private Camera _camera;
    private Transform _topStripe;
    private Transform _bottomStripe;

    protected override void Awake() {
        base.Awake();

        _camera = GetComponentInParent<Camera>();
        _topStripe = FindChildRecursive("TopStripe").transform;
        _bottomStripe = FindChildRecursive("BottomStripe").transform;
    }

    public void Update() {
        // #SERIALIZATION#
        if (LevelSerializer.IsDeserializing)
            return;

        // Growth runs at one unit per second, so the stripes take about a second to fully appear
        // or disappear.
        if (StripesPresent && _currHeight < 1.0f)
            _currHeight += Time.deltaTime;
        else if (!StripesPresent && _currHeight > 0.0f)
            _currHeight -= Time.deltaTime;

        int screenWidth = Screen.width;
        int screenHeight = Screen.height;

        Vector3 screenPos = new Vector3(0f, 0f, 1f);

        float offset = 0.01f;

        // Recomputed each frame, centred horizontally, 0.01 viewport units beyond the edges and
        // one world unit in front of the camera, so the stripes follow camera motion.
        _topStripe.position = _camera.ViewportToWorldPoint(new Vector3(0.5f, 0 - offset, 1f));
        _bottomStripe.position = _camera.ViewportToWorldPoint(new Vector3(0.5f, 1f + offset, 1f));


        Vector3 bottomLeft = new Vector3(0, 0, 1);
        Vector3 bottomRight = new Vector3(1, 0, 1);
        Vector3 topLeft = new Vector3(0, 1, 1);

        bottomLeft = _camera.ViewportToWorldPoint(bottomLeft);
        bottomRight = _camera.ViewportToWorldPoint(bottomRight);
        topLeft = _camera.ViewportToWorldPoint(topLeft);

        Vector3 width = bottomRight - bottomLeft;
        Vector3 height = topLeft - bottomLeft;

        // Width is doubled to overhang the view. Height is view height × _currHeight × 0.125, so a
        // 10-unit-tall view gives 1.25 when fully grown. The whole scale drops to zero when
        // AllowGUI is false.
        Vector3 localScale = new Vector3(width.magnitude * 2, height.magnitude * _currHeight * _maxStripeHeight, 1) * (Singleton<GameManager>.Instance.AllowGUI ? 1 : 0);
        _bottomStripe.localScale = localScale;
        _topStripe.localScale = localScale;
    }
}
