/*
 * Drives the home menu: it lays out every widget as fractions of the screen size, lets the player
 * step through levels while a preview of the chosen puzzle loads, and runs the zoom transitions
 * into the game and into settings. Transitions are polled each frame from the shared
 * GameController flags (preview, gameOver) and finished by iTween completion callbacks, which flip
 * local flags such as homeTransition, gameSceneShowedUp and settingsShowedUp. A blank home screen
 * captured at start is reused as the sprite that zooms in and out. Sharing builds a level card
 * from a capture of the central circle, a template image and digit sprites, saves it as a PNG and
 * hands it to an Android send intent.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Mew.Localization;

public class HomeScreen : MonoBehaviour
{
	[SerializeField]
	public Text levelName;

	[SerializeField]
	public GameObject titleImage;

	[SerializeField]
	public GameObject levelIncreaseButton;

	[SerializeField]
	public GameObject levelDecreaseButton;

	[SerializeField]
	public GameObject menuHole;

	[SerializeField]
	public Image levelClicker;

	[SerializeField]
	public GameObject settingsHole;

	[SerializeField]
	public GameObject settingsButton;

	[SerializeField]
	public GameObject leaderboardButton;

	[SerializeField]
	public GameObject rateButton;

	[SerializeField]
	public GameObject shareButton;

	[SerializeField]
	public GameObject playIcon;

	[SerializeField]
	public GameObject settingsIcon;

	[SerializeField]
	public GameObject rateIcon;

	[SerializeField]
	public GameObject leaderboardIcon;

	[SerializeField]
	public GameObject levelIncreaseIcon;

	[SerializeField]
	public GameObject levelDecreaseIcon;

	[SerializeField]
	public GameObject starsPanel;

	[SerializeField]
	public Image star1;

	[SerializeField]
	public Image star2;

	[SerializeField]
	public Image star3;

	[SerializeField]
	public GameObject sharePanel;

	[SerializeField]
	public Image thumbnail;

	[SerializeField]
	public Text sharePanelText;

	[SerializeField]
	public Text shareText;

	[SerializeField]
	public GameObject homeButton;

	[SerializeField]
	public GameObject midCircle;

	[SerializeField]
	public Button playButton;

	[SerializeField]
	public Canvas homeCanvas;

	[SerializeField]
	public GameObject homeScreenshot;

	[SerializeField]
	public GameObject settingsScene;

	public SettingsScreen settingsController;

	public Camera homeCamera;

	public Text moreToCome;

	public Texture2D snapper;

	public Texture2D baseTexture;

	public string snapshotLevel;

	/// <summary>
	/// Set by showBottomWarning from the moment the panel is shown until its duration has elapsed.
	/// </summary>
	public bool bottomWarningUp;

	/// <summary>
	/// Cleared by every level step and set again only when changeLevelVisual has reloaded the
	/// puzzle. startGame refuses to run while it is false, so a level cannot be launched before its
	/// preview has loaded.
	/// </summary>
	public bool gameStartable;

	/// <summary>
	/// startGame will not launch this level, and reaching it shows the moreToCome label.
	/// </summary>
	private int maxLevel = GameConsts.MAX_LEVEL;

	/// <summary>
	/// Seconds since the last level step. checkTransitions reloads the puzzle once this passes 0.3,
	/// and each new step resets it to zero.
	/// </summary>
	private float levelChangeDelayCounter;

	private bool changingLevelVisual;

	private bool playedAGame;

	/// <summary>
	/// True while the home view is at rest. startGame clears it, which also blocks a second start,
	/// and zoomOutGameComplete restores it.
	/// </summary>
	private bool cameraInPos = true;

	private bool settingsShowedUp;

	private bool settingsTransition;

	private bool gameSceneShowedUp;

	private bool homeTransition;

	private float settingsHoleDefaultScale = 3.6f;

	/// <summary>
	/// Zero means the value has not been computed yet. PlaceScreenShot fills it once from the
	/// screenshot sprite's width and then reuses it for every later transition.
	/// </summary>
	private float screenshotDefaultScale;

	/// <summary>
	/// Filled by TakeEmptyScreenShot. It stays null until that coroutine finishes.
	/// </summary>
	private Sprite emptyHomeScreen;

	public RenderTexture newRT;

	private Rect photoRect;

	private bool increasingLevel;

	private bool decreasingLevel;

	/// <summary>
	/// Frames counted since a level button was held down. Update compares it against
	/// maxIncreaseMode.
	/// </summary>
	private int increaseTime;

	/// <summary>
	/// Current repeat period in frames for a held level button. It starts at 24, shrinks by one
	/// after each repeat and never goes below 4.
	/// </summary>
	private int maxIncreaseMode = 24;

	private bool thumbnailInited;

	private Sprite newSprite;

	public Image thumbMasker;

	public Image thumbnailOutliner;

	public GameObject shareTemplate;

	public SpriteRenderer shareHole;

	public SpriteRenderer[] numberSprites;

	private void Start()
	{
		// All positions are screen pixels and all sizes are fractions of Screen.width or
		// Screen.height, so the layout scales with the device. On a 1080 x 1920 screen, for
		// example, the share panel sits at the bottom centre and is 1080 x 75.6.
		sharePanel.transform.position = new Vector2(Screen.width * 0.5f, Screen.height * 0f);
		sharePanel.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.width * 0.07f);
		float aspectRatio = (float)Screen.height / Screen.width;
		// Width is the 12% square scaled by the aspect ratio. On 1080 x 1920: 1080 * 0.12 = 129.6,
		// times 1.778 gives 230.4, which rounds to 230, while the height stays 129.6.
		int thumbnailWidth = Mathf.RoundToInt(Screen.width * 0.12f * aspectRatio);
		thumbnail.transform.localPosition = new Vector2(0f, 11f);
		thumbnail.GetComponent<RectTransform>().sizeDelta = new Vector2(thumbnailWidth, Screen.width * 0.12f);
		thumbMasker.transform.position = new Vector2(Screen.width * 0.07f, Screen.height * 0.04f);
		thumbMasker.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.12f, Screen.width * 0.12f);
		thumbnailOutliner.transform.position = new Vector2(Screen.width * 0.07f, Screen.height * 0.04f);
		thumbnailOutliner.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.13f, Screen.width * 0.13f);
		sharePanelText.transform.position = new Vector2(Screen.width * 0.5f, Screen.height * 0f);
		sharePanelText.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.93f, Screen.height * 0.1f);
		sharePanelText.fontSize = FontScaler.GetScaledFontSize(12);
		titleImage.transform.position = new Vector2(Screen.width * 0.5f, Screen.height * 0.85f);
		titleImage.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.9f, Screen.width * 0.154f);
		levelIncreaseButton.transform.position = new Vector2(Screen.width * 0.87f, Screen.height * 0.52f);
		levelIncreaseButton.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.17f, Screen.width * 0.17f);
		levelDecreaseButton.transform.position = new Vector2(Screen.width * 0.13f, Screen.height * 0.52f);
		levelDecreaseButton.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.17f, Screen.width * 0.17f);
		levelIncreaseIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.17f, Screen.width * 0.17f);
		levelDecreaseIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.17f, Screen.width * 0.17f);
		midCircle.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.516f, Screen.width * 0.516f);
		// The hole is three screen widths across, so on a 1080-wide screen it is 3240. The star
		// and level label offsets below are derived from this size.
		menuHole.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 3, Screen.width * 3);
		shareButton.transform.position = new Vector2(Screen.width * 0.5f, Screen.height * 0.35f);
		shareButton.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.3f, Screen.width * 0.18f);
		shareText.transform.position = new Vector2(shareButton.transform.position.x, Screen.height * 0.39f);
		shareText.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.08f, Screen.height * 0.03f);
		settingsButton.transform.position = new Vector2(Screen.width * 0.8f, Screen.height * 0.1f);
		settingsButton.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.18f, Screen.width * 0.18f);
		rateButton.transform.position = new Vector2(Screen.width * 0.5f, Screen.height * 0.1f);
		rateButton.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.18f, Screen.width * 0.18f);
		leaderboardButton.transform.position = new Vector2(Screen.width * 0.2f, Screen.height * 0.1f);
		leaderboardButton.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.18f, Screen.width * 0.18f);
		leaderboardIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.15f, Screen.width * 0.15f);
		settingsIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.15f, Screen.width * 0.15f);
		rateIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.15f, Screen.width * 0.15f);
		playIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.15f, Screen.width * 0.15f);
		midCircle.transform.position = new Vector2(Screen.width * 0.5f, Screen.height * 0.522f);
		levelClicker.transform.localPosition = new Vector2(0f, 0f);
		levelClicker.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.44f, Screen.width * 0.44f);
		menuHole.transform.position = new Vector2(Screen.width * 0.5f, Screen.height * 0.522f);
		// Each star is 2% of the hole height: 3240 * 0.02 = 64.8. Star 1 and star 3 sit 81 px left
		// and right of centre (2.5% of 3240) and slightly lower than the middle star.
		star1.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(menuHole.GetComponent<RectTransform>().sizeDelta.y * 0.02f, menuHole.GetComponent<RectTransform>().sizeDelta.y * 0.02f);
		star2.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(menuHole.GetComponent<RectTransform>().sizeDelta.y * 0.02f, menuHole.GetComponent<RectTransform>().sizeDelta.y * 0.02f);
		star3.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(menuHole.GetComponent<RectTransform>().sizeDelta.y * 0.02f, menuHole.GetComponent<RectTransform>().sizeDelta.y * 0.02f);
		star1.GetComponent<RectTransform>().anchoredPosition = new Vector2(-menuHole.GetComponent<RectTransform>().sizeDelta.x * 0.025f, menuHole.GetComponent<RectTransform>().sizeDelta.y * 0.097f);
		star2.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, menuHole.GetComponent<RectTransform>().sizeDelta.y * 0.101f);
		star3.GetComponent<RectTransform>().anchoredPosition = new Vector2(menuHole.GetComponent<RectTransform>().sizeDelta.x * 0.025f, menuHole.GetComponent<RectTransform>().sizeDelta.y * 0.097f);
		levelName.fontSize = FontScaler.GetScaledFontSize(20);
		levelName.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, menuHole.GetComponent<RectTransform>().sizeDelta.y * 0.125f);
		levelName.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.45f, Screen.height * 0.15f);
		playButton.transform.position = new Vector2(Screen.width * 0.5f, Screen.height * 0.25f);
		// The play button keeps a 0.34 height ratio. On a 1080-wide screen it is 604.8 x about
		// 205.6.
		float playButtonWidth = Screen.width * 0.56f;
		float playButtonHeight = playButtonWidth * 0.34f;
		playButton.GetComponent<RectTransform>().sizeDelta = new Vector2(playButtonWidth, playButtonHeight);
		// Deactivating the object does not stop this method, so the remaining layout lines still
		// run. Editor mode does skip the empty screenshot below.
		if (GameConsts.editorMode)
		{
			gameObject.SetActive(false);
		}
		homeCanvas.transform.position = new Vector2(0f, 0f);
		homeScreenshot.transform.position = new Vector2(0f, 0f);
		// The blank home capture is taken only once, while emptyHomeScreen is still null.
		// photoRect must cover the full screen before the coroutine reads pixels with it.
		if (emptyHomeScreen == null && !GameConsts.editorMode)
		{
			photoRect = new Rect(0f, 0f, Screen.width, Screen.height);
			StartCoroutine(TakeEmptyScreenShot(Screen.width, Screen.height));
		}
		// settingsScene must carry a SettingsScreen component. The settings transitions call into
		// it without a null check.
		settingsController = settingsScene.GetComponent<SettingsScreen>();
		updateLocalTexts();
	}

	private void Update()
	{
		checkInput();
		checkTransitions();
		// Holding a button repeats the step with growing speed. After the immediate first step,
		// repeats fire at frame 24, then at 46 (the next multiple of 23), 66 (22), 84 (21), and so
		// on, until the period settles at 4 frames.
		if (increasingLevel)
		{
			increaseTime++;
			if (increaseTime % maxIncreaseMode == 0)
			{
				// Like a single tap, held increases bypass the max-reached limit only while debug
				// mode is on.
				increaseLevel(PlayerProfile.debugMode);
				maxIncreaseMode--;
				if (maxIncreaseMode < 4)
				{
					maxIncreaseMode = 4;
				}
			}
		}
		else if (decreasingLevel)
		{
			increaseTime++;
			if (increaseTime % maxIncreaseMode == 0)
			{
				decreaseLevel();
				maxIncreaseMode--;
				if (maxIncreaseMode < 4)
				{
					maxIncreaseMode = 4;
				}
			}
		}
	}

	private void checkInput()
	{
		// Taps are examined only while settings are fully open and no tween is running. This
		// prevents the exit from starting halfway through the entry.
		if (!settingsShowedUp || settingsTransition)
		{
			return;
		}
		if (Input.GetMouseButtonUp(0) || (Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
		{
			Vector2 tapPosition;
			if (Input.touches.Length > 0)
			{
				tapPosition = Input.GetTouch(0).position;
			}
			else
			{
				tapPosition = Input.mousePosition;
			}
			// Only a release in the bottom-right corner, the right 20% of the width and bottom 20%
			// of the height, closes settings.
			if (tapPosition.x > Screen.width * 0.8f && tapPosition.y < Screen.height * 0.2f)
			{
				startSettingsExitTransition();
			}
		}
	}

	public void startGame()
	{
		// Starting is blocked on the last level, while a preview is still loading, or while a
		// transition has the camera away from rest.
		if (GameController.Instance.currentLevel == maxLevel || !gameStartable || !cameraInPos)
		{
			return;
		}
		GameController.Instance.thumbnailTaken = false;
		GameController.Instance.lastRecordedLevel = GameController.Instance.currentLevel;
		sharePanel.SetActive(false);
		GameController.Instance.puzzleObj.transform.localScale = new Vector3(1f, 1f, 1f);
		playedAGame = true;
		// Clearing preview is what starts the zoom into the game: checkTransitions sees it on the
		// next frame and calls PlaceScreenShot with "in".
		GameController.Instance.preview = false;
		cameraInPos = false;
		AdNetworkManager.Instance.killBanner("home");
		AnalyticsManager.Instance.trackLevelStart(GameController.Instance.currentLevel);
		AdNetworkManager.Instance.cacheRewardedVideo();
		GameController.Instance.GetComponent<AudioSource>().Play();
		// The recorder starts at launch and the ad banner is removed. zoomOutGameComplete shows it
		// again on return.
		GameController.Instance.recorder.Record();
	}

	public void changeLevelVisual()
	{
		levelChangeDelayCounter = 0f;
		changingLevelVisual = false;
		levelName.text = LocalizationManager.getLocalText(LocalSlugs.LEVEL, string.Empty) + " " + GameController.Instance.currentLevel;
		int stars = 0;
		// Levels with no entry in levelStars count as zero stars.
		if (PlayerProfile.levelStars.ContainsKey(GameController.Instance.currentLevel))
		{
			stars = PlayerProfile.levelStars[GameController.Instance.currentLevel];
		}
		Debug.Log("levelStars check and stars are: " + stars);
		// Earned stars take the first colour and unearned ones take the second. A count outside 0
		// to 3 leaves the previous colours in place.
		switch (stars)
		{
		case 0:
			star1.color = new Color32(130, 160, 161, 204);
			star2.color = new Color32(130, 160, 161, 204);
			star3.color = new Color32(130, 160, 161, 204);
			break;
		case 1:
			star1.color = new Color32(243, 166, 80, 204);
			star2.color = new Color32(130, 160, 161, 204);
			star3.color = new Color32(130, 160, 161, 204);
			break;
		case 2:
			star1.color = new Color32(243, 166, 80, 204);
			star2.color = new Color32(243, 166, 80, 204);
			star3.color = new Color32(130, 160, 161, 204);
			break;
		case 3:
			star1.color = new Color32(243, 166, 80, 204);
			star2.color = new Color32(243, 166, 80, 204);
			star3.color = new Color32(243, 166, 80, 204);
			break;
		}
		// The old preview is cleared before the new level's XML is loaded and initialised.
		// gameStartable is set only after that sequence completes.
		GameController.Instance.puzzle.tweenOutBalls();
		GameController.Instance.puzzle.clearTheMap();
		GameController.Instance.resetBalls();
		GameController.Instance.loadPuzzleXMLFromAssets(GameController.Instance.currentLevel, false);
		GameController.Instance.init();
		gameStartable = true;
	}

	public void increaseLevel(bool forced = false)
	{
		// Without forcing, the level can advance only while it is below the highest level reached.
		// With forcing, it can advance up to maxLevel, and the highest level reached is raised to
		// follow it.
		bool belowMaxReached = !forced && GameController.Instance.currentLevel < PlayerProfile.maxReachedLevel;
		if ((!forced && belowMaxReached) || (forced && GameController.Instance.currentLevel < maxLevel))
		{
			gameStartable = false;
			GameController.Instance.currentLevel++;
			levelName.text = LocalizationManager.getLocalText(LocalSlugs.LEVEL, string.Empty) + " " + GameController.Instance.currentLevel;
			// Only the label changes at once. The puzzle reload waits for the 0.3 s delay in
			// checkTransitions, so rapid steps cause a single reload.
			changingLevelVisual = true;
			levelChangeDelayCounter = 0f;
			if (GameController.Instance.currentLevel > PlayerProfile.maxReachedLevel)
			{
				PlayerProfile.setMaxReachedLevel(GameController.Instance.currentLevel);
			}
		}
		// The label is checked even when no step happened, so pressing increase on the last level
		// still shows it.
		if (GameController.Instance.currentLevel == maxLevel)
		{
			moreToCome.gameObject.SetActive(true);
		}
	}

	public void decreaseLevelContinous()
	{
		// The first step happens at once, and Update handles the repeats after that. The counter
		// and period are reset so each press restarts the acceleration.
		decreaseLevel();
		decreasingLevel = true;
		increaseTime = 0;
		maxIncreaseMode = 24;
	}

	public void stopDecreasingLevel()
	{
		decreasingLevel = false;
	}

	public void increaseLevelContinous()
	{
		increaseLevel(PlayerProfile.debugMode);
		increasingLevel = true;
		increaseTime = 0;
		maxIncreaseMode = 24;
	}

	public void stopIncreasingLevel()
	{
		increasingLevel = false;
	}

	public void decreaseLevel()
	{
		// Level 1 is the floor. Decreasing is not limited by the highest level reached.
		if (GameController.Instance.currentLevel > 1)
		{
			gameStartable = false;
			GameController.Instance.currentLevel--;
			levelName.text = LocalizationManager.getLocalText(LocalSlugs.LEVEL, string.Empty) + " " + GameController.Instance.currentLevel;
			changingLevelVisual = true;
			levelChangeDelayCounter = 0f;
		}
		// The label is hidden only when the level lands exactly one below the last.
		if (GameController.Instance.currentLevel == maxLevel - 1)
		{
			moreToCome.gameObject.SetActive(false);
		}
	}

	private void checkTransitions()
	{
		// When not in preview mode, the game has been requested. The zoom-in starts once, guarded
		// by homeTransition, and only while the game scene is not yet shown.
		if (!GameController.Instance.preview)
		{
			if (!homeTransition && !gameSceneShowedUp)
			{
				cameraInPos = false;
				homeTransition = true;
				PlaceScreenShot(Screen.width, Screen.height, "in");
			}
		}
		else
		{
			// When preview is back on while the camera is away, the player has left the game. The
			// exit zoom is requested once, and a pending gameOver flag is consumed so the home
			// screen refreshes for the current level.
			if (!cameraInPos)
			{
				if (!homeTransition)
				{
					homeTransition = true;
					startGameExitTransition();
				}
				if (GameController.Instance.gameOver)
				{
					GameController.Instance.gameOver = false;
					changeLevelVisual();
					levelName.text = LocalizationManager.getLocalText(LocalSlugs.LEVEL, string.Empty) + " " + GameController.Instance.currentLevel;
				}
			}
			// The counter runs only while a level change is pending. changeLevelVisual resets both
			// it and the pending flag, so the reload fires once, 0.3 s after the last step.
			if (changingLevelVisual)
			{
				levelChangeDelayCounter += Time.deltaTime;
			}
			if (levelChangeDelayCounter > 0.3f)
			{
				changeLevelVisual();
			}
		}
	}

	public void openLeaderboard()
	{
		PlayServicesManager.Instance.showLeaderboard();
		AnalyticsManager.Instance.trackLeaderboardChecked();
	}

	public void startSettingsTransition()
	{
		// The settings hole and the settings screen tween in alongside the screenshot zoom-out.
		// The home button is moved to its local origin over 0.5 s.
		settingsHole.SetActive(true);
		PlaceScreenShot(Screen.width, Screen.height, "out");
		settingsController.startTween();
		iTween.MoveTo(homeButton, iTween.Hash("x", 0, "y", 0, "islocal", true, "time", 0.5));
	}

	private void PlaceScreenShot(int resWidth, int resHeight, string type)
	{
		// 1.83 is the resting scale used for the home view. The settings exit and game exit tweens
		// also return to screenshotDefaultScale * 1.83.
		float restingScale = 1.83f;
		homeScreenshot.GetComponent<SpriteRenderer>().sprite = emptyHomeScreen;
		if (type == "in")
		{
			GameController.Instance.puzzleObj.SetActive(true);
		}
		// The default scale maps the sprite's world width onto GAME_SCREEN_WIDTH. It is computed
		// once, after the empty screenshot sprite has been assigned.
		if (screenshotDefaultScale == 0f)
		{
			screenshotDefaultScale = GameConsts.GAME_SCREEN_WIDTH / homeScreenshot.GetComponent<SpriteRenderer>().bounds.size.x;
		}
		homeScreenshot.transform.localScale = new Vector2(screenshotDefaultScale * restingScale, screenshotDefaultScale * restingScale);
		homeScreenshot.transform.position = new Vector2(0f, -0.8f);
		// Showing settings shrinks the home view to 30% and moves it toward the lower-right. The
		// callback names passed to iTween are looked up on this object by name, so renaming
		// zoomOutComplete or zoomInGameComplete breaks the transition.
		if (type == "out")
		{
			settingsScene.SetActive(true);
			settingsTransition = true;
			settingsShowedUp = false;
			deactivateStuffForTransition();
			Vector2 target = new Vector2(GameConsts.GAME_SCREEN_WIDTH * 0.5f * 0.7f * restingScale, -GameConsts.GAME_SCREEN_HEIGHT * 0.5f * 0.8f * restingScale);
			iTween.MoveTo(homeScreenshot, iTween.Hash("x", target.x, "y", target.y, "islocal", true, "onComplete", "zoomOutComplete", "delay", 0, "time", 0.6, "oncompletetarget", gameObject));
			iTween.ScaleTo(homeScreenshot, new Vector3(0.3f * restingScale, 0.3f * restingScale, 1f), 0.6f);
			iTween.ScaleTo(settingsHole, new Vector3(3.6f, 3.6f, 1f), 0.6f);
			// The puzzle is parented to the screenshot so it shrinks and moves with it.
			// zoomInComplete later restores its parent and its unit scale.
			GameController.Instance.puzzleObj.transform.parent = homeScreenshot.transform;
			GameController.Instance.puzzleObj.transform.localScale = new Vector3(0.55f / screenshotDefaultScale, 0.55f / screenshotDefaultScale, 1f);
		}
		else if (type == "in")
		{
			deactivateStuffForTransition();
			// Entering the game zooms the screenshot to 15 times its default scale over 0.5 s,
			// accelerating as it goes. zoomInGameComplete then hides it and shows the real game
			// objects.
			iTween.ScaleTo(homeScreenshot, iTween.Hash("x", screenshotDefaultScale * 15f, "y", screenshotDefaultScale * 15f, "time", 0.5, "easetype", "easeInQuad", "onComplete", "zoomInGameComplete", "oncompletetarget", gameObject));
		}
	}

	public void startSettingsExitTransition()
	{
		// Ignored unless settings are fully shown, so repeated taps or a call during the entry
		// tween do nothing.
		if (settingsShowedUp)
		{
			settingsTransition = true;
			settingsShowedUp = false;
			// The screenshot returns to the same position and scale that PlaceScreenShot gives at
			// rest. zoomInComplete restores the home widgets and reloads the preview.
			iTween.MoveTo(homeScreenshot, iTween.Hash("x", 0, "y", -0.8f, "islocal", true, "onComplete", "zoomInComplete", "delay", 0, "time", 0.5f, "oncompletetarget", gameObject));
			iTween.ScaleTo(homeScreenshot, new Vector3(screenshotDefaultScale * 1.83f, screenshotDefaultScale * 1.83f, 1f), 0.5f);
			iTween.MoveTo(homeButton, iTween.Hash("x", 0, "y", -30f, "islocal", true, "time", 0.5));
			iTween.ScaleTo(settingsHole, new Vector3(10f, 10f), 1f);
			settingsController.startOutTween();
		}
	}

	public void startGameExitTransition()
	{
		// This acts only if the zoom-in to the game has finished. Otherwise homeTransition stays
		// set by checkTransitions and no exit runs.
		if (gameSceneShowedUp)
		{
			homeScreenshot.SetActive(true);
			settingsHole.SetActive(false);
			GameController.Instance.nextBallObject.SetActive(false);
			homeTransition = true;
			iTween.ScaleTo(homeScreenshot, iTween.Hash("x", screenshotDefaultScale * 1.83f, "y", screenshotDefaultScale * 1.83f, "time", 0.5, "onComplete", "zoomOutGameComplete", "oncompletetarget", gameObject));
			GameController.Instance.puzzleObj.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
		}
	}

	/// <summary>
	/// Marks settings as open, which lets checkInput accept the closing tap.
	/// </summary>
	public void zoomOutComplete()
	{
		settingsTransition = false;
		settingsShowedUp = true;
	}

	public void zoomInComplete()
	{
		activateStuffForTransition();
		settingsTransition = false;
		settingsScene.SetActive(false);
		// This undoes the reparenting done in PlaceScreenShot "out" and puts the puzzle back under
		// GameController at unit scale.
		GameController.Instance.puzzleObj.transform.parent = GameController.Instance.transform;
		GameController.Instance.puzzleObj.transform.localScale = new Vector3(1f, 1f, 1f);
		changeLevelVisual();
	}

	/// <summary>
	/// Ends the zoom-in: the real game background, next-ball object and puzzle take over from the
	/// screenshot. The camera flag on GameController is set here, not the local one.
	/// </summary>
	public void zoomInGameComplete()
	{
		homeTransition = false;
		gameSceneShowedUp = true;
		GameController.Instance.bg.SetActive(true);
		GameController.Instance.nextBallObject.SetActive(true);
		GameController.Instance.puzzleObj.SetActive(true);
		homeScreenshot.SetActive(false);
		GameController.Instance.cameraInPos = true;
		AdNetworkManager.Instance.cacheInterstitial();
	}

	/// <summary>
	/// Ends the return from a game. The home view is restored, the preview is reloaded, and the
	/// interstitial and banner are requested.
	/// </summary>
	public void zoomOutGameComplete()
	{
		homeTransition = false;
		gameSceneShowedUp = false;
		activateStuffForTransition();
		cameraInPos = true;
		changeLevelVisual();
		AdNetworkManager.Instance.cacheRewardedVideo();
		AdNetworkManager.Instance.showInterstitial("gameExit");
		AdNetworkManager.Instance.cacheAndShowBanner("home");
	}

	public void shareClicked()
	{
		// The button dips over one second. Its completion callback shareButtonOut starts the
		// capture, while a "preparing" notice stays up for five seconds.
		iTween.MoveTo(shareButton, iTween.Hash("y", Screen.height * 0.3f, "time", 1, "easetype", "easeInOutBack", "onComplete", "shareButtonOut", "oncompletetarget", gameObject));
		AnalyticsManager.Instance.trackShareGame();
		StartCoroutine(showBottomWarning(LocalizationManager.getLocalText(LocalSlugs.PREPARING, string.Empty), 5f));
	}

	private void shareButtonOut()
	{
		StartCoroutine(snapItDown());
	}

	private IEnumerator snapItDown()
	{
		// The capture is a square sized from the circle's width. It is centred on the circle's
		// screen position and taken after the frame has finished rendering.
		int width = Mathf.RoundToInt(midCircle.GetComponent<RectTransform>().sizeDelta.x);
		int height = Mathf.RoundToInt(midCircle.GetComponent<RectTransform>().sizeDelta.y);
		snapper = new Texture2D(width, width, TextureFormat.ARGB32, false);
		yield return new WaitForEndOfFrame();
		snapper.ReadPixels(new Rect(midCircle.transform.position.x - width / 2, midCircle.transform.position.y - height / 2, width, width), 0, 0);
		snapper.Apply();
		snapper.filterMode = FilterMode.Trilinear;
		snapper.anisoLevel = 16;
		// TextureScale.Bilinear is given a 386 x 386 target before the capture is placed on the
		// card.
		TextureScale.Bilinear(snapper, 386, 386);
		yield return new WaitForEndOfFrame();
		// The template sprite's texture must be exactly 1200 x 618 and readable, because its full
		// pixel array is copied into a canvas of that size.
		baseTexture = new Texture2D(1200, 618, TextureFormat.ARGB32, false);
		baseTexture.SetPixels(0, 0, 1200, 618, shareTemplate.GetComponent<SpriteRenderer>().sprite.texture.GetPixels());
		// compositeAlphaImage destroys the texture it is given and returns a new one, which is why
		// each call reassigns baseTexture.
		baseTexture = compositeAlphaImage(baseTexture, snapper, 689, 30);
		Destroy(snapper);
		string levelString = GameController.Instance.currentLevel.ToString();
		snapshotLevel = levelString;
		// Digits are drawn 65 px apart starting at x 455, and numberSprites is indexed by digit
		// value. For level 47, digit 4 is drawn at 455 and digit 7 at 520. Levels of four or more
		// digits get no number.
		if (levelString.Length == 1)
		{
			baseTexture = compositeAlphaImage(baseTexture, numberSprites[int.Parse(levelString)].sprite.texture, 455, 186);
		}
		else if (levelString.Length == 2)
		{
			baseTexture = compositeAlphaImage(baseTexture, numberSprites[int.Parse(levelString[0].ToString())].sprite.texture, 455, 186);
			baseTexture = compositeAlphaImage(baseTexture, numberSprites[int.Parse(levelString[1].ToString())].sprite.texture, 520, 186);
		}
		else if (levelString.Length == 3)
		{
			baseTexture = compositeAlphaImage(baseTexture, numberSprites[int.Parse(levelString[0].ToString())].sprite.texture, 455, 186);
			baseTexture = compositeAlphaImage(baseTexture, numberSprites[int.Parse(levelString[1].ToString())].sprite.texture, 520, 186);
			baseTexture = compositeAlphaImage(baseTexture, numberSprites[int.Parse(levelString[2].ToString())].sprite.texture, 585, 186);
		}
		baseTexture.Apply();
		baseTexture.filterMode = FilterMode.Trilinear;
		baseTexture.anisoLevel = 16;
		yield return new WaitForEndOfFrame();
		StartCoroutine(shareLevelImage());
	}

	public void shareButtonHide()
	{
	}

	public void shareGif(string _path)
	{
		// Reuses the share coroutine with a ready-made file, so no PNG is written.
		StartCoroutine(shareLevelImage(_path));
	}

	private IEnumerator shareLevelImage(string _path = "")
	{
		sharePanelText.text = LocalizationManager.getLocalText(LocalSlugs.WAIT_FOR_IT, string.Empty);
		string levelString = snapshotLevel;
		bool gif = false;
		Debug.Log("paaatH: " + _path);
		string path = _path;
		// An empty path means the composed card is shared. It is encoded, freed, and written into
		// persistentDataPath under a name that includes the level, followed by a two-second wait.
		if (path == string.Empty)
		{
			byte[] bytes = baseTexture.EncodeToPNG();
			Destroy(baseTexture);
			path = System.IO.Path.Combine(Application.persistentDataPath, "colorMill" + levelString + ".png");
			System.IO.File.WriteAllBytes(path, bytes);
			yield return new WaitForSeconds(2f);
		}
		else
		{
			gif = true;
		}
		// The Android send intent is built through the Java bridge. It carries a file URI to the
		// image, a subject, a title and a text line with the current level, and it is shown
		// through a chooser started from Unity's current activity.
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + path);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		string subject = "Color Mill Level Cleared";
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), "Color Mill");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "Reached Level " + GameController.Instance.currentLevel + " #colorMill");
		if (!gif)
		{
			intentObject.Call<AndroidJavaObject>("setType", "image/png");
		}
		else
		{
			intentObject.Call<AndroidJavaObject>("setType", "image/gif");
		}
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
		currentActivity.Call("startActivity", jChooser);
		// The share button returns and the share is reported only for the PNG path.
		if (!gif)
		{
			iTween.MoveTo(shareButton, iTween.Hash("y", Screen.height * 0.35f, "time", 1, "easetype", "bounce"));
			AnalyticsManager.Instance.trackShareGameDone();
		}
	}

	/// <summary>
	/// Blends the overlay onto the base using "over" alpha and writes fully opaque pixels. It reads
	/// from the original base and writes to a new copy, which the caller must Apply; the original
	/// is destroyed. The overlay must lie entirely inside the base at (cx, cy).
	/// </summary>
	private Texture2D compositeAlphaImage(Texture2D baseImage, Texture2D compositeImage, int cx, int cy)
	{
		Texture2D result = Instantiate(baseImage);
		for (int i = 0; i < compositeImage.height; i++)
		{
			for (int j = 0; j < compositeImage.width; j++)
			{
				Color overlayPixel = compositeImage.GetPixel(j, i);
				Color basePixel = baseImage.GetPixel(cx + j, cy + i);
				float alpha = overlayPixel.a;
				// Each channel uses the "over" blend. With alpha 0.25, a base red of 1.0 and an
				// overlay red of 0.2, the result is 0.75 * 1.0 + 0.25 * 0.2 = 0.8.
				float r = (1f - alpha) * basePixel.r + alpha * overlayPixel.r;
				float g = (1f - alpha) * basePixel.g + alpha * overlayPixel.g;
				float b = (1f - alpha) * basePixel.b + alpha * overlayPixel.b;
				result.SetPixel(cx + j, cy + i, new Color(r, g, b, 1f));
			}
		}
		Destroy(baseImage);
		return result;
	}

	public void shareDialog()
	{
	}

	private void deactivateStuffForTransition()
	{
		// Hides the home widgets while the screenshot stands in for them. The puzzle is left
		// active so it can be seen during the settings zoom.
		homeScreenshot.SetActive(true);
		GameController.Instance.nextBallObject.SetActive(false);
		GameController.Instance.bg.SetActive(false);
		menuHole.SetActive(false);
		titleImage.SetActive(false);
		levelIncreaseButton.SetActive(false);
		levelDecreaseButton.SetActive(false);
		levelName.enabled = false;
		star1.gameObject.SetActive(false);
		star2.gameObject.SetActive(false);
		star3.gameObject.SetActive(false);
		playButton.gameObject.SetActive(false);
		midCircle.SetActive(false);
		settingsButton.SetActive(false);
		leaderboardButton.SetActive(false);
		rateButton.SetActive(false);
	}

	private void activateStuffForTransition()
	{
		// Reverses deactivateStuffForTransition, also re-enabling the puzzle and hiding the
		// screenshot.
		GameController.Instance.bg.SetActive(true);
		GameController.Instance.puzzleObj.SetActive(true);
		menuHole.SetActive(true);
		star1.gameObject.SetActive(true);
		star2.gameObject.SetActive(true);
		star3.gameObject.SetActive(true);
		titleImage.SetActive(true);
		levelIncreaseButton.SetActive(true);
		levelDecreaseButton.SetActive(true);
		levelName.enabled = true;
		playButton.enabled = true;
		midCircle.SetActive(true);
		playButton.gameObject.SetActive(true);
		settingsButton.SetActive(true);
		leaderboardButton.SetActive(true);
		rateButton.SetActive(true);
		homeScreenshot.SetActive(false);
	}

	private IEnumerator TakeEmptyScreenShot(int resWidth, int resHeight)
	{
		// The level label and stars are hidden, and the puzzle is shifted 1000 units sideways, so
		// the capture shows an empty home screen.
		levelName.enabled = false;
		star1.gameObject.SetActive(false);
		star2.gameObject.SetActive(false);
		star3.gameObject.SetActive(false);
		GameController.Instance.puzzleObj.transform.Translate(1000f, 0f, 0f);
		Camera cam = homeCamera;
		Texture2D image = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
		RenderTexture currentRT = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.Default);
		cam.targetTexture = currentRT;
		RenderTexture.active = currentRT;
		cam.Render();
		// Pixels are read at the end of the frame, after homeCamera has rendered into its own
		// render texture.
		yield return new WaitForEndOfFrame();
		image.ReadPixels(photoRect, 0, 0);
		// The puzzle is put back at the origin. The saved progress is then read and the preview
		// loaded, which needs the highest reached level before the first refresh.
		GameController.Instance.puzzleObj.transform.position = new Vector2(0f, 0f);
		PlayerProfile.readMaxReachedLevel();
		if (GameController.Instance.currentLevel == maxLevel)
		{
			moreToCome.gameObject.SetActive(true);
		}
		changeLevelVisual();
		image.Apply();
		cam.targetTexture = null;
		RenderTexture.active = null;
		// The sprite is pivoted at its centre, which PlaceScreenShot relies on when it moves the
		// screenshot to fixed positions.
		emptyHomeScreen = Sprite.Create(image, new Rect(0f, 0f, resWidth, resHeight), new Vector2(0.5f, 0.5f));
		GameController.Instance.GetComponent<AudioSource>().Play();
		levelName.enabled = true;
		star1.gameObject.SetActive(true);
		star2.gameObject.SetActive(true);
		star3.gameObject.SetActive(true);
	}

	public void rateGame()
	{
		// Opens the store listing through a market URI and records the rate action.
		Application.OpenURL("market://details?id=com.cynevo.kernel.hex");
		AnalyticsManager.Instance.trackRateGame();
	}

	public IEnumerator showBottomWarning(string msg, float duration)
	{
		sharePanelText.text = msg;
		sharePanel.transform.position = new Vector2(Screen.width * 0.5f, Screen.height * 0f);
		// The panel is reset to the bottom centre, then slides in from 70% of the screen height
		// below.
		iTween.MoveFrom(sharePanel, iTween.Hash("y", -Screen.height * 0.7f));
		sharePanel.SetActive(true);
		bottomWarningUp = true;
		yield return new WaitForSeconds(duration);
		// After the duration, the panel glides below the screen over four seconds. The flag drops
		// as soon as that tween starts.
		iTween.MoveTo(sharePanel, iTween.Hash("y", -Screen.height * 0.2f, "time", 4));
		bottomWarningUp = false;
	}

	public void updateLocalTexts()
	{
		// Rebuilds every localised label on the home screen from LocalizationManager. The level
		// label combines the localised word with the current level number.
		levelName.text = LocalizationManager.getLocalText(LocalSlugs.LEVEL, string.Empty) + " " + GameController.Instance.currentLevel;
		shareText.text = LocalizationManager.getLocalText(LocalSlugs.SHARE, string.Empty);
		moreToCome.text = LocalizationManager.getLocalText(LocalSlugs.MORE_TO_COME, string.Empty);
	}
}
