using UnityEngine;

public class ContinueButtonHotspot : MonoBehaviour {

    public int exitTime = 0;

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        if(exitTime > 0)
        {
            exitTime--;
        }
    }

    void OnMouseUp()
    {
        if (exitTime > 0)
        {
            return;
        }
        // Further taps are ignored for 120 frames, so EndGameExit(1) runs once per burst.
        exitTime = 120;
        GameController.Instance.EndGameExit(1);
    }
}
