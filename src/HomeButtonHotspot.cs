using UnityEngine;
using UnityEngine.UI;

public class HomeButtonHotspot : MonoBehaviour {
    public RawImage buttonImage;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnMouseUp()
    {
        GameController.Instance.quitGame();
        // Restores the normal tint after quitGame is called, undoing the pressed tint from
        // OnMouseDown.
        buttonImage.color = new Color32(101, 138, 163, 255);
    }

    void OnMouseDown()
    {
        buttonImage.color = new Color32(252, 241, 230, 255);
    }
}
