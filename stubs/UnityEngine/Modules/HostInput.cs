// Stand-in for the player's devices: the host's input (screen pixels, origin bottom-left), seen from the next frame; finger 0 also drives mouse 0.
namespace UnityEngine
{
    public static partial class Host
    {
        public static void Tap(float x, float y) { TouchDown(0, x, y); TouchUp(0, x, y); }

        public static void TouchDown(int fingerId, float x, float y)
        {
            Input.TouchDown(fingerId, new Vector2(x, y));
            if (fingerId == 0) MouseDown(0, x, y);
        }

        public static void TouchMove(int fingerId, float x, float y)
        {
            Input.TouchMove(fingerId, new Vector2(x, y));
            if (fingerId == 0) Input.mousePosition = new Vector3(x, y, 0f);
        }

        public static void TouchUp(int fingerId, float x, float y)
        {
            Input.TouchUp(fingerId, new Vector2(x, y));
            if (fingerId == 0) MouseUp(0, x, y);
        }

        public static void MouseDown(int button, float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0f);
            if (button == 0) Input.mouseDownPosition = new Vector2(x, y);
            Input.keys.Press(KeyCode.Mouse0 + button);
        }

        public static void MouseUp(int button, float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0f);
            Input.keys.Release(KeyCode.Mouse0 + button);
        }

        public static void KeyDown(KeyCode key) { Input.keys.Press(key); }
        public static void KeyUp(KeyCode key) { Input.keys.Release(key); }
        public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }
        // Plugs gamepads in (Unity's joystick 1, 2...: their buttons are KeyCode.JoystickButton0.., axis n of joystick i is
        // "joystick i analog n"); an empty name is an unplugged slot, no names unplug all.
        public static void SetJoysticks(params string[] names) { Input.joysticks = names; }
        public static void SetScreen(int width, int height, float dpi) { Screen.width = width; Screen.height = height; Screen.dpi = dpi; }
        // Scene data of an animator controller: turning `parameter` to `value` enters `state`.
        public static void AnimatorTransition(Animator animator, string parameter, bool value, string state) { animator.transitions[(Animator.StringToHash(parameter), value)] = state; }
        public static void SetLayer(int index, string name) { LayerMask.names[index] = name ?? ""; }

        public static void Click(UnityEngine.UI.Button button)
        {
            if (button != null && button.IsInteractable() && button.isActiveAndEnabled) button.onClick.Invoke();
        }
    }
}
