/*
 * Keeps a two-step colour queue for shots: nextColor, shown on the thrower's sprite, and
 * incomingColor behind it. getNextColor hands out the current colour, shifts the queue and draws a
 * new incoming colour, rerolling colours no longer on the board and breaking long runs of one
 * colour. init fills both slots, then calls getNextColor(true) and discards the colour it returns.
 */
using UnityEngine;

public class Thrower : MonoBehaviour
{
    public Color nextColor;
    public Color incomingColor;
    public Color lastColor;
    private GameController gameController;
    private int repeatCount;

    void Start ()
    {   
    	gameController = GameController.Instance;
    }

    public void init()
    {
        nextColor = Ball.getRandomBallColor();
        incomingColor = Ball.getRandomBallColor();
        getNextColor(true);

    }

    void Update () 
    {
    }
    
    /// <summary>
    /// Returns the old nextColor; every reroll loop stops after 1000 tries and keeps its last draw.
    /// </summary>
    public Color getNextColor(bool changeCurrent = false)
    {
        
        Color returnColor = nextColor;
        nextColor = incomingColor;
        incomingColor = Ball.getRandomBallColor();
        int attemptsLeft = 1000;
        bool avoidRepeat = false;
        Puzzle p = GameController.Instance.puzzle;

        while(!p.colorsLeft.ContainsKey(Ball.colorToInt(incomingColor)) || p.colorsLeft[Ball.colorToInt(incomingColor)] == 0)
        {
            incomingColor = Ball.getRandomBallColor();
            attemptsLeft--;
            if(attemptsLeft==0)
            {
                break;
            }
        }

        // repeatCount counts successive draws where incoming equals next; above 2 a reroll looks
        // for a different colour still on the board, restoring the repeated one if 1000 tries
        // fail.
        if(incomingColor == nextColor)
        {
            repeatCount++;
        }else
        {
            repeatCount = 0;
        }

        if(incomingColor == nextColor && repeatCount > 2)
        {
            avoidRepeat = true;
        }

        if(avoidRepeat)
        {
            Color repeatedColor = incomingColor;
            attemptsLeft = 1000;
            while(!p.colorsLeft.ContainsKey(Ball.colorToInt(incomingColor)) || p.colorsLeft[Ball.colorToInt(incomingColor)] == 0 || nextColor == incomingColor)
            {
                incomingColor = Ball.getRandomBallColor();
                attemptsLeft--;
                if(attemptsLeft==0)
                {
                    incomingColor = repeatedColor;
                    break;
                }
            }
        }

        // changeCurrent also rerolls the displayed colour when that colour has left the board, as
        // Grid.clean requests.
        if(changeCurrent)
        {
            attemptsLeft = 1000;
            while(!p.colorsLeft.ContainsKey(Ball.colorToInt(nextColor)) || p.colorsLeft[Ball.colorToInt(nextColor)] == 0)
            {
                nextColor = Ball.getRandomBallColor();
                attemptsLeft--;
                if(attemptsLeft==0)
                {
                    break;
                }
            }
        }


        // Sprite codes start at 1, hence minus one; index 8 is replaced by BALLSPRITE_BLACK.
        int spriteIndex = Ball.colorToInt(nextColor)-1;
        if(spriteIndex == 8)
        {
            spriteIndex = GameConsts.BALLSPRITE_BLACK;
        }

        GetComponent<SpriteRenderer>().sprite = GameController.Instance.ballSprites[spriteIndex];

        return returnColor;
    }
    
}
