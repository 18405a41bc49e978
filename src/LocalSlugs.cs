/*
 * Collects the string keys of the game's text entries as public static fields, each value being
 * the camelCase spelling of its field name. The fields are static but neither readonly nor const,
 * so any code can reassign them at runtime. Several entries come in numbered families of five
 * variants. The rest are single keys for titles, prompts, ad options, notifications and GIF
 * sharing status.
 */
using UnityEngine;

public class LocalSlugs
{

	public static string GAME_TITLE = "gameTitle";
	public static string LEVEL = "level";
	public static string SHARE = "share";
	public static string SETTINGS_TITLE = "settingsTitle";
    public static string REMOVE_ADS = "removeAds";
    public static string VIDEO_ADS = "videoAds";
	/// <summary>
	/// Each family numbers its five variants 1 to 5, with the same digit in both the field name and
	/// the key string.
	/// </summary>
	public static string IDLE_MESSAGE1 = "idleMessage1";
	public static string IDLE_MESSAGE2 = "idleMessage2";
	public static string IDLE_MESSAGE3 = "idleMessage3";
	public static string IDLE_MESSAGE4 = "idleMessage4";
	public static string IDLE_MESSAGE5 = "idleMessage5";
	public static string FURIOUS_TAP1 = "furiousTap1";
	public static string FURIOUS_TAP2 = "furiousTap2";
	public static string FURIOUS_TAP3 = "furiousTap3";
	public static string FURIOUS_TAP4 = "furiousTap4";
	public static string FURIOUS_TAP5 = "furiousTap5";
	public static string CONSECUTIVE_MISS1 = "consecutiveMiss1";
	public static string CONSECUTIVE_MISS2 = "consecutiveMiss2";
	public static string CONSECUTIVE_MISS3 = "consecutiveMiss3";
	public static string CONSECUTIVE_MISS4 = "consecutiveMiss4";
	public static string CONSECUTIVE_MISS5 = "consecutiveMiss5";
	public static string EARN_MORE_BALLS = "earnMoreBalls";
	public static string UNDO_MOVE = "undoMove";
	public static string YES = "yes";
    public static string NO = "no";
    public static string DONT_SHOW_AGAIN = "dontShowAgain";
	public static string PREPARING = "preparing";
	public static string WAIT_FOR_IT = "waitForIt";
	public static string LOCAL_NOTIF1 = "localNotif1";
	public static string LOCAL_NOTIF2 = "localNotif2";
	public static string MORE_TO_COME = "moreToCome";
	public static string BALLS_LEFT = "ballsLeft";
	public static string CREATING_GIF_FILE = "creatingGifFile";
    public static string UPLOADING_GIPHY = "uploadingGiphy";
    public static string ERROR_OCCURED = "errorOccured";
}
