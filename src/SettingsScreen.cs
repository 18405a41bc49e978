/*
 * Builds and animates a settings panel of square buttons for sound, contact, language, video ads,
 * remove ads and social links, all placed as fractions of the screen size. Start reads the saved
 * video-ads flag, lays out the panel and hides it; startTween re-lays it out and flies it in, and
 * startOutTween flies it out. The toggle methods keep PlayerProfile flags and their "closed"
 * overlays in step and report each change to analytics. The language selector swaps the chosen
 * slug with the current one, so langArray always lists the languages other than the current one.
 */
using UnityEngine;
using UnityEngine.UI;
using Mew.Localization;

public class SettingsScreen : MonoBehaviour
{

	public Canvas settingsCanvas;
	public GameObject soundButton;
	public GameObject soundIcon;
	public GameObject removeAdsButton;
	public Text removeAdsText;
	public GameObject restoreButton;
	public Text restoreText;
	public GameObject closed;
	public GameObject audioClosed;
	public GameObject contactButton;
	public GameObject contactIcon;
	public GameObject facebookButton;
	public GameObject facebookIcon;
	public GameObject twitterButton;
	public GameObject twitterIcon;
	public GameObject cynevoButton;
	public GameObject cynevoIcon;

	public GameObject languageButton;
	public GameObject flag;
	public GameObject darkener;
	/// <summary>
	/// Parallel to langArray: entry i is the selector button that shows the flag for langArray[i].
	/// </summary>
	public Image[] languageObjects;
	public Sprite[] langSprites;
	public GameObject langSelect;
	
	public Text cynevoText;
	public Text settingsTitle;
	private bool cameraInPos = true;
	/// <summary>
	/// Holds only the language slugs not currently in use; changeLanguage writes the replaced slug
	/// back into the chosen slot.
	/// </summary>
	public string[] langArray = new string[]{"TR"};
	public HomeScreen homeScreen;

	// Use this for initialization
	void Start ()
	{
		// The preference is stored as a string, and bool.Parse accepts only "True" or "False" in
		// any letter case; any other stored value throws a FormatException here, before the layout
		// runs.
		if (PlayerPrefs.HasKey ("videoAdsShown")) {
			Debug.Log ("hola: " + PlayerPrefs.GetString ("videoAdsShown"));
			PlayerProfile.videoAdsShown = bool.Parse (PlayerPrefs.GetString ("videoAdsShown"));
		}
		reposition ();
		// The panel starts hidden; it only appears once other code activates it and calls
		// startTween.
		gameObject.SetActive (false);
	}

	void Awake ()
	{
	}

	//Update
	void Update ()
	{
	}

	//Input
	void checkInput ()
	{
	}

	/// <summary>
	/// Lays out every element from the current Screen size, so a resolution change just needs
	/// another call. Button sizes use Screen.width for both sides so they stay square: on a
	/// 1080x1920 screen soundButton sits at (270, 1344) and is 194.4 px wide.
	/// </summary>
	public void reposition ()
	{
		soundButton.transform.position = new Vector2 (Screen.width * 0.25f, Screen.height * 0.70f);
		soundButton.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.18f, Screen.width * 0.18f);
		soundIcon.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.12f, Screen.width * 0.12f);
		
		// The audio overlay shares soundButton's centre but is smaller (0.13 against 0.18 of the
		// width), so it sits over the button and shows the muted state.
		audioClosed.transform.position = new Vector2 (Screen.width * 0.25f, Screen.height * 0.70f);
		audioClosed.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.13f, Screen.width * 0.13f);
			
		if (!PlayerProfile.audioOn) {
			audioClosed.SetActive (true);
		} else {
			audioClosed.SetActive (false);
		}

		contactButton.transform.position = new Vector2 (Screen.width * 0.25f, Screen.height * 0.55f);
		contactButton.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.18f, Screen.width * 0.18f);
		contactIcon.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.12f, Screen.width * 0.12f);


		languageButton.transform.position = new Vector2 (Screen.width * 0.5f, Screen.height * 0.625f);
		languageButton.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.18f, Screen.width * 0.18f);


		// Stacks the selector's children upward from the selector itself, each one 0.17 screen
		// widths higher: at a width of 1080, child 0 is 183.6 px up and child 1 is 367.2 px up.
		for (int i = 0; i < langSelect.transform.childCount; i++) {
			langSelect.transform.GetChild (i).transform.position = langSelect.transform.position + (i + 1) * Vector3.up * Screen.width * 0.17f;
		}	

		removeAdsButton.transform.position = new Vector2 (Screen.width * 0.75f, Screen.height * 0.70f);
		removeAdsButton.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.18f, Screen.width * 0.18f);
		removeAdsText.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.1f, Screen.width * 0.1f);
		removeAdsText.fontSize = FontScaler.GetScaledFontSize (11);

		restoreButton.transform.position = new Vector2 (Screen.width * 0.75f, Screen.height * 0.55f);
		restoreButton.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.18f, Screen.width * 0.18f);
		restoreText.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.1f, Screen.width * 0.1f);
		restoreText.fontSize = FontScaler.GetScaledFontSize (11);


		// The "closed" overlay is centred on restoreButton, which is the video-ads toggle.
		closed.transform.position = new Vector2 (Screen.width * 0.75f, Screen.height * 0.55f);
		closed.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.13f, Screen.width * 0.13f);

		cynevoText.transform.position = new Vector2 (Screen.width * 0.5f, Screen.height * 0.4f);
		cynevoText.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.6f, Screen.height * 0.1f);
		cynevoText.fontSize = FontScaler.GetScaledFontSize (26);

		facebookButton.transform.position = new Vector2 (Screen.width * 0.27f, Screen.height * 0.3f);
		facebookButton.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.18f, Screen.width * 0.18f);
		facebookIcon.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.12f, Screen.width * 0.12f);
		
		twitterButton.transform.position = new Vector2 (Screen.width * 0.5f, Screen.height * 0.3f);
		twitterButton.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.18f, Screen.width * 0.18f);
		twitterIcon.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.12f, Screen.width * 0.12f);

		cynevoButton.transform.position = new Vector2 (Screen.width * 0.73f, Screen.height * 0.3f);
		cynevoButton.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.18f, Screen.width * 0.18f);
		cynevoIcon.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.12f, Screen.width * 0.12f);

		settingsTitle.transform.position = new Vector2 (Screen.width * 0.5f, Screen.height * 0.85f);
		settingsTitle.GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width * 0.8f, Screen.height * 0.14f);
		settingsTitle.fontSize = FontScaler.GetScaledFontSize (50);
		// Scales are reset to 1 because startOutTween leaves most elements at scale 2. Without
		// this reset, the next ScaleFrom would settle at the wrong size.
		settingsTitle.transform.localScale = new Vector3 (1f, 1f, 1f);

		cynevoText.transform.localScale = new Vector3 (1f, 1f, 1f);

		soundButton.transform.localScale = new Vector3 (1f, 1f, 1f);	
		contactButton.transform.localScale = new Vector3 (1f, 1f, 1f);	
		restoreButton.transform.localScale = new Vector3 (1f, 1f, 1f);	
		removeAdsButton.transform.localScale = new Vector3 (1f, 1f, 1f);	
		facebookButton.transform.localScale = new Vector3 (1f, 1f, 1f);	
		twitterButton.transform.localScale = new Vector3 (1f, 1f, 1f);	
		cynevoButton.transform.localScale = new Vector3 (1f, 1f, 1f);	

		// This only ever turns the overlay on; turning it off is left to toggleVideoAds.
		if(!PlayerProfile.videoAdsShown){
			closed.SetActive(true);
		}
		updateLocalTexts ();
	}

	//Public
	public void startTween ()
	{
		// The layout must be fresh before the tweens, because MoveFrom and ScaleFrom animate from
		// an offset back to the current transform.
		reposition ();
		// A match means the current language is still listed in the selector, as on first open.
		// changeLanguage swaps it out and toggles the selector, and the openLangSelect call then
		// toggles it back, so the selector's visibility ends where it began.
		int langId = getLangIdFromSlug (LocalizationManager.currentLanguage);
		if (langId != -1) {
			changeLanguage (langId);
			openLangSelect ();
		}
		// The start point is far off-screen to the upper left. With a width of 1080 and a button
		// at x = 270, the local x starts at 2700 - 10800 = -8100, while the scale shrinks from 10
		// to its laid-out size over 0.5 s.
		iTween.MoveFrom (soundButton, iTween.Hash ("x", soundButton.transform.position.x * 10 - Screen.width * 10, "y", soundButton.transform.position.y * 10 + Screen.height * 2, "islocal", true, 
			"delay", 0, "time", 0.5));
		iTween.ScaleFrom (soundButton, new Vector3 (10f, 10f, 1), 0.5f); 

		iTween.MoveFrom (contactButton, iTween.Hash ("x", contactButton.transform.position.x * 10 - Screen.width * 10, "y", contactButton.transform.position.y * 10 + Screen.height * 2, "islocal", true, 
			"delay", 0, "time", 0.5));
		iTween.ScaleFrom (contactButton, new Vector3 (10f, 10f, 1), 0.5f); 

		iTween.MoveFrom (languageButton, iTween.Hash ("x", languageButton.transform.position.x * 10 - Screen.width * 10, "y", languageButton.transform.position.y * 10 + Screen.height * 2, "islocal", true, 
			"delay", 0, "time", 0.5));
		iTween.ScaleFrom (languageButton, new Vector3 (10f, 10f, 1), 0.5f); 

		iTween.MoveFrom (restoreButton, iTween.Hash ("x", restoreButton.transform.position.x * 10 - Screen.width * 10, "y", restoreButton.transform.position.y * 10 + Screen.height * 2, "islocal", true, 
			"delay", 0, "time", 0.5));
		iTween.ScaleFrom (restoreButton, new Vector3 (10f, 10f, 1), 0.5f); 

		iTween.MoveFrom (removeAdsButton, iTween.Hash ("x", removeAdsButton.transform.position.x * 10 - Screen.width * 10, "y", removeAdsButton.transform.position.y * 10 + Screen.height * 2, "islocal", true, 
			"delay", 0, "time", 0.5));
		iTween.ScaleFrom (removeAdsButton, new Vector3 (10f, 10f, 1), 0.5f); 

		iTween.MoveFrom (facebookButton, iTween.Hash ("x", facebookButton.transform.position.x * 10 - Screen.width * 10, "y", facebookButton.transform.position.y * 10 + Screen.height * 2, "islocal", true, 
			"delay", 0, "time", 0.5));
		iTween.ScaleFrom (facebookButton, new Vector3 (10f, 10f, 1), 0.5f); 

		iTween.MoveFrom (twitterButton, iTween.Hash ("x", twitterButton.transform.position.x * 10 - Screen.width * 10, "y", twitterButton.transform.position.y * 10 + Screen.height * 2, "islocal", true, 
			"delay", 0, "time", 0.5));
		iTween.ScaleFrom (twitterButton, new Vector3 (10f, 10f, 1), 0.5f); 

		iTween.MoveFrom (cynevoButton, iTween.Hash ("x", cynevoButton.transform.position.x * 10 - Screen.width * 10, "y", cynevoButton.transform.position.y * 10 + Screen.height * 2, "islocal", true, 
			"delay", 0, "time", 0.5));
		iTween.ScaleFrom (cynevoButton, new Vector3 (10f, 10f, 1), 0.5f); 

		// The title and text start from an offset of the cynevoButton position rather than their
		// own, so they come in from the same corner.
		iTween.MoveFrom (settingsTitle.gameObject, iTween.Hash ("x", cynevoButton.transform.position.x - Screen.width * 2, "y", cynevoButton.transform.position.y + Screen.height * 2, "islocal", true, 
			"delay", 0, "time", 0.5));
		iTween.ScaleFrom (settingsTitle.gameObject, new Vector3 (10f, 10f, 1), 0.5f);

		iTween.MoveFrom (cynevoText.gameObject, iTween.Hash ("x", cynevoButton.transform.position.x - Screen.width * 2, "y", cynevoButton.transform.position.y + Screen.height * 2, "islocal", true, 
			"delay", 0, "time", 0.5));
		iTween.ScaleFrom (cynevoText.gameObject, new Vector3 (10f, 10f, 1), 0.5f);
		// The sound is triggered at the same moment as the tweens, so it plays with the fly-in.
		GameController.Instance.zoomOutSuccessSrc.Play();
	}

	public void startOutTween ()
	{
		// Each element moves one screen width left and one screen height up in local space while
		// growing to scale 2; reposition later undoes both.
		iTween.MoveTo (soundButton, iTween.Hash ("x", soundButton.transform.position.x - Screen.width, "y", soundButton.transform.position.y + Screen.height, "islocal", true,
			"delay", 0, "time", 0.5)); 
		iTween.ScaleTo (soundButton, new Vector3 (2f, 2f, 1), 0.5f); 
		
		iTween.MoveTo (contactButton, iTween.Hash ("x", contactButton.transform.position.x - Screen.width, "y", contactButton.transform.position.y + Screen.height, "islocal", true,
			"delay", 0, "time", 0.5));
		iTween.ScaleTo (contactButton, new Vector3 (2f, 2f, 1), 0.5f); 
		
		iTween.MoveTo (restoreButton, iTween.Hash ("x", restoreButton.transform.position.x - Screen.width, "y", restoreButton.transform.position.y + Screen.height, "islocal", true,
			"delay", 0, "time", 0.5)); 
		iTween.ScaleTo (restoreButton, new Vector3 (2f, 2f, 1), 0.5f); 
		
		iTween.MoveTo (removeAdsButton, iTween.Hash ("x", removeAdsButton.transform.position.x - Screen.width, "y", removeAdsButton.transform.position.y + Screen.height, "islocal", true,
			"delay", 0, "time", 0.5));
		iTween.ScaleTo (removeAdsButton, new Vector3 (2f, 2f, 1), 0.5f); 
		
		iTween.MoveTo (facebookButton, iTween.Hash ("x", facebookButton.transform.position.x - Screen.width, "y", facebookButton.transform.position.y + Screen.height, "islocal", true,
			"delay", 0, "time", 0.5));
		iTween.ScaleTo (facebookButton, new Vector3 (2f, 2f, 1), 0.5f); 
		
		iTween.MoveTo (twitterButton, iTween.Hash ("x", twitterButton.transform.position.x - Screen.width, "y", twitterButton.transform.position.y + Screen.height, "islocal", true,
			"delay", 0, "time", 0.5));
		iTween.ScaleTo (twitterButton, new Vector3 (2f, 2f, 1), 0.5f); 

		iTween.MoveTo (cynevoButton, iTween.Hash ("x", cynevoButton.transform.position.x - Screen.width, "y", cynevoButton.transform.position.y + Screen.height, "islocal", true,
			"delay", 0, "time", 0.5));
		iTween.ScaleTo (cynevoButton, new Vector3 (2f, 2f, 1), 0.5f); 
		
		

		// The title exits toward a point offset from twitterButton, not from its own position.
		iTween.MoveTo (settingsTitle.gameObject, iTween.Hash ("x", twitterButton.transform.position.x - Screen.width, "y", twitterButton.transform.position.y + Screen.height, "islocal", true, 
			"delay", 0, "time", 0.5));
		iTween.ScaleTo (settingsTitle.gameObject, new Vector3 (2f, 2f, 1), 0.5f);

		// openLangSelect is a toggle, so it is only called when the selector is open; this closes
		// both it and the darkener.
		if (langSelect.activeSelf) {
			openLangSelect ();
		}

		iTween.MoveTo (languageButton, iTween.Hash ("x", languageButton.transform.position.x - Screen.width, "y", languageButton.transform.position.y + Screen.height, "islocal", true, 
			"delay", 0, "time", 0.5));
		// The language button shrinks back to scale 1 instead of growing to 2.
		iTween.ScaleTo (languageButton, new Vector3 (1f, 1f, 1), 0.5f);

		iTween.MoveTo (cynevoText.gameObject, iTween.Hash ("x", cynevoButton.transform.position.x - Screen.width, "y", cynevoButton.transform.position.y + Screen.height, "islocal", true, 
			"delay", 0, "time", 0.5));
		iTween.ScaleTo (cynevoText.gameObject, new Vector3 (2f, 2f, 1), 0.5f);

		// The clip on GameController's AudioSource is started 0.32 s in.
		GameController.Instance.GetComponent<AudioSource>().time = 0.32f;
		GameController.Instance.GetComponent<AudioSource>().Play ();	
	}


	public void SendEmail ()
	{
		
		string email = "hello@studio.example";
		// EscapeDataString percent-encodes the spaces as %20, so the subject survives in the
		// mailto URI.
		string subject = System.Uri.EscapeDataString ("Color Mill Feedback");
		Application.OpenURL ("mailto:" + email + "?subject=" + subject );
		
	}


	public void OpenFacebookPage(){
		Application.OpenURL ("https://www.facebook.com/examplestudio/");
		AnalyticsManager.Instance.trackOpenFacebookPage();
	}

	public void OpenTwitterPage(){
		Application.OpenURL ("https://www.twitter.com/examplestudiogames/");
		AnalyticsManager.Instance.trackOpenTwitterPage();
	}

	public void OpenWebPage(){
		Application.OpenURL ("http://www.studio.example/");
		AnalyticsManager.Instance.trackOpenCynevoPage();
	}

	public void BuyRemoveAds(){
		GameController.Instance.iapController.BuyRemoveAds ();
		AnalyticsManager.Instance.trackRemoveAdsClicked();
	}

	public void toggleVideoAds ()
	{
		// The stored flag and the overlay are each flipped on their own. They stay in agreement
		// only while "closed" is active exactly when videoAdsShown is false.
		PlayerProfile.setVideoAdsShown( !PlayerProfile.videoAdsShown );
		closed.SetActive (!closed.activeSelf);
		// The analytics branch reads the overlay after it has been flipped, so an active overlay
		// is reported as ads being turned off.
		if (closed.activeSelf) {
			AnalyticsManager.Instance.trackCloseVideoAds();
		}
		else{
			AnalyticsManager.Instance.trackOpenVideoAds();
		}
	}

	public void toggleAudio ()
	{
		// Unlike toggleVideoAds, the overlay here is set from the new flag value, so the two
		// always match.
		PlayerProfile.setAudioOn( !PlayerProfile.audioOn );

		if (!PlayerProfile.audioOn) {
			audioClosed.SetActive (true);
			AnalyticsManager.Instance.trackAudioOff();
		} else {
			audioClosed.SetActive (false);
			AnalyticsManager.Instance.trackAudioOn();
		}
	}



	public void openLangSelect ()
	{
		// This flips the selector and the darkener together; callers rely on it being a toggle,
		// not an open.
		langSelect.SetActive (!langSelect.activeSelf);
		darkener.SetActive (!darkener.activeSelf);
	}

	public void changeLanguage (int id)
	{

		// An id of -1 is what getLangIdFromSlug returns when there is no match, so it is ignored.
		if (id == -1) {
			return;	
		}
		// The flag sprite's asset name is taken as the current language's slug, so sprite names
		// must equal their slugs for the swap below to work.
		string previousSlug = flag.GetComponent<Image> ().sprite.name;
		flag.GetComponent<Image> ().sprite = getLangSprite (langArray [id]);
		// The localization is switched before any text refresh, so each updateLocalTexts call
		// reads strings in the new language.
		LocalizationManager.init (langArray [id]);
		LocalizationManager.currentLanguage = langArray [id];
		PlayerProfile.setLanguage(LocalizationManager.currentLanguage);
		updateLocalTexts();
		GameController.Instance.updateLocalTexts ();
		GameController.Instance.homeScreen.updateLocalTexts();
		// This completes the swap: if slot 0 held "TR" and the flag sprite was named X, the flag
		// now shows TR and slot 0 and its button now show X.
		langArray [id] = previousSlug;
		languageObjects [id].transform.Find ("Flag").gameObject.GetComponent<Image> ().sprite = getLangSprite (previousSlug);

		// Closes the selector, or reopens it when called from startTween.
		openLangSelect ();
	}

	private int getLangIdFromSlug (string slug)
	{
		// Linear search that returns the first matching index, or -1 when the slug is absent.
		for (int i = 0; i < langArray.Length; i++) {
			if (langArray [i] == slug) {
				return i;	
			}	
		}

		return -1;
	}

	private Sprite getLangSprite (string slug)
	{
		// Any slug other than "TR" falls back to langSprites[0]; "TR" needs at least two sprites
		// in the array.
		Sprite mySprite = langSprites [0];
		
		if (slug == "TR") {
			mySprite = langSprites [1];	
		}
		
			
		return mySprite;
	}

	public void updateLocalTexts (){
		settingsTitle.text = LocalizationManager.getLocalText(LocalSlugs.SETTINGS_TITLE, string.Empty);
		removeAdsText.text =  LocalizationManager.getLocalText(LocalSlugs.REMOVE_ADS, string.Empty);
		// restoreText carries the VIDEO_ADS string, which matches the video-ads toggle on
		// restoreButton.
		restoreText.text =  LocalizationManager.getLocalText(LocalSlugs.VIDEO_ADS, string.Empty);
	}
}
