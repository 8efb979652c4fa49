/*
 * Builds a level scene from an XML tile map stored under Resources/Levels. LoadLevel first empties
 * the DynamicObjects, WaypointCollections and EnviroObjects containers. It then hands each layer
 * element to a parser chosen by the layer's name. Each parser walks the layer's grid elements in
 * order, keeping a running cell index, and maps the tile number to a prefab, an environment object
 * or a waypoint. SetupObject and CreateWaypoint turn that index into a world position using the
 * grid width, height and tileSize shared in fields. Room layers do not read grid dimensions
 * themselves, so a layer that sets them must come earlier in the file.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

public class LevelManager : Singleton<LevelManager>
{
  #region InspectorFields
 
  /// <summary>
  /// Prefab placed for tile 31 of the entities layer.
  /// </summary>
  public GameObject sellerioSpawner;
  /// <summary>
  /// Prefab placed for tile 13 of the back layer, the only tile that layer accepts besides 0.
  /// </summary>
  public GameObject wallBack;
  /// <summary>
  /// The front* prefabs are chosen by tile number in ParseMainLayer. The room* and bg* groups below
  /// use the same tile numbers in ParseRoomLayer and ParseDecoLayer.
  /// </summary>
  public GameObject frontBasic;
  public GameObject frontBasicCeilingDown;
  public GameObject frontBasicCeilingStraight;
  public GameObject frontBasicCeilingUp;
  public GameObject frontBasicFloorDown;
  public GameObject frontBasicFloorStraight;
  public GameObject frontBasicFloorUp;
  public GameObject frontCeilingDownA;
  public GameObject frontCeilingDownB;
  public GameObject frontCeilingUpA;
  public GameObject frontCeilingUpB;  
  public GameObject frontFloorDownA;
  public GameObject frontFloorDownB;
  public GameObject frontFloorDownCeilingDown;
  public GameObject frontFloorDownCeilingStraight;
  public GameObject frontFloorDownCeilingUp;    
  public GameObject frontFloorStraightCeilingDown;
  public GameObject frontFloorStraightCeilingStraight;
  public GameObject frontFloorStraightCeilingUp;  
  public GameObject frontFloorUpA;
  public GameObject frontFloorUpB;
  public GameObject frontFloorUpCeilingDown;
  public GameObject frontFloorUpCeilingStraight;
  public GameObject frontFloorUpCeilingUp;
  /// <summary>
  /// Prefabs used by ParseRoomLayer and placed at a depth set by the room level.
  /// </summary>
  public GameObject roomBasic;
  public GameObject roomBasicCeilingDown;
  public GameObject roomBasicCeilingStraight;
  public GameObject roomBasicCeilingUp;
  public GameObject roomBasicFloorDown;
  public GameObject roomBasicFloorStraight;
  public GameObject roomBasicFloorUp;
  public GameObject roomCeilingDownA;
  public GameObject roomCeilingDownB;
  public GameObject roomCeilingUpA;
  public GameObject roomCeilingUpB;  
  public GameObject roomFloorDownA;
  public GameObject roomFloorDownB;
  public GameObject roomFloorDownCeilingDown;
  public GameObject roomFloorDownCeilingStraight;
  public GameObject roomFloorDownCeilingUp;    
  public GameObject roomFloorStraightCeilingDown;
  public GameObject roomFloorStraightCeilingStraight;
  public GameObject roomFloorStraightCeilingUp;  
  public GameObject roomFloorUpA;
  public GameObject roomFloorUpB;
  public GameObject roomFloorUpCeilingDown;
  public GameObject roomFloorUpCeilingStraight;
  public GameObject roomFloorUpCeilingUp;
  /// <summary>
  /// Prefabs used by ParseDecoLayer and placed at z 0, the same depth as the main layer.
  /// </summary>
  public GameObject bgBasic;
  public GameObject bgBasicCeilingDown;
  public GameObject bgBasicCeilingStraight;
  public GameObject bgBasicCeilingUp;
  public GameObject bgBasicFloorDown;
  public GameObject bgBasicFloorStraight;
  public GameObject bgBasicFloorUp;
  public GameObject bgCeilingDownA;
  public GameObject bgCeilingDownB;
  public GameObject bgCeilingUpA;
  public GameObject bgCeilingUpB;  
  public GameObject bgFloorDownA;
  public GameObject bgFloorDownB;
  public GameObject bgFloorDownCeilingDown;
  public GameObject bgFloorDownCeilingStraight;
  public GameObject bgFloorDownCeilingUp;    
  public GameObject bgFloorStraightCeilingDown;
  public GameObject bgFloorStraightCeilingStraight;
  public GameObject bgFloorStraightCeilingUp;  
  public GameObject bgFloorUpA;
  public GameObject bgFloorUpB;
  public GameObject bgFloorUpCeilingDown;
  public GameObject bgFloorUpCeilingStraight;
  public GameObject bgFloorUpCeilingUp;
  /// <summary>
  /// Prefab for tile 34 of the deco layer.
  /// </summary>
  public GameObject liftTracks;
  /// <summary>
  /// Template cloned for every tile 38 in the main layer and wired to a target in CreatePushButton.
  /// </summary>
  public ManualTrigger pushButton;
  /// <summary>
  /// Template for room tile 39; its type comes from the cell's attribute.
  /// </summary>
  public Conveyor conveyor;
  /// <summary>
  /// Prefab for room tile 40, placed 2 units deeper than its room level.
  /// </summary>
  public GameObject beltLarge;
  /// <summary>
  /// Prefab for room tile 41, placed 1 unit deeper than its room level.
  /// </summary>
  public GameObject pillarT1;
  /// <summary>
  /// World units per grid cell; it scales both x and y of every placed object and is passed to
  /// EnviroManager.
  /// </summary>
  public float tileSize = 2.0f;
  /// <summary>
  /// Z distance between room levels; room level 2 with no offset sits at z = 2 * 3 = 6.
  /// </summary>
  public float roomTileDepth = 3.0f;

  #endregion

  #region Private

  /// <summary>
  /// Grid dimensions are overwritten by every layer parser except the room parser, so the most
  /// recently parsed layer's size is used for positions.
  /// </summary>
  private int _gridHeight;
  private int _gridWidth;
  /// <summary>
  /// Tile number of each main-layer cell in row-major order, indexed by cell index; it stays null
  /// until a main layer is parsed.
  /// </summary>
  private int[] mainLayerTiles;
  /// <summary>
  /// Running counter used only for waypoint names; LoadLevel does not reset it, so names keep
  /// counting up across loads.
  /// </summary>
  private int waypointIndex;

  #endregion

  #region Properties

  public int GridHeight
  {
    get { return _gridHeight; }
  }

  public int GridWidth
  {
    get { return _gridWidth; }
  }

  /// <summary>
  /// Returns the array itself, so callers see, and can change, the same tiles the manager holds.
  /// </summary>
  public int[] MainLayerTiles
  {
    get { return mainLayerTiles; }
  }

  #endregion

  #region Methods

  /// <summary>
  /// Rebuilds the scene for the named level. It clears the three containers, then reads every layer
  /// and leaves the objects it creates under those containers.
  /// </summary>
  public void LoadLevel(string levelName)
  {
    // DestroyImmediate is needed because Destroy only removes the child at the end of the frame,
    // so childCount would never drop and this loop would not end.
    while (DynamicObjects.gameObjectTransform.childCount > 0)
    {
      DestroyImmediate(DynamicObjects.gameObjectTransform.GetChild(0).gameObject);
    }
    while (WaypointCollections.gameObjectTransform.childCount > 0)
    {
      DestroyImmediate(WaypointCollections.gameObjectTransform.GetChild(0).gameObject);
    }
    while (EnviroObjects.gameObjectTransform.childCount > 0)
    {
      DestroyImmediate(EnviroObjects.gameObjectTransform.GetChild(0).gameObject);
    }
    
    Logger.Log("Loading level <i>" + levelName + "</i> from Resources", category: Logger.LogEventCategory.GameLogic, debugLevel: Logger.LogEventLevel.Debug);
    // The level is a TextAsset at Resources/Levels/<levelName>. If no such asset exists, the cast
    // yields null and reading asset.text below throws.
    var asset = Resources.Load( "Levels/" + levelName, typeof(TextAsset)) as TextAsset;

    var reader = new TinyXmlReader(asset.text);
    // read the root node
    reader.Read();

    // Only opening layer tags are dispatched. Each parser reads on until its closing griddata tag,
    // so when it returns the outer loop continues after that layer's grid.
    while (reader.Read())
    {
      if (reader.Name.Equals("layer") && reader.IsOpeningTag)
      {
        // Layer names are matched case-insensitively by lowercasing them first.
        var layerType = reader.GetAttribute("name").ToLower();
        var roomLevel = 0;
        // Names beginning with "room" carry their level as a suffix: "Room2" becomes layer "room"
        // with roomLevel 2. A name shorter than four characters makes Substring throw, and a bare
        // "room" makes int.Parse throw.
        if (layerType.Substring(0, 4).Equals("room"))
        {
          var roomLevelString = layerType.Substring(4);
          layerType = "room";
          roomLevel = int.Parse(roomLevelString);
        }
        switch (layerType)
        {
          case "entities" :
            ParseEntitiesLayer(reader);
            break;
          case "main" :
            ParseMainLayer(reader);
            break;
          case "deco" :
            ParseDecoLayer(reader);
            break;
          case "back" :
            ParseBackLayer(reader);
            break;
          case "room" :
            ParseRoomLayer(reader, roomLevel);
            break;
          // Any other layer name stops loading with an exception after logging it.
          default:
            Logger.Log("Unsupported layer name " + layerType, category: Logger.LogEventCategory.System, debugLevel: Logger.LogEventLevel.Error);
            throw new Exception("Unsupported layer name. Allowed values are: 'Entities', 'Main', 'Deco' and 'Back'");
        }           
      }
    }
    Logger.Log("Layers processed", category: Logger.LogEventCategory.GameLogic, debugLevel: Logger.LogEventLevel.Debug);
  }

  /// <summary>
  /// Places room prefabs for one room level, using the same tile numbers as the main and deco
  /// tables. Every object gets z = roomLevel * roomTileDepth plus an extra offset for conveyors,
  /// belts and pillars. Positions use the grid size left by an earlier layer.
  /// </summary>
  void ParseRoomLayer(TinyXmlReader reader, int roomLevel)
  {
    var cellIndex = 0;
    // The loop ends only at the closing griddata tag. Elements other than grid, such as the
    // opening griddata, are skipped.
    while (true)
    {
      reader.Read();
      if (reader.Name.Equals("grid"))
      {
        var tileIndex = int.Parse(reader.GetAttribute("tile"));
        // Only the conveyor case uses the attribute here; every other tile is placed with
        // attribute 0.
        var attribute = int.Parse(reader.GetAttribute("attribute"));

        switch (tileIndex)
        {
          case 0:
            // do nothing
            break; 
            // floor layers
            case 1:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomBasicFloorStraight), roomLevel);
            break;       
           case 2:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomFloorUpB), roomLevel);
            break;
            case 3:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomFloorUpA), roomLevel);
            break;
            case 4:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomFloorDownB), roomLevel);
            break;
            case 5:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomFloorDownA), roomLevel);
            break;
            // basic bg
            case 6:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomBasic), roomLevel);
            break;
            case 7:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomBasicCeilingStraight), roomLevel);
            break;     
            // ceiling layers (in ceiling)
            case 8:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomCeilingDownA), roomLevel);
            break;
            case 9:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomCeilingDownB), roomLevel);
            break;       
           case 10:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomCeilingUpA), roomLevel);
            break;
            case 11:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomCeilingUpB), roomLevel);
            break;
          //corners
            case 55:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomBasicFloorUp), roomLevel);
            break;    
            case 56:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomBasicFloorDown), roomLevel);
            break; 
            case 57:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomBasicCeilingDown), roomLevel);
            break; 
            case 58:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomBasicCeilingUp), roomLevel);
            break; 
              case 59:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomFloorUpCeilingDown), roomLevel);
            break;
            case 60:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomFloorUpCeilingUp), roomLevel);
            break;    
            case 61:
            SetupObject(cellIndex, 0,InstantiateWithPrefab(roomFloorDownCeilingDown), roomLevel);
            break; 
            case 62:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomFloorDownCeilingUp), roomLevel);
            break;   
            case 63:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomFloorUpCeilingStraight), roomLevel);
            break; 
            case 64:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomFloorDownCeilingStraight), roomLevel);
            break;
            case 65:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomFloorStraightCeilingDown), roomLevel);
            break;    
            case 66:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomFloorStraightCeilingUp), roomLevel);
            break; 
            case 67:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(roomFloorStraightCeilingStraight), roomLevel);
            break; 


            // conveyors
            case 39:
            var conveyor =  InstantiateWithPrefab<Conveyor>(this.conveyor);
            // With roomLevel 1 the conveyor sits at z = 1 * 3 + 2 = 5.
            SetupObject(cellIndex, 0, conveyor.gameObject, roomLevel, 2);
            // The cell attribute is cast directly to ConveyorGenerationType, so its number must
            // match one of that enum's values.
            conveyor.type = (ConveyorGenerationType) attribute;
            break;    
            // belt 
            case 40:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(beltLarge), roomLevel, 2);
            break;    
            // pillar
            case 41:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(pillarT1), roomLevel, 1);
            break;        

          default:
            Logger.Log("Unexpected index " + tileIndex, category: Logger.LogEventCategory.GameLogic, debugLevel: Logger.LogEventLevel.Error);
            throw new Exception("Unexpected index " + tileIndex);
        }
        // The index advances for every grid element, including empty tile 0, so each cell keeps
        // its grid position.
        cellIndex++;
      }

      if (reader.Name.Equals("griddata") && !reader.IsOpeningTag)
      {
        break;
      }
    }
  }

  /// <summary>
  /// Sets the grid size, allocates mainLayerTiles and initialises EnviroManager before any
  /// environment object is added. It reads the layer's variables block first, then the grid.
  /// Environment tiles look up their settings as variables[attribute - 1].
  /// </summary>
  void ParseMainLayer(TinyXmlReader reader)
  {
    _gridHeight = int.Parse(reader.GetAttribute("height"));
    _gridWidth = int.Parse(reader.GetAttribute("width"));
    mainLayerTiles = new int[_gridHeight*_gridWidth];
    Singleton<EnviroManager>.Instance.Initialize(_gridWidth, _gridHeight, tileSize);
    // 255 is only the starting capacity; the list grows if the file holds more variables.
    var variables = new List<Dictionary<string, object>>(255);

    // first process the variables
    while (true)
    {
      reader.Read();
      if (reader.Name.Equals("variable"))
      {
        variables.Add(AttributesParser.Parse(reader.GetAttribute("value")));
      }
      if (reader.Name.Equals("variables") && !reader.IsOpeningTag)
      {
        break;
      }
    }


    var cellIndex = 0;
    while (true)
    {
      reader.Read();
      if (reader.Name.Equals("grid"))
      {
        var tileIndex = int.Parse(reader.GetAttribute("tile"));
        var attribute = int.Parse(reader.GetAttribute("attribute"));

        // The tile is recorded before the switch, so mainLayerTiles mirrors the file for every
        // cell that parses.
        mainLayerTiles[cellIndex] = tileIndex;

        switch (tileIndex)
        {
          case 0:
            // do nothing
            break;      
            // floor layers
            case 1:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontBasicFloorStraight));
            break;       
           case 2:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontFloorUpB));
            break;
            case 3:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontFloorUpA));
            break;
            case 4:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontFloorDownB));
            break;
            case 5:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontFloorDownA));
            break;
            // basic bg
            case 6:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontBasic));
            break;
            case 7:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontBasicCeilingStraight));
            break;     
            // ceiling layers (in ceiling)
            case 8:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontCeilingDownA));
            break;
            case 9:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontCeilingDownB));
            break;       
           case 10:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontCeilingUpA));
            break;
            case 11:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontCeilingUpB));
            break;
            //environmental objects
            case 12:
            Singleton<EnviroManager>.Instance.AddEnviroObject(EnviroObject.Bridge, cellIndex, attribute, variables[attribute - 1]);
            break;
            case 33: 
            Singleton<EnviroManager>.Instance.AddEnviroObject(EnviroObject.Lift, cellIndex, attribute, variables[attribute - 1]);
            break;
            case 36:
            Singleton<EnviroManager>.Instance.AddEnviroObject(EnviroObject.PowerGenerator, cellIndex, attribute, variables[attribute - 1]);
            break;
            case 38:
            // Push buttons are built here rather than in EnviroManager, because they need a target
            // looked up from EnviroManager.
            CreatePushButton(cellIndex, attribute, variables[attribute - 1]);
            break;     
            case 42:
            Singleton<EnviroManager>.Instance.AddEnviroObject(EnviroObject.BlastDoor, cellIndex, attribute, variables[attribute - 1]);
            break;  
            //corners
            case 55:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontBasicFloorUp));
            break;    
            case 56:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontBasicFloorDown));
            break; 
            case 57:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontBasicCeilingDown));
            break; 
            case 58:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontBasicCeilingUp));
            break; 
              case 59:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontFloorUpCeilingDown));
            break;
            case 60:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontFloorUpCeilingUp));
            break;    
            case 61:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontFloorDownCeilingDown));
            break; 
            case 62:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontFloorDownCeilingUp));
            break;   
            case 63:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontFloorUpCeilingStraight));
            break; 
            case 64:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontFloorDownCeilingStraight));
            break;
            case 65:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontFloorStraightCeilingDown));
            break;    
            case 66:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontFloorStraightCeilingUp));
            break; 
            case 67:
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(frontFloorStraightCeilingStraight));
            break; 
        
          default:
            Logger.Log("Unexpected index " + tileIndex, category: Logger.LogEventCategory.GameLogic, debugLevel: Logger.LogEventLevel.Error);
            throw new Exception("Unexpected index " + tileIndex);
        }
        cellIndex++;
      }

      if (reader.Name.Equals("griddata") && !reader.IsOpeningTag)
      {
        break;
      }
    }
  }

  /// <summary>
  /// Places a push button at the cell and points it at the environment object given by the
  /// variable's enviroType. The object is looked up through EnviroManager using the same attribute
  /// and variable set. For a type not listed in the switch, the button is placed with no target
  /// set.
  /// </summary>
  void CreatePushButton(int cellIndex, int attribute, Dictionary<string, object> param)
  {
      var pb = InstantiateWithPrefab<ManualTrigger>(pushButton);
      SetupObject(cellIndex, attribute, pb.gameObject);
      // The variable set must contain an enviroType entry holding an EnviroObject value; otherwise
      // the lookup or the cast throws.
      var targetType = (EnviroObject) param["enviroType"];
      switch (targetType)
      {
        case EnviroObject.Lift:
          var lift = Singleton<EnviroManager>.Instance.GetLift(attribute, param);
          // Lifts are handled differently: the button targets the Triggerable component on the
          // returned lift. For the other types, the getter's result is passed to SetTarget
          // directly.
          pb.SetTarget(lift.GetComponent<Triggerable>());
        break;
        case EnviroObject.Bridge:
          var br = Singleton<EnviroManager>.Instance.GetBridge(attribute, param);
          pb.SetTarget(br);
        break;
        case EnviroObject.BlastDoor:
            var bd = Singleton<EnviroManager>.Instance.GetBlastDoor(attribute, param);
            pb.SetTarget(bd);
        break;
        case EnviroObject.PowerGenerator:
            var pg = Singleton<EnviroManager>.Instance.GetPowerGenerator(attribute, param);
            pb.SetTarget(pg);
        break;
      }
  }



  /// <summary>
  /// Handles the entities layer. It places the tile 31 spawner and turns tiles 35 and 37 into lift
  /// and patrol waypoints, with the attribute choosing the waypoint group. Any other nonzero tile
  /// throws.
  /// </summary>
  void ParseEntitiesLayer(TinyXmlReader reader)
  {
    // These dimensions are also what CreateWaypoint uses to position waypoints from this layer.
    _gridHeight = int.Parse(reader.GetAttribute("height"));
    _gridWidth = int.Parse(reader.GetAttribute("width"));
    var cellIndex = 0;
    while (true)
    {
      reader.Read();
      if (reader.Name.Equals("grid"))
      {
        var tileIndex = int.Parse(reader.GetAttribute("tile"));
        var attribute = int.Parse(reader.GetAttribute("attribute"));
        
        switch (tileIndex)
        {
          case 0:
            // do nothing
            break;
          case 31 :
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(sellerioSpawner));
            break;
          case 35:
            CreateWaypoint(WaypointType.Lift, cellIndex, attribute);
            break;
          case 37:
            CreateWaypoint(WaypointType.Patrolling, cellIndex, attribute);
            break;
           default:
            Logger.Log("Unexpected index " + tileIndex, category: Logger.LogEventCategory.GameLogic, debugLevel: Logger.LogEventLevel.Error);
            throw new Exception("Unexpected index " + tileIndex);
        }
        cellIndex++;
      }

      if (reader.Name.Equals("griddata") && !reader.IsOpeningTag)
      {
        break;
      }
    }
  }

/// <summary>
/// Handles the back layer. Tile 13 places the wall prefab at z 0 and tile 0 is left empty; any
/// other tile throws.
/// </summary>
void ParseBackLayer(TinyXmlReader reader)
  {
    _gridHeight = int.Parse(reader.GetAttribute("height"));
    _gridWidth = int.Parse(reader.GetAttribute("width"));
    var cellIndex = 0;
    while (true)
    {
      reader.Read();
      if (reader.Name.Equals("grid"))
      {
        var tileIndex = int.Parse(reader.GetAttribute("tile"));
        var attribute = 0;
        
        switch (tileIndex)
        {
          case 0:
            // do nothing
            break; 
          case 13 :
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(wallBack));
            break;    
           default:
            Logger.Log("Unexpected index " + tileIndex, category: Logger.LogEventCategory.GameLogic, debugLevel: Logger.LogEventLevel.Error);
            throw new Exception("Unexpected index " + tileIndex);
        }
        cellIndex++;
      }

      if (reader.Name.Equals("griddata") && !reader.IsOpeningTag)
      {
        break;
      }
    }
  }

  /// <summary>
  /// Handles the deco layer with the bg* prefabs, using the same tile numbers as the main layer,
  /// plus tile 34 for lift tracks. Everything is placed at z 0 with attribute 0.
  /// </summary>
  void ParseDecoLayer(TinyXmlReader reader)
  {
    _gridHeight = int.Parse(reader.GetAttribute("height"));
    _gridWidth = int.Parse(reader.GetAttribute("width"));
    var cellIndex = 0;
    while (true)
    {
      reader.Read();
      if (reader.Name.Equals("grid"))
      {
        var tileIndex = int.Parse(reader.GetAttribute("tile"));
        var attribute = 0;
        
        switch (tileIndex)
        {
          case 0:
            // do nothing
            break; 
            // floor layers
            case 1:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgBasicFloorStraight));
            break;       
           case 2:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgFloorUpB));
            break;
            case 3:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgFloorUpA));
            break;
            case 4:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgFloorDownB));
            break;
            case 5:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgFloorDownA));
            break;
            // basic bg
            case 6:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgBasic));
            break;
            case 7:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgBasicCeilingStraight));
            break;     
            // ceiling layers (in ceiling)
            case 8:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgCeilingDownA));
            break;
            case 9:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgCeilingDownB));
            break;       
           case 10:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgCeilingUpA));
            break;
            case 11:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgCeilingUpB));
            break;
            //corners
            case 55:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgBasicFloorUp));
            break;    
            case 56:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgBasicFloorDown));
            break; 
            case 57:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgBasicCeilingDown));
            break; 
            case 58:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgBasicCeilingUp));
            break; 
              case 59:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgFloorUpCeilingDown));
            break;
            case 60:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgFloorUpCeilingUp));
            break;    
            case 61:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgFloorDownCeilingDown));
            break; 
            case 62:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgFloorDownCeilingUp));
            break;   
            case 63:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgFloorUpCeilingStraight));
            break; 
            case 64:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgFloorDownCeilingStraight));
            break;
            case 65:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgFloorStraightCeilingDown));
            break;    
            case 66:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgFloorStraightCeilingUp));
            break; 
            case 67:
            SetupObject(cellIndex, 0, InstantiateWithPrefab(bgFloorStraightCeilingStraight));
            break; 
            // other props

            case 34: // lift tracks
            SetupObject(cellIndex, attribute, InstantiateWithPrefab(liftTracks));
            break;




          default:
            Logger.Log("Unexpected index " + tileIndex, category: Logger.LogEventCategory.GameLogic, debugLevel: Logger.LogEventLevel.Error);
            throw new Exception("Unexpected index " + tileIndex);
        }
        cellIndex++;
      }

      if (reader.Name.Equals("griddata") && !reader.IsOpeningTag)
      {
        break;
      }
    }
  }

  /// <summary>
  /// Together with the cell attribute, this names a waypoint collection: type Patrolling with
  /// attribute 3 yields "Patrolling3".
  /// </summary>
  public enum WaypointType
  {
    Patrolling,
    Lift
  }

  /// <summary>
  /// Adds one waypoint to the collection named after its type and attribute, creating that
  /// collection under WaypointCollections if needed. It is positioned like SetupObject but one tile
  /// higher and at z 0. With width 10, height 8, tileSize 2 and cell 23: column 3, row 2, x = (3 -
  /// 5) * 2 = -4, y = (8 - 2) * 2 + 2 = 14.
  /// </summary>
  void CreateWaypoint(WaypointType type, int cellIndex, int attribute)
  {
    Transform parentCollection = null;
    // The loop does not stop at the first match, so if two collections share a name the last one
    // is used.
    for (var i = 0; i < WaypointCollections.gameObjectTransform.childCount; i++)
    {

      if (WaypointCollections.gameObjectTransform.GetChild(i).name.Equals(string.Empty + type + attribute))
      {
        parentCollection = WaypointCollections.gameObjectTransform.GetChild(i);
      }
    }

    if (parentCollection == null)
    {
      // The object initializer assigns the parent, so the new collection is found by later
      // waypoints with the same type and attribute.
      var collectionGameObject = new GameObject {name = string.Empty + type + attribute, transform = {parent = WaypointCollections.gameObjectTransform}};
      parentCollection = collectionGameObject.transform;
    }

    var gameObj = new GameObject();
    // Postfix increment: the first waypoint is named Waypoint0.
    gameObj.name = "Waypoint" + waypointIndex++;
    var gizmo = gameObj.AddComponent<Gizmo>();
    // The color is picked from the attribute, so waypoints of one group share a color.
    gizmo.GizmoColor = GetWaypointColor(attribute);
    gameObj.transform.position = new Vector3((cellIndex % _gridWidth - _gridWidth/2), _gridHeight - cellIndex / _gridWidth)*tileSize;
    gameObj.transform.position = gameObj.transform.position + new Vector3(0f, 1f, 0f) * tileSize;

    // Parenting happens after positioning. Setting transform.parent keeps the world position, so
    // the waypoint stays where it was placed.
    gameObj.transform.parent = parentCollection;

  }

  /// <summary>
  /// Places an object at its cell and parents it to DynamicObjects; a null object is skipped.
  /// Integer division centres the columns: width 9 gives 9 / 2 = 4, so columns 0 to 8 map to x = -4
  /// to 4 tiles. The row count from the top lowers y, so row 0 sits at y = height * tileSize. Depth
  /// is roomLevel * roomTileDepth + zOffset.
  /// </summary>
  void SetupObject(int cellIndex, int attribute, GameObject gameObj, int roomLevel = 0, float zOffset = 0)
  {
    if (gameObj == null)
    {
      return;
    }
    // The column is cellIndex % width and the row is cellIndex / width, both computed as integers
    // before scaling by tileSize.
    var pos = new Vector3((cellIndex%_gridWidth - _gridWidth/2), _gridHeight - cellIndex/_gridWidth)*tileSize;
    pos.z  = roomLevel * roomTileDepth + zOffset;
    gameObj.transform.position = pos;
    gameObj.transform.parent = DynamicObjects.gameObjectTransform;
  }

  /// <summary>
  /// Maps a waypoint group number to a gizmo color. Group 0, negative numbers and anything above 10
  /// all get yellow. Color.gray and Color.grey are the same value in Unity, so groups 5 and 7 share
  /// a color.
  /// </summary>
  Color GetWaypointColor(int groupIndex)
  {
    switch (groupIndex)
    {
      case 1:
        return Color.green;
      case 2:
        return Color.blue;
      case 3:
        // Red 1 with green 0.5 gives orange for group 3.
        return new Color(1f, 0.5f, 0f);
      case 4:
        return Color.cyan;
      case 5:
        return Color.gray;
      case 6:
        return Color.black;
      case 7:
        return Color.grey;
      case 8:
        return Color.magenta;
      case 9:
        return Color.red;
      case 10:
        return Color.white;
      case 0:
      default:
        return Color.yellow;
    }
  }
  #endregion

}
