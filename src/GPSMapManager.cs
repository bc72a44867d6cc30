/*
 * Builds a travel map UI from map data kept in persistent storage, then animates routes between
 * waypoints. Awake finds the current game's waypoint and writes the serialized JSON, background
 * PNG and building PNGs to disk when no file exists or the serialized version is newer. Start
 * reloads that JSON, creates the map and menu buttons, builds the waypoint graph and places the
 * car. A destination click centres the map on the current location, then MoveCameraToTarget
 * computes the route into positions and draws the road. The finish button drives the car along
 * positions and snaps it back to the current waypoint, with each step chained by method names
 * passed to the map mover as callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dollhouse.Core;
using GraphCollection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GPSMapManager : MonoBehaviour {

    public Image content;
    public Transform houseParent;           //parent for houses UI buttons on map
    public Transform waypointParent;        //parent for waypoints
    public Transform roadParent;
    public Transform menuButtonsParent;

    public Button finishButton;
    public Button map_button_prefab;
    public Button menu_button_prefab;

    public GameObject menu;
    public GameObject car_prefab;
    private GameObject car;
    private ParticleSystem carPS;
    public GameObject path_prefab;

    /// <summary>
    /// Static so that the static MoveMap can use it; it is assigned in Start from a child
    /// ScrollRectEnsureVisible, so MoveMap works only after Start has run.
    /// </summary>
    [NonSerialized]
    public static ScrollRectEnsureVisible mapMover;

    //textures for buildings
    public Texture2D[] houseTextures;
    public Texture2D backgroundTexture;

    //assign from editor
    [SerializeField]
    private GPSMapData gpsMapData = new GPSMapData();

    //dijkstra algorithm
    private Dijkstra<int> dijkstra;

    private string sharedJsonPath;          //path for json file
    private string sharedTexturesPath;      //path for textures that are used as buttons
    private string sharedBgTexturePath;     //path for map background texture
    /// <summary>
    /// Start sorts these by the number after the underscore in their names, and the code then
    /// indexes this list with waypoint numbers such as currentGame and startWaypointIndex.
    /// </summary>
    private List<Transform> mapButtons = new List<Transform>();
    /// <summary>
    /// Graph nodes in the same order as gpsMapData.waypoints, each node's value being its array
    /// index.
    /// </summary>
    private List<GraphNode<int>> waypoints = new List<GraphNode<int>>();

    //placeholders for best path waypoints
    private GPSWaypointData startWaypoint;
    private GPSWaypointData endWaypoint;

    string jsonString;
    private string PATH = string.Empty;
    /// <summary>
    /// Holds the last chosen destination's waypoint number; its highlight is hidden on the next
    /// click, and the car is ordered just after its button.
    /// </summary>
    private int startWaypointIndex = 0;
    /// <summary>
    /// Waypoint number of the first building whose texture name starts with the saved game name; it
    /// stays 0 when no game name is set or nothing matches.
    /// </summary>
    private int currentGame;
    //menu direction
    private bool direction = true;
    //car waypoints
    private Vector3[] positions = new Vector3[0];
    /// <summary>
    /// Previous car position, compared each frame in SetCarOrientation to find the direction of
    /// travel.
    /// </summary>
    private Vector3 lastPosition = Vector3.zero;

	void Awake () {

        //check if scene was opened from the game
        if (ManagerSingleton<DHSaveManager>.Instance)
        {
            // Only runs when a save manager exists and carries a non-empty game name.
            if (!string.IsNullOrEmpty(ManagerSingleton<DHSaveManager>.Instance.versioning.gameName))
            {
                //get building current game index
                for (int i = 0, c = gpsMapData.buildings.Length; i < c; i++)
                {
                    if (gpsMapData.buildings[i].texture.StartsWith(ManagerSingleton<DHSaveManager>.Instance.versioning.gameName))
                    {
                        currentGame = gpsMapData.buildings[i].waypoint;
                        break;
                    }
                }
            }
        }

        // All map files live under the per-device persistent data folder, in three subfolders
        // created on demand.
        string path = Application.persistentDataPath;

        //Check if shared path exists, if not create it
        sharedJsonPath = Path.Combine(path, "GPSJson");
        sharedTexturesPath = Path.Combine(path, "GPSTextures");
        sharedBgTexturePath = Path.Combine(path, "GPSBackgroundTexture");

        if (!Directory.Exists(sharedJsonPath))
        {
            Directory.CreateDirectory(sharedJsonPath);
        }

        if (!Directory.Exists(sharedTexturesPath))
        {
            Directory.CreateDirectory(sharedTexturesPath);
        }

        if (!Directory.Exists(sharedBgTexturePath))
        {
            Directory.CreateDirectory(sharedBgTexturePath);
        }

        //Check if mapData.json exists, if not create it
        string mapDataPath = Path.Combine(sharedJsonPath, "mapData.json");

        // On first run, the inspector data and textures are copied out, so that Load and
        // CreateBuildings have files to read.
        if (!File.Exists(mapDataPath))
        {
            File.WriteAllText(mapDataPath, JsonUtility.ToJson(gpsMapData, true));

            //save map background texture
            byte[] bytes = backgroundTexture.EncodeToPNG();
            // Files are named after the texture assets, and CreateBuildings reads them back by
            // mapTexture or building texture plus ".png", so these names must match the JSON.
            string filepath = Path.Combine(sharedBgTexturePath, backgroundTexture.name + ".png");
            File.WriteAllBytes(filepath, bytes);

            //save texture for map buttons
            for (int i = 0, c = houseTextures.Length; i < c; i++)
            {
                Texture2D tex = houseTextures[i];

                bytes = tex.EncodeToPNG();
                filepath = Path.Combine(sharedTexturesPath, tex.name + ".png");

                File.WriteAllBytes(filepath, bytes);
            }
        }
        else
        {
            //versioning
            GPSMapData _tempMapData = new GPSMapData();
            string _json = File.ReadAllText(mapDataPath);

            JsonUtility.FromJsonOverwrite(_json, _tempMapData);

            // The disk copy is replaced only when the serialized version is strictly greater; with
            // an equal or older version the existing files are kept unchanged.
            if (gpsMapData.version > _tempMapData.version)
            {
                File.WriteAllText(mapDataPath, JsonUtility.ToJson(gpsMapData, true));

                //save map background texture
                byte[] bytes = backgroundTexture.EncodeToPNG();
                string filepath = Path.Combine(sharedBgTexturePath, backgroundTexture.name + ".png");
                File.WriteAllBytes(filepath, bytes);

                for (int i = 0, c = houseTextures.Length; i < c; i++)
                {
                    Texture2D tex = houseTextures[i];

                    bytes = tex.EncodeToPNG();
                    filepath = Path.Combine(sharedTexturesPath, tex.name + ".png");

                    File.WriteAllBytes(filepath, bytes);
                }
            }
        }
    }

    /// <summary>
    /// Load must come first, because CreateBuildings and ConfigureDijkstraAlgorithm both read the
    /// gpsMapData it fills.
    /// </summary>
    void Start () {

        Load();
        CreateBuildings();
        ConfigureDijkstraAlgorithm();

        mapMover = gameObject.GetComponentInChildren<ScrollRectEnsureVisible>();


        // The menu's second child toggles the menu sliding in and out.
        Button mButton_1 = menu.transform.GetChild(1).GetComponent<Button>();
        mButton_1.onClick.AddListener(SwapMenuPosition);

        //sort buttons to be in asending order - that is needed because we calculate distances between indexes
        mapButtons.Sort(delegate (Transform a, Transform b) {

            //get component index in name
            string[] array_a = a.name.Split(new string[] { "_" }, StringSplitOptions.None);
            string[] array_b = b.name.Split(new string[] { "_" }, StringSplitOptions.None);

            int int_a = 0;
            int int_b = 0;

            // Names are texture plus "_" plus waypoint, so element 1 is the waypoint only when the
            // texture name holds no underscore; a failed parse leaves 0.
            int.TryParse(array_a[1], out int_a);
            int.TryParse(array_b[1], out int_b);

            // Ascending by waypoint: "house_3" against "shop_1" gives 2, so "shop_1" comes first.
            return int_a - int_b;
        });

        //activate current game hint
        mapButtons[currentGame].transform.GetChild(0).gameObject.SetActive(true);
        // This changes only sibling order in the hierarchy, not the order of mapButtons, so list
        // indexing by waypoint is unaffected.
        SortMapButtons();
        SetCar();

        finishButton.onClick.AddListener(FinishButtonClickAction);
        // The finish button stays off until a route has been computed and the map has finished
        // moving.
        finishButton.interactable = false;
	}

    //sort butons so they dont hide behind mountains shadow
    private void SortMapButtons()
    {
        // Buttons with a higher local y get lower sibling indexes, so lower buttons draw on top: y
        // values 100 and -50 get siblings 0 and 1, and the -50 button covers the other.
        Transform[] unsortedArray = new Transform[mapButtons.Count];

        mapButtons.CopyTo(unsortedArray);

        Transform[] sortedArray = unsortedArray.OrderByDescending(go => go.localPosition.y).ToArray();

        for (int i = 0; i < sortedArray.Length; i++)
        {
            sortedArray[i].SetSiblingIndex(i);
        }
    }

    //sets car position to current game position
    private void SetCar()
    {
        car = Instantiate(car_prefab);
        car.transform.SetParent(houseParent);
        car.transform.localScale = Vector3.one;
        // The car starts at the current game's waypoint, which is also where GoToSelectedGame
        // returns it.
        car.transform.localPosition = gpsMapData.waypoints[currentGame].position;
        carPS = car.transform.GetChild(0).GetComponent<ParticleSystem>();
        ParticleSystem.MainModule main_ParticleSystemTrans = carPS.main;
        // Particles simulate in the parent's space, so emitted particles keep their place on the
        // map while the car moves.
        main_ParticleSystemTrans.simulationSpace = ParticleSystemSimulationSpace.Custom;
        main_ParticleSystemTrans.customSimulationSpace = car.transform.parent;
    }

    //animate menu on menu button click
    private void SwapMenuPosition()
    {
        //direction-> down = true 1   up = false -1
        float multiplayer = direction == true ? 1f : -1f;

        // With direction true, 276 is added to the local y; the next click subtracts it, and each
        // click then flips direction.
        iTween.MoveTo(menu, iTween.Hash("y", menu.transform.localPosition.y + 276f * multiplayer,
                                        "time", 1f, "easetype", iTween.EaseType.easeOutQuad, "islocal", true));

        direction = !direction;
    }

    /// <summary>
    /// Builds one graph node per waypoint, then links each node to the neighbors listed in the
    /// data, using the array index as both the node value and the lookup key.
    /// </summary>
    private void ConfigureDijkstraAlgorithm()
    {
        //connect js data with GraphNode for waypoints
        Dictionary<GPSWaypointData, GraphNode<int>> dic = new Dictionary<GPSWaypointData, GraphNode<int>>();

        //add nodes to dictionary
        for (int i = 0; i < gpsMapData.waypoints.Length; i++)
        {
            GraphNode<int> graphNode = new GraphNode<int>(i);

            // Keys are the waypoint objects themselves, so each array entry maps to exactly one
            // node.
            dic.Add(gpsMapData.waypoints[i], graphNode);
        }

        //add neighbours to graph nodes
        for (int i = 0; i < gpsMapData.waypoints.Length; i++)
        {
            GraphNode<int> tempWaypoint = dic[gpsMapData.waypoints[i]];

            for (int j = 0; j < gpsMapData.waypoints[i].neighbors.Length; j++)
            {
                // A neighbor's index points into the waypoints array and must be within its range,
                // or the lookup throws.
                GPSWaypointData _wp = gpsMapData.waypoints[gpsMapData.waypoints[i].neighbors[j].index];
                GraphNode<int> tempNeighbor = dic[_wp];

                // Every link gets the same value 10, so the neighbor distances from
                // CalculateDistances play no part in route choice.
                tempWaypoint.AddNeighbour(tempNeighbor, 10);
            }

            // Added in loop order, so waypoints[i] is the node for gpsMapData.waypoints[i], which
            // CalculateBestPath relies on.
            waypoints.Add(tempWaypoint);
        }

        dijkstra = new Dijkstra<int>(waypoints);
    }

    private void CreateBuildings()
    {
        //create map background
        string mapTexturePath = Path.Combine(sharedBgTexturePath, gpsMapData.mapTexture) + ".png";
        byte[] mapTexturebytes = File.ReadAllBytes(mapTexturePath);
        // The 2x2 size is only a placeholder; LoadImage resizes the texture to the PNG's
        // dimensions.
        Texture2D mapTexture = new Texture2D(2, 2, TextureFormat.ARGB4444, false);
        mapTexture.LoadImage(mapTexturebytes);

        content.sprite = Sprite.Create(mapTexture, new Rect(0f, 0f, mapTexture.width, mapTexture.height), new Vector2(0.5f, 0.5f));
        // Native size makes the map content match the image's pixel size, so building and waypoint
        // positions line up with it.
        content.SetNativeSize();

        //create map and menu buttons for each building
        for (int i = 0; i < gpsMapData.buildings.Length; i++)
        {
            //create map button
            string texPath = Path.Combine(sharedTexturesPath, gpsMapData.buildings[i].texture) + ".png";
            byte[] bytes = File.ReadAllBytes(texPath);
            Texture2D _texture = new Texture2D(2, 2, TextureFormat.ARGB4444, false);
            _texture.LoadImage(bytes);

            Button mapButton = Instantiate(map_button_prefab);
            mapButton.GetComponent<Image>().sprite = Sprite.Create(_texture, new Rect(0f, 0f, _texture.width, _texture.height), new Vector2(0.5f, 0.5f));
            mapButton.GetComponent<Image>().SetNativeSize();
            mapButton.transform.SetParent(houseParent);
            mapButton.transform.localScale = Vector3.one;
            mapButton.transform.localPosition = gpsMapData.buildings[i].position;
            // This "texture_waypoint" name is what Start sorts by, the click handler parses and
            // ActivateButtons matches.
            mapButton.name = gpsMapData.buildings[i].texture + "_" + gpsMapData.buildings[i].waypoint;

            // The current game's own button cannot be chosen as a destination.
            if (mapButton.name.EndsWith("_" + currentGame))
            {
                mapButton.interactable = false;
            }

            // Each iteration has its own mapButton local, so every listener targets its own
            // button.
            mapButton.onClick.AddListener(() => { MapButtonClickAction(mapButton); });
            mapButtons.Add(mapButton.transform);

            //create menu button
            Button menuButton = Instantiate(menu_button_prefab);

            menuButton.transform.GetChild(0).GetComponent<Image>().sprite = Sprite.Create(_texture, new Rect(0f, 0f, _texture.width, _texture.height), new Vector2(0.5f, 0.5f));
            menuButton.transform.SetParent(menuButtonsParent);
            menuButton.transform.localScale = Vector3.one;
            menuButton.name = gpsMapData.buildings[i].texture + "_" + gpsMapData.buildings[i].waypoint;

            // Menu buttons forward to the matching map button, so both routes run the same
            // selection code.
            menuButton.onClick.AddListener(() => { MapButtonClickAction(mapButton); });

            // All overlays start hidden; Start shows child 0 as the current-game hint, and child 1
            // is the destination highlight used on selection.
            for (int j = 0; j < mapButton.transform.childCount; j++)
            {
                mapButton.transform.GetChild(j).gameObject.SetActive(false);
            }
        }
    }

    private void MapButtonClickAction(Button button)
    {

        iTween.PunchScale(button.gameObject, iTween.Hash("x", 1, "y", 1, "time", 1));
        // Buttons stay disabled until the map has moved and the route is ready, when
        // ActivateFinishButton turns them back on.
        ActivateButtons(false);
        // Stops a road still being drawn for an earlier selection before its segments are
        // destroyed below.
        StopAllCoroutines();

        foreach (Transform child in roadParent)
        {
            Destroy(child.gameObject);
        }

        //deactivate last highlight
        mapButtons[startWaypointIndex].GetChild(1).gameObject.SetActive(false);

        //get building index
        string[] array_a = button.name.Split(new string[] { "_" }, StringSplitOptions.None);

        // The waypoint number is read back from the button name; a name without a number after the
        // underscore makes Parse throw.
        int int_a = int.Parse(array_a[1]);
        startWaypoint = gpsMapData.waypoints[currentGame];
        endWaypoint = gpsMapData.waypoints[int_a];
        startWaypointIndex = int_a;
        mapButtons[int_a].GetChild(1).gameObject.SetActive(true);

        // First centres on the current location for 0.5 s; the mover then calls
        // MoveCameraToTarget.
        MoveMap(mapButtons[currentGame].GetComponent<RectTransform>(), 0.5f, "MoveCameraToTarget");
    }

    /// <summary>
    /// Centres on the current location first, then MoveCarToTarget drives along the positions
    /// stored by the last route calculation.
    /// </summary>
    public void FinishButtonClickAction()
    {
        ActivateButtons(false);

        // The particle trail starts here and is stopped in GoToSelectedGame.
        carPS.Play();

        MoveMap(mapButtons[currentGame].GetComponent<RectTransform>(), 0.5f, "MoveCarToTarget");
    }

    public void MoveCameraToTarget()
    {

        // Fills positions right away and starts the road drawing, so the pan time below can use
        // the path length.
        CalculateBestPath(startWaypoint, endWaypoint);

        // Pan time grows with the route: 10 waypoints give 10 / 5 = 2 s, while the road keeps
        // drawing at its own rate.
        MoveMap(mapButtons[endWaypoint.index].GetComponent<RectTransform>(), positions.Length / 5f, "ActivateFinishButton");

    }

    public void MoveCarToTarget()
    {
        // A path needs at least two points; with fewer, the buttons are simply re-enabled.
        if (positions.Length > 1)
        {
            // MoveCar starts with positions as the map starts moving, and ActivateButtons(true)
            // runs when the pan finishes.
            MoveMap(mapButtons[endWaypoint.index].GetComponent<RectTransform>(), positions.Length / 5f, "ActivateButtons", true, "MoveCar", positions);
        }
        else
        {
            ActivateButtons(true);
        }
    }

    public void ActivateFinishButton()
    {
        ActivateButtons(true);
    }

    /// <summary>
    /// Called by iTween when the car's path completes: the car snaps back to the current waypoint,
    /// so the trip is shown but the car does not stay there.
    /// </summary>
    public void GoToSelectedGame()
    {
        car.transform.localPosition = gpsMapData.waypoints[currentGame].position;
        // Rotation is cleared, but the horizontal flip set in SetCarOrientation through localScale
        // stays as it was.
        car.transform.rotation = Quaternion.Euler(0f, 0f, 0f);

        carPS.Stop();

        Debug.Log("go to selected game" + gpsMapData.waypoints[currentGame].position);
    }

    //move content on map button click
    public static void MoveMap(RectTransform targetRectTransform, float animationTime, string onCompleteMethod, object onCompleteMethodParams = null, string onStartMethod = null, object onStartMethodParams = null)
    {
        // Callbacks are given as method names, which the mover is expected to invoke on completion
        // and start.
        mapMover.CenterOnItem(targetRectTransform, animationTime, onCompleteMethod, onCompleteMethodParams, onStartMethod, onStartMethodParams);
    }

    private void ActivateButtons(bool _active)
    {
        finishButton.interactable = _active;

        //set interactable if not current game
        for (int i = 0; i < mapButtons.Count; i++)
        {
            mapButtons[i].GetComponent<Button>().interactable = _active;
            // Menu children get the same flag as the map buttons, so their order relative to the
            // sorted mapButtons does not matter here.
            menuButtonsParent.GetChild(i).GetComponent<Button>().interactable = _active;

            // The current game's map button is always kept off, even when everything else is
            // enabled.
            if (mapButtons[i].name.EndsWith("_" + currentGame))
            {
                mapButtons[i].GetComponent<Button>().interactable = false;
            }
        }
    }

    private void CalculateBestPath(GPSWaypointData _startWaypoint, GPSWaypointData _endWaypoint)
    {
        //List for best path waypoints
        List<GPSWaypointData> bestPath = new List<GPSWaypointData>();

        // Nodes are found by each waypoint's stored index, which equals its array position once
        // UpdateWaypoints has run.
        IList<GraphNode<int>> shortestPath = dijkstra.FindShortestPathBetween(waypoints[_startWaypoint.index], waypoints[_endWaypoint.index]);

        for (int i = 0; i < shortestPath.Count; i++)
        {
            // A node's value is its array index, set in ConfigureDijkstraAlgorithm, so this maps
            // the route back to waypoint data.
            bestPath.Add(gpsMapData.waypoints[shortestPath[i].Value]);
        }

        // Replaces any earlier route, which FinishButtonClickAction later follows.
        positions = new Vector3[bestPath.Count];

        //assign json data to path for car transform
        for (int i = 0; i < bestPath.Count; i++)
        {
            positions[i] = new Vector3(bestPath[i].position.x, bestPath[i].position.y, bestPath[i].position.z);
        }

        // Runs as a coroutine, so the next destination click can stop it with StopAllCoroutines.
        StartCoroutine(DrawLine(bestPath));
    }

    void MoveCar(Vector3[] _path)
    {
        float speed = 300f;

        lastPosition = car.transform.localPosition;

        // The path is in local space and starts from where the car stands, because movetopath is
        // off; SetCarOrientation runs every update and GoToSelectedGame at the end.
        iTween.MoveTo(car, iTween.Hash("path", _path, "name", "carPath", "movetopath", false, "speed", speed, "easetype", iTween.EaseType.linear, "onupdate", "SetCarOrientation", "onupdatetarget", gameObject, "oncomplete", "GoToSelectedGame", "oncompletetarget", gameObject, "islocal", true));

    }

    //func for move car path movement
    void SetCarOrientation()
    {
        //compare distance from last - to actual position
        Vector3 deltaPos = car.transform.localPosition - lastPosition;
        lastPosition = car.transform.localPosition;

        // Moving left flips the car horizontally through a negative x scale.
        float dir = deltaPos.x < 0 ? -1 : 1;

        Quaternion rotation = Quaternion.LookRotation(deltaPos);

        // The quaternion's z component, not an angle, is scaled into the car's z rotation, giving
        // a tilt that follows the direction of travel.
        car.transform.rotation = Quaternion.Euler(0f, 0f, rotation.z * 160f);
        car.transform.localScale = new Vector3(dir, 1f, 1f);

        // Keeping the car just after the destination button in sibling order draws it above that
        // button.
        int order = mapButtons[startWaypointIndex].GetSiblingIndex();
        car.transform.SetSiblingIndex(order + 1);
    }

    /// <summary>
    /// Draws one segment per consecutive waypoint pair: each starts at waypoint i, is rotated
    /// toward i+1 and widens by 400 units per second. A 200-unit segment at 60 fps grows about 6.7
    /// per frame and ends after about 30 frames.
    /// </summary>
    IEnumerator DrawLine(List<GPSWaypointData> _bestPath)
    {
        bool create = true;

        RectTransform rt = null;
        Vector2 size = Vector2.zero;

        Vector3 distance = Vector3.zero;

        int i = 0;

        // A route with fewer than two waypoints draws nothing.
        while (i < _bestPath.Count - 1)
        {

            if (create)
            {
                GameObject go = Instantiate(path_prefab);
                go.transform.SetParent(roadParent);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = _bestPath[i].position;

                distance = _bestPath[i + 1].position - _bestPath[i].position;

                // Converts the segment direction to degrees for the z rotation.
                float angle = Mathf.Atan2(distance.y, distance.x) * 180 / Mathf.PI;

                go.transform.eulerAngles = new Vector3(0f, 0f, angle);

                create = false;
                rt = go.GetComponent<RectTransform>();
            }

            size = rt.sizeDelta;
            size += Vector2.right * Time.deltaTime * 400f;
            size.y = 10f;

            // Length uses only x and y, so z never affects the segment.
            float dist = Vector2.Distance(_bestPath[i + 1].position, _bestPath[i].position);

            if (size.x > dist)
            {
                // Once past the end, the width is clamped to the segment length plus a small
                // overlap, and the next segment is started.
                size.x = dist + 4.9f;
                ++i;
                create = true;
            }

            rt.sizeDelta = size;

            // Grows the segment by one step per frame.
            yield return null;
        }
    }

    void Load()
    {
        jsonString = File.ReadAllText(Path.Combine(sharedJsonPath, "mapData.json"));
        // Overwrites the inspector values with the disk copy, so the disk file is what the screen
        // actually uses.
        JsonUtility.FromJsonOverwrite(jsonString, gpsMapData);
    }

    //***************************************************************Editor functions********************************************************************

    [ContextMenu("Update")]
    void UpdateWaypoints()
    {
        // Editor helper: recomputes neighbor distances and positions, and sets each index to its
        // array position, which path lookups rely on.
        for (int i = 0; i < gpsMapData.waypoints.Length; i++)
        {
            gpsMapData.waypoints[i].CalculateDistances(gpsMapData.waypoints);
            gpsMapData.waypoints[i].index = i;
        }

        // The result is kept only in jsonString; nothing here writes it to a file.
        jsonString = JsonUtility.ToJson(gpsMapData, true);
    }

    [ContextMenu("ReadPositions")]
    void ReadPositions()
    {
        List<GPSBuildingData> buildingDatas = new List<GPSBuildingData>();

        foreach (Transform child in houseParent)
        {
            // One building per child of houseParent, named after its sprite; the waypoint number
            // is left at 0 by the constructor.
            buildingDatas.Add(new GPSBuildingData(child.localPosition, child.GetComponent<Image>().sprite.name));
        }

        gpsMapData.buildings = buildingDatas.ToArray();
        gpsMapData.mapTexture = content.sprite.name;
    }

    [ContextMenu("ReadWaypoints")]
    void ReadWaypoints()
    {
        List<GPSWaypointData> waypointsDatas = new List<GPSWaypointData>();

        foreach (Transform child in waypointParent)
        {
            // New waypoints have no neighbors and index 0 until they are set by hand and
            // UpdateWaypoints is run.
            waypointsDatas.Add(new GPSWaypointData(child.localPosition));
        }

        gpsMapData.waypoints = waypointsDatas.ToArray();
    }
}
