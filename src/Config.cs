/*
 * Holds shared compile-time constants for networking, movement, render distance and animation
 * flags, plus the client version, which is read from Application.version and trimmed of whitespace
 * on each access.
 */
using UnityEngine;

public class Config
{
    public const string LOCAL_HOST = "127.0.0.1";
    public const string TEST_SERVER = "203.0.113.10";

    public const string SERVER_IP = "203.0.113.20";
    public const int LOGOUT_KEY = 1243953842;
    public const int SERVER_PORT = 3194;
    public const int MAX_PACKET_LENGTH = 16000;
    public const int SERVER_TICK_RATE = 100;
    public const float PLAYERSPEED = 4f;
    public const float RENDER_DISTANCE = 128f;
    public static string CLIENT_VERSION => Application.version.Trim();

    #region Animations

    /// <summary>
    /// Byte flags that pick animation end behaviour.
    /// </summary>
    public const byte ANIMATION_REVERT_TO_IDLE = 1;
    public const byte ANIMATION_NO_REVERT = 2;

    #endregion Animations
}
