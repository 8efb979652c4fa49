/*
 * Keeps GUI parts at their designed proportions on screens whose aspect ratio differs from 16:9.
 * Transforms named RatioWrapper get an X scale of the screen ratio divided by 16:9, and those
 * named InvRatioWrapper get its inverse. Update recomputes these only when the screen size
 * changes. Children named Sphere are shown or hidden once in Awake per ShowControlPoints.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gui3ResolutionScaling : GameBaseBehaviour
{
    private const double _originalScreenRatio = 1.7777777777777777;   // Full HD 1920x1080

    /// <summary>
    /// -1 never matches a real screen size, so the first UpdateScales call always computes the
    /// scales.
    /// </summary>
    private int _oldWidth = -1;
    private int _oldHeight = -1;

    private List<Transform> _ratioWrappers;
    private List<Transform> _invRatioWrappers;
    private List<Transform> _controlPoints;

    public bool ShowControlPoints;

    public Gui3ResolutionScaling()
        : base()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        // Wrappers are collected once here, so children added later are not scaled.
        _ratioWrappers = FindChildrenRecursive("RatioWrapper");
        _invRatioWrappers = FindChildrenRecursive("InvRatioWrapper");
        _controlPoints = FindChildrenRecursive("Sphere");

        for (int i = 0; i < _controlPoints.Count; i++)
        {
            _controlPoints[i].gameObject.SetActive(ShowControlPoints);
        }

        UpdateScales();
    }

    private void UpdateScales()
    {
        if (Screen.width == _oldWidth && Screen.height == _oldHeight)
            return;

        _oldWidth = Screen.width;
        _oldHeight = Screen.height;
        double ratio = (double)Screen.width / (double)Screen.height;
        // For example, a 1024x768 screen gives 1.333 / 1.778 = 0.75, so RatioWrapper X becomes
        // 0.75 and InvRatioWrapper X becomes 1.333. A 16:9 screen gives 1 for both.
        double finalRatio = ratio / _originalScreenRatio;
        double originalRatio = 1.0 / finalRatio;

        for (int i = 0; i < _ratioWrappers.Count; i++)
        {
            _ratioWrappers[i].localScale = new Vector3((float)finalRatio, 1f, 1f);
        }

        for (int i = 0; i < _invRatioWrappers.Count; i++)
        {
            _invRatioWrappers[i].localScale = new Vector3((float)originalRatio, 1f, 1f);
        }
    }

    private void Update()
    {
        UpdateScales();
    }
}
