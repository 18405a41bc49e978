using UnityEngine;

public class PanelScript : MonoBehaviour
{
    private EditorController editor;
    public string key = "Q";

    // Use this for initialization
    void Start()
    {
        editor = EditorController.Instance;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Unity only calls this on objects that have a Collider.
    /// </summary>
    private void OnMouseDown()
    {
        Debug.Log("HA");
        // Mirrors EditorController's keys: A shows sprite 5 for colour 9, S shows sprite 4 for colour
        // 5. Any other key changes nothing.
        if(key=="Q"){
            editor.currentBall.GetComponent<SpriteRenderer>().sprite = editor.ballSprites[0];
            editor.currentColor = 1;
        } else if(key=="W"){
            editor.currentBall.GetComponent<SpriteRenderer>().sprite = editor.ballSprites[1];
            editor.currentColor = 2;
        } else if(key=="E"){
            editor.currentBall.GetComponent<SpriteRenderer>().sprite = editor.ballSprites[2];
            editor.currentColor = 3;
        } else if(key=="R"){
            editor.currentBall.GetComponent<SpriteRenderer>().sprite = editor.ballSprites[3];
            editor.currentColor = 4;
        } else if (key=="A"){
            editor.currentBall.GetComponent<SpriteRenderer>().sprite = editor.ballSprites[5];
            editor.currentColor = 9;
        } else if(key=="S"){
            editor.currentBall.GetComponent<SpriteRenderer>().sprite = editor.ballSprites[4];
            editor.currentColor = 5;
        }
    }

}
