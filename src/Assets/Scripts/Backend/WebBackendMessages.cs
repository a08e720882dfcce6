/*
 * Holds user-facing backend messages as inspector-editable fields and exposes each one through a
 * static property. The properties go through a lazy Instance that finds the scene's component, or
 * creates one with the default texts when none exists. Replace fills numbered "$n" placeholders in
 * those texts.
 */
using UnityEngine;

public class WebBackendMessages : MonoBehaviour
{
    #region Game Invite
    [SerializeField, Header("Game Invite")] private string _successOnSendGameInvite = "Invite sent";
    [SerializeField] private string _failedToSendGameInvite = "Failed to send game invite";
    [SerializeField] private string _successOnSendRandomGameInvite = "Game will appear when opponent has been found!";
    [SerializeField] private string _failedToSendRandomGameInvite = "Failed to send game invite";
    [SerializeField] private string _failedToRespondOnGameRequest = "Failed to send invite respons";
    #endregion

    #region Game Collect
    /// <summary>
    /// "$1" is a placeholder that Replace fills with its first argument.
    /// </summary>
    [SerializeField, Header("Game Collect")] private string _successOnCollectBet = "You received $1 coins";
    [SerializeField] private string _failedToCollectBet = "Failed to collect";
    [SerializeField] private string _failedToCollectAlready = string.Empty;
    #endregion

    #region Facebook
    [SerializeField, Header("Facebook")] private string _successOnSendInviteToFacebook = "Invite sent";
    [SerializeField] private string _failedToSendInviteToFacebook = "Failed to send Facebook invite";
    #endregion

    #region Friend
    [SerializeField, Header("Friend")] private string _failedToSendSearch = "Invite sent";
    [SerializeField] private string _successOnSendFriendInvite = "Invite sent";
    [SerializeField] private string _failedToSendFriendInvite = "Failed to send friend invite";
    #endregion

    #region Version
    [SerializeField, Header("Version")] private string _invalidVersion = "Sorry, but you have to update the game";
    [SerializeField] private string _updateGame = "Please update your game";
    #endregion

    #region Connection
    [Header("Connection"), SerializeField] private string _checkConnection = "Please check your connection";
    #endregion

    /// <summary>
    /// Cached by the Instance getter and shared by all static properties.
    /// </summary>
    private static WebBackendMessages instance = null;

    #region Properties
    public static string SuccessOnSendGameInvite { get { return Instance._successOnSendGameInvite; } }
    public static string FailedToSendGameInvite { get { return Instance._failedToSendGameInvite; } }
    public static string SuccessOnSendRandomGameInvite { get { return Instance._successOnSendRandomGameInvite; } }
    public static string FailedToSendRandomGameInvite { get { return Instance._failedToSendRandomGameInvite; } }
    public static string FailedToRespondOnGameRequest { get { return Instance._failedToRespondOnGameRequest; } }
    public static string SuccessOnCollectBet { get { return Instance._successOnCollectBet; } }
    public static string FailedToCollectBet { get { return Instance._failedToCollectBet; } }
    public static string FailedToCollectAlready { get { return Instance._failedToCollectAlready; } }
    public static string SuccessOnSendInviteToFacebook { get { return Instance._successOnSendInviteToFacebook; } }
    public static string FailedToSendInviteToFacebook { get { return Instance._failedToSendInviteToFacebook; } }
    public static string FailedToSendSearch { get { return Instance._failedToSendSearch; } }
    public static string SuccessOnSendFriendInvite { get { return Instance._successOnSendFriendInvite; } }
    public static string FailedToSendFriendInvite { get { return Instance._failedToSendFriendInvite; } }
    public static string InvalidVersion { get { return Instance._invalidVersion; } }
    public static string UpdateGame { get { return Instance._updateGame; } }
    public static string CheckConnection { get { return Instance._checkConnection; } }
    #endregion
    #region Duplicator Control
    /// <summary>
    /// Reading Instance may find or create another object. Only the component that ends up as the
    /// instance is kept across scene loads; other copies are left as they are.
    /// </summary>
    void Awake()
    {
        if (Instance.Equals(this)) { DontDestroyOnLoad(instance.gameObject); }
    }
    #endregion

    #region Instance
    /// <summary>
    /// Looks up the cache first, then the scene. If neither has one, it creates a new GameObject
    /// whose component holds the field defaults, so the static properties never read a null
    /// instance.
    /// </summary>
    private static WebBackendMessages Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(WebBackendMessages)) as WebBackendMessages;

                if (instance == null)
                {
                    GameObject go = new GameObject("WebBackendMessages");
                    instance = go.AddComponent<WebBackendMessages>();
                }
            }

            return instance;
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Replaces "$1", "$2" and so on in order with each argument's ToString. For example,
    /// Replace("You received $1 coins", 50) gives "You received 50 coins". Placeholders without a
    /// matching argument are left in place.
    /// </summary>
    public static string Replace(string str, params object[] objs)
    {
        for (int i = 0; i < objs.Length; i++)
        {
            str = str.Replace("$" + (i + 1), objs[i].ToString());
        }

        return str;
    }
    #endregion
}
