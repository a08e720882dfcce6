/*
 * Fills a content area with leaderboard rows for one level. When logged in, it shows the first
 * amountOfEntries entries after sorting, and if the player isn't among them their entry replaces
 * the last row. When logged out, it locks the logged-in section and shows only the player's row.
 * Old rows are told to hide before new ones are made, and the friend ids shown are gathered for
 * DisposeUnusedFriends.
 */
using UnityEngine;

public class UILeaderboardContent : MonoBehaviour
{
    [Header("Contents")]
    [SerializeField]
    private RectTransform contentTransform;

    [SerializeField]
    private UILeaderboardPlayer leaderboardPrefab;

    [Header("Logged in contents")]
    [SerializeField]
    private UILockable loggedInLockable;

    [SerializeField]
    private int amountOfEntries = 3;

    /// <summary>
    /// Ids of the non-player rows. They are appended on each update and cleared only by
    /// ClearLeaderboard.
    /// </summary>
    private long[] currentFriendIds = new long[0];
    private UILeaderboardPlayer[] leaderboardPlayers = new UILeaderboardPlayer[0];

    public void RefreshLeaderboard(Data.LevelInfo li, bool isImmediate = false)
    {
        bool isLoggedIn = MonoSingleton<WebBackendHandler>.Instance.IsLoggedIn;

        loggedInLockable.SetLock(!isLoggedIn);

        if (isLoggedIn)
            UpdateLeaderboard(li, isImmediate);
        else
            SetNotLoggedInLeaderboard(li);
    }

    private void UpdateLeaderboard(Data.LevelInfo li, bool isImmediate)
    {
        // Hide current entires
        for (int i = 0; i < leaderboardPlayers.Length; i++)
        {
            // delay = (count − i + 1) × 0.1. With three rows, row 0 waits 0.4 s, row 1 0.3 s and
            // row 2 0.2 s, so the lower rows go first. The old rows are only told to hide, and the
            // array is replaced further down.
            float delay = (leaderboardPlayers.Length - i + 1) * 0.1f;
            leaderboardPlayers[i].Hide(delay, isImmediate);
        }

        // Add new entries
        long userFacebookId = Prefs.GetFacebookId();
        var li_lb = MonoSingleton<Leaderboard>.Instance.GetEntry(li.WorldId, li.Id);
        li_lb.Sort();

        // Stays a default entry if the player has no entry.
        WebDataLevelGet.Entry iPlayer = new WebDataLevelGet.Entry();
        for (int i = 0; i < li_lb.Entries.Length; i++)
        {
            var entry = li_lb.Entries[i];
            if (entry.Id == userFacebookId)
            {
                iPlayer = entry;
                break;
            }
        }

        // Takes the first min(amountOfEntries, entry count) sorted entries.
        WebDataLevelGet.Entry[] entries = new WebDataLevelGet.Entry[Mathf.Min(amountOfEntries, li_lb.Entries.Length)];
        for (int i = 0; i < entries.Length; i++)
            entries[i] = li_lb.Entries[i];

        // If the player is not among them, the slot at amountOfEntries − 1 is swapped for their
        // entry. Example: with 3 rows and the player ranked 7th, the rows are 1st, 2nd and the
        // player.
        if (!ArrayUtility.Exists(entries, iPlayer))
        {
            ArrayUtility.RemoveAt(ref entries, amountOfEntries - 1);
            ArrayUtility.Insert(ref entries, iPlayer, amountOfEntries - 1);
        }

        leaderboardPlayers = new UILeaderboardPlayer[Mathf.Min(entries.Length, amountOfEntries)];
        for (int i = 0; i < entries.Length; i++)
        {
            var entry = entries[i];
            var uiLBPlayer = Instantiate(leaderboardPrefab);
            bool isMe = entry.Id.Equals(userFacebookId);
            uiLBPlayer.Set(i, entry.Name, entry.Points, isMe, false, entry.Id);
            uiLBPlayer.SetVisibility(true);

            if (!isMe)
                ArrayUtility.Add(ref currentFriendIds, entry.Id);

            var uiLBPlayerTransform = uiLBPlayer.GetComponent<RectTransform>();
            uiLBPlayerTransform.SetParent(contentTransform);
            uiLBPlayerTransform.localScale = Vector3.one;

            // Rows appear 1.25 s, 1.35 s, 1.45 s and so on after the call, each 0.1 s after the
            // one above.
            uiLBPlayer.Show(1.25f + (i * 0.1f), i, isImmediate);

            leaderboardPlayers[i] = uiLBPlayer;
        }
    }

    /// <summary>
    /// Old rows are hidden at once. The loop doesn't break, so the last entry matching the player
    /// wins; with no match, the row shows a default entry that is not marked as the player.
    /// </summary>
    private void SetNotLoggedInLeaderboard(Data.LevelInfo li)
    {
        // Hide current entires
        for (int i = 0; i < leaderboardPlayers.Length; i++)
        {
            float delay = (leaderboardPlayers.Length - i + 1) * 0.1f;
            leaderboardPlayers[i].Hide(delay, true);
        }

        // Add new entries
        long userFacebookId = Prefs.GetFacebookId();
        var li_lb = MonoSingleton<Leaderboard>.Instance.GetEntry(li.WorldId, li.Id);

        // There will always be one (our) entry.
        leaderboardPlayers = new UILeaderboardPlayer[1];

        WebDataLevelGet.Entry iPlayer = new WebDataLevelGet.Entry();
        for (int i = 0; i < li_lb.Entries.Length; i++)
        {
            var entry = li_lb.Entries[i];
            if (!entry.Id.Equals(userFacebookId))
                continue;

            iPlayer = entry;
        }

        var uiLBPlayer = Instantiate(leaderboardPrefab);
        uiLBPlayer.Set(0, iPlayer.Name, iPlayer.Points, iPlayer.Id.Equals(userFacebookId), true);
        uiLBPlayer.SetVisibility(true);

        var uiLBPlayerTransform = uiLBPlayer.GetComponent<RectTransform>();
        uiLBPlayerTransform.SetParent(contentTransform);
        uiLBPlayerTransform.localScale = Vector3.one;

        uiLBPlayer.Show(0f, 0, true);

        leaderboardPlayers[0] = uiLBPlayer;
    }

    /// <summary>
    /// Each row's Dispose is called only when asked, before its GameObject is destroyed.
    /// </summary>
    public void ClearLeaderboard(bool unloadFriendsImages = false)
    {
        for (int i = 0; i < leaderboardPlayers.Length; i++)
        {
            if (unloadFriendsImages)
                leaderboardPlayers[i].Dispose();

            Destroy(leaderboardPlayers[i].gameObject);
        }

        currentFriendIds = new long[0];
        leaderboardPlayers = new UILeaderboardPlayer[0];
    }

    /// <summary>
    /// Passes the collected ids with false, and only if the Friends singleton exists.
    /// </summary>
    public void DisposeUnusedFriends()
    {
        if (MonoSingleton<Friends>.Instance != null)
            MonoSingleton<Friends>.Instance.Dispose(currentFriendIds, false);
    }
}
