/*
 * Holds game-wide settings and lookup tables parsed from one text database string. The string is
 * split into sections, each opened by a line of "#" plus the section name, with one
 * comma-separated record per row. LoadInfo fetches each section with DBFindSection and hands its
 * rows to the Load* methods or to the nested *Data constructors, which fill the static fields and
 * arrays. Order matters: CountryCode has to be set before LoadInfo, the IAP tier must be known
 * before the Gold rows are parsed, and every ADConfigData row writes the static SpinWheelInterval.
 * The helper methods (levels, leagues, bots, wheels, energy) read these statics, so they depend on
 * a completed LoadInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CommonDB
{
    #region Public Static Fields
    /* ---------------------------------
	 * Game Info
	 * ---------------------------------*/
    public static string GameName;
    public static string BundleID;
    public static int MinVersion;
    public static int RecomandedVersion;
    public static int ReleaseVersion;
    public static string TelegramChannelID;
    public static string InstagramID;
    public static string TelegramSupportID;
    public static string GiftCode; //gift target
    public static SafeInt GiftGold;    //gift amount
    public static string GiftChannel;
    public static int MaxInviteCount;
    public static SafeInt InviteRedeemGold;
    public static int DailyRewardInterval;   //how long do we have to wait until else reset the days

    public static string[] TipOfTheDays;

    /* ---------------------------------
	 * Game Constants
	 * ---------------------------------*/
    public static string DefaultUserRow;

    /* ---------------------------------
	 * Push Notification Info
	 * ---------------------------------*/
    public static string OneSignalId;
    public static string[] OneSignalTags;

    /* ---------------------------------
	 * GameMenu/Game Constants
	 * ---------------------------------*/
    public static int AvatarCount = 9;
    /// <summary>
    /// EnergyCurrentAmount divides by this value, so one unit of energy is gained for each
    /// EnergyRecharge units of GameManager.CurrentTimeRough. Nothing in this class assigns it.
    /// </summary>
    public static SafeInt EnergyRecharge = 900;
    public static SafeInt FillEnergyCost = 500;
    /// <summary>
    /// Matched as a substring against every row of the AD and IAP tier sections, so it has to be
    /// set before LoadInfo. Nothing in this class assigns it.
    /// </summary>
    public static string CountryCode = "";
    public static int ADCountryTier = 0;
    public static int IAPCountryTier = 0;
    public static float GoldShopPossibility = 0.7f;
    /// <summary>
    /// Each ADConfigData row overwrites this while it is parsed, so after LoadInfo it holds the
    /// value from the last row of the AD Config section that was chosen.
    /// </summary>
    public static SafeInt SpinWheelInterval = 0;
    public static int MMScoreUp;     //How much online oponnent score will up if user won
    public static int MMScoreDown;   //How much online oponnent score will down if user lost

    /// <summary>
    /// Unix epoch reference point. It is built without a DateTimeKind, so its Kind is Unspecified.
    /// </summary>
    public static DateTime BeginingOfTime = new DateTime(1970, 1, 1, 0, 0, 0);
    #endregion

    #region Public Static Tables
    public static ExperimentData[] Experiments;

    public static ADConfigData[] AdConfigs;
    public static ADSystemData[] AdSystemKeys;

    public static OurGameData[] OurGames;

    public static DiffData[] Diffs;
    public static SpinWheelData[] SpinWheels;
    public static BuyGoldData[] BuyGoldItems;
    public static LeagueData[] Leagues;
    public static OperationData[] Operations;
    public static MissionData[] Missions;
    public static FighterData[] Fighters;
    public static MissileData[] Missiles;
    public static GroundUnitData[] GroundUnits;
    #endregion

    #region Static Mission Params
    /// <summary>
    /// RespawnDelay and RespawnCost are overwritten from the Game Constants section. The other
    /// fields in this group come from the mission-params section through LoadMissionParams.
    /// </summary>
    public static SafeFloat OnlineScoreMltplyr = 1f;
    public static float ScorePerDamage = 1f;
    public static float ScorePerKill = 1f;
    public static float GoldPerScore = 1f;
    public static float GoldToMissilePerScore = 1f;

    public static float DifficultyMltplyr = 1f;
    public static float DifficultyPower = 1f;
    public static float DifficultyHealthMltplyr = 1f;
    public static float DifficultyMissileMltplyr = 1f;

    public static float RespawnDelay = 5f;
    public static SafeInt RespawnCost = 200;
    #endregion

    #region Conditioned-Local-Path
    public static string LocalPath
    {
        get { return Application.persistentDataPath + "/commondb.dat"; }
    }

    public static string LocalDicPath
    {
        // Holds a {0} placeholder, so callers have to pass it through string.Format to get a
        // concrete file name under persistentDataPath.
        get { return Application.persistentDataPath + "/Dic{0}.txt"; }
    }
    #endregion

    #region Loading CommonDB
    /// <summary>
    /// Returns false only when the client build is older than MinVersion. In that case it returns
    /// right after Game Info, and every later static keeps whatever it held before. A missing
    /// section or a malformed number throws out of this method instead of returning false.
    /// </summary>
    public static bool LoadInfo(string strDatabaseInfo)
    {
        LoadGameInfo(DBFindSection(strDatabaseInfo, "Game Info").Rows[0]);
        // The version check has to follow LoadGameInfo, because MinVersion is only set there. For
        // example, with MinVersion 12 a client at version 11 sees the force-upgrade message.
        if (GameManager.Me.Version < MinVersion)
        {
            StartMessage.Show(StartMessage.START_MSG.ForceUpgrade);
            return false;
        }

        LoadGameConstants(DBFindSection(strDatabaseInfo, "Game Constants").Rows[0]);
        // The tier lookups run before the Gold section on purpose. The BuyGoldData constructor
        // reads IAPCountryTier to pick its price column.
        LoadADTiers(DBFindSection(strDatabaseInfo, "AD Country Tier").Rows);
        LoadIAPTiers(DBFindSection(strDatabaseInfo, "IAP Country Tier").Rows);
        LoadPushNotif(DBFindSection(strDatabaseInfo, "Push Notification").Rows[0]);

        SectionData adConfig = null;
        // A client at or below ReleaseVersion reads "AD Config". A newer build reads "AD Config B4
        // Release" instead. For example, with ReleaseVersion 40, client 40 gets the first and
        // client 41 the second.
        if (GameManager.Me.Version <= ReleaseVersion)
            adConfig = DBFindSection(strDatabaseInfo, "AD Config");
        else
            adConfig = DBFindSection(strDatabaseInfo, "AD Config B4 Release");
        AdConfigs = new ADConfigData[adConfig.Rows.Length];
        for (int i = 0; i < AdConfigs.Length; i++)
            AdConfigs[i] = new ADConfigData(adConfig.Rows[i]);

        SectionData experiments = DBFindSection(strDatabaseInfo, "Experiments");
        Experiments = new ExperimentData[experiments.Rows.Length];
        for (int i = 0; i < Experiments.Length; i++)
            Experiments[i] = new ExperimentData(experiments.Rows[i]);

        SectionData adSystemKeys = DBFindSection(strDatabaseInfo, "AD System Keys");
        AdSystemKeys = new ADSystemData[adSystemKeys.Rows.Length];
        for (int i = 0; i < AdSystemKeys.Length; i++)
            AdSystemKeys[i] = new ADSystemData(adSystemKeys.Rows[i]);

        SectionData otherGames = DBFindSection(strDatabaseInfo, "Our Games");
        OurGames = new OurGameData[otherGames.Rows.Length];
        for (int i = 0; i < OurGames.Length; i++)
            OurGames[i] = new OurGameData(otherGames.Rows[i]);

        // The section name has to match the heading text in the data exactly, character for
        // character, or DBFindSection throws.
        LoadMissionParams(DBFindSection(strDatabaseInfo, "Misssion Params").Rows[0]);

        // Only the raw row is kept. RandomClientName later splits it and uses its first field.
        DefaultUserRow = DBFindSection(strDatabaseInfo, "Default Client").Rows[0];

        SectionData wheels = DBFindSection(strDatabaseInfo, "Spin Wheel");
        SpinWheels = new SpinWheelData[wheels.Rows.Length];
        for (int i = 0; i < SpinWheels.Length; i++)
            SpinWheels[i] = new SpinWheelData(wheels.Rows[i]);

        SectionData difficulty = DBFindSection(strDatabaseInfo, "Difficulty");
        Diffs = new DiffData[difficulty.Rows.Length];
        for (int i = 0; i < Diffs.Length; i++)
            Diffs[i] = new DiffData(difficulty.Rows[i]);

        // Each row is translated whole through GameDic.db at load time, so the stored tips are
        // already localized strings.
        SectionData tipOfTheDay = DBFindSection(strDatabaseInfo, "Tip Of The Day");
        TipOfTheDays = new string[tipOfTheDay.Rows.Length];
        for (int i = 0; i < TipOfTheDays.Length; i++)
            TipOfTheDays[i] = GameDic.db(tipOfTheDay.Rows[i]);

        SectionData gold = DBFindSection(strDatabaseInfo, "Gold");
        BuyGoldItems = new BuyGoldData[gold.Rows.Length];
        for (int i = 0; i < BuyGoldItems.Length; i++)
            BuyGoldItems[i] = new BuyGoldData(gold.Rows[i]);

        SectionData leagues = DBFindSection(strDatabaseInfo, "Leagues");
        Leagues = new LeagueData[leagues.Rows.Length];
        for (int i = 0; i < Leagues.Length; i++)
            Leagues[i] = new LeagueData(leagues.Rows[i]);

        SectionData operations = DBFindSection(strDatabaseInfo, "Operations");
        Operations = new OperationData[operations.Rows.Length];
        for (int i = 0; i < Operations.Length; i++)
            Operations[i] = new OperationData(operations.Rows[i]);

        SectionData missions = DBFindSection(strDatabaseInfo, "Missions");
        Missions = new MissionData[missions.Rows.Length];
        for (int i = 0; i < Missions.Length; i++)
            Missions[i] = new MissionData(missions.Rows[i]);

        SectionData fighters = DBFindSection(strDatabaseInfo, "Fighters");
        Fighters = new FighterData[fighters.Rows.Length];
        for (int i = 0; i < Fighters.Length; i++)
            Fighters[i] = new FighterData(fighters.Rows[i]);

        SectionData missiles = DBFindSection(strDatabaseInfo, "Missiles");
        Missiles = new MissileData[missiles.Rows.Length];
        for (int i = 0; i < Missiles.Length; i++)
            Missiles[i] = new MissileData(missiles.Rows[i]);

        SectionData groundUnits = DBFindSection(strDatabaseInfo, "Ground Units");
        GroundUnits = new GroundUnitData[groundUnits.Rows.Length];
        for (int i = 0; i < GroundUnits.Length; i++)
            GroundUnits[i] = new GroundUnitData(groundUnits.Rows[i]);

        return true;
    }

    public static void LoadGameInfo(string strData)
    {
        int index = 0;
        string[] fields = strData.Split(',');
        GameName = GameDic.db(fields[index++].Trim());
        BundleID = fields[index++].Trim();
        MinVersion = int.Parse(fields[index++].Trim());
        RecomandedVersion = int.Parse(fields[index++].Trim());
        ReleaseVersion = int.Parse(fields[index++].Trim());
        // The sixth field marks the server data as a release. The seventh, read just below, forces
        // debug mode on its own.
        bool isRelease = bool.Parse(fields[index++].Trim());
        // Debug mode and test ad units turn on when the debug flag is true, or when the data is a
        // release and the client is newer than ReleaseVersion. For example, release true,
        // ReleaseVersion 40 and client 41 enables them.
        if (bool.Parse(fields[index++].Trim()) ||
            (isRelease && GameManager.Me.Version > CommonDB.ReleaseVersion))
        {
            GameManager.Me.DebugMode = DebugMODE.DefaultDebug;
            VideoADManager.Me.TestADUnits = true;
        }
        // Extra trailing columns are tolerated and only logged. Missing columns throw
        // IndexOutOfRangeException, because fields are read by position.
        if (fields.Length > index)
            Debug.Log("LoadGameInfo: Newer Version on Server");
    }

    public static void LoadGameConstants(string strData)
    {
        int index = 0;
        string[] fields = strData.Split(',');
        // Field order in the Game Constants row is fixed: the social IDs, then the gift code, gold
        // and channel, then invites, the reward interval, respawn values, avatar count and shop
        // chance.
        TelegramChannelID = fields[index++].Trim();
        TelegramSupportID = fields[index++].Trim();
        InstagramID = fields[index++].Trim();
        GiftCode = fields[index++].Trim();
        GiftGold = int.Parse(fields[index++].Trim());
        GiftChannel = fields[index++].Trim();
        MaxInviteCount = int.Parse(fields[index++].Trim());
        InviteRedeemGold = int.Parse(fields[index++].Trim());
        DailyRewardInterval = int.Parse(fields[index++].Trim());
        RespawnDelay = float.Parse(fields[index++].Trim());
        RespawnCost = int.Parse(fields[index++].Trim());
        AvatarCount = int.Parse(fields[index++].Trim());
        GoldShopPossibility = float.Parse(fields[index++].Trim());
        if (fields.Length > index)
            Debug.Log("LoadGameConstants: Newer Version on Server");
    }

    public static void LoadADTiers(string[] rows)
    {
        // The tier is reset before the search, so a failed lookup yields tier 0 even after an
        // earlier load. The tier is the row's index, and the first row whose text contains
        // CountryCode anywhere wins.
        ADCountryTier = 0;
        for (int i = 0; i < rows.Length; i++)
            if (rows[i].Contains(CountryCode))
            {
                ADCountryTier = i;
                ZenrilorDebug.Log($"AD Tier Founded : {ADCountryTier}");
                return;
            }
        ZenrilorDebug.Log($"AD Tier Not Founded; Default Tier is Used : {ADCountryTier}");
    }

    public static void LoadIAPTiers(string[] rows)
    {
        // Same rule as LoadADTiers. The index found here selects one of the three per-tier price
        // columns in BuyGoldData, so only 0 to 2 are usable there.
        IAPCountryTier = 0;
        for (int i = 0; i < rows.Length; i++)
            if (rows[i].Contains(CountryCode))
            {
                IAPCountryTier = i;
                ZenrilorDebug.Log($"IAP Tier Founded : {IAPCountryTier}");
                return;
            }
        ZenrilorDebug.Log($"IAP Tier Not Founded; Default Tier is Used : {IAPCountryTier}");
    }

    public static void LoadPushNotif(string strData)
    {
        int index = 0;
        string[] fields = strData.Split(',');
        OneSignalId = fields[index++].Trim();
        // The row must carry exactly ten tags after the ID. Fewer fields throw while the tags are
        // read, and more are only logged.
        OneSignalTags = new string[10];
        for (int i = 0; i < OneSignalTags.Length; i++)
            OneSignalTags[i] = fields[index++].Trim();
        if (fields.Length > index)
            Debug.Log("LoadPushNotif: Newer Version on Server");
    }

    public static void LoadMissionParams(string strData)
    {
        int index = 0;
        string[] fields = strData.Split(',');
        GoldPerScore = float.Parse(fields[index++].Trim());
        GoldToMissilePerScore = float.Parse(fields[index++].Trim());
        ScorePerDamage = float.Parse(fields[index++].Trim());
        ScorePerKill = float.Parse(fields[index++].Trim());
        DifficultyMltplyr = float.Parse(fields[index++].Trim());
        DifficultyPower = float.Parse(fields[index++].Trim());
        DifficultyHealthMltplyr = float.Parse(fields[index++].Trim());
        DifficultyMissileMltplyr = float.Parse(fields[index++].Trim());
        OnlineScoreMltplyr = float.Parse(fields[index++].Trim());
        // In the row, the lose value comes before the win value, the reverse of how the fields are
        // declared.
        MMScoreDown = int.Parse(fields[index++].Trim());
        MMScoreUp = int.Parse(fields[index++].Trim());
        if (fields.Length > index)
            Debug.Log("LoadMissionParams: Newer Version on Server");
    }
    #endregion

    #region Public class Methods
    /// <summary>
    /// Reads the Enabled column as a bool. A missing experiment, an empty cell or text that
    /// bool.Parse rejects all give false.
    /// </summary>
    public static bool ExperimentEnabled(string experimentName)
    {
        return Experiment(experimentName, ExperimentData.VALUES.Enabled, false);
    }

    /// <summary>
    /// Uses the first experiment whose Name matches exactly, then picks one column by Value. An
    /// empty result (no match or an empty cell) returns defVal. int, float and bool are parsed, and
    /// any other T is cast from the string. For example, Value1 "7" with defVal 3 gives 7, and
    /// "abc" gives 3. It needs Experiments to be loaded, since iterating a null array throws before
    /// the try.
    /// </summary>
    public static T Experiment<T>(string experimentName, ExperimentData.VALUES Value, T defVal)
    {
        string val = "";
        foreach (ExperimentData experiment in Experiments)
            if (experiment.Name == experimentName)
            {
                switch (Value)
                {
                    case ExperimentData.VALUES.Enabled:
                        val = experiment.Enabled;
                        break;
                    case ExperimentData.VALUES.Value1:
                        val = experiment.Value1;
                        break;
                    case ExperimentData.VALUES.Value2:
                        val = experiment.Value2;
                        break;
                    case ExperimentData.VALUES.Value3:
                        val = experiment.Value3;
                        break;
                }
                // Stops at the first match, so a duplicate name later in the section is never
                // read.
                break;
            }

        if (string.IsNullOrEmpty(val))
        {
            ZenrilorDebug.Log($"Unknown Experiment Value: {experimentName} {Value}, defValue Used Instead");
            return defVal;
        }

        try
        {
            if (typeof(T) == typeof(int))
                return (T)(object)int.Parse(val);
            if (typeof(T) == typeof(float))
                return (T)(object)float.Parse(val);
            if (typeof(T) == typeof(bool))
                return (T)(object)bool.Parse(val);

            // This cast succeeds only when T is string. For any other type it throws
            // InvalidCastException, which the catch below turns into defVal.
            return (T)(object)val;
        }
        catch (Exception)
        {
            ZenrilorDebug.Log($"Unable To Parse Value: {experimentName} {Value}, defValue Used Instead");
            return defVal;
        }
    }

    /// <summary>
    /// Combines the translated first field of DefaultUserRow with a random number. The integer
    /// overload of Random.Range excludes its maximum, so the suffix runs from 1000 to 9998.
    /// </summary>
    public static string RandomClientName()
    {
        return string.Format("{0} {1}", GameDic.db(DefaultUserRow.Split(',')[0]), UnityEngine.Random.Range(1000, 9999));
    }

    /// <summary>
    /// Fills bot from the server's opponent details when they are given and usable. Otherwise it
    /// falls back to values derived from mmScore. A missing key or unparsable value throws inside
    /// the try, gets logged, and drops through to the random fill. Operations is indexed by opUID,
    /// so the operation's row position must equal that ID.
    /// </summary>
    public static void FillOnlineBot(int opUID, Dictionary<string, string> oppDetail, SharedPlayerData bot, int mmScore)
    {
        var op = Operations[opUID];
        if (oppDetail != null)
        {
            try
            {
                bot.name = GUIManager.Unmark(oppDetail["name"]);
                bot.league = CommonDB.TrophyToLeague(int.Parse(oppDetail["score"]));
                bot.fighter = int.Parse(oppDetail["fighter_id"]);
                bot.slot1 = int.Parse(oppDetail["missile_slot_1"]);
                bot.slot2 = int.Parse(oppDetail["missile_slot_2"]);
                bot.slot3 = int.Parse(oppDetail["missile_slot_3"]);

                var botFighter = Fighters[bot.fighter];
                var clientFighter = Fighters[GameManager.Client.fighter_id];
                // The opponent's fighter is rejected when its No is more than four above the
                // client's fighter or below the operation's MinFighterNo. For example, with client
                // No 3, a bot No of 8 is rejected and the recursive call with null details
                // overwrites every field with random values.
                if (botFighter.No > clientFighter.No + 4 || botFighter.No < (int)op.MinFighterNo)
                {
                    ZenrilorDebug.Log(bot.name + " OnlineBot FighterID is too BIG!");
                    //FillOnlineBot with random to avoid fake results;
                    FillOnlineBot(opUID, null, bot, mmScore);
                }
                // This return also follows the recursive fallback, so the random block below never
                // runs twice.
                return;
            }
            catch (Exception ex)
            {
                ZenrilorDebug.LogError("Error on FillOnlineBot :" + ex.Message);
            }
        }

        bot.name = RandomClientName();
        // mmScore appears to be on a 0 to 100 scale. For example, mmScore 50 with 10 leagues gives
        // 5, plus a random offset between -2 and 2, kept within the leagues.
        bot.league = Mathf.Clamp((int)(mmScore * Leagues.Length / 100f + UnityEngine.Random.Range(-2f, 2f)), 0, Leagues.Length - 1);
        // For example, mmScore 40 with 20 fighters gives 8, and the integer Range(-3, 3) adds -3
        // to 2, giving 5 to 10. The result is then clamped between the operation's MinFighterNo
        // and the last fighter index.
        bot.fighter = Mathf.Clamp((int)(mmScore * Fighters.Length / 100f) + UnityEngine.Random.Range(-3, 3), (int)op.MinFighterNo, Fighters.Length - 1);
        // Each slot keeps to its own band of IDs: slot 1 to 0 to 4, slot 2 to 5 to 9 and slot 3 to
        // 10 to 15. For example, mmScore 60 gives a base of 3, which is shifted down by the small
        // offset and then clamped to its band.
        bot.slot1 = Mathf.Clamp((int)(mmScore * 0.05f) + UnityEngine.Random.Range(-1, 0), 0, 4);
        bot.slot2 = Mathf.Clamp(5 + (int)(mmScore * 0.05f) + UnityEngine.Random.Range(-2, 0), 5, 9);
        bot.slot3 = Mathf.Clamp(10 + (int)(mmScore * 0.05f) + UnityEngine.Random.Range(-3, 0), 10, 15);
    }

    /// <summary>
    /// Linear search from a fighter's No to its UID. It returns -1 when no fighter has that No.
    /// </summary>
    public static int FighterNo2ID(int fighterNo)
    {
        foreach (var f in Fighters)
            if (f.No == fighterNo)
                return f.UID;
        return -1;
    }

    /// <summary>
    /// Returns the index of the last league whose MinTrophy is not above trophy, assuming the
    /// leagues are sorted by ascending MinTrophy. For example, with minimums 0, 100 and 300, trophy
    /// 150 stops at index 2 and returns 1, and trophy 500 runs past the end and returns 2. If the
    /// first league's minimum is above a non-negative trophy, the result is -1.
    /// </summary>
    public static int TrophyToLeague(int trophy)
    {
        if (trophy < 0) return 0;
        for (int i = 0; i < Leagues.Length; i++)
            if (trophy < Leagues[i].MinTrophy)
                return i - 1;
        return Leagues.Length - 1;
    }

    /// <summary>
    /// Gives the fraction of the way from the current league's minimum to the next one's. The rank
    /// is capped at Length - 2 so that rank + 1 always exists, which needs at least two leagues.
    /// With minimums 0, 100 and 300, trophy 150 gives (150-100)/(300-100) = 0.25. Trophy 400 is
    /// capped to rank 1 and gives 1.5, so the top league can exceed 1.
    /// </summary>
    public static float LeaguePercent(int trophy)
    {
        int lgRank = TrophyToLeague(trophy);
        lgRank = lgRank >= Leagues.Length - 2 ? Leagues.Length - 2 : lgRank;
        return (float)(trophy - Leagues[lgRank].MinTrophy) /
            (Leagues[lgRank + 1].MinTrophy - Leagues[lgRank].MinTrophy);
    }

    /// <summary>
    /// This is the inverse of LevelToXP: solving 25·L·(L-1) = xp gives L = 0.5 + sqrt(625 + 100·xp)
    /// / 50. For example, xp 0 gives level 1, xp 50 gives 0.5 + 75 / 50 = 2, and xp 100 gives 2.56,
    /// truncated to 2.
    /// </summary>
    public static int XPtoLevel(int xp)
    {
        return (int)(0.5 + Math.Sqrt(625f + 100f * xp) / 50);
    }

    /// <summary>
    /// Level 1 starts at 0 XP, level 2 at 50 and level 3 at 150. Each level costs 50 more XP than
    /// the one before.
    /// </summary>
    public static int LevelToXP(int lvl)
    {
        return (int)(25f * lvl * (lvl - 1));
    }

    //returns percent between 0 to 1
    public static float LevelPercent(int xp)
    {
        // For example, xp 100 is level 2, so the result is (100-50)/(150-50) = 0.5.
        int xpToLevelRes = XPtoLevel(xp);
        return (float)(xp - LevelToXP(xpToLevelRes)) / (LevelToXP(xpToLevelRes + 1) - LevelToXP(xpToLevelRes));
    }

    /// <summary>
    /// One XP per 20 gold, rounded up. For example, 30 gold gives 1.5, which rounds up to 2.
    /// </summary>
    public static int GoldToXP(int gold)
    {
        return (int)Math.Ceiling(gold * 0.05f);
    }

    /// <summary>
    /// Each reward day adds half of the league's PrizeMoney on top of the base. For example, day 2
    /// in a league paying 100 gives (1 + 1) * 100 = 200. leagueNo must be a valid index into
    /// Leagues.
    /// </summary>
    public static void DailyReward(int leagueNo, int rewardDay, out int reward)
    {
        reward = Mathf.RoundToInt((1 + rewardDay * 0.5f) * Leagues[leagueNo].PrizeMoney);
    }

    /// <summary>
    /// Returns a fixed capacity of 8, whatever the xp.
    /// </summary>
    public static int EnergyCapacity(int xp)
    {
        return 8;
    }

    /// <summary>
    /// Picks the first wheel whose MinLeague is at or above the player's league, and falls back to
    /// the last wheel. For example, with MinLeague 2, 5 and 9, league 3 picks index 1. sec must lie
    /// between 0 and 9, since each wheel has ten slots.
    /// </summary>
    public static void WheelInfo(int sec, int score, out int kind, out int reward)
    {
        int lg = TrophyToLeague(score);
        int wheelIndex = SpinWheels.Length - 1;
        for (int i = 0; i < SpinWheels.Length; i++)
            if (lg <= SpinWheels[i].MinLeague)
            {
                wheelIndex = i;
                break;
            }

        kind = SpinWheels[wheelIndex].WheelKind[sec];
        reward = SpinWheels[wheelIndex].WheelReward[sec];
    }

    /// <summary>
    /// Returns the first config whose CountryTier matches ADCountryTier, else the first config. An
    /// empty AdConfigs array throws here.
    /// </summary>
    public static ADConfigData ADConfig
    {
        get
        {
            foreach (var cf in AdConfigs)
                if (cf.CountryTier == ADCountryTier)
                    return cf;
            return AdConfigs[0];
        }
    }

    /// <summary>
    /// missileID indexes both the client's missile data and the Missiles table, so the two must use
    /// the same ordering. A missile is locked only while the client's score is below UnlockScore
    /// and the client has not unlocked it.
    /// </summary>
    public static ItemCondition MissileCondition(int missileID)
    {
        var miss = GameManager.Client.missiles_data[missileID];
        var misdb = Missiles[missileID];
        if (GameManager.Client.score < misdb.UnlockScore && miss.Unlocked == 0)
            return ItemCondition.Locked;

        return ItemCondition.Ready;
    }

    public static int EnergyCurrentAmount()
    {
        // energy_time is treated as the time the energy count would be zero. Elapsed time divided
        // by EnergyRecharge, truncated and capped at capacity, gives the count. For example, with
        // recharge 900 and energy_time 2700 units in the past, the result is 3. A future
        // energy_time gives a negative count.
        return (int)Mathf.Min((float)-(GameManager.Client.energy_time - GameManager.CurrentTimeRough) / (int)EnergyRecharge, EnergyCapacity(GameManager.Client.xp));
    }
    #endregion

    #region Database Methods
    /// <summary>
    /// Each call splits the whole database string again. Empty lines are ignored. Collecting starts
    /// after the line exactly equal to "#" plus sectionName and stops at the next line starting
    /// with "#". A missing section throws.
    /// </summary>
    public static SectionData DBFindSection(string strDatabase, string sectionName)
    {
        string[] rawRows = strDatabase.Split('\n');
        bool inSection = false; // inside the target section
        string sectionText = "";

        foreach (string row in rawRows)
        {
            if (row.Length == 0) continue;
            // This check sits before the heading match, so the heading line itself is never added
            // to the section text.
            if (inSection && row[0] == '#') break;

            if (inSection)
                sectionText = sectionText + row + '\n';
            // The comparison is exact: a heading with extra spaces or other trailing characters
            // does not match.
            if (!inSection && row == ("#" + sectionName))
                inSection = true;
        }

        if (inSection)
        {
            inSection = false;
            SectionData section = new SectionData();
            // Data keeps the full trimmed text. Rows leaves out its first line, which acts as a
            // column heading. A section with only that line, or with nothing, yields an empty Rows
            // array.
            section.Data = sectionText.Trim();
            var rows = section.Data.Split('\n');
            section.Rows = new string[rows.Length - 1];
            for (int i = 1; i < rows.Length; i++)
                section.Rows[i - 1] = rows[i].Trim();
            return section;
        }

        throw new System.Exception("Section: " + sectionName + " Not Founded!");
    }
    #endregion

    #region Enums
    public enum ItemCondition
    {
        Ready,
        Locked
    }
    #endregion

    #region Classes
    /// <summary>
    /// A shop entry whose row holds one skipped leading column, the title and the description, then
    /// three amount, price and original-price triples, one per IAP tier. Only the triple for
    /// IAPCountryTier is kept, so the tiers have to be loaded first.
    /// </summary>
    public class BuyGoldData
    {
        public string Title;
        public string Description;
        public SafeInt GoldAmount;
        public SafeFloat Price;
        public SafeFloat InitPrice;

        public BuyGoldData(string strData)
        {
            // Starts at 1 so the row's first column is skipped.
            int index = 1;
            string[] fields = strData.Split(',');
            Title = GameDic.db(fields[index++].Trim());
            Description = GameDic.db(fields[index++].Trim());

            int[] goldAmounts = new int[3];
            float[] goldPrices = new float[3];
            float[] goldInitPrices = new float[3];

            for (int i = 0; i < 3; i++)
            {
                goldAmounts[i] = int.Parse(fields[index++].Trim());
                goldPrices[i] = float.Parse(fields[index++].Trim());
                goldInitPrices[i] = float.Parse(fields[index++].Trim());
            }

            GoldAmount = goldAmounts[IAPCountryTier];
            Price = goldPrices[IAPCountryTier];
            InitPrice = goldInitPrices[IAPCountryTier];

            if (fields.Length > index)
                Debug.Log("BuyGoldData: Newer Version on Server");
        }
    }

    /// <summary>
    /// League row: a skipped first column, then name, category, minimum trophies and prize money.
    /// TrophyToLeague, LeaguePercent and DailyReward rely on rows being in ascending MinTrophy
    /// order.
    /// </summary>
    public class LeagueData
    {
        public string Name;
        public SafeInt Category;
        public SafeInt MinTrophy;
        public SafeInt PrizeMoney;

        public LeagueData(string strData)
        {
            int index = 1;
            string[] fields = strData.Split(',');
            Name = GameDic.db(fields[index++].Trim());
            Category = int.Parse(fields[index++].Trim());
            MinTrophy = int.Parse(fields[index++].Trim());
            PrizeMoney = int.Parse(fields[index++].Trim());

            if (fields.Length > index)
                Debug.Log("LeagueData: Newer Version on Server");
        }
    }

    /// <summary>
    /// Every column is kept as raw text. Typed reading happens later in CommonDB.Experiment, which
    /// also treats empty cells as missing.
    /// </summary>
    public class ExperimentData
    {
        public string Name;
        public string Enabled;
        public string Value1;
        public string Value2;
        public string Value3;

        public ExperimentData(string strData)
        {
            int index = 0;
            string[] fields = strData.Split(',');
            Name = fields[index++].Trim();
            Enabled = fields[index++].Trim();
            Value1 = fields[index++].Trim();
            Value2 = fields[index++].Trim();
            Value3 = fields[index++].Trim();

            if (fields.Length > index)
                Debug.Log("ExperimentData: Newer Version on Server");

        }

        /// <summary>
        /// Selects which of the four text columns CommonDB.Experiment reads.
        /// </summary>
        public enum VALUES
        { Enabled, Value1, Value2, Value3 }
    }

    /// <summary>
    /// One entry per promoted game, holding a translated name, bundle ID, image path and prize
    /// amount.
    /// </summary>
    public class OurGameData
    {
        public string Name;
        public string Bundle;
        public string ImagePath;
        public SafeInt Prize;

        public OurGameData(string strData)
        {
            int index = 0;
            string[] fields = strData.Split(',');
            Name = GameDic.db(fields[index++].Trim());
            Bundle = fields[index++].Trim();
            ImagePath = fields[index++].Trim();
            Prize = int.Parse(fields[index++].Trim());

            if (fields.Length > index)
                Debug.Log("OurGameData: Newer Version on Server");
        }
    }

    /// <summary>
    /// Row layout: a count, that many ad system names, then the exclusive flag, the wheel interval,
    /// the system delay, the interstitial system name, the mission count and the country tier.
    /// </summary>
    public class ADConfigData
    {
        public ADSystem[] ADSystems;
        public bool ExclusiveAd = false;
        public float ADSystemDelay = 3f; //to absorb occasional network problems

        public ADSystem IntADSystem;
        public int IntADMissionCount; //int ad frequency
        public int CountryTier;

        public ADConfigData(string strData)
        {
            int index = 0;
            string[] fields = strData.Split(',');
            int cnt = int.Parse(fields[index++].Trim());
            ADSystems = new ADSystem[cnt];
            for (int i = 0; i < cnt; i++)
            {
                string adSystemName = fields[index++].Trim();
                // Names that are not ADSystem members become ADSystem.None, so the array length
                // always equals the declared count.
                ADSystems[i] = ADSystem.None;
                if (Enum.IsDefined(typeof(ADSystem), adSystemName))
                    ADSystems[i] = (ADSystem)Enum.Parse(typeof(ADSystem), adSystemName);
            }

            ExclusiveAd = bool.Parse(fields[index++].Trim());
            // This writes the shared static CommonDB.SpinWheelInterval, not a field of this row.
            SpinWheelInterval = int.Parse(fields[index++].Trim());
            ADSystemDelay = float.Parse(fields[index++].Trim());
            string intADSystemName = fields[index++].Trim();

            // An unknown interstitial name leaves IntADSystem at its default enum value.
            if (Enum.IsDefined(typeof(ADSystem), intADSystemName))
                IntADSystem = (ADSystem)Enum.Parse(typeof(ADSystem), intADSystemName);

            IntADMissionCount = int.Parse(fields[index++].Trim());
            CountryTier = int.Parse(fields[index++].Trim());

            if (fields.Length > index)
                Debug.Log("ADConfigData: Newer Version on Server");
        }
    }

    /// <summary>
    /// Holds one ad network's key and its unit IDs for rewarded, skippable, banner and interstitial
    /// formats.
    /// </summary>
    public class ADSystemData
    {
        public ADSystem AdSystem;
        public string Key;
        public string RewardVideo;
        public string Skippable;
        public string Banner;
        public string Interstitial;

        public ADSystemData(string strData)
        {
            int index = 0;
            string[] fields = strData.Split(',');
            // Unlike the other fields, the name is not trimmed, so surrounding spaces stop it from
            // matching an ADSystem member and AdSystem keeps its default.
            string name = fields[index++];

            if (Enum.IsDefined(typeof(ADSystem), name))
                AdSystem = (ADSystem)Enum.Parse(typeof(ADSystem), name);

            Key = fields[index++].Trim();
            RewardVideo = fields[index++].Trim();
            Skippable = fields[index++].Trim();
            Banner = fields[index++].Trim();
            Interstitial = fields[index++].Trim();

            if (fields.Length > index)
                Debug.Log("ADSystemData: Newer Version on Server");
        }
    }

    /// <summary>
    /// FillOnlineBot indexes Operations by UID, and it reads MinFighterNo as the lowest fighter
    /// index a bot may get.
    /// </summary>
    public class OperationData
    {
        public SafeInt UID;
        public string Name;
        public string Description;
        public SafeInt MinFighterNo;
        public bool isOnline;
        public OperationData(string strData)
        {
            int index = 0;
            string[] fields = strData.Split(',');
            UID = int.Parse(fields[index++].Trim());
            Name = GameDic.db(fields[index++].Trim());
            Description = GameDic.db(fields[index++].Trim());
            MinFighterNo = int.Parse(fields[index++].Trim());
            isOnline = bool.Parse(fields[index++].Trim());

            if (fields.Length > index)
                Debug.Log("OperationData: Newer Version on Server");
        }
    }

    /// <summary>
    /// Row layout: the league threshold WheelInfo compares against, then ten kind and reward pairs,
    /// one per wheel slot.
    /// </summary>
    public class SpinWheelData
    {
        public int MinLeague;
        public SafeInt[] WheelKind = new SafeInt[10];
        public SafeInt[] WheelReward = new SafeInt[10];

        public SpinWheelData(string strData)
        {
            int index = 0;
            string[] fields = strData.Split(',');

            MinLeague = int.Parse(fields[index++].Trim());
            for (int i = 0; i < 10; i++)
            {
                WheelKind[i] = int.Parse(fields[index++].Trim());
                WheelReward[i] = int.Parse(fields[index++].Trim());
            }

            if (fields.Length > index)
                Debug.Log("SpinWheelData: Newer Version on Server");
        }
    }

    /// <summary>
    /// Row layout: a skipped first column, then a description, the clamp bounds and the
    /// coefficients A, B and P.
    /// </summary>
    public class DiffData
    {
        public string Description;
        public SafeFloat ClampMin;
        public SafeFloat ClampMax;
        public SafeFloat A;
        public SafeFloat B;
        public SafeFloat P;

        public DiffData(string strData)
        {
            int index = 1;
            string[] fields = strData.Split(',');
            Description = fields[index++].Trim();
            ClampMin = float.Parse(fields[index++].Trim());
            ClampMax = float.Parse(fields[index++].Trim());
            A = float.Parse(fields[index++].Trim());
            B = float.Parse(fields[index++].Trim());
            P = float.Parse(fields[index++].Trim());

            if (fields.Length > index)
                Debug.Log("DiffData: Newer Version on Server");
        }

        /// <summary>
        /// Computes A + B * input^P, clamped to the bounds. For example, A 1, B 0.5, P 2 and input
        /// 2 give 3, which a max of 2.5 clamps to 2.5.
        /// </summary>
        public float Evaluate(float input)
        {
            return Mathf.Clamp((A + B * Mathf.Pow(input, P)), ClampMin, ClampMax);
        }
    }

    /// <summary>
    /// Mission row read by position: ID, translated name, score, cost, prize, description, scene
    /// number, stars, then the minimum fighter, turret, missile and fourth-missile values.
    /// </summary>
    public class MissionData
    {
        public int UID;
        public string Name;
        public SafeInt Score;
        public SafeInt Cost;
        public SafeInt Prize;
        public string Description;
        public int SceneNo;
        public float Stars;
        public SafeInt MinFighter;
        public SafeInt MinTurret;
        public SafeInt MinMissile;
        public SafeInt MinMissile4;
        public MissionData(string strData)
        {
            int index = 0;
            string[] fields = strData.Split(',');
            UID = int.Parse(fields[index++].Trim());
            Name = GameDic.db(fields[index++].Trim());
            Score = int.Parse(fields[index++].Trim());
            Cost = int.Parse(fields[index++].Trim());
            Prize = int.Parse(fields[index++].Trim());
            Description = fields[index++].Trim();
            SceneNo = int.Parse(fields[index++].Trim());
            Stars = float.Parse(fields[index++].Trim());
            MinFighter = int.Parse(fields[index++].Trim());
            MinTurret = int.Parse(fields[index++].Trim());
            MinMissile = int.Parse(fields[index++].Trim());
            MinMissile4 = int.Parse(fields[index++].Trim());

            if (fields.Length > index)
                Debug.Log("MissionData: Newer Version on Server");
        }
    }

    /// <summary>
    /// No is separate from UID and from the row position. FillOnlineBot compares No values, and
    /// FighterNo2ID maps a No back to a UID.
    /// </summary>
    public class FighterData
    {
        public int UID;
        public string Name;
        public SafeFloat Speed;
        public SafeFloat Radar;
        public SafeFloat Health;
        public SafeInt UpgradeCost;
        public int No;
        public FighterData(string strData)
        {
            int index = 0;
            string[] fields = strData.Split(',');
            UID = int.Parse(fields[index++].Trim());
            Name = GameDic.db(fields[index++].Trim());
            Speed = float.Parse(fields[index++].Trim());
            Radar = float.Parse(fields[index++].Trim());
            Health = float.Parse(fields[index++].Trim());
            UpgradeCost = int.Parse(fields[index++].Trim());
            No = int.Parse(fields[index++].Trim());

            if (fields.Length > index)
                Debug.Log("MissileData: Newer Version on Server");
        }
    }

    /// <summary>
    /// Missile row read by position. MissileCondition compares UnlockScore with the client's score.
    /// </summary>
    public class MissileData
    {
        public int UID;
        public string Name;
        public int SprNo;
        public SafeInt UnlockScore;
        public SafeInt UnlockPrice;
        public SafeInt MinAmmo;
        public SafeInt AmmoCost;
        public SafeFloat Damage;
        public SafeFloat Speed;
        public SafeFloat ReloadDur;
        public SafeFloat Tracking;
        public SafeFloat ScoreMltplyr;

        public MissileData(string strData)
        {
            int index = 0;
            string[] fields = strData.Split(',');
            UID = int.Parse(fields[index++].Trim());
            Name = GameDic.db(fields[index++].Trim());
            SprNo = int.Parse(fields[index++].Trim());
            UnlockScore = int.Parse(fields[index++].Trim());
            UnlockPrice = int.Parse(fields[index++].Trim());
            MinAmmo = int.Parse(fields[index++].Trim());
            AmmoCost = int.Parse(fields[index++].Trim());
            Damage = float.Parse(fields[index++].Trim());
            Speed = float.Parse(fields[index++].Trim());
            ReloadDur = float.Parse(fields[index++].Trim());
            Tracking = float.Parse(fields[index++].Trim());
            ScoreMltplyr = float.Parse(fields[index++].Trim());

            if (fields.Length > index)
                Debug.Log("MissileData: Newer Version on Server");
        }
    }

    /// <summary>
    /// Ground unit row: ID, translated name, sprite number and skin.
    /// </summary>
    public class GroundUnitData
    {
        public int UID;
        public string Name;
        public int SprNo;
        public int Skin;

        public GroundUnitData(string strData)
        {
            int index = 0;

            string[] fields = strData.Split(',');
            UID = int.Parse(fields[index++].Trim());
            Name = GameDic.db(fields[index++].Trim());
            SprNo = int.Parse(fields[index++].Trim());
            Skin = int.Parse(fields[index++].Trim());

            if (fields.Length > index)
                Debug.Log("GroundUnitData: Newer Version on Server");
        }
    }

    /// <summary>
    /// Rows holds the trimmed data lines without the column-heading line. Data holds the whole
    /// trimmed section text.
    /// </summary>
    public class SectionData
    {
        public string[] Rows;
        public string Data = "";
    }
    #endregion

}
