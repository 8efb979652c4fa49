/*
 * Moves a car along linked RailTracks and keeps it from running into other cars. Generate places
 * it on an end point's track, and Update walks it along the waypoint path of each segment between
 * two track vertices, moving on to the next segment or track and calling Destroy at a destroyer
 * end. Each frame GetVicinity predicts the path ahead; the car waits behind any used car near it,
 * skips cars that wait for it and waits that would close a cycle, and slows toward zero while
 * waiting. The controller is told of each Generate and Destroy, and OnDeserialized restores the
 * track by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RailCar : GameBaseBehaviour
{
    //
    //  Serializable members
    //
    [SerializeThis]
    private float _speed;
    /// <summary>
    /// Every car known to RailTrackManager, keyed by RailCarId; it is not serialized, so
    /// FindOtherCars rebuilds it in Start and after a load, and Dictionary.Add throws if two cars
    /// share an id.
    /// </summary>
    private Dictionary<int, RailCar> _cars;
    [SerializeThis]
    private int _railCarId;
    [SerializeThis]
    private bool _waiting;
    [SerializeThis]
    private int _waitingFor;
    [SerializeThis]
    private bool _used;

    /// <summary>
    /// Only the name is saved; OnDeserialized looks the RailTrack back up through the manager.
    /// </summary>
    [SerializeThis]
    private string _trackName;
    private RailTrack _track;
    /// <summary>
    /// _vertexIndex and _vertexIndex + 1 are the track vertices of the current segment, whose path
    /// _waypoints holds; _waypointIndex is the start point of the current piece of that path and
    /// _position the distance already covered along it.
    /// </summary>
    [SerializeThis]
    private int _vertexIndex;
    [SerializeThis]
    private List<Vector3> _waypoints;
    [SerializeThis]
    private int _waypointIndex;
    [SerializeThis]
    private float _position;
    /// <summary>
    /// Orientation at the start of the current piece, blended toward the piece's own orientation as
    /// the car moves along it.
    /// </summary>
    [SerializeThis]
    private Quaternion _rotation;

    //  Others
    [HideInInspector]
    public MiniMonorailController Controller;
    public Vector3 MoveDirection { get; private set; }

    //  Inspector
    public float Speed = 1f;

    //  Others
    private GameObject _physics;
    private GameObject _graphics;
    public AudioSource AudioRailCart;

    //  Internals
    private RailTrackManager _railTrackManager;

    public int RailCarId
    {
        get
        {
            return _railCarId;
        }
    }
    public bool IsWaiting
    {
        get
        {
            return _waiting;
        }
    }
    public int WaitingFor
    {
        get
        {
            return _cars[_waitingFor].RailCarId;
        }
    }
    public bool IsUsed
    {
        get
        {
            return _used;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        _physics = FindChildRecursive("Physics").gameObject;
        _graphics = FindChildRecursive("MonorailMiniCar").gameObject;

        _railTrackManager = FindObjectOfType<RailTrackManager>();
        if (_railTrackManager == null)
        {
            Debug.LogError("RailTrackManager not found! RailCar cannot and will not ride on a railtrack.");
        }
        else
        {
            // Registration happens for restored cars too, so the manager's list is filled again on
            // every load.
            _railTrackManager.Cars.Add(this);
        }

        if (this.IsBeingDeserialized())
        {
            return;
        }

        _waiting = false;
        _speed = Speed;
        _railCarId = (_railTrackManager != null) ? _railTrackManager.RailCarId : 0;
    }

    public void Start()
    {
        if (this.IsBeingDeserialized())
        {
            return;
        }

        // Running this in Start lets cars present at scene load all register in their Awake first.
        FindOtherCars();

        // A car not yet generated stays hidden with its physics off.
        _physics.SetActive(IsUsed);
        _graphics.SetActive(IsUsed);
    }

    private void FindOtherCars()
    {
        if (_railTrackManager == null)
        {
            return;
        }

        //  Collect all cars known to the manager, this one included
        _cars = new Dictionary<int, RailCar>();
        for (int i = 0; i < _railTrackManager.Cars.Count; i++)
        {
            _cars.Add(_railTrackManager.Cars[i]._railCarId, _railTrackManager.Cars[i]);
        }
    }

    private void OnDeserialized()
    {
        FindOtherCars();

        // After a load a null track name becomes empty before the manager is asked for the track,
        // and the controller then re-sorts this car by its restored used flag.
        _trackName = (_trackName == null) ? string.Empty : _trackName;
        _track = _railTrackManager.FindRailTrack(_trackName);

        Controller.ResolveCar(this);

        _physics.SetActive(IsUsed);
        _graphics.SetActive(IsUsed);
    }

    /// <summary>
    /// Returns false as soon as any predicted point lies within limit of position, and true
    /// otherwise, an empty list included.
    /// </summary>
    private bool CheckDistance(Single limit, Vector3 position, List<Vector3> others)
    {
        //  If any of the cars occupies a position closer than limit, return false
        for (int i = 0; i < others.Count; i++)
        {
            if ((position - others[i]).magnitude < limit)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Follows the chain of waiting cars from the one this car waits for and returns true if it
    /// leads back here, as when A waits for B, B for C and C for A; the step count is capped at the
    /// number of cars so a cycle that skips this car cannot loop forever.
    /// </summary>
    private bool WaitingQueueIsLoop()
    {
        RailCar last = _cars[_waitingFor];
        int steps = 0;
        while (last != null && steps++ < _cars.Count)
        {
            if (last.IsWaiting)
            {
                last = _cars[last.WaitingFor];
                if (last == this)
                {
                    return true;
                }
            }
            else
            {
                break;
            }
        }
        return false;
    }

    public void Update()
    {
        if (LevelSerializer.IsDeserializing)
        {
            return;
        }

        if (!IsUsed)
            return;

        //
        //  Wait until the other cars are not in way
        //
        List<Vector3> vicinity = GetVicinity();
        // Another car blocks this one when it stands within 2 units of any point on this car's
        // predicted path.
        Single minimalDistance = 2f;

        //  If the car which this one was waiting for goes away, clear waiting flag,
        //  otherwise let the manager resolve a possible traffic jam
        if (_waiting)
        {
            // The wait ends once the awaited car has left the track or no longer sits within 2
            // units of the predicted path.
            if (!_cars[_waitingFor].IsUsed || CheckDistance(minimalDistance, _cars[_waitingFor].CachedTransform.position, vicinity))
            {
                _waiting = false;
            }
            else
            {
                _railTrackManager.ResolvePossibleTrafficJam();
            }
        }

        if (!_waiting)
        {
            //  Wait if some of the other cars are in this way
            foreach (var entry in _cars)
            {
                RailCar otherCar = entry.Value;
                if (otherCar == this)
                {
                    continue;
                }

                //  Don't wait for unused cars
                if (!otherCar.IsUsed)
                {
                    continue;
                }

                //  Don't wait for a car which is waiting for this one
                if (otherCar._waiting && otherCar._waitingFor == _railCarId)
                {
                    continue;
                }

                //  Check for to close others cars
                if (!CheckDistance(minimalDistance, otherCar.CachedTransform.position, vicinity))
                {
                    _waiting = true;
                    _waitingFor = otherCar._railCarId;

                    //  Check if there is not a dead loop in the queue
                    //  If it is a dead loop, set waiting to false
                    if (WaitingQueueIsLoop())
                    {
                        // When waiting would close a cycle the car keeps going and the scan
                        // continues, so a later blocking car in the map can still make it wait.
                        _waiting = false;
                        Debug.Log("Waiting queue is loop now, RailCar #" + _railCarId
                            + " will not wait.");
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        //
        //  Move
        //
        _speed = Mathf.Clamp(_speed + ((_waiting ? -1f : 1f) * Time.deltaTime * Speed), 0f, Speed);
        // The clamp above moves _speed by Speed per second within 0 to Speed, so a waiting car
        // brakes to a stop in at most one second; howMuch is this frame's distance and may span
        // several pieces.
        Single howMuch = _speed * Time.deltaTime;
        while (howMuch > 0)
        {
            // Each pass of the loop handles one piece, from _waypoints[_waypointIndex] to the
            // point after it.
            Vector3 wholeDir = _waypoints[_waypointIndex + 1] - _waypoints[_waypointIndex];
            MoveDirection = wholeDir.normalized;
            Vector3 moveDir = MoveDirection;
            // The flattened direction drives the yaw alone; bankDirection then tilts that heading
            // onto the real slope of the piece.
            moveDir[1] = 0;

            if (_position + howMuch < wholeDir.magnitude)
            {
                _position += howMuch;
                transform.position = _waypoints[_waypointIndex] + (wholeDir * (_position / wholeDir.magnitude));

                Quaternion currentDirection = Quaternion.FromToRotation(new Vector3(1, 0, 0), moveDir);
                Quaternion bankDirection = Quaternion.FromToRotation(moveDir, MoveDirection);
                Quaternion newRotation = bankDirection * currentDirection;
                // The rotation blends from the piece's start orientation by the fraction
                // travelled, so halfway along a piece gives a half slerp.
                transform.rotation = Quaternion.Slerp(_rotation, newRotation, _position / wholeDir.magnitude);

                howMuch = 0f;
            }
            else
            {
                Quaternion currentDirection = Quaternion.FromToRotation(new Vector3(1, 0, 0), moveDir);
                Quaternion bankDirection = Quaternion.FromToRotation(moveDir, MoveDirection);
                _rotation = bankDirection * currentDirection;

                // Leftover distance carries over to the next piece: at 0.9 along a piece of length
                // 1 with 0.3 to go, 0.2 remains.
                howMuch -= wholeDir.magnitude - _position;
                _position = 0;
                _waypointIndex++;
                // Reaching the last point of the path finishes the segment; the next segment's
                // path is built from the following pair of vertices.
                if (_waypointIndex == _waypoints.Count - 1)
                {
                    _waypointIndex = 0;
                    _vertexIndex++;
                    // Past the last segment the car leaves the track: with no next track it is
                    // destroyed at a destroyer end, with one it follows that track, and with
                    // several it takes the first whose first line is Enabled.
                    if (_vertexIndex >= _track.Vertices.Count - 1)
                    {
                        if (_track.NextTracks.Count == 0)
                        {
                            if (_track.RailEndPoint != null && _track.RailEndPoint.Destroyer)
                            {
                                Destroy();
                                return;
                            }
                        }
                        else if (_track.NextTracks.Count == 1)
                        {
                            _track = _track.NextTracks[0];
                            _trackName = _track.Name;
                            _vertexIndex = 0;
                            _waypoints = _track.Lines[_vertexIndex].Waypoints(_track.Vertices[_vertexIndex], _track.Vertices[_vertexIndex + 1]);
                            _waypointIndex = 0;
                        }
                        else
                        {
                            for (int i = 0; i < _track.NextTracks.Count; i++)
                            {
                                if (_track.NextTracks[i].Lines[0].Enabled)
                                {
                                    _track = _track.NextTracks[i];
                                    _trackName = _track.Name;
                                    break;
                                }
                            }
                            _vertexIndex = 0;
                            _waypoints = _track.Lines[_vertexIndex].Waypoints(_track.Vertices[_vertexIndex], _track.Vertices[_vertexIndex + 1]);
                            _waypointIndex = 0;
                        }
                    }
                    else
                    {
                        _waypoints = _track.Lines[_vertexIndex].Waypoints(_track.Vertices[_vertexIndex], _track.Vertices[_vertexIndex + 1]);
                    }
                }
            }
        }
    }

    private List<Vector3> GetVicinity()
    {
        List<Vector3> vicinity = new List<Vector3>();

        //  Predict the positions this car is going to pass in the near future
        List<Vector3> newWaypoints = new List<Vector3>(_waypoints);

        // Works on copies of the position state so the prediction never moves the car itself.
        int newWaypointIndex = _waypointIndex;
        float newPosition = _position;
        int newVertexIndex = _vertexIndex;
        RailTrack newTrack = _track;
        string newTrackName = _trackName;

        for (int vprediction = 0; vprediction < 10; vprediction++)
        {
            // Ten steps, each a fifth of the clamped speed, cover two seconds of travel; the
            // quarter-speed floor keeps a stopped car looking ahead, so at Speed 1 and at rest it
            // gives ten points 0.05 apart over 0.5 units.
            Single howMuch = Mathf.Clamp(_speed, Speed * 0.25f, Speed) * 2 / 10f;
            while (howMuch > 0)
            {
                Vector3 wholeDir = newWaypoints[newWaypointIndex + 1] - newWaypoints[newWaypointIndex];

                if (newPosition + howMuch < wholeDir.magnitude)
                {
                    newPosition += howMuch;
                    vicinity.Add(newWaypoints[newWaypointIndex] + (wholeDir * (newPosition / wholeDir.magnitude)));

                    howMuch = 0f;
                }
                else
                {
                    howMuch -= wholeDir.magnitude - newPosition;
                    newPosition = 0;
                    newWaypointIndex++;
                    if (newWaypointIndex == newWaypoints.Count - 1)
                    {
                        newWaypointIndex = 0;
                        newVertexIndex++;
                        if (newVertexIndex >= newTrack.Vertices.Count - 1)
                        {
                            if (newTrack.NextTracks.Count == 0)
                            {
                                // The prediction ends at a destroyer end, where the car will be
                                // removed.
                                if (newTrack.RailEndPoint != null && newTrack.RailEndPoint.Destroyer)
                                {
                                    return vicinity;
                                }
                            }
                            else if (newTrack.NextTracks.Count == 1)
                            {
                                newTrack = newTrack.NextTracks[0];
                                newTrackName = newTrack.Name;
                                newVertexIndex = 0;
                                newWaypoints = newTrack.Lines[newVertexIndex].Waypoints(
                                    newTrack.Vertices[newVertexIndex], newTrack.Vertices[newVertexIndex + 1]);
                                newWaypointIndex = 0;
                            }
                            else
                            {
                                for (int i = 0; i < newTrack.NextTracks.Count; i++)
                                {
                                    if (newTrack.NextTracks[i].Lines[0].Enabled)
                                    {
                                        newTrack = newTrack.NextTracks[i];
                                        newTrackName = newTrack.Name;
                                        break;
                                    }
                                }
                                newVertexIndex = 0;
                                newWaypoints = newTrack.Lines[newVertexIndex].Waypoints(newTrack.Vertices[newVertexIndex],
                                    newTrack.Vertices[newVertexIndex + 1]);
                                newWaypointIndex = 0;
                            }
                        }
                        else
                        {
                            newWaypoints = newTrack.Lines[newVertexIndex].Waypoints(newTrack.Vertices[newVertexIndex],
                                newTrack.Vertices[newVertexIndex + 1]);
                        }
                    }
                }
            }
        }
        return vicinity;
    }

    public void Destroy()
    {
        // Once unused, the car is skipped by its own Update and by other cars' blocking checks,
        // and the controller call below moves it back to the available list.
        _used = false;
        transform.position = new Vector3(1000000, 0, 0);
        //  Disable all displays
        _physics.SetActive(false);
        _graphics.SetActive(false);

        if (Controller != null)
        {
            Controller.CarDestroyed(this);
        }

        if (AudioRailCart != null)
        {
            AudioRailCart.Stop();
        }
    }

    public void Generate(RailEndPoint startingPoint)
    {
        _used = true;
        _track = startingPoint.RailTrack;
        _trackName = _track.Name;
        _vertexIndex = 0;
        // The car starts on the first segment of the end point's track, at the first waypoint with
        // no distance covered.
        _waypoints = _track.Lines[_vertexIndex].Waypoints(_track.Vertices[_vertexIndex], _track.Vertices[_vertexIndex + 1]);
        _position = 0f;
        _waypointIndex = 0;

        Vector3 moveDirection = _waypoints[_waypointIndex + 1] - _waypoints[_waypointIndex];
        // The start orientation turns +x onto the first piece's direction, which is where the
        // first Update's blend begins.
        _rotation = Quaternion.FromToRotation(new Vector3(1, 0, 0), moveDirection / moveDirection.magnitude);

        transform.position = _waypoints[_waypointIndex];

        //  Enable all displays
        _physics.SetActive(true);
        _graphics.SetActive(true);

        if (Controller != null)
        {
            // Notifying the controller moves this car onto its used list and restarts its
            // generation timer.
            Controller.CarGenerated(this);
        }

        if (AudioRailCart != null)
        {
            AudioRailCart.Play();
        }
    }
}
