using UnityEngine;

public class ReplayButtonHotspot : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnMouseUp()
    {
        // Passes 0, where the continue button passes 1 to the same method.
        GameController.Instance.EndGameExit(0);

    }
}
