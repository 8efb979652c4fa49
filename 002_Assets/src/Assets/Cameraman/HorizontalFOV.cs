/*
 * Keeps the horizontal field of view of a 16:9 reference layout on any screen shape. It does this
 * by recomputing the camera's vertical field of view whenever the screen size changes.
 */
using UnityEngine;

public class HorizontalFOV : GameBaseBehaviour {
    // Original aspect ratio
    private const float _originalWidth = 16f;
    private const float _originalHeight = 9f;

    private float _originalFov;
    /// <summary>
    /// Starting at -1 makes the first UpdateScales call always recompute.
    /// </summary>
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
        float distance = _originalHeight / 2f * Mathf.Sin(Mathf.Deg2Rad * (90 - _originalFov / 2)) / Mathf.Sin(Mathf.Deg2Rad * _originalFov / 2);

        // Horizontal FoV // New case b
        float horizontalFov = Mathf.Rad2Deg * Mathf.Atan(_originalWidth / 2 / distance) * 2;

        // Case d
        float newDistance = _oldWidth * 0.5f * Mathf.Sin(Mathf.Deg2Rad * (90f - horizontalFov * 0.5f)) / Mathf.Sin(Mathf.Deg2Rad * horizontalFov * 0.5f);

        // Vertical FoV // New case b
        float verticalFov = Mathf.Rad2Deg * Mathf.Atan(_oldHeight / (2f * newDistance)) * 2f;

        Debug.Log("cd: " + distance.ToString());
        Debug.Log("ncd: " + newDistance.ToString());
        Debug.Log("hfov: " + horizontalFov.ToString());
        Debug.Log("vfov: " + verticalFov.ToString());

        // The distance to a 9-high plane is 4.5·cot(fov/2), and the horizontal angle is
        // 2·atan(8/distance). The new vertical angle is 2·atan(H/(2·d)), where d =
        // (W/2)·cot(horizontal/2) is the distance to a plane as wide as the screen. Example: 60°
        // gives about 91.5° horizontal; a 1024×768 screen then gets about 75.2°, and a 16:9 screen
        // gets 60° back.
        _camera.fieldOfView = verticalFov;
    }

    private void Update() {
        UpdateScales();
    }
}
