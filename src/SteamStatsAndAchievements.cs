/*
 * Keeps Steam achievements in sync through Steamworks. Once Steam is initialized, OnEnable
 * registers the stat callbacks and Update keeps requesting current stats until the request is
 * accepted. OnUserStatsReceived then copies each achievement's unlocked flag into the local table
 * and marks the stats valid. Only after that does Update check the crab level achievements during
 * Crab madness; other code unlocks the rest through Achieve. UnlockAchievement marks the entry,
 * sets it in Steam and raises m_bStoreStats, and Update retries StoreStats until it succeeds.
 */
using System;
using System.Linq;
using Assets.Code;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.GameLogic.UI.Dialogues;
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;
using Steamworks;

public class SteamStatsAndAchievements : MonoBehaviour
{
    /// <summary>
    /// Set from SteamUtils.GetAppID in OnEnable. It stays default if Steam was not initialized at
    /// that point.
    /// </summary>
    private CGameID m_GameID;
    /// <summary>
    /// True once RequestCurrentStats has been accepted. While it is false, Update asks again every
    /// frame.
    /// </summary>
    private bool m_bRequestedStats;
    /// <summary>
    /// Only a successful stats callback sets this. It gates the achievement checks in Update so
    /// that IsAchieved reflects Steam's state first.
    /// </summary>
    private bool m_bStatsValid;
    /// <summary>
    /// Marks a pending store request; it is cleared only when StoreStats returns true.
    /// </summary>
    private bool m_bStoreStats;

    /// <summary>
    /// Kept in fields so the callback registrations stay referenced for the component's lifetime.
    /// </summary>
    protected Callback<UserStatsReceived_t> m_UserStatsReceived;
    protected Callback<UserStatsStored_t> m_UserStatsStored;
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;

    private class Achievement_t
    {
        public Achievement m_eAchievementID;
        public string m_strName;
        public string m_strDescription;
        public string sprite;
        /// <summary>
        /// Starts false. OnUserStatsReceived overwrites it from Steam, or UnlockAchievement sets
        /// it.
        /// </summary>
        public bool m_bAchieved;

        public Achievement_t(Achievement achievementId, string name, string desc,
            string sprite)
        {
            m_eAchievementID = achievementId;
            m_strName = name;
            m_strDescription = desc;
            m_bAchieved = false;
            this.sprite = sprite;
        }
    }

    /// <summary>
    /// Member names are sent to Steam via ToString() as achievement API names, so renaming one
    /// changes which achievement is read or set.
    /// </summary>
    public enum Achievement
    {
        ACH_CRAB_LV5 = 0,
        ACH_CRAB_LV10 = 1,
        ACH_CONQUEROR_CRAB = 2,
        ACH_CONQUEROR_CRAB2 = 3,
        ACH_KING_OF_THE_OCEAN = 4,
        ACH_PIRATE_HAT = 5,
        ACH_PIRATE_SABRE = 6,
        ACH_XMAS_BIBOS_ROBOT = 7,
        ACH_XMAS_BIBOS_BONE = 8,
        ACH_XMAS_ALPHA_GREATWHITE = 9,
        ACH_MOSA = 10,
    }

    private static SteamStatsAndAchievements _instance;
    /// <summary>
    /// One entry per Achievement. Lookups use Array.Find on the id, so order does not matter.
    /// </summary>
    private Achievement_t[] m_Achievements = new Achievement_t[]
    {
        new Achievement_t(Achievement.ACH_CRAB_LV5, "Giant crab", "Grow a Crab to Level 5", "crab_silver"),
        new Achievement_t(Achievement.ACH_CRAB_LV10, "King crab", "Grow a Crab to Level 10", "crab_gold"),
        new Achievement_t(Achievement.ACH_CONQUEROR_CRAB, "Conqueror crab April 2016", "As a King Crab defeat the Evil King Crab and take his scepter. ( 2016 Special Achievement )", "crab_conqueror"),
        new Achievement_t(Achievement.ACH_CONQUEROR_CRAB2, "Conqueror crab", "As a King Crab defeat the Evil King Crab and take his scepter.", "crab_conqueror"),
        new Achievement_t(Achievement.ACH_KING_OF_THE_OCEAN, "King of the Ocean", "Defeat the Great white shark!", "king_of_the_ocean"),
        new Achievement_t(Achievement.ACH_PIRATE_HAT, "Cabin Boy", "Gather 5 pirate coins!", "cabin_boy"),
        new Achievement_t(Achievement.ACH_PIRATE_SABRE, "First Mate", "Gather 10 pirate coins!", "first_mate"),
        new Achievement_t(Achievement.ACH_XMAS_BIBOS_ROBOT, "Mecha Bibos", "Merry Christmas!", "bibos_robot"),
        new Achievement_t(Achievement.ACH_XMAS_BIBOS_BONE, "Fossil Bibos", "Merry Christmas!","bibos_bone"),
        new Achievement_t(Achievement.ACH_XMAS_ALPHA_GREATWHITE, "Alpha Greatwhite", "Merry Christmas!","alpha_greatwhite"),
        new Achievement_t(Achievement.ACH_MOSA, "Cretaceous reptile", "Defeat the Prognathodon!","mosa-achievment"),
    };


    public static SteamStatsAndAchievements Instance
    {
        get
        {
            // Unity's bool conversion also treats a destroyed instance as missing, so a new one is
            // loaded from the prefab in Resources. Awake on the new object assigns _instance
            // before the assignment here repeats it.
            if (!_instance)
            {
                _instance = (Instantiate(Resources.Load("#Steammanager")) as GameObject)
                    .GetComponent<SteamStatsAndAchievements>();
            }
            return _instance;
        }
        private set { _instance = value; }
    }

    private void Awake()
    {
        // Any copy that wakes takes over the singleton, so the last one to wake wins.
        Instance = this;
    }

    private void OnEnable()
    {
        if (!SteamManager.Initialized)
            return;

        m_GameID = new CGameID(SteamUtils.GetAppID());

        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

        // Resetting both flags on every enable forces a fresh stats request.
        m_bRequestedStats = false;
        m_bStatsValid = false;
    }

    private void Update()
    {
        if (!SteamManager.Initialized)
            return;

        if (!m_bRequestedStats)
        {
            if (!SteamManager.Initialized)
            {
                m_bRequestedStats = true;
                return;
            }

            // If Steam rejects the request this returns false. The flag then stays false and the
            // request is retried next frame.
            var bSuccess = SteamUserStats.RequestCurrentStats();
            m_bRequestedStats = bSuccess;
        }

        if (!m_bStatsValid)
            return;

        if (Gameplay.Instance.GameMode == Gameplay.Mode.Crab_madness && PlayerController.Instance != null)
        {
            var player = PlayerController.Instance.CurrentLivingEntity;

            if (player != null)
            {
                for (var i = 0; i < m_Achievements.Length; i++)
                {
                    var ach = m_Achievements[i];

                    // Already unlocked entries are skipped, so each unlock happens once. A RedCrab
                    // already at level 10 unlocks both LV5 and LV10 in the same pass.
                    if (IsAchieved(ach.m_eAchievementID)) continue;

                    switch (ach.m_eAchievementID)
                    {
                        case Achievement.ACH_CRAB_LV5:
                            if (player is RedCrab && player.Level >= 5)
                            {
                                UnlockAchievement(ach);
                            }
                            break;
                        case Achievement.ACH_CRAB_LV10:
                            if (player is RedCrab && player.Level >= 10)
                            {
                                UnlockAchievement(ach);
                            }
                            break;
                    }
                }
            }
        }

        if (m_bStoreStats)
        {
            bool bSuccess = SteamUserStats.StoreStats();
            // A failed store keeps the flag set, so the next frame tries again.
            m_bStoreStats = !bSuccess;
        }
    }

    public static string GetName(Achievement achievementId)
    {
        var achievement = Array.Find(Instance.m_Achievements, t => t.m_eAchievementID == achievementId);
        // Unknown ids return the literal string "null", not a null reference.
        if (achievement == null)
            return "null";
        return achievement.m_strName;
    }

    public static string GetDescription(Achievement achievementId)
    {
        var achievement = Array.Find(Instance.m_Achievements, t => t.m_eAchievementID == achievementId);
        if (achievement == null)
            return "null";
        return achievement.m_strDescription;
    }

    public static string GetIcon(Achievement achievementId)
    {
        var achievement = Array.Find(Instance.m_Achievements, t => t.m_eAchievementID == achievementId);
        if (achievement == null)
            return "null";
        return achievement.sprite;
    }

    public static bool IsAchieved(Achievement achievementId)
    {
        var achievement = Array.Find(Instance.m_Achievements, t => t.m_eAchievementID == achievementId);
        // Reads the cached flag, which stays false until the stats callback or an unlock sets it.
        return achievement.m_bAchieved;
    }

    private void UnlockAchievement(Achievement_t achievement)
    {
        // Sessions with cheats used never unlock anything, locally or in Steam.
        if (PlayerCurrency.UsedCheat)
            return;

        // Marked locally first so the Update loop skips it from the next frame on.
        achievement.m_bAchieved = true;

        SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());

        // The upload itself waits for Update, which calls StoreStats.
        m_bStoreStats = true;

        ArchievementDialogue.Show(achievement.m_strName, achievement.m_strDescription, achievement.sprite);
    }

    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if (!SteamManager.Initialized)
            return;

        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("Received stats and achievements from Steam\n");

                m_bStatsValid = true;

                for (int iAch = 0; iAch < m_Achievements.Length; ++iAch)
                {
                    Achievement_t ach = m_Achievements[iAch];

                    // The out argument writes straight into the entry's m_bAchieved, so the local
                    // table mirrors Steam for every id whose call succeeds.
                    bool ret = SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved);
                    if (ret)
                    {
                    }
                    else
                    {
                        Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " +
                                         ach.m_eAchievementID + "\nIs it registered in the Steam Partner site?");
                    }
                }
            }
            else
            {
                // On a failed result m_bStatsValid stays false, so the automatic crab achievement
                // checks do not run.
                Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("StoreStats - success");
            }
            else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
            {
                Debug.Log("StoreStats - some failed to validate");
                // Some stats were rejected. A synthetic OK received callback reloads the
                // achievement flags from Steam, replacing local values that did not stick.
                UserStatsReceived_t callback;
                callback = new UserStatsReceived_t();
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)m_GameID;
                OnUserStatsReceived(callback);
            }
            else
            {
                Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnAchievementStored(UserAchievementStored_t pCallback)
    {
        if ((ulong) m_GameID == pCallback.m_nGameID)
        {
            // A max progress of zero marks a full unlock; otherwise the callback reports progress.
            if (pCallback.m_nMaxProgress == 0)
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            }
            else
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" +
                          pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }
    
    public static void Achieve(Achievement achievementId)
    {
        var achievement = Array.Find(Instance.m_Achievements, t => t.m_eAchievementID == achievementId);
        // Ids missing from the table are ignored. Found ones go through the same cheat check and
        // store path as the unlocks in Update.
        if (achievement == null)
            return;
        Instance.UnlockAchievement(achievement);
    }
}
