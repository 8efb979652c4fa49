// Stand-in for TouchKit's TKAbstractGestureRecognizer, TKGestureRecognizerState and TKSwipeDirection (the TouchKit
// plug-in is not available): sorts each frame's touches into began/moved/ended for the subclass; reaching Recognized
// fires the subclass's event, and Recognized or FailedOrEnded puts the recognizer back to Possible.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum TKGestureRecognizerState
{
    Possible,
    Began,
    FailedOrEnded,
    Recognized
}

[Flags]
public enum TKSwipeDirection
{
    None = 0,
    Left = 1,
    Right = 2,
    Up = 4,
    Down = 8
}

public abstract class TKAbstractGestureRecognizer
{
    protected List<TKTouch> _trackingTouches = new List<TKTouch>();
    private TKGestureRecognizerState _state = TKGestureRecognizerState.Possible;
    private readonly List<TKTouch> began = new List<TKTouch>(), moved = new List<TKTouch>(), ended = new List<TKTouch>();

    public TKGestureRecognizerState state
    {
        get { return _state; }
        set
        {
            _state = value;
            if (value == TKGestureRecognizerState.Recognized)
                fireRecognizedEvent();
            if (value == TKGestureRecognizerState.Recognized || value == TKGestureRecognizerState.FailedOrEnded)
            {
                _state = TKGestureRecognizerState.Possible;
                _trackingTouches.Clear();
            }
        }
    }

    internal abstract void fireRecognizedEvent();

    internal virtual bool touchesBegan(List<TKTouch> touches)
    {
        return false;
    }

    internal virtual void touchesMoved(List<TKTouch> touches)
    {
    }

    internal virtual void touchesEnded(List<TKTouch> touches)
    {
    }

    internal void recognizeTouches(List<TKTouch> touches)
    {
        began.Clear();
        moved.Clear();
        ended.Clear();
        foreach (var t in touches)
        {
            if (t.phase == TouchPhase.Began)
                began.Add(t);
            else if (_trackingTouches.Contains(t))
                (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled ? ended : moved).Add(t);
        }

        // Every began touch reaches touchesBegan here, wherever it is on screen. TouchKit's
        // recognizers can be limited to a boundaryFrame and then skip touches that fall outside
        // it.
        if (began.Count > 0)
            touchesBegan(began);
        if (moved.Count > 0)
            touchesMoved(moved);
        if (ended.Count > 0)
        {
            touchesEnded(ended);
            foreach (var t in ended)
                _trackingTouches.Remove(t);
        }
    }
}
