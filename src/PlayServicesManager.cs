/*
 * Opens the platform's leaderboard screen through Unity's Social API. Instance returns a manager
 * already in the scene or, failing that, makes one on its own object that is kept across scene
 * loads, so callers never need to place it.
 */
using UnityEngine;

/// <summary>
/// The sign-in and leaderboard service.
/// </summary>
public class PlayServicesManager : MonoBehaviour
{
    private static PlayServicesManager _instance;

    public static PlayServicesManager Instance
    {
        get
        {
            // A destroyed instance also compares equal to null through Unity's equality, so the
            // lookup runs again in that case too.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PlayServicesManager)) as PlayServicesManager;
                if (_instance == null)
                {
                    var container = new GameObject("PlayServicesManager");
                    DontDestroyOnLoad(container);
                    _instance = container.AddComponent<PlayServicesManager>();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Signs the player in first when needed; a failed sign-in shows nothing.
    /// </summary>
    public void showLeaderboard()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
            return;
        }
        Social.localUser.Authenticate(success =>
        {
            if (success)
            {
                Social.ShowLeaderboardUI();
            }
        });
    }
}
