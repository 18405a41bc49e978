using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Mew.Localization;

/// <summary>
/// Runs the game: loads levels into the puzzle, throws a ball on each tap, ends a level as won or
/// failed and shows the end screen, and leads back home or on to the next level.
/// </summary>
public class GameController : MonoBehaviour
{
    public int currentLevel = 1;
    public Puzzle puzzle;
    public GameObject puzzleObj;
    public bool gameOver = false;
    public bool failed = false;
    public int overReason;
    public bool gamePaused = false;
    public bool preview = true;
    public bool cameraInPos = false;
    public HomeScreen homeScreen;
    public Thrower thrower;
    public Camera gameCam;
    public Moments.Recorder recorder;
    public List<Ball> exitBalls = new List<Ball>();
    public int consecutiveMisses = 0;
    public ThrowBall lastThrownBall;

    [HideInInspector]
    public Sprite[] ballSprites;
    [HideInInspector]
    public Sprite[] kernelSprites;

    public Text movesLeftText;
    public Text ballsLeftText;
    public Text loggerField;
    public GameObject bg;
    public GameObject nextBallObject;
    public GameObject endScreen;
    public ShareGifPlayback gifPlayback;
    public AudioSource zoomOutSuccessSrc;
    public AudioSource boomSrc;
    public IAPController iapController;
    public bool thumbnailTaken;
    public int lastRecordedLevel;

    private bool endingLevel;
    private float gameCamSize;
    private Vector3 gameCamPos;
    private Vector3 gifPlaybackPos;
    private static GameController _instance;

    public static GameController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GameController)) as GameController;
                if (_instance == null)
                {
                    var container = new GameObject("GameController");
                    DontDestroyOnLoad(container);
                    _instance = container.AddComponent<GameController>();
                }
            }

            return _instance;
        }
    }

    void Awake()
    {
        ballSprites = Resources.LoadAll<Sprite>("Sprites/BallAtlas");
        kernelSprites = Resources.LoadAll<Sprite>("Sprites/KernelAtlas");
        puzzle = puzzleObj.GetComponent<Puzzle>();
        currentLevel = PlayerProfile.readMaxReachedLevel();
        gameCamSize = gameCam.orthographicSize;
        gameCamPos = gameCam.transform.position;
        gifPlaybackPos = gifPlayback.transform.localPosition;
    }

    void Start()
    {
        endScreen.SetActive(false);
        updateLocalTexts();
    }

    void Update()
    {
        if (preview || gamePaused || endingLevel)
        {
            return;
        }

        // The last exit ball popped: the level is won.
        if (!gameOver && puzzle.puzzleCreated && exitBalls.Count == 0)
        {
            gameOver = true;
            failed = false;
        }

        if (gameOver)
        {
            StartCoroutine(endLevel());
            return;
        }

        if (cameraInPos && puzzle.ballsLeft > 0 && Input.GetMouseButtonDown(0))
        {
            throwBall();
        }
    }

    void throwBall()
    {
        ThrowBall ball = ObjectPool.Instance.useObject("Prefabs/ThrowBall").GetComponent<ThrowBall>();
        ball.init();
        ball.position(thrower.transform.position.x, thrower.transform.position.y);
        lastThrownBall = ball;
        puzzle.ballsLeft--;
        movesLeftText.text = puzzle.ballsLeft.ToString();
    }

    /// <summary>
    /// Gives the last pops a second to show, then pauses the game and shows the end screen with the
    /// recorded clip. A win saves the stars and opens the next level.
    /// </summary>
    IEnumerator endLevel()
    {
        endingLevel = true;
        if (!failed)
        {
            int stars = 3;
            if (puzzle.threeStars != -1 && puzzle.ballsLeft < puzzle.threeStars)
            {
                stars = (puzzle.twoStars != -1 && puzzle.ballsLeft >= puzzle.twoStars) ? 2 : 1;
            }
            PlayerProfile.setLevelStars(currentLevel, stars);
            if (currentLevel + 1 > PlayerProfile.maxReachedLevel)
            {
                PlayerProfile.setMaxReachedLevel(currentLevel + 1);
            }
        }
        yield return new WaitForSeconds(1f);
        endingLevel = false;
        if (preview)
        {
            yield break;
        }
        gamePaused = true;
        recorder.Pause();
        endScreen.SetActive(true);
        gifPlayback.transform.localPosition = gifPlaybackPos;
        // The preview's Start, which finds the recorder, runs before its first frame.
        yield return null;
        gifPlayback.UpdatePlayback();
    }

    /// <summary>
    /// Reads Resources/Levels/level&lt;n&gt; (the TestLevels copy when testLevel is set) into the
    /// puzzle. A level with no file leaves the board empty.
    /// </summary>
    public void loadPuzzleXMLFromAssets(int level, bool testLevel)
    {
        TextAsset levelAsset = Resources.Load<TextAsset>("Levels/" + (testLevel ? "TestLevels/" : string.Empty) + "level" + level);
        XmlDocument xmldoc = null;
        if (levelAsset != null)
        {
            xmldoc = new XmlDocument { XmlResolver = null };
            xmldoc.LoadXml(levelAsset.text);
        }
        puzzle.createPuzzleWithXML(xmldoc);
    }

    public void resetBalls()
    {
        exitBalls.Clear();
        lastThrownBall = null;
    }

    public void init()
    {
        gameOver = false;
        failed = false;
        gamePaused = false;
        consecutiveMisses = 0;
        gameCam.orthographicSize = gameCamSize;
        gameCam.transform.position = gameCamPos;
        movesLeftText.text = puzzle.ballsLeft.ToString();
        thrower.init();
    }

    /// <summary>
    /// 1 goes on to the next level after a win (never past the last playable one); anything else
    /// plays the level again.
    /// </summary>
    public void EndGameExit(int next)
    {
        closeEndScreen();
        if (next == 1 && !failed && currentLevel < GameConsts.MAX_LEVEL - 1)
        {
            currentLevel++;
        }
        puzzle.tweenOutBalls();
        puzzle.clearTheMap();
        resetBalls();
        loadPuzzleXMLFromAssets(currentLevel, false);
        init();
        lastRecordedLevel = currentLevel;
        recorder.Record();
    }

    public void quitGame()
    {
        closeEndScreen();
        cameraInPos = false;
        preview = true;
        recorder.Pause();
    }

    void closeEndScreen()
    {
        endScreen.SetActive(false);
        gifPlayback.stopPlayback();
        gamePaused = false;
    }

    public void saveGif()
    {
        StartCoroutine(homeScreen.showBottomWarning(LocalizationManager.getLocalText(LocalSlugs.CREATING_GIF_FILE, string.Empty), 3f));
        recorder.OnFileSaved = (id, path) => homeScreen.shareGif(path);
        recorder.Save();
    }

    public void playBoomSound(int color)
    {
        boomSrc.Play();
    }

    public void updateLocalTexts()
    {
        ballsLeftText.text = LocalizationManager.getLocalText(LocalSlugs.BALLS_LEFT, string.Empty);
    }
}
