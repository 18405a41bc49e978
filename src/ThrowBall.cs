using UnityEngine;
using System.Collections.Generic;
using Mew.Localization;

/// <summary>
/// A launched ball: moves straight up each physics step, probes the hex grid ahead for a hit, and
/// snaps into the nearest empty cell beside the ball it meets.
/// </summary>
public class ThrowBall : MonoBehaviour
{
    public GameObject obj;
    public Color color;
    private float lifeTime;

    public float speed = 6.0f;
    public float maxSpeed = 6.0f;
    public ParticleSystem trail;
    public Color[] particleColors;
    private List<Ball> balls;
    private Puzzle puzzle;

    public Vector2 lastPos;

    private Rigidbody2D body;
    
    public int ballColor;

    void Awake ()
    {
        obj = gameObject;
        body = GetComponent<Rigidbody2D>();
        
        this.balls = GameController.Instance.puzzle.balls;
        this.puzzle = GameController.Instance.puzzle;
    }
    
    public void init ()
    {
        lifeTime = 0;
        this.color = GameController.Instance.thrower.getNextColor();
        // Sprite and particle arrays are zero-based while colorToInt starts at 1, hence the minus
        // one; a result of 8 is remapped to the black sprite slot.
        ballColor = Ball.colorToInt(color)-1;
        if(ballColor == 8)
        {
            ballColor = GameConsts.BALLSPRITE_BLACK;
        }

        trail.startColor = particleColors[ballColor];

        // Reparented to the controller so the shot moves in world space, independent of the puzzle
        // transform.
        obj.transform.parent = GameController.Instance.transform;

        speed = maxSpeed;
        GetComponent<SpriteRenderer>().sprite = GameController.Instance.ballSprites[ballColor];
    }
    
    //assign ball position at EndGame
    public void position(float x, float y)
    {
        obj.transform.position = new Vector3(x, y, 0);
    }

    void Update ()
    {
        // No collision work while previewing or after the level has ended, but lifetime still
        // advances so the shot is still cleaned up.
        if(!GameController.Instance.preview && ! GameController.Instance.gameOver)
        {
            Grid hitCell = checkCollision();

            //if ball hits something immediately
            //give ball where to add itself and who to add.
            if(hitCell != null)
            {
                puzzle.addBallOn(hitCell.I, hitCell.J, color, this);
                // Any hit, even one that ends the game, resets the miss streak.
                GameController.Instance.consecutiveMisses = 0;
                // The shot returns to the pool right away; addBallOn has already been given this
                // ThrowBall, so its lastPos must be set before this point.
                dispose();

                // Landing on a dull cell fails the level after the ball is placed.
                if(hitCell.dull) 
                {
                    GameController.Instance.gameOver = true;
                    GameController.Instance.failed = true; 
                }
            }
        }

        lifeTime += Time.deltaTime;

        // After 1.7 s with no hit the shot counts as a miss; only the most recent shot is counted,
        // so an older shot only goes back to the pool and does not add misses or end the level.
        if(lifeTime > 1.7f && GameController.Instance.lastThrownBall != this)
            ObjectPool.Instance.killObject(gameObject);
        if(lifeTime > 1.7f && gameObject.activeSelf && GameController.Instance.lastThrownBall == this)
        {
            checkConsecutiveMisses();
            lifeTime = 0;
            ObjectPool.Instance.killObject(gameObject);
		
		    // user is out of balls
		    if(GameController.Instance.puzzle.ballsLeft == 0 && !GameController.Instance.gameOver )
		    {
                GameController.Instance.gameOver = true;
                GameController.Instance.failed = true;
                GameController.Instance.overReason = GameConsts.GAMEOVER_OUTOFBALLS;
                AnalyticsManager.Instance.trackLevelFail(GameController.Instance.currentLevel, GameConsts.GAMEOVER_OUTOFBALLS, GameController.Instance.puzzle.ballsLeft);
		    }
        }
    }

    /// <summary>
    /// Counts a miss; on the sixth miss in a row, unless a warning is already showing, picks one of
    /// five localized hints and shows it for 5 s, then restarts the count.
    /// </summary>
    private void checkConsecutiveMisses()
    {
        GameController.Instance.consecutiveMisses++;
        if(GameController.Instance.consecutiveMisses > 5 && !GameController.Instance.homeScreen.bottomWarningUp)
        {
            GameController.Instance.consecutiveMisses = 0;
            string text = string.Empty;

            // The upper bound is exclusive, so rnd is 0 to 4 and every value has a case.
            int rnd = Random.Range(0,5);

            switch(rnd)
            {
            case 0:
                text = LocalizationManager.getLocalText(LocalSlugs.CONSECUTIVE_MISS1, string.Empty);
                break;
            case 1:
                text = LocalizationManager.getLocalText(LocalSlugs.CONSECUTIVE_MISS2, string.Empty);
                break;
            case 2:
                text = LocalizationManager.getLocalText(LocalSlugs.CONSECUTIVE_MISS3, string.Empty);
                break;
            case 3:
                text = LocalizationManager.getLocalText(LocalSlugs.CONSECUTIVE_MISS4, string.Empty);
                break;  
            case 4:
                text = LocalizationManager.getLocalText(LocalSlugs.CONSECUTIVE_MISS5, string.Empty);
                break;
            }

            GameController.Instance.StartCoroutine(GameController.Instance.homeScreen.showBottomWarning(text,5f));
        }

    }
    
    void FixedUpdate ()
    {
        // Time.deltaTime inside FixedUpdate is the fixed step, so with the 0.02 s default and
        // speed 6 the velocity is 6 * 0.02 * 250 = 30 units/s.
        body.velocity = new Vector2(0, speed * Time.deltaTime * 250);
    }
    
    /// <summary>
    /// Returns the empty cell the shot should fill, or null when there is no hit yet. As a side
    /// effect it can end the level when the shot lands outside the map next to existing balls.
    /// </summary>
    public Grid checkCollision ()
    {   
    	// get position of ball
		Vector3 worldPos = obj.transform.position;

		// advance a bit (~two frames) on ball's way and make a nice guess.
	    worldPos.y += speed/20;

        // find world position then global position on puzzle
        Vector3 localPos = GameController.Instance.puzzleObj.transform.InverseTransformPoint(worldPos);

        // delta x on puzzle
        float deltaX = localPos.x - puzzle.startX;
        // delta y on puzzle
        float deltaY = puzzle.startY - localPos.y;

        // find appropriate height index to look at
        int j = Mathf.RoundToInt(deltaY / GameConsts.BALL_STEPHEIGHT);
        
        // find shifting amount of row according to row's height index
        float shift = j * (0.5f * GameConsts.BALL_STEPWIDTH);

        // find appropriate width index to look at
        int i = Mathf.RoundToInt((deltaX - shift) / GameConsts.BALL_STEPWIDTH);

        // if wide or high
        if(j >= puzzle.mapHeight ||  i < 0 || j < 0 || i >= puzzle.mapWidth){

            //create a fake grid
            Grid fakeGrid = new Grid(i,j, GameController.Instance.puzzle);

            //look for balls around fake grid
            List<Grid> grids = fakeGrid.getNeighbours(2);

            if(grids.Count > 0)
            {
                foreach(Grid grid in grids) {
                    //calculate distance between ball and the ball around fake grid
                    float dist = Mathf.Sqrt(Mathf.Pow(grid.Y - localPos.y, 2) + Mathf.Pow(grid.X - localPos.x, 2));
                    // Distance is in puzzle-local units, so 40 is compared against local
                    // coordinates.
                    if(dist < 40) 
                    {
                        GameController.Instance.overReason = GameConsts.GAMEOVER_OUTOFBORDER;
                        // Stopping and reparenting freezes the shot beside the cluster while the
                        // limits are shown.
                        speed = 0;
                        obj.transform.parent = puzzle.transform;
                        GameController.Instance.gameOver = true;
                        GameController.Instance.failed = true;
                        AnalyticsManager.Instance.trackLevelFail(GameController.Instance.currentLevel, GameConsts.GAMEOVER_OUTOFBORDER, GameController.Instance.puzzle.ballsLeft);
                        puzzle.showLimits();

                        return null;
                    }
                }
            }
            return null;
        }

        //grid on hand
        List<Grid> nearestGrids = puzzle.map[i][j].getNeighbours(2);

        // A sentinel larger than any real distance; if there are no neighbours it stays that large
        // and the shot does not count as a hit.
        float distance = 1e7f;
        Ball nearestBall = null;

        //Check collision
        foreach(Grid grid in nearestGrids) {
            //calculate distances between ball and all neighbours
            float dist = Mathf.Sqrt(Mathf.Pow(worldPos.y - grid.ball.obj.transform.position.y, 2) + Mathf.Pow(worldPos.x - grid.ball.obj.transform.position.x, 2));
            if(dist < distance) {
                distance = dist;
                nearestBall = grid.ball;
            }
        }

        //if there is a collision
        if(distance < 11/GameConsts.STEP_DIFFERENCE) {

            List<Grid> emptyGrids = nearestBall.getEmptyNeighbours();

            // If no empty neighbour exists, null is returned even though a ball was hit.
            distance = 1e10f;
            Grid nearestGrid = null;

            //find basic nearest empty ones
            foreach(Grid grid in emptyGrids){
                float dist = Mathf.Sqrt(Mathf.Pow(grid.Y - localPos.y, 2) + Mathf.Pow(grid.X - localPos.x, 2));
                if(dist < distance) {
                    distance = dist;
                    nearestGrid = grid;
                }
            }

            // Recorded so the placed ball can start its slide from where the shot was.
            lastPos = transform.position;

            return nearestGrid;
        }
        return null;
    }

    public void dispose ()
    {
        ObjectPool.Instance.killObject(gameObject);
    }
}
