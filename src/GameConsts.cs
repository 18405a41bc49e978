using UnityEngine;

/// <summary>
/// Sizes, colour codes and limits shared by the game and the level editor.
/// </summary>
public class GameConsts
{
    // The camera's half-height is 240 / STEP_DIFFERENCE = 6 world units.
    public const float STEP_DIFFERENCE = 40f;
    public const float BALL_STEPWIDTH = 22f / STEP_DIFFERENCE;
    public static readonly float BALL_STEPHEIGHT = BALL_STEPWIDTH * Mathf.Sqrt(3f) / 2f;

    // Colour codes, 1-based sprite numbers: the level XML and the sprite sheets use them.
    public const int BALLSPRITE_BLUE = 1;
    public const int BALLSPRITE_RED = 2;
    public const int BALLSPRITE_YELLOW = 3;
    public const int BALLSPRITE_GREEN = 4;
    public const int BALLSPRITE_BLACK = 5;
    // The editor's empty cell.
    public const int BALLSPRITE_PINK = 5;
    // The exit-ball border of the editor sheet.
    public const int BALLSPRITE_EDITORBLACK = 7;

    public static readonly Color BALLCOLOR_BLUE = new Color(0.2f, 0.55f, 0.95f);
    public static readonly Color BALLCOLOR_RED = new Color(0.93f, 0.25f, 0.27f);
    public static readonly Color BALLCOLOR_YELLOW = new Color(1f, 0.82f, 0.2f);
    public static readonly Color BALLCOLOR_GREEN = new Color(0.3f, 0.8f, 0.35f);
    public static readonly Color BALLCOLOR_BLACK = Color.black;
    public static readonly Color BALLCOLOR_PINK = new Color(1f, 0.55f, 0.75f);

    // Why a level was lost (GameController.overReason).
    public const int GAMEOVER_OUTOFBALLS = 1;
    public const int GAMEOVER_OUTOFBORDER = 2;

    // One past the last level shipped.
    public const int MAX_LEVEL = 3;

    public static bool editorMode = false;

    // World units of the portrait (9:16) game screen.
    public const float GAME_SCREEN_HEIGHT = 12f;
    public const float GAME_SCREEN_WIDTH = 6.75f;
}
