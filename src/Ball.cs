/*
 * Ball is a pooled sprite that sits in one cell of a Puzzle's hex grid and drives its own
 * movement, removal and connectivity checks. init resets the pooled object and sets its colour and
 * sprite. placeOnMap then records the cell, computes the cell's local position and either tweens
 * there, lerps in from a thrown shot's last position, or pops in with a scale tween. Update runs
 * the removal timer, the per-frame lerp and off-screen disposal. Loss is signalled through the
 * GameController singleton's gameOver, failed and overReason fields, and static helpers convert
 * between colours and integer sprite codes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ball : MonoBehaviour
{
    public GameObject obj;
    public Color color;
    /// <summary>
    /// Base offset into kernelSprites, where each colour code owns a block of 10 sprites; colour
    /// code 2 reads index 5 + (2-1)*10 = 15.
    /// </summary>
    public static int kernelType = 5;
    
    public int I;
    public int J;
    public Grid onGrid;
    /// <summary>
    /// Exit balls show a border sprite instead of their own renderer, and they are the targets that
    /// hasAWayToKernel searches for.
    /// </summary>
    public bool isExitBall = false;
    public Puzzle puzzle;


    public float dieAnimationStartTime = 0;
    public bool dying = false;
    
    /// <summary>
    /// While this is true, Update moves the ball a fixed fraction toward lerpPos each frame until
    /// it snaps there.
    /// </summary>
    public bool lerpingPosition = false;
    public Vector2 lerpPos;
    public GameObject border;






    /// <summary>
    /// tweeningOut makes Update dispose the ball once it leaves the screen area; tweeningIn is
    /// cleared by the stopTweenIn tween callback.
    /// </summary>
    public bool tweeningOut = false;
    public bool tweeningIn = false;
    
    private GameObject explosion;
    public float distanceToOrigin = 0;

    /// <summary>
    /// Resets a pooled object for reuse: it clears the dying and tween-out state, reparents under
    /// the puzzle and picks the sprite via colorToInt, whose codes start at 1, hence the minus one.
    /// When popper is true, running tweens are left alone so a pop scale tween can keep going.
    /// </summary>
    public void init(int _i, int _j, Color _color, Puzzle p, bool popper = false)
    {
        puzzle = p;
        dying = false;
        tweeningOut = false;
        dieAnimationStartTime = 0;
        color = _color;
        I = _i;
        J = _j;
        obj = gameObject;
		obj.GetComponent<SpriteRenderer>().enabled = true;

        obj.transform.parent = puzzle.transform;
        isExitBall = false;

		// Forget any border from the object's previous pooled use; placeOnMap fetches a new one
		// for exit balls.
		border = null;
        int spriteIndex = colorToInt(color)-1;
        GetComponent<SpriteRenderer>().sprite = GameController.Instance.ballSprites[spriteIndex];

		if(!popper)
		{
        	iTween.Stop(obj);
		}
     }

    /// <summary>
    /// Places the ball in cell (I, J) and starts its arrival; the map entry is written before the
    /// match search, so the search sees this ball. With a userPut shot and popBall false, the ball
    /// starts at the shot's last world position converted to puzzle space, and this path also runs
    /// the border test, the match search and the out-of-balls check. With popBall it appears at the
    /// cell and scales down from 5.
    /// </summary>
    public void placeOnMap(int _i, int _j, ThrowBall userPut = null, bool popBall = false)
    {
        if(isExitBall)
        {

            border = ObjectPool.Instance.useObject("Prefabs/Border");
            border.SetActive(true);
            border.name = "Sticker";

            int ballColor = colorToInt(color);


            // Colour codes below BALLSPRITE_BLACK take a kernel sprite; the others reuse the plain
            // ball sprite.
            if(ballColor < GameConsts.BALLSPRITE_BLACK)
            {
                border.GetComponent<SpriteRenderer>().sprite = GameController.Instance.kernelSprites[kernelType+(ballColor-1)*10];
            }else
            {
                border.GetComponent<SpriteRenderer>().sprite = GameController.Instance.ballSprites[ballColor-1];
            }


            border.GetComponent<SpriteRenderer>().sortingOrder = -1;

        }

        obj.transform.parent = puzzle.transform;

        // Clamps a scale left above 1 by an earlier pop scale tween, so a reused object starts at
        // normal size.
        if(obj.transform.localScale.x > 1)
        {
            obj.transform.localScale = new Vector3(1,1,1);
        }

        if(isExitBall)
        {

            border.transform.parent = puzzle.transform;
            // For an exit ball only the border sprite stays visible.
            obj.GetComponent<SpriteRenderer>().enabled = false;
        }

        I = _i;
        J = _j;

        // Cell to local position, with each row shifted right by half a step; I = 2, J = 1 gives x
        // = startX + 2.5 * BALL_STEPWIDTH and y = startY - BALL_STEPHEIGHT.
        lerpPos = new Vector3(puzzle.startX + I * GameConsts.BALL_STEPWIDTH + J * 0.5f * GameConsts.BALL_STEPWIDTH, puzzle.startY - J * GameConsts.BALL_STEPHEIGHT, 0);
        tweenIn();

        if(isExitBall)
        {
            border.transform.localPosition = new Vector3(lerpPos.x,lerpPos.y, -3);
        }

        puzzle.map[I][J].ball = this;

        onGrid = puzzle.map[I][J];

        obj.transform.localRotation = new Quaternion();

        if(userPut != null && !popBall)
        {
            Vector3 localPos = GameController.Instance.puzzleObj.transform.InverseTransformPoint(userPut.lastPos);
            obj.transform.localPosition = new Vector3(localPos.x, localPos.y, 0);

            lerpingPosition = true;
            // The shot path moves by the per-frame lerp, so the tween-in flag that tweenIn just
            // set is cleared here.
            tweeningIn = false;

            //calculate distance between origin and the ball
            float distX = Mathf.Abs(localPos.x);
            float distY = Mathf.Abs(localPos.y);
            float d = Mathf.Sqrt(Mathf.Pow(distX,2) + Mathf.Pow(distY,2));

            // borderDanger keeps the largest shot distance from the puzzle origin seen so far;
            // here it only grows.
            if(d > puzzle.borderDanger)
            {
                puzzle.setBorderDanger(d);   
            }

            checkIfOutOfBorder();


            if(!GameController.Instance.gameOver)
            {
                puzzle.searchForScores(color, I, J);
            }

            // Running out of balls while exit balls remain ends the level as a loss; this is
            // tested after the match search has run for this shot.
            if(GameController.Instance.puzzle.balls.Count != 0 && !GameController.Instance.gameOver && GameController.Instance.puzzle.ballsLeft == 0 
                && GameController.Instance.exitBalls.Count > 0)
            {
                GameController.Instance.overReason = GameConsts.GAMEOVER_OUTOFBALLS;
                GameController.Instance.gameOver = true;
                GameController.Instance.failed = true;
                AnalyticsManager.Instance.trackLevelFail(GameController.Instance.currentLevel, GameConsts.GAMEOVER_OUTOFBALLS, GameController.Instance.puzzle.ballsLeft);
            }
        }else if(popBall)
        {
            obj.transform.localPosition = new Vector3(lerpPos.x, lerpPos.y, 0);
            // The pop grows from 5 times size back to the current scale over 0.5 s, and
            // stopTweenIn then clamps the scale.
            iTween.ScaleFrom(obj, iTween.Hash("x",5, "y",5, "islocal", true, "easeType", "easeOutQuart", "onComplete", "stopTweenIn", "delay", 0.0f, "time", 0.5f));
        }
    }
    
    /// <summary>
    /// Per-frame driver: the removal timer while dying, one lerp step while lerpingPosition, and a
    /// return to the pool once a tweened-out ball passes 6 world units on either axis.
    /// </summary>
    void Update ()
    {
        if(dying)
        {
            dieAnimationProgress();
        }

        if(lerpingPosition)
        {
            lerpPosition();
        }
        
        if(tweeningOut)
        {
            // when object transform is out of screen
            if(Mathf.Abs(transform.position.x) > 6 ||  Mathf.Abs(transform.position.y) > 6)
            {
                disposeBall();
            }
        }
    }

    /// <summary>
    /// Fails the level when the ball's cell lies more than 6.9 units from the puzzle origin, and
    /// only shows the limits between 6 and 6.9. A cell at (4.2, 5.6) is 7.0 away and ends the game;
    /// one at (3.6, 4.8) is 6.0, which is not above 6, so nothing happens. The position comes from
    /// the cell, not the transform, so a ball still lerping is judged where it will land.
    /// </summary>
    public void checkIfOutOfBorder()
    {
        if(GameController.Instance.gameOver)
        {
            return;
        }


        //calculate distance between origin and the ball
        Vector3 localPosition = new Vector3(puzzle.startX + I * GameConsts.BALL_STEPWIDTH + J * 0.5f * GameConsts.BALL_STEPWIDTH, puzzle.startY - J * GameConsts.BALL_STEPHEIGHT, 0);
        distanceToOrigin = Mathf.Sqrt(Mathf.Pow(localPosition.x,2) + Mathf.Pow(localPosition.y,2));
        if(distanceToOrigin > 6.9f)
        {
            GameController.Instance.overReason = GameConsts.GAMEOVER_OUTOFBORDER;
            GameController.Instance.gameOver = true;
            GameController.Instance.failed = true;
            AnalyticsManager.Instance.trackLevelFail(GameController.Instance.currentLevel, GameConsts.GAMEOVER_OUTOFBORDER, GameController.Instance.puzzle.ballsLeft);
            puzzle.showLimits();
            // After a border loss the listeners are cancelled before the view zooms onto this
            // ball.
            puzzle.cancelListeners();
            puzzle.zoomInLimits(this);
        }else if(distanceToOrigin > 6)
        {
            puzzle.showLimits();
        }

    }

    /// <summary>
    /// Moves to lerpPos over 0.5 s and calls stopTweenIn by name when finished.
    /// </summary>
    public void tweenIn()
    {
        tweeningIn = true;
        iTween.MoveTo(gameObject, iTween.Hash("x", lerpPos.x, "y", lerpPos.y, "islocal", true, "easeType", "easeOutQuart", "onComplete", "stopTweenIn", "delay", 0.0f, "time", 0.5f));
    }
    
    /// <summary>
    /// Ends at lerpPos like tweenIn but calls disposeBall when done; Update may dispose it earlier
    /// if it leaves the screen area.
    /// </summary>
    public void tweenOut()
    {
        tweeningOut = true;
        iTween.MoveTo(gameObject, iTween.Hash("x", lerpPos.x, "y", lerpPos.y, "islocal", true, "easeType", "easeOutCubic", "onComplete", "disposeBall", "delay", 0.0f, "time", 0.5f));
    }

    private void stopTweenIn()
    {
        tweeningIn = false;
        if(transform.localScale.x > 1)
        {
            transform.localScale = new Vector3(1,1,1);
        }
    }
    
    /// <summary>
    /// Moves amount (90% by default) of the remaining gap per call and snaps once within 0.1; a gap
    /// of 2.0 becomes 0.2, then 0.02, then snaps to lerpPos and clears lerpingPosition.
    /// </summary>
    public void lerpPosition(float amount = 0.9f)
    {
        if(puzzle == null)
        {
            return;
        }
        if(Mathf.Sqrt(Mathf.Pow(transform.localPosition.x - lerpPos.x,2) + Mathf.Pow(transform.localPosition.y - lerpPos.y,2)) > 0.1f)
        {
            transform.localPosition = new Vector2(transform.localPosition.x + (lerpPos.x - transform.localPosition.x)*amount, transform.localPosition.y +  (lerpPos.y - transform.localPosition.y)*amount);
        }else
        {
            transform.localPosition = lerpPos;
            lerpingPosition = false;
        }
    }
    
    /// <summary>
    /// Removes the ball. When the user caused it, an explosion from the pool is placed at the cell
    /// and tinted, and a sound plays by colour code. The objects go back to the pool at once, dying
    /// starts the 0.3 s timer checked by dieAnimationProgress, and an exit ball is taken out of
    /// GameController.exitBalls so later searches no longer find it.
    /// </summary>
    public void BOOM(bool userKilledit = false)
    {
        if(userKilledit)
        {
	        Vector3 localPos = new Vector3(puzzle.startX + I * GameConsts.BALL_STEPWIDTH + J * 0.5f * GameConsts.BALL_STEPWIDTH, puzzle.startY - J * GameConsts.BALL_STEPHEIGHT, 0);

			explosion = ObjectPool.Instance.useObject("Prefabs/ExplodeParticle");

			explosion.transform.parent = puzzle.transform;

	        explosion.GetComponent<BallExplodeController>().updateColor(color);
			explosion.transform.localPosition = localPos;
            GameController.Instance.playBoomSound(colorToInt(color));
        }
        
        dispose();
        dieAnimationStartTime = Time.time;
        dying = true;
        if(isExitBall)
        {
            GameController.Instance.exitBalls.Remove(this);
            isExitBall = false;
        }
    }
    
    /// <summary>
    /// Returns the free cells among the six neighbours and the ball's own cell, skipping indexes
    /// outside the map; it reads the GameController's puzzle rather than the field.
    /// </summary>
    public List<Grid> getEmptyNeighbours()
    {
        Puzzle puzzle = GameController.Instance.puzzle;
        
        List<Grid> emptyNeighbours = new List<Grid>();
        
        // Offsets for the six hex neighbours under the half-step row shift, plus (0,0) for the
        // cell itself.
        int[,] delta = new int[,]{{0, -1}, {-1, 1}, {-1, 0}, {1, 0}, {0, 1}, {1, -1}, {0,0}};
        
        for(int i = 0; i < delta.GetLength(0); ++i) {
            int di = delta[i, 0];
            int dj = delta[i, 1];
            if(J+dj < puzzle.mapHeight &&  I+di >= 0 && J+dj >= 0 && I+di < puzzle.mapWidth){
                if(puzzle.map[I+di][J+dj].ball == null)
                {
                    emptyNeighbours.Add(puzzle.map[I+di][J+dj]);
                }
            }
        }
        
        return emptyNeighbours;
    }
    
    //create random color
    public static Color getRandomBallColor (int seed = -1) 
    {
        Puzzle p = GameController.Instance.puzzle;
        int rndInt = seed;
        if(seed == -1)
        {
            rndInt = Random.Range(1, GameController.Instance.puzzle.maxColorsToPop+1);
        }

        if(rndInt == GameConsts.BALLSPRITE_BLUE){
            return GameConsts.BALLCOLOR_BLUE;
        }else if(rndInt == GameConsts.BALLSPRITE_RED) {
            return GameConsts.BALLCOLOR_RED;
        }else if(rndInt == GameConsts.BALLSPRITE_YELLOW) {
            return GameConsts.BALLCOLOR_YELLOW;
        }else if(rndInt == GameConsts.BALLSPRITE_GREEN) {
            return GameConsts.BALLCOLOR_GREEN;
        }

        return GameConsts.BALLCOLOR_BLACK;
    }

    /// <summary>
    /// Like getRandomBallColor, but rerolls until the code has a nonzero entry in colorsLeft, up to
    /// 1000 tries; when the tries run out, the last code is used even if that colour is gone from
    /// the board.
    /// </summary>
    public static Color getRandomBallColorOnScene (int seed = -1) 
    {
        Puzzle p = GameController.Instance.puzzle;
        int rndInt = seed;
        if(seed == -1)
        {
            rndInt = Random.Range(1, GameController.Instance.puzzle.maxColorsToPop+1);
        }

        int attemptsLeft = 1000;
        while(! p.colorsLeft.ContainsKey(rndInt) || p.colorsLeft[rndInt]==0 )
        {
            rndInt = colorToInt (getRandomBallColor(-1));
            attemptsLeft--;
            if(attemptsLeft==0)
            {
                break;
            }
        }

        if(rndInt == GameConsts.BALLSPRITE_BLUE){
            return GameConsts.BALLCOLOR_BLUE;
        }else if(rndInt == GameConsts.BALLSPRITE_RED) {
            return GameConsts.BALLCOLOR_RED;
        }else if(rndInt == GameConsts.BALLSPRITE_YELLOW) {
            return GameConsts.BALLCOLOR_YELLOW;
        }else if(rndInt == GameConsts.BALLSPRITE_GREEN) {
            return GameConsts.BALLCOLOR_GREEN;
        }

        return GameConsts.BALLCOLOR_BLACK;
    }

    //return a sprite order according to its color
    public static int colorToInt(Color c)
    {
        if(c == GameConsts.BALLCOLOR_BLUE){
            return GameConsts.BALLSPRITE_BLUE;
        }else if(c == GameConsts.BALLCOLOR_RED) {
            return GameConsts.BALLSPRITE_RED;
        }else if(c == GameConsts.BALLCOLOR_YELLOW) {
            return GameConsts.BALLSPRITE_YELLOW;
        }else if(c == GameConsts.BALLCOLOR_GREEN) {
            return GameConsts.BALLSPRITE_GREEN;
        }else if(c == GameConsts.BALLCOLOR_BLACK) {
            return GameConsts.BALLSPRITE_BLACK;
        }
        return 5;
    }

    /// <summary>
    /// Depth-first search over occupied neighbours that returns true when a non-dying exit ball is
    /// reachable; a ball that is itself an exit ball returns true at once. pocket is the visited
    /// list shared down the recursion, so each ball is expanded at most once per search; callers
    /// pass null to start a fresh one.
    /// </summary>
    public bool hasAWayToKernel (List<Ball> _pocket = null)
    {
        if(isExitBall)
        {
            return true;
        }
        int[,] delta = new int[,]{{0, -1}, {-1, 1}, {-1, 0}, {1, 0}, {0, 1}, {1, -1}};
        
        List<Ball> pocket;
        
        if(_pocket==null)
        {
            pocket = new List<Ball>();
        }
        else
        {
            pocket=_pocket;
        }
        
        pocket.Add(this);
        
        for(int i = 0; i < delta.GetLength(0); ++i) 
        {
            int di = delta[i, 0];
            int dj = delta[i, 1];
            if(
                puzzle != null &&
                J+dj < puzzle.mapHeight && 
                I+di >= 0 && J+dj >= 0 && 
                I+di < puzzle.mapWidth &&
                puzzle.map[I+di][J+dj].ball!=null
              )
            {
                if(puzzle.map[I+di][J+dj].ball.isExitBall && !puzzle.map[I+di][J+dj].ball.dying)
                    return true;
                
                if(
                    !checkIfInPocket(puzzle.map[I+di][J+dj].ball, pocket) 
                    && puzzle.map[I+di][J+dj].ball.hasAWayToKernel(pocket)
                  )
                {
                    return true;
                }
                
                // Mark the neighbour visited even when its search failed, so later branches skip
                // it.
                pocket.Add(puzzle.map[I+di][J+dj].ball);
            }
        }

        return false;
    }
    
    public bool checkIfInPocket(Ball t, List<Ball> pocket)
    {
        foreach(Ball ball in pocket){
            // check if there is this ball in the pocket list
            if(t == ball)
                return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Each call raises material alpha by 0.1; below 0.9 the scale is 1/alpha, so alpha 0.5 gives
    /// scale 2 and the ball shrinks as it fades in, then settles at 1 by 1.2. Does nothing while
    /// dying or without obj.
    /// </summary>
    public void fadeInAnimationProgress(float _t)
    {
        if(dying)
        {
            return;
        }
        if(obj == null)
        {
            return;
        }
        float scaleX = obj.transform.localScale.x;
        float scaleY = obj.transform.localScale.y;

        Color materialColor = obj.GetComponent<Renderer>().material.color;
        materialColor.a += 0.1f;

        if(materialColor.a < 0.9f)
        {
            scaleX = 1/materialColor.a;
            scaleY = 1/materialColor.a;
        }else
        {
            scaleX = 1;
            scaleY = 1.2f;
        }

        obj.GetComponent<Renderer>().material.color = materialColor;
        
        obj.transform.localScale = new Vector3(scaleX,scaleY,obj.transform.localScale.z);
    }
    
    /// <summary>
    /// Returns the ball to the pool once more than 0.3 s have passed since BOOM set
    /// dieAnimationStartTime.
    /// </summary>
    public void dieAnimationProgress()
    {
        float progress = Time.time - dieAnimationStartTime;
        
        if(progress > 0.3f)
        {
            dispose();
        }

        
    }
    
    /// <summary>
    /// Returns both the ball and its border, if any, to the pool.
    /// </summary>
    public void dispose ()
    {
        ObjectPool.Instance.killObject(obj);

        if(border != null)
        {
            ObjectPool.Instance.killObject(border);
        }
    }

    /// <summary>
    /// Stops running tweens before pooling; unlike dispose, the border is not released here.
    /// </summary>
    public void disposeBall ()
    {

        iTween.Stop(obj);

        ObjectPool.Instance.killObject(obj);
    }
}
