// Stand-in for TouchKit's TouchKit and TKTouch (the TouchKit plug-in is not available): a hidden object that turns the
// engine's touches (or the left mouse button when there are none) into TKTouches each frame and hands them to the recognizers.
using System.Collections.Generic;
using UnityEngine;

public class TKTouch
{
    public int fingerId;
    public Vector2 position;
    public TouchPhase phase;
}

public class TouchKit : MonoBehaviour
{
    private static TouchKit instance;
    private readonly List<TKAbstractGestureRecognizer> recognizers = new List<TKAbstractGestureRecognizer>();
    private readonly Dictionary<int, TKTouch> live = new Dictionary<int, TKTouch>();
    private readonly List<TKTouch> frameTouches = new List<TKTouch>();

    public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        if (instance == null)
        {
            var go = new GameObject("TouchKit");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<TouchKit>();
        }
        instance.recognizers.Add(recognizer);
    }

    private void Update()
    {
        frameTouches.Clear();
        if (Input.touchCount > 0)
        {
            foreach (var t in Input.touches)
                Track(t.fingerId, t.position, t.phase);
        }
        else if (Input.GetMouseButtonDown(0))
            Track(0, Input.mousePosition, TouchPhase.Began);
        else if (Input.GetMouseButtonUp(0))
            Track(0, Input.mousePosition, TouchPhase.Ended);
        else if (Input.GetMouseButton(0))
        {
            Vector2 pos = Input.mousePosition;
            TKTouch last;
            Track(0, pos, live.TryGetValue(0, out last) && last.position == pos ? TouchPhase.Stationary : TouchPhase.Moved);
        }

        if (frameTouches.Count == 0)
            return;
        for (int i = 0; i < recognizers.Count; i++)
            recognizers[i].recognizeTouches(frameTouches);
        foreach (var t in frameTouches)
            if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                live.Remove(t.fingerId);
    }

    private void Track(int fingerId, Vector2 position, TouchPhase phase)
    {
        TKTouch touch;
        if (phase == TouchPhase.Began || !live.TryGetValue(fingerId, out touch))
            live[fingerId] = touch = new TKTouch { fingerId = fingerId };
        touch.position = position;
        touch.phase = phase;
        frameTouches.Add(touch);
    }
}
