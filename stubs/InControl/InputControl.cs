// Stand-in for InControl's controls (the InControl plug-in is not available): OneAxisInputControl keeps this frame's and
// last frame's value, InputControl is one named control of a device, TwoAxisInputControl a stick split into four directions.
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// Only these control types exist here. InControl's enum also has members such as the d-pad,
    /// triggers and stick buttons, so the profiles in this code map a d-pad onto the left stick
    /// instead.
    /// </summary>
    public enum InputControlType
    {
        LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
        RightStickUp, RightStickDown, RightStickLeft, RightStickRight,
        Action1, Action2, Action3, Action4,
        LeftBumper, RightBumper,
        Back, Start
    }

    public class OneAxisInputControl : IInputControl
    {
        public float Value { get; private set; }
        public float LastValue { get; private set; }
        public bool IsPressed { get { return Value != 0f; } }
        public bool WasPressed { get { return Value != 0f && LastValue == 0f; } }
        public bool WasReleased { get { return Value == 0f && LastValue != 0f; } }
        public bool HasChanged { get { return Value != LastValue; } }

        internal void Update(float value)
        {
            LastValue = Value;
            Value = value;
        }
    }

    public class InputControl : OneAxisInputControl
    {
        public readonly InputControlType Target;

        public InputControl(InputControlType target)
        {
            Target = target;
        }
    }

    public class TwoAxisInputControl
    {
        public readonly OneAxisInputControl Left = new OneAxisInputControl(), Right = new OneAxisInputControl(),
            Up = new OneAxisInputControl(), Down = new OneAxisInputControl();
        public float X { get; private set; }
        public float Y { get; private set; }
        public Vector2 Vector { get { return new Vector2(X, Y); } }

        internal void Update(float x, float y)
        {
            X = x;
            Y = y;
            Left.Update(Mathf.Max(0f, -x));
            Right.Update(Mathf.Max(0f, x));
            Up.Update(Mathf.Max(0f, y));
            Down.Update(Mathf.Max(0f, -y));
        }
    }
}
