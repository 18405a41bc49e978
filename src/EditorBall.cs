/*
 * An editable ball in a level editor grid. `init` sets its colour sprite and label, and
 * `placeOnMap` positions it on a skewed grid and registers it in `EditorController.Instance.map`,
 * which `getEmptyNeighbours` later reads. Mouse input either paints the cursor's sprite onto the
 * ball or toggles an exit marker ("kernel"), shown as a pooled border sprite drawn behind a
 * shrunken ball. Each change sets the controller's `unsavedChanges` flag, and `dispose` returns
 * the pooled objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorBall : MonoBehaviour
{

    public GameObject obj;
    public GameObject puzzleObj;

    public Color color;
    public int colorInt;
    public int I, J;
    public EditorGrid onGrid;

    public bool isExitBall = false;

    public GameObject border;



    public TextMesh posText;

    /// <summary>
    /// A black colour is replaced with `Ball.getRandomBallColor(-1)` before the sprite is chosen.
    /// The label shows the grid position as "I,J".
    /// </summary>
    public void init(int _i, int _j, Color _color){
        this.puzzleObj = EditorController.Instance.puzzleObj;

        if (_color == Color.black){
            _color = Ball.getRandomBallColor(-1);
        }
        this.color = _color;
        I = _i;
        J = _j;
        obj = gameObject;
        obj.transform.parent = puzzleObj.transform;
        this.isExitBall = false;

        // `colorToInt` returns 9 for any colour it doesn't match, giving index 8. That index is
        // redirected to the black sprite, so unknown colours display as black.
        int spriteIndex = colorToInt(this.color)-1;
        if (spriteIndex == 8){
            spriteIndex = GameConsts.BALLSPRITE_BLACK - 1;
        }
        GetComponent<SpriteRenderer>().sprite = EditorController.Instance.ballSprites[spriteIndex];
        posText.text = I.ToString() + "," + J.ToString();
    }

    /// <summary>
    /// When the ball is an exit ball, a border is taken from the pool and the ball is scaled to
    /// 0.7, so the border at scale 1 shows around it. The border's sorting order of -1 puts it
    /// behind the ball.
    /// </summary>
    public void placeOnMap(int _i, int _j){
		if (this.isExitBall){
            this.border = ObjectPool.Instance.createObject("Prefabs/Border", true);
            this.border.SetActive(true);
            Debug.Log("border.SetActive(true);");
            border.name = "Sticker";
            this.border.GetComponent<SpriteRenderer>().sprite = EditorController.Instance.ballSprites[GameConsts.BALLSPRITE_EDITORBLACK - 1];
            this.border.GetComponent<SpriteRenderer>().sortingOrder = -1;

		}
        this.obj.transform.parent = puzzleObj.transform;
        if (this.isExitBall){
            this.border.transform.parent = puzzleObj.transform;
            this.border.transform.localScale = new Vector3(1f,1f,1f);
            this.obj.transform.localScale = new Vector3(0.7f,0.7f,1f);
        }else{
            this.obj.transform.localScale = new Vector3(1f,1f,1f);

        }

        this.I = _i;
        this.J = _j;
        // Each row J is shifted right by half a step. For example, I=2, J=1 gives x = startX +
        // 2.5·BALL_STEPWIDTH and y = startY − BALL_STEPHEIGHT.
        Vector2 cellPos = new Vector3(EditorController.Instance.startX + this.I * GameConsts.BALL_STEPWIDTH + this.J * 0.5f * GameConsts.BALL_STEPWIDTH, EditorController.Instance.startY - this.J * GameConsts.BALL_STEPHEIGHT,0);

        this.obj.transform.position = cellPos;
        if (this.isExitBall){
            this.border.transform.localPosition = new Vector3(cellPos.x,cellPos.y,-3f);
        }
        // Registering the ball in the map cell is what lets neighbour lookups see the cell as
        // occupied.
        EditorController.Instance.map[_i][_j].ball = this;

        this.obj.transform.localRotation = new Quaternion();
    }
    /// <summary>
    /// Pink gets the text colour parsed from "#9F8B8BFF", and every other value gets white.
    /// </summary>
    public void SetColorInt(int _colorInt){
        this.colorInt = _colorInt;
        if (_colorInt == GameConsts.BALLSPRITE_PINK){
            Color myColor = new Color();
            ColorUtility.TryParseHtmlString("#9F8B8BFF", out myColor);
            posText.color =  myColor;
        }else{
            posText.color = Color.white;
        }
    }
    /// <summary>
    /// While the controller's spraying mode is on, hovering paints each ball the cursor passes
    /// over.
    /// </summary>
    void OnMouseOver() {

        if (!EditorController.Instance.spraying)
            return;
        changeColorToCursor();
    }
    /// <summary>
    /// A click first tries to paint. Only if the ball already has the cursor's sprite does it
    /// toggle, alternating between adding the exit marker and clearing the ball, starting with the
    /// marker.
    /// </summary>
    void OnMouseDown() {
        if (!changeColorToCursor()){
            if (nextAction == EDITOR_BALL_ACTION_KERNEL){
                addKernel();
                nextAction = EDITOR_BALL_ACTION_REMOVE;
            }else if (nextAction == EDITOR_BALL_ACTION_REMOVE){
                hide();
                this.colorInt = 0;
                nextAction = EDITOR_BALL_ACTION_KERNEL;
            }
        }
    }
    /// <summary>
    /// Returns true only when the sprite actually changed. Choosing pink calls `hide`, which resets
    /// `colorInt` to 0 after it was set from the cursor.
    /// </summary>
    bool changeColorToCursor(){
        if (GetComponent<SpriteRenderer>().sprite != EditorController.Instance.currentBall.GetComponent<SpriteRenderer>().sprite){
            GetComponent<SpriteRenderer>().sprite = EditorController.Instance.currentBall.GetComponent<SpriteRenderer>().sprite;

            this.colorInt = EditorController.Instance.currentColor;
            if (this.colorInt == GameConsts.BALLSPRITE_PINK){
                hide();
                Color myColor = new Color();
                ColorUtility.TryParseHtmlString("#9F8B8BFF", out myColor);
                posText.color =  myColor;
            }else{
                posText.color = Color.white;
            }
            EditorController.Instance.unsavedChanges = true;
            return true;
        }
        return false;

    }

    /// <summary>
    /// Reuses an existing border if there is one, otherwise takes one from the pool. The border is
    /// then parented next to the ball at the same local position, tinted gray and drawn behind the
    /// ball.
    /// </summary>
    public void addKernel(){
        Debug.Log("add kernel to " + I + "," + J);
        if (border == null){
            Debug.Log("border null");
            border = ObjectPool.Instance.createObject("Prefabs/Border", true);
            border.SetActive(true);
            Debug.Log("border.SetActive(true);");
            border.name = "Sticker";
            border.GetComponent<SpriteRenderer>().sprite = EditorController.Instance.ballSprites[GameConsts.BALLSPRITE_EDITORBLACK - 1];
            border.GetComponent<Renderer>().material.color = Color.gray;
            border.GetComponent<SpriteRenderer>().sortingOrder = -1;
            border.transform.parent = obj.transform.parent;
        }else{
            Debug.Log("border present");
            border.SetActive(true);
            Debug.Log("border.SetActive(true);");
            border.GetComponent<SpriteRenderer>().sprite = EditorController.Instance.ballSprites[GameConsts.BALLSPRITE_EDITORBLACK - 1];
            border.GetComponent<Renderer>().material.color = Color.gray;
            border.GetComponent<SpriteRenderer>().sortingOrder = -1;
            border.transform.parent = obj.transform.parent;
        }
        border.transform.localPosition = obj.transform.localPosition;
        border.transform.localScale = new Vector3(1f,1f,1f);
        
        // Shrinking the ball lets the full-size border show as a ring around it.
        obj.transform.localScale = new Vector3(0.7f,0.7f,1f);
        isExitBall = true;
        EditorController.Instance.unsavedChanges = true;
    }
    /// <summary>
    /// Clears the exit marker and shows the pink sprite at full scale with `colorInt` 0. The border
    /// is only deactivated, so a later `addKernel` reuses it.
    /// </summary>
    void hide(){
        
        isExitBall = false;
        if (border != null){
            border.SetActive(false);
            Debug.Log("border.hide()");
        }
        GetComponent<SpriteRenderer>().sprite = EditorController.Instance.ballSprites[GameConsts.BALLSPRITE_PINK - 1];
        obj.transform.localScale = new Vector3(1f,1f,1f);
        this.colorInt = 0;
        EditorController.Instance.unsavedChanges = true;

    }
    public void previewOff(){

    }

    private const string EDITOR_BALL_ACTION_KERNEL = "kernel";
    private const string EDITOR_BALL_ACTION_REMOVE = "remove";
    /// <summary>
    /// Per-instance toggle state for `OnMouseDown`, so each ball alternates independently.
    /// </summary>
    private string nextAction = EDITOR_BALL_ACTION_KERNEL;

    void Update () {
    

	}

    /// <summary>
    /// Checks six offsets around (I, J) plus (0,0), the ball's own cell. With the half-step row
    /// shift, these six offsets are the cells touching this one. Out-of-range coordinates are
    /// skipped, and a cell is returned only when its `ball` is null.
    /// </summary>
    public List<EditorGrid> getEmptyNeighbours(){
        EditorController editor = EditorController.Instance;
        List<EditorGrid> emptyNeighbours = new List<EditorGrid>();
        int[,] delta = new int[,]{{0,-1} , {-1,1} ,{-1,0} ,{1,0} ,{0,1} ,{1,-1} ,{0,0}};

        for (int i = 0; i < delta.GetLength(0); i++){

            int di = delta[i, 0];
            int dj = delta[i, 1];
            if (J + dj < editor.mapHeight && I + di >= 0 &&   J + dj >= 0 && I + di < editor.mapWidth){
                if (editor.map[I+di][J+dj].ball == null){
                    emptyNeighbours.Add(editor.map[I+di][J+dj]);    
                }
                
            }

        }
        return emptyNeighbours;




    }

    /// <summary>
    /// Maps a sprite constant to its colour. Any value not listed, including the default −1 unless
    /// a constant equals it, yields black.
    /// </summary>
    public static Color getRandomBallColor(int seed = -1){
        int _spriteInt = seed;
        if (_spriteInt == GameConsts.BALLSPRITE_BLUE){
            return GameConsts.BALLCOLOR_BLUE;
        }else if (_spriteInt == GameConsts.BALLSPRITE_RED){
            return GameConsts.BALLCOLOR_RED;
        }else if (_spriteInt == GameConsts.BALLSPRITE_YELLOW){
            return GameConsts.BALLCOLOR_YELLOW;
        }else if (_spriteInt == GameConsts.BALLSPRITE_GREEN){
            return GameConsts.BALLCOLOR_GREEN;
        }else{
            return GameConsts.BALLCOLOR_BLACK;
        }
    }

    /// <summary>
    /// Reverse of the sprite-to-colour mapping. A colour matching none of the six constants returns
    /// 9.
    /// </summary>
    public static int colorToInt(Color c){
        if (c == GameConsts.BALLCOLOR_BLUE)
            return GameConsts.BALLSPRITE_BLUE;

        if (c == GameConsts.BALLCOLOR_RED)
            return GameConsts.BALLSPRITE_RED;

        if (c == GameConsts.BALLCOLOR_YELLOW)
            return GameConsts.BALLSPRITE_YELLOW;

        if (c == GameConsts.BALLCOLOR_GREEN)
            return GameConsts.BALLSPRITE_GREEN;

        if ( c == GameConsts.BALLCOLOR_BLACK )  
            return GameConsts.BALLSPRITE_BLACK;

        if (c == GameConsts.BALLCOLOR_PINK)
            return GameConsts.BALLSPRITE_PINK;    

        return 9;       
    }



    /// <summary>
    /// Compares by object identity, so it is true only if the same instance is in the list.
    /// </summary>
    public bool checkIfInPocket(Ball t, List<EditorBall> pocket){
        foreach(EditorBall p in pocket){
            if ((Object)t == (Object)p)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Resets the ball to its blank state: no marker, sprite index 4, full scale, `colorInt` 0 and
    /// the "#9F8B8BFF" label colour.
    /// </summary>
    public void clean(){
        this.isExitBall = false;
        if (border != null){
            border.SetActive(false);
            Debug.Log("border.SetActive(false);");
        }
        this.GetComponent<SpriteRenderer>().sprite = EditorController.Instance.ballSprites[4];
        obj.transform.localScale = new Vector3(1f,1f,1f);
        this.colorInt = 0;
        Color myColor = new Color();
        ColorUtility.TryParseHtmlString("#9F8B8BFF", out myColor);
        posText.color =  myColor;

        EditorController.Instance.unsavedChanges = true;
    }

    /// <summary>
    /// Returns the ball and, if one exists, its border to the pool. `disposeBall` returns only the
    /// ball object.
    /// </summary>
    public void dispose(){
        ObjectPool.Instance.killObject(obj);
        if (border != null){
            ObjectPool.Instance.killObject(border);
        }
    }
    public void disposeBall(){
        ObjectPool.Instance.killObject(obj);

    }
}
