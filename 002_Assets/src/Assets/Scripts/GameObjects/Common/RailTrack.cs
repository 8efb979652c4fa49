using System;
using System.Collections.Generic;
using UnityEngine;

public class RailTrack : GameBaseBehaviour
{
    [Serializable]
    public class Line
    {
        /// <summary>On the first line of a track: a car at the switch before it may take this track.</summary>
        public bool Enabled = true;

        /// <summary>The points a car passes on this line from one vertex to the next.</summary>
        public List<Vector3> Waypoints(Vector3 from, Vector3 to)
        {
            return new List<Vector3> { from, to };
        }
    }

    public List<Vector3> Vertices = new List<Vector3>();
    public List<Line> Lines = new List<Line>();
    public List<RailTrack> NextTracks = new List<RailTrack>();
    public RailEndPoint RailEndPoint;

    /// <summary>The name under which a saved car finds its track again.</summary>
    public string Name
    {
        get { return name; }
    }

    protected override void Awake()
    {
        base.Awake();
        while (Lines.Count < Vertices.Count - 1)
            Lines.Add(new Line());
    }
}
