using System.Collections.Generic;
using UnityEngine;

public class RailTrackManager : MonoBehaviour
{
    public List<RailCar> Cars = new List<RailCar>();

    private int nextRailCarId;

    /// <summary>A new id on every read.</summary>
    public int RailCarId
    {
        get { return nextRailCarId++; }
    }

    public RailTrack FindRailTrack(string trackName)
    {
        foreach (RailTrack track in FindObjectsOfType<RailTrack>())
        {
            if (track.Name == trackName)
                return track;
        }
        return null;
    }

    /// <summary>When the used cars wait for one another in a ring, takes the first of the ring off the rails.</summary>
    public void ResolvePossibleTrafficJam()
    {
        var byId = new Dictionary<int, RailCar>();
        foreach (RailCar car in Cars)
        {
            if (car != null)
                byId[car.RailCarId] = car;
        }

        foreach (RailCar start in byId.Values)
        {
            RailCar car = start;
            for (int steps = 0; steps < byId.Count && car.IsUsed && car.IsWaiting; steps++)
            {
                if (!byId.TryGetValue(car.WaitingFor, out car))
                    break;
                if (car == start)
                {
                    start.Destroy();
                    return;
                }
            }
        }
    }
}
