/*
 * A 2D segment with a precomputed unit direction and orientation tests: the side of its line a
 * point lies on, and whether another segment crosses its line or the segment itself.
 */
namespace Assets.Scripts.Geometry
{
    using UnityEngine;

    public struct Segment
    {
        public enum PointRelation
        {
            Left,
            Right,
            On,
        }

        public enum SegmentRelation
        {
            None,
            IntersectsLine,
            IntersectsSegment,
        }

        public Segment(Vector2 start, Vector2 end)
            : this()
        {
            this.Start = start;
            this.End = end;

            // A zero-length segment gets a zero direction, so every point counts as On it.
            this.Direction = (this.End - this.Start).normalized;
        }

        public Vector2 Start { get; private set; }

        public Vector2 End { get; private set; }

        public Vector2 Direction { get; private set; } 
        
        public PointRelation GetPointRelation(Vector2 point)
        {
            var vectorToPoint = point - this.Start;
            // 2D cross product of the direction and the vector to the point; example: direction
            // (1,0) and point offset (0,1) give 1, which is Left.
            var cross = this.Direction.x * vectorToPoint.y - vectorToPoint.x * this.Direction.y;

            // Because the direction is unit length, the cross product equals the perpendicular
            // distance, so points within 0.05 units of the line count as On.
            const float delta = 0.05f;
            if (Mathf.Abs(cross) <= delta)
            {
                return PointRelation.On;
            }

            return cross < 0
                ? PointRelation.Right
                : PointRelation.Left;
        }

        /// <summary>
        /// A crossing needs each segment's endpoints to lie on opposite sides of the other's line;
        /// passing only the first test means the other segment crosses this line beyond this
        /// segment's ends.
        /// </summary>
        public SegmentRelation GetSegmentRelation(Segment other)
        {
            if (!this.IntersectsLine(other))
            {
                return SegmentRelation.None;
            }
            else if (!other.IntersectsLine(this))
            {
                return SegmentRelation.IntersectsLine;
            }

            return SegmentRelation.IntersectsSegment;
        }

        public bool IntersectsLine(Segment other)
        {
            var pointRelation1 = this.GetPointRelation(other.Start);
            var pointRelation2 = this.GetPointRelation(other.End);

            // An endpoint on the line, or both endpoints on the same side, counts as no crossing,
            // so segments that only touch do not intersect.
            if (pointRelation1 == PointRelation.On
             || pointRelation2 == PointRelation.On
             || pointRelation1 == pointRelation2)
            {
                return false;
            }

            return true;
        }
    }
}
