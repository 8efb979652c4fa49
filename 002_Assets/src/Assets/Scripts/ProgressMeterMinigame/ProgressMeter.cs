/*
 * Holds an integer Value and a target, shown by scaling a child named Empty along z toward Value.
 * The child is tinted green when Value equals the target and red otherwise. Absolute values must
 * lie between 0 and 10, while relative steps may only land between 0 and the current target. Both
 * setters return false and change nothing when the value is out of range.
 */
using UnityEngine;
using Renderer = UnityEngine.Renderer;

namespace Assets.Scripts.ProgressMeter
{
    public class ProgressMeter : GameBaseBehaviour        
    {
        private const int Min = 0;
        private const int Max = 10;

        private Transform _empty;

        public AudioSource AudioValueChanging;

        [SerializeThis]
        public int Value;

        [SerializeThis]
        private int _targetValue;

        protected override void Awake ()
        {
            _empty = FindChildRecursive (CachedTransform, "Empty");
            _empty.renderer.material.SetColor ("_Color", Color.red);
        }

        public bool TargetValueReached ()
        {
            return Value == _targetValue;
        }

        public bool SetTargetValue(int value)
        {
            if (value >= Min && value <= Max) {
                _targetValue = value;
                return true;
            }

            return false;
        }

        private void UpdateColor()
        {
            _empty.renderer.material.SetColor ("_Color", (Value == _targetValue) ? Color.green : Color.red);
        }

        public bool SetAbsoluteValue(int value)
        {
            if (value >= Min && value <= Max) {

                if (AudioValueChanging != null) {
                    AudioValueChanging.Play();
                }

                Value = value;
                UpdateColor ();
                return true;
            }

            return false;
        }

        public bool SetRelativeValue(int value)
        {
            // The upper bound here is the target, not Max: with a target of 6 and Value 5, a step
            // of +2 is rejected.
            if (Value + value >= Min && Value + value <= _targetValue) {
                if (AudioValueChanging != null) {
                    AudioValueChanging.Play ();
                }

                Value += value;
                UpdateColor();
                return true;
            }
            return false;
        }

        protected virtual void FixedUpdate()
        {
            // Scale moves 0.02 per physics step, so going from 2 to 6 takes about 200 fixed
            // updates; the 0.02 dead zone stops it oscillating around Value.
            if (Mathf.Abs(_empty.localScale.z - Value) < 0.02f)
                return;
            if (_empty.localScale.z < Value)
                _empty.localScale += new Vector3 (0, 0, 0.02f);
            else
                 _empty.localScale -= new Vector3 (0, 0, 0.02f);
        }
    }
}
