/*
 * Grid is a plain cell of the puzzle map and not a MonoBehaviour, so Unity never calls its Start
 * or Update. It holds its indexes, its local position precomputed with the same half-step row
 * formula Ball uses, and the ball in it. clean removes that ball and getNeighbours lists the
 * occupied cells around it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Grid
{
    public int I;
    public int J;
    public float X;
    public float Y;
    public Ball ball;
    public Puzzle puzzle;
    public bool dull = false;
    
    public Grid(int _i, int _j, Puzzle p)
    {
        I = _i;
        J = _j;
        ball = null;
        puzzle = p;

        X = puzzle.startX + I * GameConsts.BALL_STEPWIDTH + J * 0.5f * GameConsts.BALL_STEPWIDTH;
        Y = puzzle.startY - J * GameConsts.BALL_STEPHEIGHT;
    }

    /// <summary>
    /// With gridOnly the ball is only unlinked. Otherwise, unless the game is over, its colour
    /// count drops by one, and if that colour is now gone the thrower re-picks its current colour;
    /// the ball then runs BOOM without the user flag, so no explosion.
    /// </summary>
    public void clean(bool gridOnly = false)
    {
        // its about orders that object pool gives to get rid of appropriate ball
    	// before this command call everything gets nulled.
        if(!gridOnly && ball != null)
        {
            if(!GameController.Instance.gameOver)
            {
                int colorCode = Ball.colorToInt(ball.color);

                GameController.Instance.puzzle.increaseColorCount(colorCode, -1);

                // Count >= colorCode guards the dictionary lookup against colour codes past its size
                // before indexing.
                if(GameController.Instance.puzzle.balls.Count > 0 && GameController.Instance.puzzle.colorsLeft.Count >= colorCode 
                    && GameController.Instance.puzzle.colorsLeft[colorCode] == 0)
                {
                    GameController.Instance.thrower.getNextColor(true);
                }
            }

            
            ball.BOOM();
        }


        // there can be a danger of puzzle ref remained null
		ball = null;
        puzzle = null;
    }
    
    public List<Grid> getNeighbours(int searchWidth = 2)
    {
        Puzzle puzzle = GameController.Instance.puzzle;
        
        List<Grid> neighbours = new List<Grid>();


        int[,] delta;

        if(searchWidth == 2)
        {
            delta = new int[,]{{0, -1}, {-1, 1}, {-1, 0}, {1, 0}, {0, 1}, {1, -1}, {0,0}};
        }else
        {
            delta = new int[,]{{0, 1}, {0, -1}, {1, 0}, {-1, 0}};
        }
        
        for(int i = 0; i < delta.GetLength(0); ++i) {
            int di = delta[i, 0];
            int dj = delta[i, 1];
            if(J+dj < puzzle.mapHeight &&  I+di >= 0 && J+dj >= 0 && I+di < puzzle.mapWidth){
                if(puzzle.map[I+di][J+dj].ball != null)
                {
                    neighbours.Add(puzzle.map[I+di][J+dj]);
                }
            }
        }
        
        return neighbours;
    }
    
    void Start ()
    {
        
    }

    void Update () 
    {
    }
}
