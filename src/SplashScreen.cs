/*
 * Runs the splash sequence: on wake it picks the language and initializes the ad SDK, then counts
 * frames down to reveal the title, then loads the main scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Mew.Localization;
public class SplashScreen : MonoBehaviour {

    /// <summary>
    /// Frames left in the current phase: 160 before the title reveal, then 20 before the main scene
    /// loads.
    /// </summary>
    int countDown = 160;
    bool liamShowedEnough;
    public GameObject title;
    public GameObject particle;

    // Use this for initialization
    void Awake() {
        initLocalization();
        AppLovin.InitializeSdk();
        Debug.Log("Applovin SDK initiated on splash");
    }

    void Start() {
        Application.targetFrameRate = 60;
        title.GetComponent<Text>().fontSize = FontScaler.GetScaledFontSize(50);
    }

    // Update is called once per frame
    void Update() {
        countDown--;
        if (countDown < 0 && !liamShowedEnough) {
            GetComponent<AudioSource>().Play();
            // Once reset to 20, the scene change fires 21 frames later.
            countDown = 20;
            GetComponent<SpriteRenderer>().enabled = false;
            particle.SetActive(true);
            liamShowedEnough = true;
            title.SetActive(true);
		} else if (countDown < 0 && liamShowedEnough) {
			Application.LoadLevel("MainScene");
		}
    }

    void initLocalization() {

        string startingLanguageCode = PlayerProfile.readLanguage ();
        string currentCode = "EN";
        // With no stored language, EN is the default, TR is used on a Turkish system, and the
        // choice is saved.
        if (startingLanguageCode == string.Empty) 
        {
            switch (Application.systemLanguage) 
            {
                    case (SystemLanguage.Turkish):
                    currentCode = "TR";
                        break;
                }
            PlayerProfile.setLanguage(currentCode);
        } else {

            currentCode = startingLanguageCode;
        }
        
        LocalizationManager.currentLanguage = currentCode;
		LocalizationManager.init(currentCode);
    }
}
