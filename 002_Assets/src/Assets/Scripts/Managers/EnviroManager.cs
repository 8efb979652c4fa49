/*
 * Creates lifts, bridges, blast doors and power generators and places them on a tile grid.
 * Initialize must run first: it stores the grid and tile sizes that placement uses and creates the
 * cache that the four getters share. AddEnviroObject picks a getter by type. Each getter looks the
 * object up by its type name plus attribute, returns the cached instance when one exists, and
 * otherwise creates one, parents it under EnviroObjects, initializes it and caches it.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

using Random = UnityEngine.Random;

class EnviroManager : Singleton<EnviroManager>
{
    public Lift Lift;
    public Bridge Bridge;
    public BridgePiece BridgePiece;
    public BlastDoor BlastDoor;
    public PowerGenerator PowerGenerator;

    private int _gridWidth, _gridHeight;
    private float _tileSize;
    /// <summary>
    /// Keys join the enum name and the attribute, so Lift with attribute 3 gives "Lift3", and each
    /// type and attribute pair maps to one instance.
    /// </summary>
    private Dictionary<string, GameBaseBehaviour> objects;

    internal void Initialize(int gridWidth, int gridHeight, float tileSize)
    {
        _gridWidth = gridWidth;
        _gridHeight = gridHeight;
        _tileSize = tileSize;

        objects = new Dictionary<string, GameBaseBehaviour>();
    }

    /// <summary>
    /// param is read only when a getter creates a new object, so calls that hit the cache ignore
    /// it. Types with no case fall to default and are skipped.
    /// </summary>
    public void AddEnviroObject(EnviroObject type, int cellIndex, int attribute, Dictionary<string, object> param)
    {
        switch(type)
        {
            case EnviroObject.Lift:
                {
                    Lift lift = GetLift(attribute, param);
                    SetPosition(lift, cellIndex);
                    break;
                }
            case EnviroObject.Bridge:
                {
                    Bridge bridge = GetBridge(attribute, param);

                    // A new piece is made on every call, even when the bridge is cached, so all
                    // cells that share an attribute add pieces to one bridge.
                    var bridgePiece = InstantiateWithPrefab<BridgePiece>(BridgePiece);
                    bridge.AddBridgePiece(bridgePiece);
                    // In row-major order, subtracting one grid width gives the cell one row up, so
                    // the piece is placed one tile above the given cell; with width 10, cell 25
                    // becomes 15.
                    SetPosition(bridgePiece, cellIndex - _gridWidth);
                    break;
                }
            case EnviroObject.BlastDoor:
                {
                    BlastDoor blastDoor = GetBlastDoor(attribute, param);
                    SetPosition(blastDoor, cellIndex);
                    break;
                }
            case EnviroObject.PowerGenerator:
                {
                    PowerGenerator powerGenerator = GetPowerGenerator(attribute, param);
                    SetPosition(powerGenerator, cellIndex);
                    break;
                }

            default:
                break;
        }
    }

    public Lift GetLift(int attribute, Dictionary<string, object> param)
    {
        GameBaseBehaviour lift;
        bool found = objects.TryGetValue("" + EnviroObject.Lift + attribute, out lift);

        if(found)
        {
            return (Lift)lift;
        }

        var newLift = InstantiateWithPrefab<Lift>(Lift);
        newLift.transform.parent = EnviroObjects.gameObjectTransform;

        // An unboxing cast needs the boxed value to be exactly an int. A missing key throws
        // KeyNotFoundException. Both happen before the try, so these exceptions reach the caller
        // unchanged.
        int wait = (int)param["wait"];
        try
        {
            // When no child is named, for example, "Lift3", FindChild returns null and reading
            // .gameObject throws. That exception, and any thrown by Initialize, is handled below.
            GameObject waypoints = WaypointCollections.gameObjectTransform.FindChild("" + LevelManager.WaypointType.Lift + attribute).gameObject;
            newLift.Initialize(waypoints, wait);
        }
        catch(Exception)
        {
            Logger.Log("Lift has 0 waypoints", null, Logger.LogEventCategory.AI, Logger.LogEventLevel.Error);
            // The cache is written only after this block succeeds, so a later call with the same
            // attribute builds another lift and tries again.
            throw new Exception("Lift has 0 waypoints");
        }

        objects["" + EnviroObject.Lift + attribute] = newLift;
        return newLift;
    }

    public Bridge GetBridge(int attribute, Dictionary<string, object> param)
    {
        GameBaseBehaviour bridge;
        bool found = objects.TryGetValue("" + EnviroObject.Bridge + attribute, out bridge);

        if(found)
        {
            return (Bridge)bridge;
        }

        var newBridge = (Bridge)(UnityEngine.Object.Instantiate(Bridge));
        newBridge.transform.parent = EnviroObjects.gameObjectTransform;
        // "buildType" must be a boxed int and "time" a boxed float, or the unboxing casts throw.
        newBridge.Initialize((int)param["buildType"], (float)param["time"]);

        objects["" + EnviroObject.Bridge + attribute] = newBridge;
        return newBridge;
    }

    public BlastDoor GetBlastDoor(int attribute, Dictionary<string, object> param)
    {
        GameBaseBehaviour blastDoor;
        bool found = objects.TryGetValue("" + EnviroObject.BlastDoor + attribute, out blastDoor);

        if(found)
        {
            return (BlastDoor)blastDoor;
        }

        var newBlastDoor = InstantiateWithPrefab<BlastDoor>(BlastDoor);
        newBlastDoor.transform.parent = EnviroObjects.gameObjectTransform;
        // "time" must be a boxed float.
        newBlastDoor.Initialize((float)param["time"]);

        objects["" + EnviroObject.BlastDoor + attribute] = newBlastDoor;
        return newBlastDoor;
    }

    public PowerGenerator GetPowerGenerator(int attribute, Dictionary<string, object> param)
    {
        GameBaseBehaviour powerGenerator;
        bool found = objects.TryGetValue("" + EnviroObject.PowerGenerator + attribute, out powerGenerator);

        if (found)
        {
            return (PowerGenerator)powerGenerator;
        }

        // No entries from param are read for this type.
        var newPowerGenerator = InstantiateWithPrefab<PowerGenerator>(PowerGenerator);
        newPowerGenerator.transform.parent = EnviroObjects.gameObjectTransform;
        

        objects["" + EnviroObject.PowerGenerator + attribute] = newPowerGenerator;
        return newPowerGenerator;
    }

    private void SetPosition(GameBaseBehaviour enviroObject, int cellIndex)
    {
        // x is the column minus half the width (integer division); y is the height minus the row,
        // so row 0 is highest. With width 10, height 8, tile size 2 and cell 23, this gives column
        // 3 and row 2, so (3 - 5, 8 - 2) * 2 = (-4, 12, 0).
        enviroObject.transform.position = new Vector3((cellIndex % _gridWidth) - (_gridWidth / 2), (_gridHeight - (cellIndex / _gridWidth)), 0) * _tileSize;
    }

    private void SetupObject(int cellIndex, int attribute, GameObject gameObj)
    {
        // A null object is ignored; otherwise it is placed with the same formula as SetPosition
        // and parented under EnviroObjects.
        if(gameObj == null)
            return;

        gameObj.transform.position = new Vector3((cellIndex % _gridWidth) - (_gridWidth / 2), (_gridHeight - (cellIndex / _gridWidth)), 0) * _tileSize;
        gameObj.transform.parent = EnviroObjects.gameObjectTransform;
    }
}
