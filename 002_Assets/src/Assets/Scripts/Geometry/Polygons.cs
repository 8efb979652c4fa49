/*
 * Stores segments and finds which segment start points can be seen from an origin: a start point
 * is kept when the straight line from the origin to it properly crosses none of the stored
 * segments.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Geometry
{
    using UnityEngine;

    public class Polygons
    {
        private List<Segment> segments;
        private List<Vector2> tangents;

        public Polygons()
        {
            this.segments = new List<Segment>();
            this.tangents = new List<Vector2>();
        }

        public void AddSegment(Segment segment)
        {
            this.segments.Add(segment);
        }
        
        public List<Vector2> GetTangentPoints(Vector2 origin)
        {
            // The same list instance is cleared and refilled on each call, so an earlier result
            // changes when the method is called again.
            this.tangents.Clear();

            for (int i = 0; i < this.segments.Count; i++)
            {
                // Only Start points are candidates; an End point is tested only if some segment
                // starts there.
                Vector2 endPoint = this.segments[i].Start;
                if (Mathf.Approximately(origin.x, endPoint.x) && Mathf.Approximately(origin.y, endPoint.y))
                {
                    continue;
                }

                Segment tangent = new Segment(origin, endPoint);
                bool isColliding = false;

                for (int j = 0; j < this.segments.Count; j++)
                {
                    var segmentRelation = tangent.GetSegmentRelation(this.segments[j]);

                    // Touching or ending on a segment is not a collision, because On relations
                    // never count as crossing; this lets the segments that begin at endPoint leave
                    // it visible.
                    if (segmentRelation == Segment.SegmentRelation.IntersectsSegment)
                    {
                        isColliding = true;
                        break;
                    }
                }

                if (isColliding == false)
                {
                    this.tangents.Add(endPoint);  
                }
            }

            return this.tangents;
        }
    }
}
