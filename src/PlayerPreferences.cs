/*
 * Static wrappers around Unity PlayerPrefs for client settings and remembered login details. Start
 * seeds defaults for any missing key and then reads the stored username. The getters and setters
 * need no instance. Integer flags use 1 for on and 0 for off, and LoginScreenUI reads the remember
 * flags, username and password from here to prefill its fields.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Audio;

/* Description:
* used to save player preferences for the client. e.g if the user chose to remember their username for next login. 
*/
public class PlayerPreferences : MonoBehaviour
{   
    //all player preferences available
    private const string PREFS_SHOWDIVI = "showPriralix";
    private const string PREFS_REMEMBER_USERNAME = "rememberUsername";
    private const string PREFS_REMEMBER_PASSWORD = "rememberPassword";
    private const string PREFS_LOGINMUSIC = "LoginMusic";
    private const string PREFS_AUDIOVOLUME = "audioVolume";
    private const string PREFS_USERNAME = "username";
    private const string PREFS_PASSWORD = "password";

    private void Start()
    {
        InitDefaultPrefs();
        ReadPrefs();
    }

    /// <summary>
    /// Writes only keys that are absent, so existing choices survive a restart. The show flag and
    /// both remember flags default to 1, LoginMusic defaults to 0 (the login theme plays) and
    /// audioVolume defaults to 1.
    /// </summary>
    private static void InitDefaultPrefs()
    {
        //set default value if doesn't exist add 1 for true and 0 for false
        if (!PlayerPrefs.HasKey(PREFS_SHOWDIVI))
        {
            PlayerPrefs.SetInt(PREFS_SHOWDIVI, 1);
        }

        if (!PlayerPrefs.HasKey(PREFS_REMEMBER_USERNAME))
        {
            PlayerPrefs.SetInt(PREFS_REMEMBER_USERNAME, 1);
        }

        if (!PlayerPrefs.HasKey(PREFS_REMEMBER_PASSWORD))
        {
            PlayerPrefs.SetInt(PREFS_REMEMBER_PASSWORD, 1);
        }

        if (!PlayerPrefs.HasKey(PREFS_LOGINMUSIC))
        {
            PlayerPrefs.SetInt(PREFS_LOGINMUSIC, 0);
        }

        if (!PlayerPrefs.HasKey(PREFS_AUDIOVOLUME))
        {
            PlayerPrefs.SetFloat(PREFS_AUDIOVOLUME, 1);
        }
    }

    private static void ReadPrefs()
    {
        //stuff to read player preferences when the game is loaded/restarted
        if (PlayerPrefs.GetString(PREFS_USERNAME) != "")
        {
            string username = PlayerPrefs.GetString(PREFS_USERNAME);
        }
    }

    /// <summary>
    /// Resets only the three flags. LoginMusic, audioVolume and the stored credentials are left
    /// alone.
    /// </summary>
    public static void ResetPrefs()
    {
        PlayerPrefs.SetInt(PREFS_SHOWDIVI, 1);
        PlayerPrefs.SetInt(PREFS_REMEMBER_USERNAME, 1);
        PlayerPrefs.SetInt(PREFS_REMEMBER_PASSWORD, 1);
    }

    public static void SetShowPriralix(int show)
    {
        PlayerPrefs.SetInt(PREFS_SHOWDIVI, show);
    }

    /// <summary>
    /// Normalises the stored value: 1 returns 1, and anything else returns 0. That includes 0, 2,
    /// or a missing key, which GetInt reads as 0.
    /// </summary>
    public static int GetShowPriralix()
    {
        int showPriralix = PlayerPrefs.GetInt(PREFS_SHOWDIVI);

        if (showPriralix == 1)
        {
            return showPriralix;
        }
        else
            return 0;
    }

    #region "Login details to save"

    /// <summary>
    /// One value sets both remember flags so they stay equal. LoginScreenUI prefills only when both
    /// are 1.
    /// </summary>
    public static void WriteRememberLoginDetails(int remember)
    {       
        PlayerPrefs.SetInt(PREFS_REMEMBER_USERNAME, remember);
        PlayerPrefs.SetInt(PREFS_REMEMBER_PASSWORD, remember);
    }

    public static int GetRememberUsername()
    {
        return PlayerPrefs.GetInt(PREFS_REMEMBER_USERNAME);
    }

    public static int GetRememberPassword()
    {
        return PlayerPrefs.GetInt(PREFS_REMEMBER_PASSWORD);
    }

    public static void WriteUsername(string username)
    {
        PlayerPrefs.SetString(PREFS_USERNAME, username);
    }

    public static void WritePassword(string password)
    {
        PlayerPrefs.SetString(PREFS_PASSWORD, password);
    }

    /// <summary>
    /// GetString yields "" for a missing key, so this returns the stored name or "".
    /// </summary>
    public static string GetUsername()
    {
        string username;
        if (PlayerPrefs.GetString(PREFS_USERNAME) != "")
        {
            username = PlayerPrefs.GetString(PREFS_USERNAME);
        }
        else
            username = "";

        return username;
    }

    /// <summary>
    /// Same pattern as GetUsername, applied to the stored password.
    /// </summary>
    public static string GetPassword()
    {
        string password;
        if (PlayerPrefs.GetString(PREFS_PASSWORD) != "")
        {
            password = PlayerPrefs.GetString(PREFS_PASSWORD);
        }
        else
            password = "";

        return password;
    }
    #endregion
}
