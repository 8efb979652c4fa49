/*
 * Tests Segment's side and crossing tests and Polygons' tangent points without any scene. The
 * assembly attribute turns off xUnit's parallel runs for every class in this assembly, so tests
 * that share global game state run one at a time.
 */
using System.Collections.Generic;
using Assets.Scripts.Geometry;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class GeometryTests
    {
        [Fact]
        public void SegmentTellsSidesAndCrossings()
        {
            var s = new Segment(new Vector2(0, 0), new Vector2(2, 0));
            Assert.Equal(Segment.PointRelation.Left, s.GetPointRelation(new Vector2(1, 1)));
            Assert.Equal(Segment.PointRelation.Right, s.GetPointRelation(new Vector2(1, -1)));
            // The point (5, 0.01) lies past the segment's end and slightly off its line, yet it
            // counts as On. So the test works on the infinite line, with some tolerance.
            Assert.Equal(Segment.PointRelation.On, s.GetPointRelation(new Vector2(5, 0.01f)));
            Assert.Equal(Segment.SegmentRelation.IntersectsSegment, s.GetSegmentRelation(new Segment(new Vector2(1, -1), new Vector2(1, 1))));
            // The x = 3 segment crosses the line through s, but not s itself, which ends at x = 2.
            Assert.Equal(Segment.SegmentRelation.IntersectsLine, s.GetSegmentRelation(new Segment(new Vector2(3, -1), new Vector2(3, 1))));
            Assert.Equal(Segment.SegmentRelation.None, s.GetSegmentRelation(new Segment(new Vector2(1, 1), new Vector2(1, 2))));
        }

        [Fact]
        public void TangentPointsOfASquareAreTheCornersSeenFromOutside()
        {
            var square = new Polygons();
            var corners = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
            for (int i = 0; i < 4; i++)
            {
                square.AddSegment(new Segment(corners[i], corners[(i + 1) % 4]));
            }

            // Seen from (-5, 0.5), the left edge faces the viewer, and its two ends come back as
            // the tangent points, in this order.
            List<Vector2> tangents = square.GetTangentPoints(new Vector2(-5, 0.5f));

            Assert.Equal(new[] { new Vector2(0, 0), new Vector2(0, 1) }, tangents);
        }
    }
}
