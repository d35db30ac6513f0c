/// <summary>
/// Shared constants: three reserved ids, an inch factor and player-prefs keys for login, language,
/// the default army and labels. ChatModel and ChatService store the three chat keys as 1 for on and
/// 0 for off, and any stored value other than 1 reads as off.
/// </summary>
public static class LocalConstants
{

    public const int SPECIAL_METER_ID = 27;
    public const int TEXT_ON_TABLE_ID = 28;
    public const int TIMER_ON_TABLE_ID = 29;

    public const float INCH_TO_PIXEL = 25.4f;

    public const string USERNAME = "username";
    public const string PASSWORD = "password";
    public const string LANGUAGE = "language";
    public const string AUTO_LOGIN = "autoLogin";

    public const string GUEST_USERNAME = "guestUsername";
    public const string GUEST_ID = "guestId";

    public const string DEFAULT_ARMY_ID = "defaultArmyId";

    public const string CHAT_LOG_MOVEMENT = "chatLogMovement";
    public const string USE_CENTIMETERS = "useCentimeters";
    public const string HIDE_CURSORS = "hideCursors";

    public const string LABELS_NAME_ACTIVE = "LABELS_NAME_ACTIVE";
}
