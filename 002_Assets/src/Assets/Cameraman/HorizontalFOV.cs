using UnityEngine;

public class HorizontalFOV : GameBaseBehaviour {
    // Original aspect ratio
    private const float _originalWidth = 16f;
    private const float _originalHeight = 9f;

    private float _originalFov;
    private int _oldWidth = -1, _oldHeight = -1;

    private Camera _camera;

    protected override void Awake() {
        base.Awake();

        _camera = gameObject.GetComponent<Camera>();
        _originalFov = _camera.fieldOfView;

        UpdateScales();
    }

    private void UpdateScales() {
        if (Screen.width == _oldWidth && Screen.height == _oldHeight)
            return;

        _oldWidth = Screen.width;
        _oldHeight = Screen.height;

        // Case d
        float cd = _originalHeight / 2f * Mathf.Sin(Mathf.Deg2Rad * (90 - _originalFov / 2)) / Mathf.Sin(Mathf.Deg2Rad * _originalFov / 2);

        // Horizontal FoV // New case b
        float ncb = Mathf.Rad2Deg * Mathf.Atan(_originalWidth / 2 / cd) * 2;

        // Case d
        float ncd = _oldWidth * 0.5f * Mathf.Sin(Mathf.Deg2Rad * (90f - ncb * 0.5f)) / Mathf.Sin(Mathf.Deg2Rad * ncb * 0.5f);

        // Vertical FoV // New case b
        float nncb = Mathf.Rad2Deg * Mathf.Atan(_oldHeight / (2f * ncd)) * 2f;

        Debug.Log("cd: " + cd.ToString());
        Debug.Log("ncd: " + ncd.ToString());
        Debug.Log("hfov: " + ncb.ToString());
        Debug.Log("vfov: " + nncb.ToString());

        _camera.fieldOfView = nncb;
    }

    private void Update() {
        UpdateScales();
    }
}
