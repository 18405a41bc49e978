/*
 * Holds a square 21 x 21 grid of Grid cells plus the live Ball list, builds a level from XML,
 * spins itself and runs timed coroutines for spawning balls and changing speed and direction.
 * Start builds the grid once. createPuzzleWithXML resets the per-level state, places balls and
 * parses the rules, raising awaiting flags that Update turns into coroutines once a frame
 * countdown runs out. Each coroutine calls a check method that starts it again, so the schedules
 * loop until cancelListeners or clearTheMap stops them. searchForScores flood-fills same-coloured
 * neighbours through searchAround and checkIfInPocket, pops groups of three or more, then
 * checkDepartedBalls drops every ball that reports no way to the kernel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Globalization;
using System.Linq;

public class Puzzle : MonoBehaviour
{
	public float turnSpeed = 0.3f;
	public int turnDirection = 1;
	public List<Grid[]> map;
	public List<Ball> balls;
	private bool inited = false;
	public float startX;
	public float startY;
	public int mapWidth = 21;
	public int mapHeight = 21;

	// puzzle/level properties
	public float speedChangeFrequency = -1;
	public float directionChangeFrequency = -1;
	public float [] speedChangeFrequencies;
	public float speedDifference = 1;
	public float [] speeds;

	public int maxColorsToPop = 4;
	public float popFrequency = -1;
	public int ballsLeft = 1200;
	public int threeStars = -1;
	public int twoStars = -1;

	public float [] rotationSnapList;


	public int speedIndice = 0;
	public int directionChangeIndice = 0;
	public int speedChangeIndice = 0;
	public float [] directionChangeFrequencies;
	public Dictionary<int, int> colorsLeft;
	/// <summary>
	/// Counts frames, not seconds. Update lowers it by one each frame, and rotation and timers stay
	/// idle until it reaches zero or below.
	/// </summary>
	public int puzzlePlayableCounter = 60;

	public GameObject limits;
	public float borderDanger = 0;

	private Vector3 startingRotation;
	private int startingDirection;


	private float directionChangeTime = 0;
	private float speedChangeTime = 0;

	private double directionTimeLast = 0;
	private double speedTimeLast = 0;

	/// <summary>
	/// Set by createPuzzleWithXML when the level defines that schedule. Update clears each flag as
	/// it starts the matching coroutine, so each starts once per level.
	/// </summary>
	public bool awaitingSpeedInvoke = false;
	public bool awaitingDirectionInvoke = false;
	public bool awaitingBallInvoke = false;

	public bool puzzleCreated = false;
	private int snapIndice = 0;
	public Rigidbody2D puzzleBody;

	// Use this for initialization
	void Start ()
	{

		// Guards against rebuilding the grid, which would drop every Grid already referenced by
		// balls.
		if (inited)
			return;

		transform.position = new Vector3 (0f, 1f, -5);
		puzzleBody = GetComponent<Rigidbody2D> ();

		mapHeight = 21;
		mapWidth = 21;

		// With 21 cells, the integer halves are 10, so startX = -10W - 10(W/2) = -15W and startY =
		// 10H, where W and H are the ball step width and height. The extra half-step term offsets
		// rows in a checkerboard pattern.
		startX = (-(mapWidth / 2) * GameConsts.BALL_STEPWIDTH) - mapHeight / 2 * (GameConsts.BALL_STEPWIDTH * 0.5f);//start from top left (checkerboard)
		startY = ((mapHeight / 2) * GameConsts.BALL_STEPHEIGHT);

		map = new List<Grid[]> ();
		balls = new List<Ball> ();
		colorsLeft = new Dictionary<int, int> ();

		for (int row = 0; row < mapHeight; row++) {
			// Each row array is sized by mapHeight but filled up to mapWidth, which the fixed 21 x
			// 21 above keeps equal.
			map.Add (new Grid[mapHeight]);

			for (int col = 0; col < mapWidth; col++) {
				Grid grid = new Grid (row, col, this);
				map [row] [col] = grid;
			}
		}

		// Scale factor that brings the limits sprite's measured world width to 15.360001 units. It
		// is applied to both axes to keep the aspect ratio.
		float puzzleScale = 15.360001f / limits.GetComponent<SpriteRenderer> ().bounds.size.x;
		limits.transform.localScale = new Vector2 (puzzleScale,puzzleScale);

		transform.eulerAngles = new Vector3 (0, 0, 0);
		inited = true;
	}

	void FixedUpdate() {



	}

	/// <summary>
	/// Turns by turnSpeed * smoothDeltaTime * turnDirection degrees per frame. For example, a speed
	/// of 30, a direction of -1 and a step of 0.02 give -0.6 degrees. When play is not active it
	/// zeroes the body's angular velocity instead.
	/// </summary>
	void rotate() {
		if (!GameController.Instance.gameOver && puzzleCreated && puzzlePlayableCounter <= 0)
			transform.Rotate(Vector3.forward * (turnSpeed) * Time.smoothDeltaTime * turnDirection);
		else
			puzzleBody.angularVelocity = 0;

		// While stopped with snap angles, it eases toward the current snap angle once within 5
		// degrees. The factor deltaTime * 20 covers about a third of the remaining gap per frame
		// at 60 fps.
		if (turnSpeed == 0 && rotationSnapList != null && rotationSnapList.Length > 0) {
			if (Mathf.Abs (transform.eulerAngles.z - rotationSnapList [snapIndice]) < 5) {
				Vector3 target = transform.eulerAngles;
				target.z = rotationSnapList [snapIndice];
				transform.eulerAngles = Vector3.Lerp (transform.eulerAngles, target, Time.deltaTime * 20f);
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		rotate ();
		puzzlePlayableCounter--;

		// Rotation above and the countdown still run while paused; only the scheduling below is
		// held back.
		if (GameController.Instance.gamePaused || !puzzleCreated || puzzlePlayableCounter > 0)
			return;

		// Spawning also waits for the camera. The flag is cleared first so only one pop coroutine
		// is started.
		if (awaitingBallInvoke && popFrequency != -1 && GameController.Instance.cameraInPos) {
			awaitingBallInvoke = false;
			StartCoroutine ("listenForPopBall");
		}

		if (awaitingSpeedInvoke) {
			awaitingSpeedInvoke = false;
			if (speedChangeIndice > speedChangeFrequencies.Length)
				speedChangeIndice = 0;
			StartCoroutine ("listenForSpeedChange");
		}

		if (awaitingDirectionInvoke) {
			awaitingDirectionInvoke = false;
			if (directionChangeIndice > directionChangeFrequencies.Length)
				directionChangeIndice = 0;
			StartCoroutine ("listenForDirectionChange");
		}

	}

	public void showLimits() {
		limits.GetComponent<Animator> ().SetTrigger ("Warning");
	}

	/// <summary>
	/// Converts the ball position into the parent's local space, then over 0.2 seconds halves the
	/// camera's orthographic size and moves the camera to that point.
	/// </summary>
	public void zoomInLimits(Ball _ball) {
		Vector2 pointInWorld = transform.parent.InverseTransformPoint (_ball.transform.position);

		iTween.ValueTo(gameObject, iTween.Hash("from",GameController.Instance.gameCam.orthographicSize, "to", GameController.Instance.gameCam.orthographicSize/2,"time",0.2, "onupdate", "zoomGameCam"));
		iTween.MoveTo(GameController.Instance.gameCam.gameObject, iTween.Hash("x",pointInWorld.x,"y",pointInWorld.y,"time",0.2));
	}

	/// <summary>
	/// iTween calls this by name through the "onupdate" key, so renaming it silently stops the
	/// zoom.
	/// </summary>
	public void zoomGameCam(float size) {
		GameController.Instance.gameCam.orthographicSize = size;
	}

	/// <summary>
	/// Forms a loop with listenForDirectionChange: wait, flip, advance, wait again. With
	/// frequencies [3, 5], the puzzle flips after 3 s, then 5 s, then 3 s, and so on, wrapping the
	/// index to 0.
	/// </summary>
	public void checkDirectionChange() {
		directionChangeIndice++;
		if (directionChangeIndice >= directionChangeFrequencies.Length)
			directionChangeIndice = 0;

		directionChangeTime = 0;
		turnDirection = turnDirection * -1;
		StartCoroutine ("listenForDirectionChange");
	}

	/// <summary>
	/// These coroutines are started and stopped by string name, so a rename must match in Update,
	/// the check methods and cancelListeners.
	/// </summary>
	IEnumerator listenForPopBall() {
		yield return new WaitForSeconds(popFrequency);

		popNewBall ();
	}

	IEnumerator listenForSpeedChange() {
		float waitTime = speedChangeFrequencies[speedChangeIndice];
		yield return new WaitForSeconds(waitTime);

		checkSpeedChange ();
	}

	IEnumerator listenForDirectionChange() {
		float waitTime = directionChangeFrequencies[directionChangeIndice];
		yield return new WaitForSeconds(waitTime);

		checkDirectionChange ();
	}

	/// <summary>
	/// The frequency and speed indices wrap separately, so the two lists may differ in length. With
	/// speeds [10, 0, 20] and frequencies [2, 4], the speed is 10 at load, 0 after 2 s, 20 after 4
	/// more and 10 after 2 more.
	/// </summary>
	public void checkSpeedChange() {
		speedChangeIndice++;
		if (speedChangeIndice >= speedChangeFrequencies.Length)
			speedChangeIndice = 0;

		speedIndice++;
		if (speedIndice >= speeds.Length)
			speedIndice = 0;

		turnSpeed = speeds [speedIndice];

		StartCoroutine ("listenForSpeedChange");

		// Stopping advances to the next snap angle, which becomes the easing target while stopped.
		// Resuming first sets the angle exactly to that target. With snaps [90, 180] from index 0,
		// the first stop targets 180.
		if (rotationSnapList.Length > 0) {
			if (turnSpeed == 0) {
				snapIndice++;
			} else {
				Vector3 target = transform.eulerAngles;
				target.z = rotationSnapList [snapIndice];

				transform.eulerAngles = target;
			}
		
			if (snapIndice >= rotationSnapList.Length)
				snapIndice = 0;
		}
	}

	/// <summary>
	/// Clearing the flags as well keeps Update from restarting the stopped coroutines.
	/// </summary>
	public void cancelListeners() {
		StopCoroutine ("listenForPopBall");
		StopCoroutine ("listenForSpeedChange");
		StopCoroutine ("listenForDirectionChange");

		awaitingSpeedInvoke = false;
		awaitingDirectionInvoke = false;
		awaitingBallInvoke = false;
	}

	/// <summary>
	/// The start cell is counted even before any neighbour matches, so two same-coloured neighbours
	/// are enough to pop. Departed balls are checked whether or not anything popped, and the
	/// thrower only gets a new colour after a pop.
	/// </summary>
	public void searchForScores(Color c, int I, int J) {

		Grid firstGrid = map [I] [J];
		List<Grid> pocket = new List<Grid> ();
		pocket.Add (firstGrid);

		searchAround (c, firstGrid.I, firstGrid.J, pocket);

		bool pop = false;
		if (pocket.Count > 2) {
			foreach (Grid grid in pocket) {
				if (grid.ball != null) {
					grid.ball.BOOM(true);
					pop = true;
					balls.Remove(grid.ball);
					map[grid.I][grid.J].clean(false);
				}
			}
		} 

		checkDepartedBalls ();

		if (pop) {
			GameController.Instance.thrower.getNextColor (true);
		}
	}

	/// <summary>
	/// Balls are collected first and removed afterwards, because removing from balls while
	/// enumerating it would throw an InvalidOperationException.
	/// </summary>
	public void checkDepartedBalls() {
		List<Ball> removableBalls = new List<Ball> ();

		foreach (Ball ball in balls) {
			if (!ball.hasAWayToKernel ()) {
				removableBalls.Add (ball);
			}
		}

		foreach (Ball ball in removableBalls) {
			ball.BOOM (true);
			balls.Remove (ball);
			map [ball.I] [ball.J].clean (false);
		}
	}

	/// <summary>
	/// The six offsets are the neighbours of a cell in axial hex coordinates. Only cells holding a
	/// ball of colour c become candidates.
	/// </summary>
	public void searchAround(Color c, int I, int J, List<Grid> pocket) {
		List<Grid> stepList = new List<Grid> ();

		//these are just accesor offsets
		int[,] accesors = {
			{  0, -1 },
			{ -1, 1 },
			{ -1, 0 },
			{ 1, 0 },
			{ 0,  1 },
			{ 1, -1 }
		};
		
		for (int i = 0; i < accesors.GetLength(0); i++) {
			int shiftI = accesors[i, 0];
			int shiftJ = accesors[i, 1];

			if ((J + shiftJ < mapHeight) && (I + shiftI >= 0 && J + shiftJ >= 0 && 
				I + shiftI < mapWidth) && (map[I + shiftI][J + shiftJ].ball != null) && 
				(map[I + shiftI][J + shiftJ].ball.color == c)) {

				stepList.Add (map [I + shiftI] [J + shiftJ]);
			}
		}

		checkIfInPocket (c, stepList, pocket);
	}

	/// <summary>
	/// Filters out candidates already in the pocket, then adds each remaining one and recurses
	/// through searchAround. This grows the pocket until no unvisited same-coloured neighbour is
	/// left.
	/// </summary>
	public void checkIfInPocket(Color c, List<Grid> grids, List<Grid> pocket) {
		List<Grid> newGrids = new List<Grid> ();
		foreach (Grid grid in grids) {
			newGrids.Add (grid);
		}

		foreach (Grid gridToAdd in grids) {
			foreach (Grid gridInPocket in pocket) {
				if (gridToAdd == gridInPocket) {
					newGrids.Remove (gridToAdd);
				}
			}
		}

		foreach (Grid grid in newGrids) {
			pocket.Add (grid);

			searchAround (c, grid.I, grid.J, pocket);
		}
	}

	/// <summary>
	/// Stops the timers before cleaning. Rows are counted from map.Count so any rows added by
	/// resizeMap are cleaned too.
	/// </summary>
	public void clearTheMap() {
		puzzleCreated = false;

		cancelListeners ();

		for (int _i = 0; _i < map.Count; _i++) {
			for (int _j = 0; _j < mapWidth; _j++) {
				map [_i] [_j].clean (true);
			}
		}
	}

	/// <summary>
	/// Random.Range(0, 2) returns 0 or 1, so each axis gets a random sign. The integer Range(8, 20)
	/// gives 8 to 19 units. The list and colour counts are then replaced, so the puzzle stops
	/// tracking these balls.
	/// </summary>
	public void tweenOutBalls() {
		foreach (Ball ball in balls) {
			if (ball.border != null)
				ObjectPool.Instance.killObject (ball.border);
			
			int xDir = 1;
			int yDir = 1;

			if (UnityEngine.Random.Range (0, 2) < 1)
				xDir = -1;
			if (UnityEngine.Random.Range (0, 2) < 1)
				yDir = -1;

			ball.lerpPos = new Vector2 (UnityEngine.Random.Range (8, 20) * xDir, UnityEngine.Random.Range (8, 20) * yDir);

			ball.tweenOut ();
			ball.tweeningOut = true;
		}

		balls = new List<Ball> ();
		colorsLeft = new Dictionary<int, int> ();
	}



	/// <summary>
	/// Appends full rows of mapWidth new cells until index _i exists. For example, with 21 rows and
	/// _i = 22, rows 21 and 22 are added.
	/// </summary>
	public void resizeMap(int _i, int _j, List<Grid[]> map) {
		if (_i >= map.Count) {
			while (_i >= map.Count) {
				map.Add (new Grid[mapWidth]);

				for (int j = 0; j < mapWidth; j++) {
					Grid grid = new Grid (map.Count-1, j, this);
					map [map.Count-1] [j] = grid;
				}
			}
		}
	}

	/// <summary>
	/// Takes a pooled ball, registers it and counts its colour before placing it, so the lists
	/// already include it during placement.
	/// </summary>
	public Ball addBallOn(int _i, int _j, Color c, ThrowBall userPut = null, bool popBall = false) {
		GameObject ballObject = ObjectPool.Instance.useObject("Prefabs/KBall");
		Ball ball = ballObject.GetComponent<Ball> ();
		ball.init (_i, _j, c, this, true);

		balls.Add (ball);

		increaseColorCount (Ball.colorToInt(c), 1);

		ball.placeOnMap (_i, _j, userPut, popBall);

		return ball;
	}
		
	
	/// <summary>
	/// Needs the grid from Start. Exit cells are read before the rows because placing each ball
	/// checks that list.
	/// </summary>
	public void createPuzzleWithXML(XmlDocument xmldoc) {

		if (xmldoc == null)
			return;

		speedChangeTime = 0;
		speedTimeLast = 0f;
		snapIndice = 0;
		directionChangeTime = 0;
		directionTimeLast = 0;

		threeStars = -1;
		twoStars = -1;

		turnDirection = 1;

		speedChangeIndice = 0;
		directionChangeIndice = 0;
		speedIndice = 0;

		transform.localRotation = new Quaternion(0, 0, 0, 0);

		XmlNode mapNode = xmldoc.SelectSingleNode ("/level/map");
		string mapString = mapNode.InnerText;

		// The longer tab runs are removed first; removing "\r\n\t" first would leave a stray tab
		// behind from "\r\n\t\t".
		mapString = mapString.Replace ("\r\n\t\t", string.Empty);
		mapString = mapString.Replace ("\r\n\t", string.Empty);
		mapString = mapString.Replace ("\n\t\t", string.Empty);
		mapString = mapString.Replace ("\n\t", string.Empty);

		string[] splittedString = mapString.Split(new string[] { "|" }, StringSplitOptions.None);
		List<string> rows = new List<string> (splittedString);


		List<Grid> exitBalls = new List<Grid> ();

		XmlNode exitBallsNode = xmldoc.SelectSingleNode ("/level/exitBalls");
		// The level must have an exitBalls node, and each child needs numeric i and j attributes,
		// or the conversion throws.
		foreach (XmlNode node in exitBallsNode)
		{
			int I = Convert.ToInt16(node.Attributes.GetNamedItem("i").Value);
			int J = Convert.ToInt16(node.Attributes.GetNamedItem("j").Value);
			 
			exitBalls.Add (map[I][J]);
		}
			
		int _j = 0;
		// Each row string needs at least mapWidth characters. '0' leaves a cell empty, 'X' marks
		// it dull, and a digit picks a colour. For example, "0X3" gives an empty cell, a dull
		// cell, then a colour-3 ball. Rows beyond mapHeight are ignored.
		foreach (string row in rows) {

			if (_j == mapHeight)
			{
				break;
			}


			for (int _i = 0; _i < mapWidth; _i++) {
				if (row [_i].ToString () != "0") {
					if (row [_i].ToString () == "X") {
						map [_i] [_j].dull = true;
					} else {
						GameObject ballObject = ObjectPool.Instance.useObject ("Prefabs/KBall");
						Ball ball = ballObject.GetComponent<Ball> ();
						ball.init (_i, _j, Ball.getRandomBallColor (Convert.ToInt16 (char.GetNumericValue (row [_i]))), this, false);

						foreach (Grid grid in exitBalls) {
							if (grid.I == _i && grid.J == _j) {
								ball.isExitBall = true;
								// Only exit balls with colour codes below the black sprite code
								// are added to the controller's exit list.
								if (Ball.colorToInt(ball.color) < GameConsts.BALLSPRITE_BLACK)
									GameController.Instance.exitBalls.Add (ball);

								if (ball.border != null)
									ball.border.SetActive(true);
							}
						}

						increaseColorCount (Convert.ToInt16 (char.GetNumericValue (row [_i])), 1);
						ball.placeOnMap (_i, _j, null, false);

						balls.Add (ball);
					}
				}
			}


			_j++;
		}



		// A missing or zero frequency is stored as -1, which Update and popNewBall treat as "no
		// spawning". If the frequency is zero, the flag stays set but Update never acts on it.
		XmlNode popFrequencyNode = xmldoc.SelectSingleNode ("/level/rules/popFrequency");
		if (popFrequencyNode != null) {
			awaitingBallInvoke = true;
			popFrequency = Convert.ToSingle (popFrequencyNode.InnerText, CultureInfo.InvariantCulture);
		} else {
			popFrequency = -1f;
		}
		if (popFrequency == 0f)
			popFrequency = -1f;
	

		XmlNode turnSpeedNode = xmldoc.SelectSingleNode ("/level/rules/turnSpeed");
		if (turnSpeedNode != null)
			turnSpeed = Convert.ToSingle (turnSpeedNode.InnerText, CultureInfo.InvariantCulture);


		speedIndice = 0;
		XmlNode turnSpeedsNode = xmldoc.SelectSingleNode ("/level/rules/speeds");
		// Values are comma-separated and parsed with the invariant culture, so "0.5" reads the
		// same on every device locale. An empty entry, such as from a trailing comma, throws a
		// FormatException.
		if (turnSpeedsNode != null && turnSpeedsNode.InnerText != string.Empty) {
			string speedChangeString = turnSpeedsNode.InnerText;
			string[] speedChangeStringSplitted = speedChangeString.Split (new string[] { "," }, StringSplitOptions.None);

			speeds = new float[speedChangeStringSplitted.Length];
			for (int i = 0; i < speedChangeStringSplitted.Length; i++) {
				speeds [i] = float.Parse(speedChangeStringSplitted [i], CultureInfo.InvariantCulture);
			}
		} else {
			speeds = new float[0];
		}

		// A non-empty speeds list overrides the single turnSpeed with its first entry.
		if (speeds.Length > 0)
			turnSpeed = speeds[speedIndice];

		XmlNode turnSnapsNode = xmldoc.SelectSingleNode ("/level/rules/rotationSnaps");
		if (turnSnapsNode != null && turnSnapsNode.InnerText != string.Empty) {
			string rotationSnapsString = turnSnapsNode.InnerText;
			string[] rotationSnapsSplitted = rotationSnapsString.Split (new string[] { "," }, StringSplitOptions.None);

			this.rotationSnapList = new float[rotationSnapsSplitted.Length];
			for (int i = 0; i < rotationSnapsSplitted.Length; i++) {
				this.rotationSnapList [i] = float.Parse(rotationSnapsSplitted [i], CultureInfo.InvariantCulture);
			}
		} else {
			this.rotationSnapList = new float[0];
		}

		XmlNode speedChangeFrequencyNode = xmldoc.SelectSingleNode ("/level/rules/speedChangeFrequencies");
		if (speedChangeFrequencyNode != null && speedChangeFrequencyNode.InnerText != string.Empty) {
			string speedChangeString = speedChangeFrequencyNode.InnerText;
			string[] speedChangeStringSplitted = speedChangeString.Split (new string[] { "," }, StringSplitOptions.None);

			this.speedChangeFrequencies = new float[speedChangeStringSplitted.Length];
			for (int i = 0; i < speedChangeStringSplitted.Length; i++) {
				this.speedChangeFrequencies [i] = float.Parse(speedChangeStringSplitted [i], CultureInfo.InvariantCulture);
			}

			// Update starts the speed coroutine only once this flag is set; levels without
			// frequencies never change speed.
			awaitingSpeedInvoke = true;
		} else {
			this.speedChangeFrequencies = new float[0];
		}


		XmlNode directionChangeFrequencyNode = xmldoc.SelectSingleNode ("/level/rules/directionChangeFrequencies");
		if (directionChangeFrequencyNode != null && directionChangeFrequencyNode.InnerText != string.Empty) {
			string directionChangeString = directionChangeFrequencyNode.InnerText;
			string[] directionChangeSplitted = directionChangeString.Split (new string[] { "," }, StringSplitOptions.None);

			this.directionChangeFrequencies = new float[directionChangeSplitted.Length];
			for (int i = 0; i < directionChangeSplitted.Length; i++) {
				this.directionChangeFrequencies [i] = float.Parse(directionChangeSplitted [i], CultureInfo.InvariantCulture);
			}

			awaitingDirectionInvoke = true;
		} else {
			this.directionChangeFrequencies = new float[0];
		}


		XmlNode ballsLeftNode = xmldoc.SelectSingleNode ("/level/rules/ballsLeft");
		if (ballsLeftNode != null) {
			ballsLeft = Convert.ToInt16(ballsLeftNode.InnerText);
			GameController.Instance.movesLeftText.text = ballsLeft.ToString ();
		}

		XmlNode threeStarsNode = xmldoc.SelectSingleNode ("/level/rules/threeStars");
		if (threeStarsNode != null)
			threeStars = Convert.ToInt16 (threeStarsNode.InnerText);

		XmlNode twoStarsNode = xmldoc.SelectSingleNode ("/level/rules/twoStars");
		if (twoStarsNode != null)
			twoStars = Convert.ToInt16 (twoStarsNode.InnerText);

		transform.eulerAngles = new Vector3 (0, 0, 0);
		// The starting rotation and direction are kept so reset can restore them.
		XmlNode rotationNode = xmldoc.SelectSingleNode ("/level/rules/startingRotation");
		if (rotationNode != null) {
			transform.eulerAngles = new Vector3 (0, 0, float.Parse (rotationNode.InnerText, CultureInfo.InvariantCulture));
			startingRotation = new Vector3(0, 0, float.Parse (rotationNode.InnerText, CultureInfo.InvariantCulture));
		}
		
		XmlNode directionNode = xmldoc.SelectSingleNode ("/level/rules/startingDirection");
		if (directionNode != null) {
			turnDirection = Convert.ToInt16(directionNode.InnerText);
			startingDirection = turnDirection;
		}
		
		puzzleCreated = true;
		// Gives the level 20 frames before rotation and timers begin.
		puzzlePlayableCounter = 20;
	}

	/// <summary>
	/// Restores the starting pose and indices without restarting coroutines, and allows 40 frames
	/// before play resumes.
	/// </summary>
	public void reset() {
		transform.eulerAngles = startingRotation;
		turnDirection = startingDirection;

		directionChangeIndice = 0;
		speedChangeIndice = 0;
		speedIndice = 0;
		snapIndice = 0;

		puzzlePlayableCounter = 40;
		if (speeds != null && speeds.Length > 0)
			turnSpeed = speeds[speedIndice];
	}

	/// <summary>
	/// Adds to an existing count. For a missing key, an addValue of -1 is ignored so no entry
	/// starts at -1, while any other value creates the key.
	/// </summary>
	public void increaseColorCount(int colorCode, int addValue = 1) {

		if (colorsLeft.ContainsKey (colorCode)) {
			colorsLeft [colorCode] += addValue;
		} else {
			if (addValue != -1)
				colorsLeft.Add (colorCode, addValue);
		}
	}

	/// <summary>
	/// Skips when spawning is off, the camera is not in position, or there are more than 120 balls.
	/// An early return does not start the coroutine again.
	/// </summary>
	public void popNewBall() {

		if (popFrequency == -1 || !GameController.Instance.cameraInPos || balls.Count > 120)
			return;

		Grid grid = findEmptyGridWithNeighbors ();
		if (grid != null) {

			Ball newBall = addBallOn (grid.I, grid.J, Ball.getRandomBallColorOnScene (), null, true);
			map [grid.I] [grid.J].ball = newBall;
		}

		StartCoroutine ("listenForPopBall");
	}

	/// <summary>
	/// Samples random cells for up to 1000 tries and returns the first empty one for which
	/// getNeighbours(1) reports at least one cell. It returns null when no such cell is found.
	/// </summary>
	public Grid findEmptyGridWithNeighbors() {
		Grid grid = null;

		int attempts = 0;
		while (grid == null) {
			attempts++;
			if (attempts > 1000)
				return null;
			
			grid = map [UnityEngine.Random.Range (0, mapWidth)] [UnityEngine.Random.Range (0, mapHeight)];
			if (grid.ball == null && grid.getNeighbours (1).Count > 0) {
				return grid;
			}
			grid = null;
		}

		return null;
	}

	/// <summary>
	/// Tracks the greatest distance from the origin over all balls, using a moving ball's lerp
	/// target instead of its current position.
	/// </summary>
	private void checkBorderDanger() {
		borderDanger = 0;
		foreach (Ball ball in balls) {
			float x = ball.transform.position.x;
			float y = ball.transform.position.y;
			if (ball.lerpingPosition) {
				x = ball.lerpPos.x;
				y = ball.lerpPos.y;
			}

			float distance = Mathf.Sqrt(Mathf.Pow(x, 2) + Mathf.Pow(y, 2));

			if (distance > borderDanger)
				setBorderDanger (distance);
		}
	}

	public void setBorderDanger(float danger) {
		borderDanger = danger;

		Color color = limits.GetComponent<SpriteRenderer> ().color;
		// Alpha grows linearly with distance: at 3.5 it is 0.02 + 0.5 = 0.52, and it reaches 1.02
		// at 7.
		color.a = 0.02f + borderDanger / 7;
		limits.GetComponent<SpriteRenderer> ().color = color;
	}
}
