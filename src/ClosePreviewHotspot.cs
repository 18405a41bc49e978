using UnityEngine;

public class ClosePreviewHotspot : MonoBehaviour {

    public GameObject playback;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnMouseUp()
    {
        // The preview is parked far to the left rather than deactivated.
        playback.transform.position = new Vector2(-10000, 0);
    }

    void OnMouseDown()
    {

    }
}
