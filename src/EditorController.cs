/*
 * Runs a level editor that holds a 21×21 grid of pooled ball objects and a set of level rule
 * values, lets the user pick a paint colour by key and toggle spraying with the mouse, and saves
 * and loads levels as XML text files under the project's Resources/Levels folder. Awake builds the
 * grid with a ball in every cell, and loadLevel repaints those existing balls rather than creating
 * new ones, so it relies on Awake having run first. createLevelXML and loadLevel share one format:
 * one text line per grid row, one character per cell, a '|' after each row, and rule lists
 * comma-separated in invariant culture. Update polls input every frame and every 61 frames calls
 * seekChanges, which compares the rules with snapshot copies to raise unsavedChanges. saveLevel
 * and loadLevel clear that flag.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using UnityEngine.UI;

public class EditorController : MonoBehaviour
{

    /// <summary>
    /// Picks the subfolder under Resources/Levels that saveLevel and loadLevel use;
    /// ProductionLevels maps to the Levels folder itself.
    /// </summary>
    public enum SavePrefixes { TestLevels, OldLevels, ProductionLevels,LocalLevels};
    public SavePrefixes workspace;

    [HideInInspector]
    public int currentLevel = 1;

    [Space(5, order = 0)]
    public string levelName;


    [HideInInspector]
    public List<EditorGrid[]> map;
    [HideInInspector]
    public List<EditorBall> balls;

    [HideInInspector]
    public float startX;
    [HideInInspector]
    public float startY;
    [HideInInspector]
    public int mapWidth;
    [HideInInspector]
    public int mapHeight;


    [Header("ball popping frequency", order = 5)]
    public float popFrequency = -1;
    [Header("DYNAMICS OF THE LEVEL.", order = 1)]
    [Header("speed change periods in seconds. ", order = 2)]
    [Space(5, order = 0)]
    [Space(15, order = 0)]
    public float[] speedChangeFrequencies;
    [Header("list of speeds to assigned after every speed change. ", order = 3)]
    public float[] speeds;
    [Header("direction change periods in seconds. ", order = 4)]
    public float[] directionChangeFrequencies;
    [Header("Starting rotation of whole puzzle", order = 6)]
    public float startingRotation;
    [Header("Starting direction of the puzzle", order = 7)]
    public float startingDirection;


    [Header("list of rotations to get snapped when the turn speed equals to 0. ", order = 8)]
    public float[] rotationSnapList;

    [Header("Number of moves given to player at the beggining of the level", order = 9)]
    public float ballsLeft = 30;
    [Header("Min Number of balls left to win three stars", order = 9)]
    public float threeStars = 30;
    [Header("Min Number of balls left to win two stars", order = 9)]
    public float twoStars = 30;

    [Space(100, order = 0)]
    public GameObject puzzleObj;

    public GameObject limits;

    public GameObject currentBall;

    [HideInInspector]
    public bool newLevelUp;

    [HideInInspector]
    public int currentColor = 1;

    [HideInInspector]
    public Sprite[] ballSprites;

    [HideInInspector]
    public bool spraying;

    [HideInInspector]
    public bool unsavedChanges;

    /// <summary>
    /// Frame counter for Update, reset after each seekChanges pass.
    /// </summary>
    int saveChangeCount;


    private string _FileLocation;
    private string _FileName;

    XmlDocument xmldoc;

    [HideInInspector]
    public string tempSaveFileName;
    private static EditorController _instance;


    /// <summary>
    /// Returns the cached instance, else the first EditorController found in the scene, else one
    /// added to a new persistent GameObject. Awake never assigns _instance, so the cache fills only
    /// through this getter.
    /// </summary>
    public static EditorController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(EditorController)) as EditorController;
                if (_instance == null)
                {
                    var container = new GameObject("EditorController");
                    DontDestroyOnLoad(container);
                    _instance = container.AddComponent<EditorController>();
                }
            }

            return _instance;
        }
    }


    /// <summary>
    /// Reads the cache without searching, so it is false until Instance has been read once, even
    /// when an EditorController already exists in the scene.
    /// </summary>
    public static bool isActive
    {
        get
        {
            return _instance != null;
        }
    }
    void Awake()
    {
        DontDestroyOnLoad(this);

        _FileLocation = Application.dataPath;
        ballSprites = Resources.LoadAll<Sprite>("Sprites/BallAtlasEditor");
        Application.targetFrameRate = 60;
        // The expression reduces to 240f / GameConsts.STEP_DIFFERENCE whenever pixelHeight is
        // nonzero, so the orthographic size does not depend on screen height.
        Camera.main.orthographicSize = Camera.main.pixelHeight / (Camera.main.pixelHeight / (240f / GameConsts.STEP_DIFFERENCE));


        mapHeight = 21;
        mapWidth =21;

        // Integer division makes both halves 10 for a size of 21, so startX is -15 ×
        // BALL_STEPWIDTH and startY is 10 × BALL_STEPHEIGHT.
        startX = -(mapWidth / 2) * GameConsts.BALL_STEPWIDTH
            - mapHeight / 2 * (GameConsts.BALL_STEPWIDTH * 0.5f);
        startY = mapHeight / 2 * GameConsts.BALL_STEPHEIGHT;

        map = new List<EditorGrid[]>();
        balls = new List<EditorBall>();

        // Gives every cell a pink pooled ball. loadLevel and cleanGrids work on these balls and
        // never create new ones, so this must run before either of them.
        for (int i = 0; i < mapHeight; i++)
        {

            map.Add(new EditorGrid[mapHeight]);

            for (int j = 0; j < mapWidth; j++)
            {
                EditorGrid grid = new EditorGrid(i, j);

                map[i][j] = grid;
                addBallOn(i, j, GameConsts.BALLCOLOR_PINK);
            }

        }
        Debug.Log(limits.GetComponent<SpriteRenderer>().bounds.size.x + " != " + Screen.width);
        // localScale is set absolutely to the target width divided by the current rendered width,
        // so the rendered width becomes 15.360001 world units only when the scale was 1 before.
        float limitsScale = 15.360001f / limits.GetComponent<SpriteRenderer>().bounds.size.x;
        limits.transform.localScale = new Vector2(limitsScale, limitsScale);

        levelName = "Level " + currentLevel;
        currentColor = 1;
    }

    void Start() {

    }

    /// <summary>
    /// Takes a ball from ObjectPool, initialises it with its cell and colour, records it in balls
    /// and positions it; nothing in this class removes entries from balls.
    /// </summary>
    public EditorBall addBallOn(int _i, int _j, Color c )
    {
        GameObject newBallObj = ObjectPool.Instance.useObject("Prefabs/EditorBall");

        EditorBall ball = newBallObj.GetComponent<EditorBall>();

        ball.init(_i, _j, c);
        balls.Add(ball);

        ball.placeOnMap(_i, _j);

        return ball;
    }

    public void init()
    {
     
    }

    // Update is called once per frame
    void Update () {

        // Input runs every frame. The counter runs seekChanges on the 61st frame and then
        // restarts, which is about once a second at the target rate of 60.
        checkInput();
        saveChangeCount++;
        if (saveChangeCount > 60)
        {
            seekChanges();
            saveChangeCount = 0;
        }
	}


    void checkInput()
    {

        Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        worldPos.z = -20;

        currentBall.transform.position = worldPos;

       

        // Because of the else-if, a press and release in the same frame register only the press,
        // which leaves spraying true until a later release.
        if (Input.GetMouseButtonDown(0))
        {
            spraying = true;
        }


        else if (Input.GetMouseButtonUp(0))
        {
            spraying = false;
        }

        // Only the first matching key in the chain is handled per frame. Codes are Q=1, W=2, E=3,
        // R=4, S=5 and A=9; the sprite index is the code minus one, except for A, which uses index
        // 5.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            currentBall.GetComponent<SpriteRenderer>().sprite = ballSprites[0];
            currentColor = 1;
        }
        else if (Input.GetKeyDown(KeyCode.W))
        {
            currentBall.GetComponent<SpriteRenderer>().sprite = ballSprites[1];
            currentColor = 2;
        }
        else if (Input.GetKeyDown(KeyCode.E))
        {
            currentBall.GetComponent<SpriteRenderer>().sprite = ballSprites[2];
	        currentColor = 3;
        }
        
        else if (Input.GetKeyDown(KeyCode.R))
        {
            currentBall.GetComponent<SpriteRenderer>().sprite = ballSprites[3];
	        currentColor = 4;
        }
        else if(Input.GetKeyDown(KeyCode.A))
        {
            currentBall.GetComponent<SpriteRenderer>().sprite = ballSprites[5];
            currentColor = 9;
        }
        else if (Input.GetKeyDown(KeyCode.S))
        {
            currentBall.GetComponent<SpriteRenderer>().sprite = ballSprites[4];
            currentColor = 5;
        }
   
    }

    /// <summary>
    /// Writes the createLevelXML output under the workspace folder, or under TempLevels when temp
    /// is true; a _level of -1 means currentLevel. The target folder must already exist, because
    /// FileInfo.CreateText does not create directories.
    /// </summary>
    public void saveLevel(bool temp = false, int _level = -1)
    {


        int level = currentLevel;
        if(_level != -1)
        {
            level = _level;

        }

        string gameAssetsFolderName = string.Empty;

        if (!temp)
        {
            switch (workspace)
            {
                case SavePrefixes.TestLevels:
                    gameAssetsFolderName = "TestLevels/";
                    break;
                case SavePrefixes.OldLevels:
                    gameAssetsFolderName = "OldLevels/";
                    break;
                case SavePrefixes.LocalLevels:
                    gameAssetsFolderName = "LocalLevels/";
                    break;
                case SavePrefixes.ProductionLevels:
                    gameAssetsFolderName = string.Empty;
                    break;
            }
        }
        else
        {
            // The timestamp has no trailing slash, so it becomes a prefix of the file name inside
            // TempLevels, giving names shaped like MM_dd_yy-hh_mm_sslevel7.xml; hh is the 12-hour
            // clock.
            gameAssetsFolderName = "TempLevels/" + DateTime.Now.ToString("MM_dd_yy") +
                "-" + DateTime.Now.ToString("hh_mm_ss");

            tempSaveFileName = gameAssetsFolderName + "level" + level + ".xml";
        }


        StreamWriter sw;
        FileInfo levelFile = new FileInfo(_FileLocation + "/Resources/Levels/" + gameAssetsFolderName + "level" + level + ".xml");
        
        // An existing file is deleted and recreated, so the write never mixes with old content.
        if (!levelFile.Exists)
            sw = levelFile.CreateText();
        else
        {
            levelFile.Delete();
            sw = levelFile.CreateText();
        }
        string data = createLevelXML(level);
        sw.Write(data);
        sw.Close();
        Debug.Log("File written. " + data);

        currentLevel = level;
        // A temp save leaves the workspace file as it was, so its changes stay unsaved.
        if (!temp)
            unsavedChanges = false;
    }

    /// <summary>
    /// Builds the level file as a string. The map part writes one line per grid row, one character
    /// per cell (the ball's colorInt, or 0 when empty), and a '|' after each row. For example, a
    /// row holding colours 1, empty, 2 in a width-3 map is written as "102|". loadLevel reads cells
    /// by character position, so every colorInt must be a single digit.
    /// </summary>
    public string createLevelXML(int _level)
    {
        string XMLData = "<level no='" + _level + "' name='" + levelName + "' >";

        List<EditorBall> exitBallList = new List<EditorBall>();

        XMLData += "\n\t<map>";

        for (int i = 0; i < mapHeight; i++)
        {
            XMLData += "\n\t\t";

            for (int j = 0; j < mapWidth; j++)
            {
                if (map[j][i].ball != null)
                {
                    XMLData += map[j][i].ball.colorInt;
                    if (map[j][i].ball.isExitBall)
                    {
                        exitBallList.Add(map[j][i].ball);
                    }
                }
                else
                {
                    XMLData += "0";
                }

            }
            XMLData += "|";
        }

        XMLData += "\n\t</map>";
        XMLData += "\n\t<exitBalls>";
        for (int i = 0; i < exitBallList.Count; i++)
        {
            XMLData += "\n\t\t<ball i='" + exitBallList[i].I + "' j='" + exitBallList[i].J + "' />";
        }
        XMLData += "\n\t</exitBalls>";

        XMLData += "\n\t<rules>";

        XMLData += "\n\t\t<speedChangeFrequencies>";
        // An empty array writes an empty element, which loadLevel reads back as an empty array.
        for (int i = 0; i < speedChangeFrequencies.Length; i++)
        {

            // Numbers are written, and parsed by loadLevel and the game, in the invariant culture,
            // so a level reads the same under any device language.
            XMLData += speedChangeFrequencies[i].ToString(CultureInfo.InvariantCulture);
            if (i != speedChangeFrequencies.Length - 1)
            {
                XMLData += ",";
            }
        }
        XMLData += "</speedChangeFrequencies>";

        XMLData += "\n\t\t<speeds>";
        for (int i = 0; i < speeds.Length; i++)
        {

            XMLData += speeds[i].ToString(CultureInfo.InvariantCulture);
            if (i != speeds.Length - 1)
            {
                XMLData += ",";
            }
        }
        XMLData += "</speeds>";

        XMLData += "\n\t\t<rotationSnaps>";
        for (int i = 0; i < rotationSnapList.Length; i++)
        {

            XMLData += rotationSnapList[i].ToString(CultureInfo.InvariantCulture);
            if (i != rotationSnapList.Length - 1)
            {
                XMLData += ",";
            }
        }
        XMLData += "</rotationSnaps>";

        XMLData += "\n\t\t<directionChangeFrequencies>";
        for (int i = 0; i < directionChangeFrequencies.Length; i++)
        {

            XMLData += directionChangeFrequencies[i].ToString(CultureInfo.InvariantCulture);
            if (i != directionChangeFrequencies.Length - 1)
            {
                XMLData += ",";
            }
        }
        XMLData += "</directionChangeFrequencies>";
        XMLData += "\n\t\t<startingDirection>" + startingDirection.ToString(CultureInfo.InvariantCulture) + "</startingDirection>";
        XMLData += "\n\t\t<startingRotation>" + startingRotation.ToString(CultureInfo.InvariantCulture) + "</startingRotation>";

        XMLData += "\n\t\t<popFrequency>" + popFrequency.ToString(CultureInfo.InvariantCulture) + "</popFrequency>";

        // These three use the current culture and no format. loadLevel reads them with
        // Convert.ToInt16, so they round-trip only as whole numbers in the Int16 range.
        XMLData += "\n\t\t<ballsLeft>" + ballsLeft + "</ballsLeft>";
        XMLData += "\n\t\t<threeStars>" + threeStars + "</threeStars>";
        XMLData += "\n\t\t<twoStars>" + twoStars + "</twoStars>";

        XMLData += "\n\t</rules>";


        XMLData += "\n</level>";

        return XMLData;
    }

    /// <summary>
    /// Rejoins the file's lines with "\r\n" whatever line endings the file had. The null check
    /// comes after the append, so the result always ends with one extra "\r\n".
    /// </summary>
    private string readStreamFromXML(string path)
    {
        string retval = string.Empty;

        StreamReader reader = new StreamReader(path);
        while (true)
        {
            string line = reader.ReadLine();

            retval += line + "\r\n";
            if (line == null)
                break;
        }
        reader.Close();

        return retval;
    }

    /// <summary>
    /// Reads the file for the level (currentLevel when _level is -1) from the current workspace
    /// folder, repaints the existing grid balls and replaces the rule fields. It throws if the
    /// file, the map element or the exitBalls element is missing.
    /// </summary>
    public void loadLevel(int _level = -1)
    {
        int level = currentLevel;
        if (_level != -1) {
            level = _level;
        }

        Caching.CleanCache();
        // With XmlResolver set to null, the document does not resolve external resources such as
        // DTDs.
        xmldoc = new XmlDocument { XmlResolver = null };

        string gameAssetsFolderName = string.Empty;

        switch (workspace)
        {
            case SavePrefixes.TestLevels:
                gameAssetsFolderName = "TestLevels/";
                break;
            case SavePrefixes.OldLevels:
                gameAssetsFolderName = "OldLevels/";
                break;
            case SavePrefixes.LocalLevels:
                gameAssetsFolderName = "LocalLevels/";
                break;
            case SavePrefixes.ProductionLevels:
                gameAssetsFolderName = string.Empty;
                break;
        }

        string xmlText = readStreamFromXML(Application.dataPath + "/Resources/Levels/" + gameAssetsFolderName + "level" + level + ".xml");

        xmldoc.LoadXml(xmlText);

        // These are defaults set before parsing. startingDirection still ends as 0, not 1, when
        // its element is absent, because the later else branch sets it to 0.
        startingRotation = 0;
        startingDirection = 1;
        popFrequency = -1;
        cleanGrids();

        XmlNode mapNode = xmldoc.SelectSingleNode("/level/map");


        string allmap = mapNode.InnerText;

        // The long replacements run before the short ones; doing "\r\n\t" first would leave a tab
        // at the start of every row. With 21 rows the text becomes "row1|...|row21|", so the split
        // yields 22 pieces, and the mapHeight check skips the last, empty one.
        allmap = allmap.Replace("\r\n\t\t", string.Empty);
        allmap = allmap.Replace("\r\n\t", string.Empty);

        allmap = allmap.Replace("\n\t\t", string.Empty);
        allmap = allmap.Replace("\n\t", string.Empty);


        string[] splittedMap = allmap.Split('|');

        List<string> mapList = new List<string>(splittedMap);
        Debug.Log("mapList:" + mapList.Count);
        List<EditorGrid> exitBalls = new List<EditorGrid>();
        XmlNode exitBallsNode = xmldoc.SelectSingleNode("/level/exitBalls");
        // Each exitBalls child must carry i and j attributes that fit Int16 and index inside the
        // grid; otherwise the loop throws.
        foreach(XmlNode node in exitBallsNode)
        {
            int _i = Convert.ToInt16(node.Attributes.GetNamedItem("i").Value);
            int _j = Convert.ToInt16(node.Attributes.GetNamedItem("j").Value);
            exitBalls.Add(map[_i][_j]);
        }
        int j = 0;
        foreach (string line in mapList)
        {
            if (j == mapHeight) {
                break;
            }

            // Each row must hold at least mapWidth characters, otherwise line[i] throws.
            for (int i = 0; i < mapWidth; i++)
            {
                if (line[i].ToString() != string.Empty)
                {
                    // A '0' leaves the cleaned ball as it is and an 'X' is skipped the same way;
                    // any other character is taken as a colour digit.
                    if (line[i].ToString() != "0")
                    {
                        if (line[i].ToString() != "X")
                        {
                            EditorBall ball = map[i][j].ball;

                            // GetNumericValue gives the digit's value; for example, '3' becomes 3
                            // and so sprite index 2.
                            int colorL = Convert.ToInt16(Char.GetNumericValue(line[i]));

                            ball.SetColorInt(colorL);
                            // Colour 9, set by key A, keeps its code but uses the sixth sprite: it
                            // becomes 6 here so that colorL-1 gives index 5, matching checkInput.
                            if (colorL == 9)
                            {
                                colorL = 6;
                            }
                            ball.GetComponent<SpriteRenderer>().sprite = ballSprites[colorL-1];
                            // Each painted cell scans the exit list, and a match gives the ball a
                            // kernel; exit entries that sit on '0' or 'X' cells therefore have no
                            // effect here.
                            foreach(var eb in exitBalls)
                            {
                                if(eb.I == i && eb.J == j)
                                {
                                    ball.addKernel();
                                }
                            }
                        }
                    }
                }

            }
            j++;
        }

        XmlNode speedChangeFrequenciesNode = xmldoc.SelectSingleNode("/level/rules/speedChangeFrequencies");
        // A missing or empty element gives an empty array, matching what createLevelXML writes for
        // an empty list; a malformed number throws from float.Parse.
        if (speedChangeFrequenciesNode != null && speedChangeFrequenciesNode.InnerText != string.Empty)
        {
            string speedChangeFrequenciesText = speedChangeFrequenciesNode.InnerText;
            string[] splSpeedChangeFrequenciesText = speedChangeFrequenciesText.Split(',');
            speedChangeFrequencies = new float[splSpeedChangeFrequenciesText.Length];
            for (int i = 0; i < splSpeedChangeFrequenciesText.Length; i++)
            {
                speedChangeFrequencies[i] = float.Parse(splSpeedChangeFrequenciesText[i], CultureInfo.InvariantCulture);
            }
        }
        else
        {
            speedChangeFrequencies = new float[0];
        }

        XmlNode speedsNode = xmldoc.SelectSingleNode("/level/rules/speeds");
        if (speedsNode != null && speedsNode.InnerText != string.Empty)
        {
            string speedsText = speedsNode.InnerText;
            string[] splSpeedsText = speedsText.Split(',');
            speeds = new float[splSpeedsText.Length];
            for (int i = 0; i < splSpeedsText.Length; i++)
            {
                speeds[i] = float.Parse(splSpeedsText[i], CultureInfo.InvariantCulture);
            }
        }
        else
        {
            speeds = new float[0];
        }


        XmlNode rotationSnapsNode = xmldoc.SelectSingleNode("/level/rules/rotationSnaps");
        if (rotationSnapsNode != null && rotationSnapsNode.InnerText != string.Empty)
        {
            string rotationSnapsText = rotationSnapsNode.InnerText;
            string[] splRotationSnapsText = rotationSnapsText.Split(',');
            rotationSnapList = new float[splRotationSnapsText.Length];
            for (int i = 0; i < splRotationSnapsText.Length; i++)
            {
                rotationSnapList[i] = float.Parse(splRotationSnapsText[i], CultureInfo.InvariantCulture);
            }
        }
        else
        {
            rotationSnapList = new float[0];
        }

        XmlNode directionChangeFrequenciesNode = xmldoc.SelectSingleNode("/level/rules/directionChangeFrequencies");
        if (directionChangeFrequenciesNode != null && directionChangeFrequenciesNode.InnerText != string.Empty)
        {
            string directionChangeFrequenciesText = directionChangeFrequenciesNode.InnerText;
            string[] splDirectionChangeFrequenciesText = directionChangeFrequenciesText.Split(',');
            directionChangeFrequencies = new float[splDirectionChangeFrequenciesText.Length];
            for (int i = 0; i < splDirectionChangeFrequenciesText.Length; i++)
            {
                directionChangeFrequencies[i] = float.Parse(splDirectionChangeFrequenciesText[i], CultureInfo.InvariantCulture);
            }
        }
        else
        {
            directionChangeFrequencies = new float[0];
        }

        XmlNode popFrequencyNode = xmldoc.SelectSingleNode("/level/rules/popFrequency");

        if (popFrequencyNode != null)
        {
            popFrequency = float.Parse(popFrequencyNode.InnerText, CultureInfo.InvariantCulture);
        }
        else
        {
            popFrequency = -1;
        }

        XmlNode ballsLeftNode = xmldoc.SelectSingleNode("/level/rules/ballsLeft");
        // Unlike the star thresholds, ballsLeft keeps its previous value when its element is
        // absent.
        if (ballsLeftNode != null)
        {
            ballsLeft = Convert.ToInt16(ballsLeftNode.InnerText);
        }

        XmlNode threeStarsNode = xmldoc.SelectSingleNode("/level/rules/threeStars");
        if (threeStarsNode != null)
        {
            threeStars = Convert.ToInt16(threeStarsNode.InnerText);
        }
        else
        {
            threeStars = 0;
        }
        XmlNode twoStarsNode = xmldoc.SelectSingleNode("/level/rules/twoStars");
        if (twoStarsNode != null)
        {
            twoStars = Convert.ToInt16(twoStarsNode.InnerText);
        }
        else
        {
            twoStars = 0;
        }

        XmlNode startingRotationNode = xmldoc.SelectSingleNode("/level/rules/startingRotation");

        if (startingRotationNode != null)
        {
            startingRotation = float.Parse(startingRotationNode.InnerText, CultureInfo.InvariantCulture);
        }
        else
        {
            startingRotation = 0;
        }

        XmlNode startingDirectionNode = xmldoc.SelectSingleNode("/level/rules/startingDirection");

        if (startingDirectionNode != null)
        {
            startingDirection = float.Parse(startingDirectionNode.InnerText, CultureInfo.InvariantCulture);
        }
        else
        {
            startingDirection = 0;
        }

        // seekChanges runs now so the snapshots take the loaded values. unsavedChanges is cleared
        // after it, because that pass would otherwise flag the load itself as an edit.
        newLevelUp = true;
        currentLevel = level;
        seekChanges();
        unsavedChanges = false;
    }

    /// <summary>
    /// Calls clean on each ball that occupies a grid cell, walking every row and column.
    /// </summary>
    public void cleanGrids()
    {
        for (int i = 0; i < mapHeight; i++)
        {

            for (int j = 0; j < mapWidth; j++)
            {

                if (map[j][i].ball != null)
                {
                    map[j][i].ball.clean();
                }
            }
        }
    }

    /// <summary>
    /// Snapshot of the rule values as last seen by seekChanges. The scalar ones start at the same
    /// defaults as their rule fields.
    /// </summary>
    public float[] speedChangeFrequenciesChanged;
    public float[] speedsChanged;
    public float[] directionChangeFrequenciesChanged;
    public float popFrequencyChanged = -1;
    public float ballsLeftChanged = 30;

    public float twoStarsChanged = 30;
    public float threeStarsChanged = 30;

    public float startingRotationChanged ;
    public float startingDirectionChanged;

    /// <summary>
    /// Compares each tracked rule with its snapshot, copies any changed value into the snapshot and
    /// raises unsavedChanges; it never clears the flag. rotationSnapList and the ball grid are not
    /// compared here.
    /// </summary>
    void seekChanges()
    {
        if (!areArraysSame(speeds, speedsChanged))
        {
            Debug.Log("speeds are different");
            // The array is cloned rather than assigned, so a later in-place edit of one element
            // still differs from the snapshot; sharing the reference would hide such an edit.
            speedsChanged = (float[])speeds.Clone();

            unsavedChanges = true;
        }
        if (!areArraysSame(speedChangeFrequencies, speedChangeFrequenciesChanged))
        {
            speedChangeFrequenciesChanged = (float[])speedChangeFrequencies.Clone();

            unsavedChanges = true;
        }
        if (!areArraysSame(directionChangeFrequencies, directionChangeFrequenciesChanged))
        {
            directionChangeFrequenciesChanged = (float[])directionChangeFrequencies.Clone();

            unsavedChanges = true;
        }

        if (popFrequency != popFrequencyChanged)
        {
            popFrequencyChanged = popFrequency;

            unsavedChanges = true;
        }

        if (startingRotation != startingRotationChanged)
        {
            startingRotationChanged = startingRotation;

            unsavedChanges = true;
        }
        if (startingDirection != startingDirectionChanged)
        {
            startingDirectionChanged = startingDirection;

            unsavedChanges = true;
        }

        if (ballsLeft != ballsLeftChanged)
        {
            ballsLeftChanged = ballsLeft;
            unsavedChanges = true;
        }

        if (twoStars != twoStarsChanged)
        {
            twoStarsChanged = twoStars;

            unsavedChanges = true;
        }
        if (threeStars != threeStarsChanged)
        {
            threeStarsChanged = threeStars;

            unsavedChanges = true;
        }
    }


    /// <summary>
    /// Reports equal when the lengths match and no pair of elements compares unequal; both arrays
    /// must be non-null. A NaN element never equals itself, so an array holding one is reported as
    /// changed on every pass.
    /// </summary>
    public bool areArraysSame(float[] arr1, float[] arr2)
    {

        if(arr1.Length != arr2.Length)
        {
            return false;
        }

        for(int i = 0; i < arr1.Length; i++)
        {
            if(arr1[i]!= arr2[i])
            {
                return false;
            }
        }
        return true;
    }

}
