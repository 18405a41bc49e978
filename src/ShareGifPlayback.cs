using UnityEngine;
using UnityEngine.UI;

public class ShareGifPlayback : MonoBehaviour
{
    private Moments.Recorder gifRecorder;
    private RawImage image;
    private RenderTexture[] gifTextures;
    private int fps;
    public Camera gameCam;
    int currentIndex = 0;
    private float timer;
    public bool playback = false;

    private void Start()
    {
        image = GetComponent<RawImage>();
        gifRecorder = gameCam.GetComponent<Moments.Recorder>();
    }

    /// <summary>
    /// Called when gif playback has completed and playback has been activated.
    /// </summary>
    public void UpdatePlayback()
    {
        if (gifRecorder)
        {
            //On gif constructed.
            //Gets the gif recorders fps. Ths gif recorder can differ from the actual log recorder.
            fps = gifRecorder.GetFps();
            //Gets the gif frames in an array.
            gifTextures = gifRecorder.GetFrames();
            
            // Each frame shows for 1/fps seconds, e.g. 10 fps gives 0.1 s.
            timer = 1f / fps;

            playback = true;
        }
    }

    //Stop playback.
    public void stopPlayback()
    {
        playback = false;
    }

    void Update()
    {

        // Frames advance only while the game is paused.
        if (GameController.Instance.gamePaused==false)
            return;
        if (playback == false)
            return;

        if (gifTextures != null && gifTextures.Length > 0)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                currentIndex++;
                // Wraps past the last frame back to frame 0 so the clip loops.
                if (currentIndex >= gifTextures.Length)
                {
                    currentIndex = 0;
                }
                image.texture = gifTextures[currentIndex];
                
                // Reset instead of carried over, so a long frame delays the next swap rather than
                // skipping frames.
                timer = 1f / fps;
             }
        }

    }
}
