/*
 * Wraps angles into [-180, 180] degrees or [-π, π] radians by adding or subtracting whole turns
 * one at a time.
 */
namespace fenrenix.MathHelpers
{
    using UnityEngine;

    public static class Angles
    {
        public const float TwoPI = Mathf.PI * 2;
        public const float HalfPI = Mathf.PI / 2;

        /// <summary>
        /// Example: 370 gives 10 and -190 gives 170; exactly ±180 is returned unchanged.
        /// </summary>
        public static float WrapDegrees(float angle)
        {
            while (angle < -180)
            {
                angle += 360;
            }

            while (angle > 180)
            {
                angle -= 360;
            }

            return angle;
        }

        public static float WrapRadians(float angle)
        {
            while (angle < -Mathf.PI)
            {
                angle += TwoPI;
            }

            while (angle > Mathf.PI)
            {
                angle -= TwoPI;
            }

            return angle;
        }
    }
}
