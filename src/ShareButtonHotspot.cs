using UnityEngine;
using UnityEngine.UI;

public class ShareButtonHotspot : MonoBehaviour {

    public Image buttonImage;

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    void OnMouseUp()
    {
        GameController.Instance.saveGif();

        // Release resets the tint to white. Press uses the same tint as the home button.
        buttonImage.color = new Color32(255, 255, 255, 255);
    }

    void OnMouseDown()
    {
        buttonImage.color = new Color32(252, 241, 230, 255);
    }
}
