/*
 * Keeps the player's saved record in one static UserData instance and offers static reads and
 * changes of it: coins, lives, boosters, experience level, per-season level progress, daily gift,
 * cross-promo tokens, wheel and timed offers. LoadUserData must run first, because most members
 * use _userData without a null check. It reads the record through PlayerPrefsSaver, then
 * recomputes gift, cross-promo, lives and offer state by comparing stored timestamps with
 * DateTime.Now. Most changes then call WriteUserData to store the whole record, and many coin
 * changes raise OnCoinsChanged. Callers advance the life and offer timers one tick at a time, and
 * EndBattle merges a finished level into progress and reports what changed.
 */
using System;
using ServerDataModel;
using UnityEngine;
using DateTime = System.DateTime;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class UserDataHolder
{
    /// <summary>
    /// Null until LoadUserData assigns it; only GetLives, GetCoins, GetBonus and GetStarsForSeason
    /// check for that.
    /// </summary>
    static UserData _userData;
    /// <summary>
    /// Seconds counted toward the next restored life: set by CalcualteLives from the stored
    /// LiveTime and raised by one per IncreaseTimer call.
    /// </summary>
    static float _timer;
    /// <summary>
    /// Life count kept apart from the stored one: StartBattle copies Lives into it, and
    /// CalcualteLives raises it by the same restored count, capped at MAX_LIVES. It is never
    /// written to the record.
    /// </summary>
    static int _fakeLives = 0;
    /// <summary>
    /// Raised by IncreaseTimer only while _isUnlimitedEnabled is true.
    /// </summary>
    static int _unlimitedTime;
    public static event Action OnCoinsChanged;
    public static event Action OnOfferStatusChanges;
    public static event Action OnTimersChanged;

    public static int PreviousSeason = -1;
    public static Vector3 PreviousMapPosition;

    public static UserOptions Options;

    static bool _isUnlimitedEnabled;

    /// <summary>
    /// TryStartOffers and CalcualteTimeOffer each set one of these three flags, chosen by the
    /// TotalPurchased tier; IsAnyOfferAvaliable is true while any is set.
    /// </summary>
    static bool _firstOffer;
    static bool _secondOffer;
    static bool _vipOffer;
    /// <summary>
    /// Seconds spent in the active offer; an offer runs for 60 * 60 = 3600 seconds, after which
    /// IncreaseOfferTimer re-evaluates the offer state.
    /// </summary>
    static float _offerTimer;

    /// <summary>
    /// Climbs by one per finished battle and stops at 3; new offers start only once it has reached
    /// 3.
    /// </summary>
    static int _offerSessionCounter;

    /// <summary>
    /// Set by CalcualteTimeOffer when no offer start is stored, or when the purchase cooldown has
    /// passed and the last offer started 24 hours or more ago.
    /// </summary>
    static bool _isTimeReady;

    /// <summary>
    /// Cycles 0, 1, 2, 3, 0 with each battle, so IsCanShowOfferWindow is true after the third
    /// battle and then after every fourth one.
    /// </summary>
    static int _offerGamesCount;

    public static bool IsAnyOfferAvaliable()
    {
        return _firstOffer || _secondOffer || _vipOffer;
    }

    public static float GetOfferTimer()
    {
        return _offerTimer;
    }

    /// <summary>
    /// Rebuilds offer state from the stored PrevOfferStartTime. If the purchase cooldown has passed
    /// and the offer started under an hour ago, it sets the tier flag again and resumes _offerTimer
    /// at the elapsed seconds. Between one and 24 hours it clears all flags. From 24 hours on it
    /// marks time ready. Example: a start 1800 seconds ago sets the flag and _offerTimer = 1800. A
    /// new offer then starts only when time is ready, the session counter is 3 and no flag is set.
    /// </summary>
    public static void CalcualteTimeOffer()
    {
        // Cleared first, so every path that does not set it again leaves offers blocked until the
        // next recompute.
        _isTimeReady = false;
        if(!string.IsNullOrEmpty(_userData.PrevOfferStartTime))
        {
            if(IsLastOfferReady())
            {
                // Parsed with the invariant culture, the same culture TryStartOffers uses when it
                // writes the value with UserData.TIME_PATTERN.
                var lastDate = DateTime.Parse(_userData.PrevOfferStartTime, System.Globalization.CultureInfo.InvariantCulture);
                var diff = DateTime.Now - lastDate;
                // A start time later than now, as after a clock change, skips every branch: no
                // flag is changed and time stays not ready.
                if(diff.TotalSeconds > 0)
                {
                    //NOT A 24 HOURS
                    if (diff.TotalHours < 24)
                    {
                        if (diff.TotalSeconds < 60 * 60)
                        {
                            // Tier choice: no purchases gives the first offer, spending below
                            // ACTION_VIP_MONEY gives the second, and anything higher gives the VIP
                            // offer.
                            if (_userData.TotalPurchased == 0)
                            {
                                _firstOffer = true;
                            }
                            else if (_userData.TotalPurchased < Constants.ACTION_VIP_MONEY)
                            {
                                _secondOffer = true;
                            }
                            else
                            {
                                _vipOffer = true;
                            }
                            // Resuming from the real elapsed time makes IncreaseOfferTimer end the
                            // offer at the original one-hour mark, even across restarts.
                            _offerTimer = (float) diff.TotalSeconds;
                        }
                        else
                        {
                            _firstOffer = false;
                            _secondOffer = false;
                            _vipOffer = false;
                        }
                    }
                    // MORE THEN DAY
                    else
                    {
                        _isTimeReady = true;
                    }
                }
            }
        }
        else
        {
            _isTimeReady = true;
        }

        // Both conditions are needed: the 24-hour gap since the last offer, and at least three
        // finished battles counted by IncreaseOfferSessionCounter.
        if (_isTimeReady && _offerSessionCounter >= 3)
        {
            if (!_firstOffer && !_secondOffer && !_vipOffer)
            {
                TryStartOffers();
            }
        }
    }

    /// <summary>
    /// Chooses the tier from TotalPurchased, stamps PrevOfferStartTime with now, restarts
    /// _offerTimer at 0 and notifies listeners. It does not call WriteUserData, so the stamp is
    /// saved by the next write from another member.
    /// </summary>
    private static void TryStartOffers()
    {
        if (_userData.TotalPurchased == 0)
        {
            _firstOffer = true;
        }
        else if (_userData.TotalPurchased < Constants.ACTION_VIP_MONEY)
        {
            _secondOffer = true;
        }
        else
        {
            _vipOffer = true;
        }

        _userData.PrevOfferStartTime = DateTime.Now.ToString(UserData.TIME_PATTERN, System.Globalization.CultureInfo.InvariantCulture);
        _offerTimer = 0;
        FireOnOffersStatusChanges();
    }

    public static void FireOnOffersStatusChanges()
    {
        if (OnOfferStatusChanges != null)
        {
            OnOfferStatusChanges();
        }
    }

    /// <summary>
    /// EndBattle calls this for every finished battle. From 0 the counter goes to 1, then 2, and
    /// the third call pins it at 3. From then on each call starts an offer if none is active and
    /// _isTimeReady is set. The games counter below wraps separately to pace the offer window.
    /// </summary>
    public static void IncreaseOfferSessionCounter()
    {
        if (_offerSessionCounter < 2)
        {
            _offerSessionCounter++;
        }
        else
        {
            _offerSessionCounter = 3;
            if (!_firstOffer && !_secondOffer && !_vipOffer)
            {
                if (_isTimeReady)
                {
                    TryStartOffers();
                }
            }
        }

        if (_offerGamesCount < 3)
        {
            _offerGamesCount++;
        }
        else
        {
            _offerGamesCount = 0;
        }
    }

    /// <summary>
    /// True when no offer purchase is stored or more than 24 hours have passed since it. A purchase
    /// time in the future gives negative hours and false, which keeps offers blocked.
    /// </summary>
    static bool IsLastOfferReady()
    {
        if (string.IsNullOrEmpty(_userData.LastOfferPurchaseTime))
        {
            return true;
        }
        var lastDate = DateTime.Parse(_userData.LastOfferPurchaseTime, System.Globalization.CultureInfo.InvariantCulture);
        var diff = DateTime.Now - lastDate;
        if (diff.TotalHours > 0 && diff.TotalHours > 24)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// While an offer is active, each call adds one second. Once the timer reaches 3600,
    /// CalcualteTimeOffer runs again; for a start between one and 24 hours old it clears the flags,
    /// and listeners are told.
    /// </summary>
    public static void IncreaseOfferTimer()
    {
        if (_firstOffer || _secondOffer || _vipOffer)
        {
            if(_offerTimer < 60 * 60)
            {
                _offerTimer ++;
            }
            else
            {
                CalcualteTimeOffer();
                FireOnOffersStatusChanges();
            }
        }
    }

    /// <summary>
    /// Clearing the flags and stamping LastOfferPurchaseTime starts the 24-hour cooldown checked by
    /// IsLastOfferReady, so the recompute that follows cannot bring the offer back.
    /// </summary>
    private static void ReportOfferPurchsed()
    {
        _firstOffer = false;
        _secondOffer = false;
        _vipOffer = false;
        _userData.LastOfferPurchaseTime = DateTime.Now.ToString(UserData.TIME_PATTERN, System.Globalization.CultureInfo.InvariantCulture);
        CalcualteTimeOffer();
        FireOnOffersStatusChanges();
    }

    /// <summary>
    /// True only at value 3 of the 0 to 3 cycle kept by IncreaseOfferSessionCounter.
    /// </summary>
    public static bool IsCanShowOfferWindow()
    {
        return _offerGamesCount == 3;
    }

    /// <summary>
    /// The offer timer is advanced before OnTimersChanged fires, so listeners read the updated
    /// offer state.
    /// </summary>
    public static void IncreaseTimers()
    {
        IncreaseOfferTimer();
        if (OnTimersChanged != null)
        {
            OnTimersChanged();
        }
    }

    public static bool GetUnlimitedState()
    {
        return _isUnlimitedEnabled;
    }

    public static int GetUnlimitedTime()
    {
        return _unlimitedTime;
    }

    /// <summary>
    /// Returns 0 before LoadUserData instead of failing on the null record.
    /// </summary>
    public static int GetLives()
    {
        if (_userData != null)
        {
            return _userData.Lives;
        }
        return 0;
    }

    public static int GetFakeLives()
    {
        return _fakeLives;
    }

    public static int GetPlayerLevel()
    {
        return _userData.LastPlayerLevel;
    }

    public static int GetPlayerExp()
    {
        return _userData.Exp;
    }

    /// <summary>
    /// Finds the level from total Exp. Each level's span is 10000 larger than the one before, so
    /// levels start at 10000, 30000, 60000 and 100000 exp. Trace for exp 35000: 10000 &lt;= 35000
    /// gives level 2 and bound 30000, 30000 &lt;= 35000 gives level 3 and bound 60000, then the
    /// loop stops and returns 3. The result is stored in LastPlayerLevel without a write.
    /// </summary>
    public static int RecalcPlayerLevel()
    {
        var level = 1;
        var maxForLevel = 10000;
        var maxForLevelMinimal = 20000;
        var exp = _userData.Exp;

        while (maxForLevel <= exp)
        {
            maxForLevel += maxForLevelMinimal;
            maxForLevelMinimal += 10000;
            level++;
        }
        _userData.LastPlayerLevel = level;
        return level;
    }

    /// <summary>
    /// Uses the stored LastPlayerLevel, not a fresh RecalcPlayerLevel. The upper bound is 10000 *
    /// (1 + ... + level) and the lower bound is that minus 10000 * level. Example: level 3 spans
    /// 30000 to 60000, so 45000 exp gives 0.5. If Exp is outside the stored level's span, the
    /// result falls outside 0 to 1.
    /// </summary>
    public static float GetPercentageOfCurrentLevel()
    {
        var level = _userData.LastPlayerLevel;
        var exp = _userData.Exp;

        var max = 0;
        for (var i = 1; i <= level; ++i)
        {
            max += 10000 * i;
        }

        var min = max - 10000 * level;

        var res = (float) (exp - min)/(float) (max - min);
        return res;
    }

    /// <summary>
    /// Compares against the upper bound of the stored level. Example: level 2 (bound 30000), Exp
    /// 25000 and newExp 5000 reach 30000 and return true.
    /// </summary>
    public static bool IsNewLevel(int newExp)
    {
        var level = _userData.LastPlayerLevel;
        var exp = _userData.Exp;

        var max = 0;
        for (var i = 1; i <= level; ++i)
        {
            max += 10000 * i;
        }

        if (exp + newExp >= max)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Finds the furthest playable level. For each scored level the following level becomes the
    /// opened one. After a season's last level, it moves to level 0 of the next season only if that
    /// season is opened; otherwise it stays on the last level. Later seasons overwrite earlier
    /// results, so the last scored level in loop order wins. It also counts conches per opened
    /// season, one each for score, moves and time. If season 0's first level has no score, it
    /// returns season 0, level 0 with no conches counted.
    /// </summary>
    public static OpenedLevelData GetOpenedLevel()
    {
        var conches = 0;
        var lastOpenedLevel = 0;
        var lastOpenedSeason = 0;

        var data = new OpenedLevelData();
        if (_userData.Seasons[0].Levels[0].Score != 0)
        {
            for (var i = 0; i < _userData.Seasons.Length; ++i)
            {
                if (_userData.Seasons[i].IsOpened)
                {
                    // Reset for each season so each entry of data.Conches holds only that season's
                    // count.
                    conches = 0;
                    for (var j = 0; j < _userData.Seasons[i].Levels.Length; ++j)
                    {
                        if (_userData.Seasons[i].Levels[j].Score != 0)
                        {
                            var newIndex = j+1;
                            if (newIndex < _userData.Seasons[i].Levels.Length)
                            {
                                lastOpenedLevel = newIndex;
                                lastOpenedSeason = i;
                            }
                            else
                            {
                                var newSeasonIndex = i + 1;
                                if (newSeasonIndex < _userData.Seasons.Length)
                                {
                                    if (_userData.Seasons[newSeasonIndex].IsOpened)
                                    {
                                        lastOpenedLevel = 0;
                                        lastOpenedSeason = newSeasonIndex;
                                    }
                                    else
                                    {
                                        lastOpenedLevel = j;
                                        lastOpenedSeason = i;
                                    }
                                }
                                else
                                {
                                    lastOpenedLevel = j;
                                    lastOpenedSeason = i;
                                }
                            }
                            conches++;
                        }
                        if (_userData.Seasons[i].Levels[j].Moves > 0)
                        {
                            conches++;
                        }
                        if (_userData.Seasons[i].Levels[j].Time > 0)
                        {
                            conches++;
                        }
                    }
                    data.Conches[i] = conches;
                }
            }
        }

        data.OpenedLevel = lastOpenedLevel;
        data.OpenedSeason = lastOpenedSeason;

        // Every call also replaces the snapshot kept by AnalyticsSender, including calls from
        // GetCrossPromoData.
        AnalyticsSender.OLevelData = data;

        return data;
    }

    /// <summary>
    /// Integer division: level numbers 0 to MAX_LEVEL_IN_SEASON - 1 map to season 0, the next block
    /// to season 1, and so on.
    /// </summary>
    public static int GetSeasonNumberFromLevel(int levelNumber)
    {
        return levelNumber/Constants.MAX_LEVEL_IN_SEASON;
    }

    /// <summary>
    /// Returns the highest mode the level's progress has unlocked. More than 1 star unlocks Jar; a
    /// Jar result (Moves &gt; 0) with more than 2 stars unlocks Time, and this later check
    /// overrides. Example: 3 stars with Moves 0 gives Jar; 3 stars with Moves 2 gives Time.
    /// </summary>
    public static LevelType GetOpenedLevelType(int season, int level)
    {
        var type = LevelType.Normal;
        if (_userData.Seasons[season].Levels[level].Stars > 1)
        {
            type = LevelType.Jar;

        }
        if (_userData.Seasons[season].Levels[level].Moves > 0 && _userData.Seasons[season].Levels[level].Stars > 2)
        {
            type = LevelType.Time;

        }
        return type;
    }

    public static bool IsSeasonOpened(int season)
    {
        return _userData.Seasons[season].IsOpened;
    }

    /// <summary>
    /// One conch for each mode completed on the level, so the result is 0 to 3.
    /// </summary>
    public static int GetConchesForLevel(int season, int level)
    {
        var count = 0;
        if (_userData.Seasons[season].Levels[level].Score > 0)
        {
            count++;
        }
        if (_userData.Seasons[season].Levels[level].Moves > 0)
        {
            count++;
        }
        if (_userData.Seasons[season].Levels[level].Time > 0)
        {
            count++;
        }

        return count;
    }

    /// <summary>
    /// Sums the same three checks as GetConchesForLevel over every level of the season.
    /// </summary>
    public static int GetConchesForSeason(int season)
    {
        var conches = 0;
        for (var j = 0; j < _userData.Seasons[season].Levels.Length; ++j)
        {
            if (_userData.Seasons[season].Levels[j].Score > 0)
            {
                conches++;
            }
            if (_userData.Seasons[season].Levels[j].Moves > 0)
            {
                conches++;
            }
            if (_userData.Seasons[season].Levels[j].Time > 0)
            {
                conches++;
            }
        }
        return conches;
    }

    public static int GetStarsForLevel(int season, int level)
    {
        return _userData.Seasons[season].Levels[level].Stars;
    }

    public static int GetStarsForSeason(int season)
    {
        var stars = 0;

        // Guard for calls made before LoadUserData; an unloaded record counts as no stars.
        if (_userData == null)
        {
            return 0;
        }

        for (var j = 0; j < _userData.Seasons[season].Levels.Length; ++j)
        {
            if (_userData.Seasons[season].Levels[j].Stars > 0)
            {
                stars += _userData.Seasons[season].Levels[j].Stars;
            }
        }
        return stars;
    }

    public static bool IsLevelPlayedBefore(int season, int level, LevelType type)
    {
        switch (type)
        {
            case LevelType.Normal:
                return _userData.Seasons[season].Levels[level].NormalAttempts > 0;
            case LevelType.Jar:
                return _userData.Seasons[season].Levels[level].JarAttempts > 0;
            case LevelType.Time:
                return _userData.Seasons[season].Levels[level].TimeAttempts > 0;
        }
        return false;
    }

    /// <summary>
    /// Any type outside the three modes, such as Bonus, reports 1.
    /// </summary>
    public static int GetLevelAttempt(int season, int level, LevelType type)
    {
        switch (type)
        {
            case LevelType.Normal:
                return _userData.Seasons[season].Levels[level].NormalAttempts;
            case LevelType.Jar:
                return _userData.Seasons[season].Levels[level].JarAttempts;
            case LevelType.Time:
                return _userData.Seasons[season].Levels[level].TimeAttempts;
        }
        return 1;
    }

    /// <summary>
    /// Each mode has its own pass test: stars for Normal, a stored moves result for Jar, a stored
    /// time result for Time.
    /// </summary>
    public static bool IsLevelPassed(int season, int level, LevelType type)
    {
        switch (type)
        {
            case LevelType.Normal:
                return _userData.Seasons[season].Levels[level].Stars > 0;
            case LevelType.Jar:
                return _userData.Seasons[season].Levels[level].Moves > 0;
            case LevelType.Time:
                return _userData.Seasons[season].Levels[level].Time > 0;
        }
        return false;
    }

    public static int GetScoreForLevel(int season, int level)
    {
        return _userData.Seasons[season].Levels[level].Score;
    }

    /// <summary>
    /// Counts scored levels at indexes 9, 19, 29 and 39 in every season; these are the same indexes
    /// that set FriendSecured in EndBattle. Every season's Levels array must be at least 40 long,
    /// or indexing throws IndexOutOfRangeException.
    /// </summary>
    public static int GetSeafriendsCount()
    {
        var seafriendCount = 0;
        for (var j = 0; j < _userData.Seasons.Length; ++j)
        {
            if (_userData.Seasons[j].Levels[9].Score > 0)
            {
                seafriendCount++;
            }
            if (_userData.Seasons[j].Levels[19].Score > 0)
            {
                seafriendCount++;
            }
            if (_userData.Seasons[j].Levels[29].Score > 0)
            {
                seafriendCount++;
            }
            if (_userData.Seasons[j].Levels[39].Score > 0)
            {
                seafriendCount++;
            }
        }
        return seafriendCount;
    }

    /// <summary>
    /// A bonus level's chest counts as opened once that bonus level has any score.
    /// </summary>
    public static bool GetChestState(int season, int level)
    {
        return _userData.Seasons[season].BonusLevels[level].Score != 0;
    }

    /// <summary>
    /// Conch requirement grows linearly with the bonus index: level 0 needs CONCHES_TO_BOUNS, level
    /// 2 needs three times that.
    /// </summary>
    public static int GetConchesForBonusLevel(int level)
    {
        return (level + 1)*Constants.CONCHES_TO_BOUNS;
    }

    public static int GetCoins()
    {
        if (_userData != null)
        {
            return _userData.Coins;
        }
        return 0;
    }

    public static int GetBonus(BonusTypes type)
    {
        if (_userData != null)
        {
            switch (type)
            {
                case BonusTypes.Dolphin:
                    return _userData.Dolphins;

                case BonusTypes.Hoop:
                    return _userData.Hoops;

                case BonusTypes.Tornado:
                    return _userData.Tornados;

            }
        }
        return 0;
    }

    /// <summary>
    /// Only Coins change here; the booster counts stay the same. The record is written before
    /// listeners are notified.
    /// </summary>
    public static void UseBonusWithCoins(BonusTypes type)
    {
        var price = GetBonusPrice(type);
        _userData.Coins -= price;
        WriteUserData();
        FireOnCoinsChangedEvent();
    }

    public static int GetBonusPrice(BonusTypes type)
    {
        switch (type)
        {
            case BonusTypes.Hoop:
                return Constants.BONUS_PRICE_HOOP;
            case BonusTypes.Dolphin:
                return Constants.BONUS_PRICE_DOLPHIN;
            case BonusTypes.Tornado:
                return Constants.BONUS_PRICE_TORNADO;
        }
        return 0;
    }

    /// <summary>
    /// Each count is lowered only while positive, so it never goes below zero; the record is
    /// written even when nothing changed.
    /// </summary>
    public static void UseBonus(BonusTypes type)
    {
        switch (type)
        {
            case BonusTypes.Dolphin:
                if (_userData.Dolphins > 0)
                {
                    _userData.Dolphins--;
                }
                break;

            case BonusTypes.Hoop:
                if (_userData.Hoops > 0)
                {
                    _userData.Hoops--;
                }
                break;

            case BonusTypes.Tornado:
                if (_userData.Tornados > 0)
                {
                    _userData.Tornados--;
                }
                break;
        }
        WriteUserData();
    }

    /// <summary>
    /// Each package adds count to two booster types: Package1 adds Dolphins and Hoops, Package2
    /// adds Tornados and Hoops, and Package3 adds Tornados and Dolphins. Values outside the enum
    /// fall back to Package3, matching GetBonusPackagePrice. Listeners are notified before the
    /// record is written.
    /// </summary>
    public static void BuyBonusPackage(BonusPackageType type)
    {
        int price = 0;
        int count = 0;
        BonusTypes firstBonus = BonusTypes.Dolphin;
        BonusTypes secondBonus = BonusTypes.Hoop;
        switch (type)
        {
            case BonusPackageType.Package1:
                price = Constants.PACKAGE_1;
                count = Constants.PACKAGE_1_SIZE;
                firstBonus = BonusTypes.Dolphin;
                secondBonus = BonusTypes.Hoop;
                break;
            
            case BonusPackageType.Package2:
                price = Constants.PACKAGE_2;
                count = Constants.PACKAGE_2_SIZE;
                firstBonus = BonusTypes.Tornado;
                secondBonus = BonusTypes.Hoop;
                break;

            case BonusPackageType.Package3:
                price = Constants.PACKAGE_3;
                count = Constants.PACKAGE_3_SIZE;
                firstBonus = BonusTypes.Tornado;
                secondBonus = BonusTypes.Dolphin;
                break;

            default:
                price = Constants.PACKAGE_3;
                count = Constants.PACKAGE_3_SIZE;
                firstBonus = BonusTypes.Tornado;
                secondBonus = BonusTypes.Dolphin;
                break;
        }

        switch (firstBonus)
        {
            case BonusTypes.Dolphin:
                _userData.Dolphins += count;
                break;

            case BonusTypes.Hoop:
                _userData.Hoops += count;
                break;

            case BonusTypes.Tornado:
                _userData.Tornados += count;
                break;
        }
        switch (secondBonus)
        {
            case BonusTypes.Dolphin:
                _userData.Dolphins += count;
                break;

            case BonusTypes.Hoop:
                _userData.Hoops += count;
                break;

            case BonusTypes.Tornado:
                _userData.Tornados += count;
                break;
        }

        _userData.Coins -= price;
        FireOnCoinsChangedEvent();
        WriteUserData();
    }

    public static void BuyBonus(BonusTypes type, int count = 1)
    {
        // Price is 100 coins per item, so count 3 costs 300; coins are deducted only when
        // CheckCoins passes.
        var price = count*100;
        if (CheckCoins(price))
        {
            _userData.Coins -= price;
        }
        else
        {
            Debug.Log("Error! No money!");
        }
        switch (type)
        {
            case BonusTypes.Dolphin:
                _userData.Dolphins+= count;
                return;
            case BonusTypes.Hoop:
                _userData.Hoops+= count;
                return;
            case BonusTypes.Tornado:
                _userData.Tornados+= count;
                return;
        }
        FireOnCoinsChangedEvent();
    }

    /// <summary>
    /// Uses the same fallback to Package3 as BuyBonusPackage, so the shown price matches what is
    /// charged.
    /// </summary>
    public static int GetBonusPackagePrice(BonusPackageType type)
    {
        int price = 0;
        switch (type)
        {
            case BonusPackageType.Package1:
                price = Constants.PACKAGE_1;
                break;

            case BonusPackageType.Package2:
                price = Constants.PACKAGE_2;
                break;

            case BonusPackageType.Package3:
                price = Constants.PACKAGE_3;
                break;

            default:
                price = Constants.PACKAGE_3;
                break;
        }
        return price;
    }

    public static void BuyMoves()
    {
        _userData.Coins -= Constants.MOVES_PRICE;
        WriteUserData();
        FireOnCoinsChangedEvent();
    }

    /// <summary>
    /// Lives are filled before CalcualteLives runs, so that call takes its full-lives branch: it
    /// sets _timer to LIVE_RESTORE_TIME and writes the record, and only then are the coins
    /// deducted.
    /// </summary>
    public static void RestoreLives()
    {
        _userData.Lives = Constants.MAX_LIVES;
        CalcualteLives();
        _userData.Coins -= Constants.LIVES_PRICE;
        FireOnCoinsChangedEvent();
    }

    public static void BuyWheel()
    {
        _userData.Coins -= Constants.WHEEL_PRICE;
        FireOnCoinsChangedEvent();
    }

    /// <summary>
    /// Adds one life, clamped to MAX_LIVES, then recomputes the timer and writes the record through
    /// CalcualteLives.
    /// </summary>
    public static void RestoreLive()
    {
        _userData.Lives++;
        if(_userData.Lives>Constants.MAX_LIVES)
        {
            _userData.Lives = Constants.MAX_LIVES;
        }
        CalcualteLives();
    }
    
    public static bool CheckCoins(int price)
    {
        return _userData.Coins >= price;
    }

    public static bool CheckBonus(BonusTypes type)
    {
        switch (type)
        {
            case BonusTypes.Dolphin:
                return _userData.Dolphins > 0;

            case BonusTypes.Hoop:
                return _userData.Hoops > 0;

            case BonusTypes.Tornado:
                return _userData.Tornados > 0;
        }
        return false;
    }

    /// <summary>
    /// Order matters. The record is read first because every recompute reads it.
    /// CalculateCrossPromo and CalcualteLives each write the record, which also saves the gift
    /// changes made by CalculateEverydayGift. The offer state is rebuilt last.
    /// </summary>
    public static void LoadUserData()
    {
        _userData = PlayerPrefsSaver.ReadUserData();
        CalculateEverydayGift();
        CalculateCrossPromo();
        CalcualteLives();
        CalcualteTimeOffer();
    }

    public static void WriteUserData()
    {
        PlayerPrefsSaver.WriteUserData(_userData);
    }

   
    /// <summary>
    /// Called once per finished battle. It always advances the offer counters, and on a win it
    /// merges the result into stored progress. The level's mode is read before the update so a
    /// newly unlocked mode can be reported: NewMode 1 when a Normal win raises it to Jar, 2 when a
    /// Jar win raises it to Time. On a loss nothing is written and the result keeps its default
    /// values.
    /// </summary>
    public static EndBattleResult EndBattle(LevelEndData data)
    {
        var result = new EndBattleResult();
        var currentType = GetOpenedLevelType(data.Season, data.LevelNumber);
        IncreaseOfferSessionCounter();
        if (data.IsWin)
        {
            result.levelWinData = data;
            if (data.Type != LevelType.Bonus)
            {
                result.IsBonusLevel = false;
                switch (data.Type)
                {
                    case LevelType.Normal:
                        // A score of 0 means the level was never won in Normal mode, so this is
                        // the first win, which also earns a conch.
                        if (_userData.Seasons[data.Season].Levels[data.LevelNumber].Score == 0)
                        {
                            result.IsFirstWin = true;

                            // A first win on a level whose next level is unscored sets IsNewLevel.
                            // On a season's last level, IsNewSeason is set instead when the next
                            // season is opened and its first level is unscored.
                            var index = data.LevelNumber + 1;
                            if (index < _userData.Seasons[data.Season].Levels.Length)
                            {
                                if (_userData.Seasons[data.Season].Levels[index].Score == 0)
                                {
                                    result.IsNewLevel = true;
                                }
                            }
                            else
                            {
                                var seasonIndex = data.Season + 1;
                                if (seasonIndex < _userData.Seasons.Length)
                                {
                                    if (_userData.Seasons[seasonIndex].IsOpened)
                                    {
                                        if (_userData.Seasons[seasonIndex].Levels[0].Score == 0)
                                        {
                                            result.IsNewSeason = true;
                                        }
                                    }
                                }
                            }

                            result.Conch = true;
                            // These indexes are the ones GetSeafriendsCount counts, so
                            // FriendSecured marks the win that raises that count.
                            if (data.LevelNumber == 9 ||
                                data.LevelNumber == 19 ||
                                data.LevelNumber == 29 ||
                                data.LevelNumber == 39)
                            {
                                result.FriendSecured = true;
                            }
                        }

                        // Stars and score only go up, so a weaker replay never lowers the stored
                        // best.
                        if (data.Stars > _userData.Seasons[data.Season].Levels[data.LevelNumber].Stars)
                        {
                            _userData.Seasons[data.Season].Levels[data.LevelNumber].Stars = data.Stars;
                        }
                        if (data.Points > _userData.Seasons[data.Season].Levels[data.LevelNumber].Score)
                        {
                            _userData.Seasons[data.Season].Levels[data.LevelNumber].Score = data.Points;
                        }

                        break;
                    case LevelType.Jar:
                        if (_userData.Seasons[data.Season].Levels[data.LevelNumber].Moves == 0)
                        {
                            result.Conch = true;
                        }

                        // A win with 0 moves is stored as 1, because Moves > 0 is what marks the
                        // Jar mode as passed in IsLevelPassed, the conch counts and
                        // GetOpenedLevelType.
                        if (data.Moves == 0)
                        {
                            data.Moves = 1;
                        }
                        if (data.Moves > _userData.Seasons[data.Season].Levels[data.LevelNumber].Moves)
                        {
                            _userData.Seasons[data.Season].Levels[data.LevelNumber].Moves = data.Moves;
                        }
                        
                        break;
                    case LevelType.Time:
                        if (_userData.Seasons[data.Season].Levels[data.LevelNumber].Time == 0)
                        {
                            result.Conch = true;
                        }

                        // Same rule for Time: a 0 result is stored as 1 so Time > 0 still marks
                        // the mode as passed.
                        if (data.Time == 0)
                        {
                            data.Time = 1;
                        }
                        if (data.Time > _userData.Seasons[data.Season].Levels[data.LevelNumber].Time)
                        {
                            _userData.Seasons[data.Season].Levels[data.LevelNumber].Time = data.Time;
                        }
                        break;
                }

            }
            else
            {
                result.IsBonusLevel = true;
                // The treasure and its coins come only on the first win of a bonus level, for
                // example 500 coins for index 2 from GetBonusLevelRevard. Stars, moves and time
                // are overwritten on every win, while score keeps the best.
                if (_userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Score == 0)
                {
                    result.Treasure = true;
                    _userData.Coins += GetBonusLevelRevard(data.LevelNumber);
                }
                _userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Stars = data.Stars;
                if (data.Points > _userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Score)
                {
                    _userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Score = data.Points;
                }
                _userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Moves = data.Moves;
                _userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Time = data.Time;
            }

            // A win gives back a life, up to MAX_LIVES, after StartBattle took one.
            if (_userData.Lives < Constants.MAX_LIVES)
            {
                _userData.Lives++;
            }

            WriteUserData();

            // Read after the update so that it differs from currentType exactly when this win
            // unlocked a mode.
            var newType = GetOpenedLevelType(data.Season, data.LevelNumber);
            switch (currentType)
            {
                case LevelType.Normal:
                    if (newType == LevelType.Jar)
                    {
                        result.NewMode = 1;
                    }
                    break;
                case LevelType.Jar:
                    if (newType == LevelType.Time)
                    {
                        result.NewMode = 2;
                    }
                    break;
            }
        }
        // OnCoinsChanged fires only when bonus-level coins were added on this call.
        if (result.Treasure)
        {
            FireOnCoinsChangedEvent();
        }
        return result;      
    }
    /// <summary>
    /// When no stamp exists, or at least CROSSPROMO_MIN_MINUTES have passed since it, both promo
    /// tokens are cleared and the stamp is set to now, so each promo can be offered again. The
    /// record is written in every case.
    /// </summary>
    static void CalculateCrossPromo()
    {
        if (!string.IsNullOrEmpty(_userData.CrossPromoTime))
        {
            var date = DateTime.Parse(_userData.CrossPromoTime, System.Globalization.CultureInfo.InvariantCulture);
            if ((DateTime.Now - date).TotalMinutes >= Constants.CROSSPROMO_MIN_MINUTES)
            {
                _userData.CrossPromoToken = false;
                _userData.CrossPromoGoodiesToken = false;
                _userData.CrossPromoTime = DateTime.Now.ToString(UserData.TIME_PATTERN, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        else
        {
            _userData.CrossPromoToken = false;
            _userData.CrossPromoGoodiesToken = false;
            _userData.CrossPromoTime = DateTime.Now.ToString(UserData.TIME_PATTERN, System.Globalization.CultureInfo.InvariantCulture);
        }
        WriteUserData();
    }

    /// <summary>
    /// Restores lives from LiveTime: each full LIVE_RESTORE_TIME interval since then adds a life,
    /// up to MAX_LIVES. LiveTime moves forward by the intervals used, so the part-interval left
    /// over carries into the next count. Example: 2.5 intervals elapsed gives count 2, LiveTime
    /// moves two intervals ahead, Lives rises by 2 (capped), and _timer is set to half an interval.
    /// </summary>
    public static void CalcualteLives()
    {
        if (_userData.Lives < Constants.MAX_LIVES)
        {
            DateTime date = DateTime.Parse(_userData.LiveTime, System.Globalization.CultureInfo.InvariantCulture);
            TimeSpan diff = DateTime.Now - date;
            // Computed before any correction and truncated toward zero, so a slightly negative
            // difference gives 0 and a larger one gives a negative count.
            var count = (int)(diff.TotalSeconds / Constants.LIVE_RESTORE_TIME);

            
            // A LiveTime in the future becomes now, because date plus (now - date) is now. It is
            // stored, and the difference is measured again, close to zero.
            if (diff.TotalSeconds < 0)
            {
                Debug.Log(date);
                date += diff;
                _userData.LiveTime = date.ToString(UserData.TIME_PATTERN, System.Globalization.CultureInfo.InvariantCulture);
                diff = DateTime.Now - date;
                Debug.Log(date);
            }
            // The comparison is strict, so exactly one elapsed interval does not yet restore a
            // life here.
            if (diff.TotalSeconds > Constants.LIVE_RESTORE_TIME)
            {
                // Clamped to 0 through MAX_LIVES, so after a long absence LiveTime moves forward
                // by at most MAX_LIVES intervals.
                var remains = count;
                if (remains < 0)
                {
                    remains = 0;
                }
                if (remains > Constants.MAX_LIVES)
                {
                    remains = Constants.MAX_LIVES;
                }
                var finalTime = date.Add(new TimeSpan(0, 0, remains*Constants.LIVE_RESTORE_TIME));
                _userData.LiveTime = finalTime.ToString(UserData.TIME_PATTERN, System.Globalization.CultureInfo.InvariantCulture);

                // The unclamped count is added, and the sums are then capped so neither Lives nor
                // _fakeLives exceeds MAX_LIVES.
                if (count > 0)
                {
                    var curLives = _userData.Lives + count;
                    var fakeLives = _fakeLives + count;
                    if (curLives > Constants.MAX_LIVES)
                    {
                        _userData.Lives = Constants.MAX_LIVES;
                    }
                    else
                    {
                        _userData.Lives = curLives;
                    }

                    if (fakeLives > Constants.MAX_LIVES)
                    {
                        _fakeLives = Constants.MAX_LIVES;
                    }
                    else
                    {
                        _fakeLives = fakeLives;
                    }
                }
            }
            if (_userData.Lives < Constants.MAX_LIVES)
            {
                if (count > 0)
                {
                    // diff is still measured from the old LiveTime, so taking the remainder by the
                    // whole intervals used leaves the seconds already spent toward the next life;
                    // 2.5 intervals with count 2 leaves half an interval.
                    _timer = (float)diff.TotalSeconds % (count * Constants.LIVE_RESTORE_TIME);
                }
                else
                {
                    _timer = (float)diff.TotalSeconds;
                }
            }
            else
            {
                // At full lives the timer rests at a full interval, the same value used when lives
                // were already full on entry.
                _timer = Constants.LIVE_RESTORE_TIME;
            }
        }
        else
        {
            _timer = Constants.LIVE_RESTORE_TIME;
        }
        WriteUserData();
    }

    /// <summary>
    /// After more than GIFT_MIN_MINUTES since VisitTime, the gift is made claimable again and any
    /// unused extra moves are dropped. If the gap is also under GIFT_MAX_MINUTES, the streak day
    /// advances and wraps to 0 after GIFT_DAYS - 1; a longer gap resets it to 0. VisitTime changes
    /// only when the window has passed, or when it is empty. This method does not write; callers
    /// save the change with a later write.
    /// </summary>
    static void CalculateEverydayGift()
    {
        if (!string.IsNullOrEmpty(_userData.VisitTime))
        {
            var date = DateTime.Parse(_userData.VisitTime, System.Globalization.CultureInfo.InvariantCulture);
            var span = DateTime.Now - date;

            if (span.TotalMinutes > Constants.GIFT_MIN_MINUTES)
            {
                _userData.GiftToken = false;
                _userData.ExtraMovesGift = 0;
                if (span.TotalMinutes < Constants.GIFT_MAX_MINUTES)
                {
                    if (_userData.DayGift + 1 < Constants.GIFT_DAYS)
                    {
                        _userData.DayGift++;
                    }
                    else
                    {
                        _userData.DayGift = 0;
                    }
                }
                else
                {
                    _userData.DayGift = 0;
                }
                _userData.VisitTime = DateTime.Now.ToString(UserData.TIME_PATTERN, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        else
        {
            _userData.VisitTime = DateTime.Now.ToString(UserData.TIME_PATTERN, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Repeats the recomputations from LoadUserData without reading the record again, so time spent
    /// paused counts toward lives, gifts, promos and offers.
    /// </summary>
    public static void RefreshDataAfterUnpause()
    {
        CalculateEverydayGift();   
        CalculateCrossPromo();   
        CalcualteTimeOffer();   
        CalcualteLives();
    }

    /// <summary>
    /// Takes one life when any are left. Starting from full lives stamps LiveTime with now, so
    /// regeneration counts from this battle. _fakeLives copies the count before the decrement.
    /// CalcualteLives then updates the timer and writes the record, also when no life was taken.
    /// </summary>
    public static void StartBattle()
    {
        if (_userData.Lives > 0)
        {
            _fakeLives = _userData.Lives;
            if (_userData.Lives == Constants.MAX_LIVES)
            {
                _userData.LiveTime = DateTime.Now.ToString(UserData.TIME_PATTERN, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (AppController.GetInstance().currentLevelVersion == LevelType.Normal)
            {
                AppController.GetAnalyticsSender().IncreaseNormalModeTriesCount();
            }
            _userData.Lives--;
        }
        CalcualteLives();
    }

    /// <summary>
    /// Raises the attempt counter for the level and mode selected in AppController; the record is
    /// not written here.
    /// </summary>
    public static void IncreaseAttemtps()
    {
        var appController = AppController.GetInstance();
        switch (appController.currentLevelVersion)
        {
            case LevelType.Normal:
                _userData.Seasons[appController.currentSeason].Levels[appController.currentLevel].NormalAttempts++;
                break;
            case LevelType.Jar:
                _userData.Seasons[appController.currentSeason].Levels[appController.currentLevel].JarAttempts++;
                break;
            case LevelType.Time:
                _userData.Seasons[appController.currentSeason].Levels[appController.currentLevel].TimeAttempts++;
                break;
        }
    }

    public static float GetTimer()
    {
        return _timer;
    }

    /// <summary>
    /// Seconds until lives are full: missing lives times LIVE_RESTORE_TIME, minus time already
    /// spent since LiveTime. Example: 2 missing lives with a quarter interval elapsed gives 1.75
    /// intervals.
    /// </summary>
    public static float GetLiveTimeSpan()
    {
        var date = DateTime.Parse(_userData.LiveTime, System.Globalization.CultureInfo.InvariantCulture);
        var span = DateTime.Now - date;

        var countSpan = (Constants.MAX_LIVES - _userData.Lives)*Constants.LIVE_RESTORE_TIME - (float) span.TotalSeconds;

        return countSpan;
    }

    /// <summary>
    /// Time left until the next life, measured from LiveTime; it goes negative once an interval has
    /// passed and CalcualteLives has not yet moved LiveTime forward.
    /// </summary>
    public static float GetNextLiveTimeSpan()
    {
        var date = DateTime.Parse(_userData.LiveTime, System.Globalization.CultureInfo.InvariantCulture);
        var span = DateTime.Now - date;

        var countSpan = Constants.LIVE_RESTORE_TIME - (float)span.TotalSeconds;
        return countSpan;
    }

    public static void IncreaseTimer()
    {
        _timer++;
        if (_isUnlimitedEnabled)
        {
            _unlimitedTime++;
        }
    }

    /// <summary>
    /// Replaces all progress with MAX_SEASON_COUNT new Season objects and opens only season 0;
    /// coins, lives, boosters and experience stay unchanged.
    /// </summary>
    public static void ResetProgress()
    {
        _userData.Seasons = new PlayerData.Season[Constants.MAX_SEASON_COUNT];
        for (int i = 0; i < _userData.Seasons.Length; i++)
        {
            _userData.Seasons[i] = new PlayerData.Season();
            if (i == 0)
            {
                _userData.Seasons[i].IsOpened = true;
            }
        }
        WriteUserData();
    }

    /// <summary>
    /// Refills lives, resets progress, then opens each season and fills its levels with fixed
    /// results. It stops at the first level whose overall index, i * MAX_LEVEL_IN_SEASON + j, is
    /// greater than 810. Seasons after that stop point stay closed.
    /// </summary>
    public static void Cheat()
    {
        _userData.Lives = Constants.MAX_LIVES;
        ResetProgress();
        var levelNumber = 810;
        for (var i = 0; i < _userData.Seasons.Length; ++i)
        {
            var isEnd = false;
            _userData.Seasons[i].IsOpened = true;
            for (var j = 0; j < _userData.Seasons[i].Levels.Length; ++j)
            {
                if (i*Constants.MAX_LEVEL_IN_SEASON + j > levelNumber)
                {
                    isEnd = true;
                    break;
                }

                _userData.Seasons[i].Levels[j].Stars = 3;
                _userData.Seasons[i].Levels[j].Moves = 3;
                _userData.Seasons[i].Levels[j].Time = 14;
                _userData.Seasons[i].Levels[j].Score = 8888;
            }
            if (isEnd)
            {
                break;
            }
        }
        WriteUserData();
    }

    /// <summary>
    /// The coin amount comes from GetCoinsFromPurchaseType, so a type it does not know still grants
    /// its fallback of 500.
    /// </summary>
    public static void AddPurchase(PurchaseType type)
    {
        Debug.Log(type + " purchased");
        var coins = GetCoinsFromPurchaseType(type);
        _userData.Coins += coins;
        WriteUserData();
        FireOnCoinsChangedEvent();
    }

    public static void OnSucessLoginedFirstTime()
    {
        _userData.Coins += Constants.AUTH_REWARD;
        WriteUserData();
        FireOnCoinsChangedEvent();
    }

    public static void GiveAdReward()
    {
        _userData.Coins += 30;
        WriteUserData();
        FireOnCoinsChangedEvent();
    }

    public static int GetCoinsFromPurchaseType(PurchaseType type)
    {
        switch (type)
        {
            case PurchaseType.CoinsPackage1:
                return Constants.COINS_1;
            case PurchaseType.CoinsPackage2:
                return Constants.COINS_2;
            case PurchaseType.CoinsPackage3:
                return Constants.COINS_3;
        }

        Debug.Log("[Crit. Error]: Type is not defined! " + type);
        return 500;
    }

    #region Player Option

    /// <summary>
    /// Options are stored apart from _userData, so LoadOptions and SaveOptions never touch the
    /// progress record.
    /// </summary>
    public static void LoadOptions()
    {
        Options = PlayerPrefsSaver.ReadUserOptions();
    }

    public static void SaveOptions()
    {
        PlayerPrefsSaver.WriteUserOptions(Options);
    }

    #endregion Player Option

    static void FireOnCoinsChangedEvent()
    {
        if (OnCoinsChanged != null)
        {
            OnCoinsChanged();
        }
    }

    /// <summary>
    /// Normally returns the following level in the same season. After a season's last level it
    /// returns level 0 of the next season if that season is opened. Otherwise it returns the
    /// current level with IsNextSeasonLocked set, which also happens after the final season,
    /// together with IsLastSeason.
    /// </summary>
    public static NextLevelData GetNextLevel(int currentSeason, int currentLevel)
    {
        var data = new NextLevelData();
        var index = currentLevel + 1;
        if (index < _userData.Seasons[currentSeason].Levels.Length)
        {
            data.NextLevel = index;
            data.NextSeason = currentSeason;
        }
        else
        {
            var seasonIndex = currentSeason + 1;
            if (seasonIndex >= _userData.Seasons.Length)
            {
                data.IsLastSeason = true;
            }
            // IsLastSeason is checked first so the short-circuit never indexes past the end of
            // Seasons.
            if (data.IsLastSeason == false && _userData.Seasons[seasonIndex].IsOpened)
            {
                data.NextLevel = 0;
                data.NextSeason = seasonIndex;
            }
            else
            {
                data.NextLevel = currentLevel;
                data.NextSeason = currentSeason;
                data.IsNextSeasonLocked = true;
            }
        }
        return data;
    }

    /// <summary>
    /// Coin reward for the first win of each bonus level; indexes beyond 5 give 0.
    /// </summary>
    public static int GetBonusLevelRevard(int bonusLevelIndex)
    {
        switch (bonusLevelIndex)
        {
            case 0:
                return 100;
            case 1:
                return 200;
            case 2:
                return 500;
            case 3:
                return 800;
            case 4:
                return 1100;
            case 5:
                return 1500;
        }
        return 0;
    }

    /// <summary>
    /// Returns -1 once today's gift has been taken; otherwise the streak day index that
    /// ConsumeEveryDayGift expects.
    /// </summary>
    public static int GetEverdayGiftData()
    {
        if (_userData.GiftToken)
        {
            return -1;
        }
        return _userData.DayGift;
    }

    /// <summary>
    /// Returns None while the opened level is still before CROSSPROMO_MIN_LEVEL in the first
    /// season. Otherwise the integer Random.Range(0, 2) gives 0 or 1, which decides which promo is
    /// tried first, falling back to the other. It returns None only when both tokens are already
    /// set. GetOpenedLevel also updates the analytics snapshot.
    /// </summary>
    public static CrossPromoType GetCrossPromoData()
    {
        var openedLevel = GetOpenedLevel();

        if (openedLevel.OpenedSeason <= 0 && openedLevel.OpenedLevel < Constants.CROSSPROMO_MIN_LEVEL)
        {
            return CrossPromoType.None;
        }

        var rand = Random.Range(0, 2);
        if (rand == 0)
        {
            if (!_userData.CrossPromoToken)
            {
                return CrossPromoType.FunnyFarm;
            }
            if (!_userData.CrossPromoGoodiesToken)
            {
                return CrossPromoType.Goodies;
            }
        }
        else
        {
            if (!_userData.CrossPromoGoodiesToken)
            {
                return CrossPromoType.Goodies;
            }
            if (!_userData.CrossPromoToken)
            {
                return CrossPromoType.FunnyFarm;
            }
        }

        return CrossPromoType.None;
    }

    /// <summary>
    /// Marks the gift as taken for any day value. Days 0, 1, 2 and 5 add coins, day 3 stores 5
    /// extra moves for ConsumeEverydayGiftMoves, day 4 adds a Hoop and day 6 a Dolphin.
    /// OnCoinsChanged fires for every day.
    /// </summary>
    public static void ConsumeEveryDayGift(int giftDay)
    {
        _userData.GiftToken = true;
        switch (giftDay)
        {
            case 0:
                _userData.Coins += 10;
                break;
            case 1:
                _userData.Coins += 30;
                break;
            case 2:
                _userData.Coins += 80;
                break;
            case 3:
                _userData.ExtraMovesGift = 5;
                break;
            case 4:
                _userData.Hoops++;
                break;
            case 5:
                _userData.Coins += 150;
                break;
            case 6:
                _userData.Dolphins++;
                break;
        }
        WriteUserData();
        FireOnCoinsChangedEvent();
    }

    /// <summary>
    /// Setting a token hides that promo in GetCrossPromoData until CalculateCrossPromo clears the
    /// tokens again.
    /// </summary>
    public static void ConsumeCrossPromo(CrossPromoType type)
    {
        switch (type)
        {
            case CrossPromoType.FunnyFarm:
                _userData.CrossPromoToken = true;
                break;
            case CrossPromoType.Goodies:
                _userData.CrossPromoGoodiesToken = true;
                break;
        }
        WriteUserData();
    }

    /// <summary>
    /// Hands out the stored gift moves once: the value is returned and cleared in one step, and
    /// later calls return 0.
    /// </summary>
    public static int ConsumeEverydayGiftMoves()
    {
        if (_userData.ExtraMovesGift > 0)
        {
            var count = _userData.ExtraMovesGift;
            _userData.ExtraMovesGift = 0;
            WriteUserData();
            return count;
        }
        return 0;
    }

    /// <summary>
    /// Season 1 opens without charge; every other season costs SEASON_PRICE.
    /// </summary>
    public static void OpenSeason(int season)
    {
        _userData.Seasons[season].IsOpened = true;
        if (season != 1)
        {
            _userData.Coins -= Constants.SEASON_PRICE;
        }
        FireOnCoinsChangedEvent();
        WriteUserData();
    }

    /// <summary>
    /// Adds to the total spent, which sets the offer tier chosen by CalcualteTimeOffer and
    /// TryStartOffers.
    /// </summary>
    public static void ReportPurchaseForAction(float price, PurchaseType type)
    {
        _userData.TotalPurchased += price;
        WriteUserData();
    }

    public static void OnQuestRewardCompleted()
    {
        _userData.Coins += Constants.QUEST_COINS;
        FireOnCoinsChangedEvent();
        
        WriteUserData();
    }

    public static void OnRequestSended()
    {
        _userData.Coins += Constants.REQUEST_COINS;
        FireOnCoinsChangedEvent();
    
        WriteUserData();
    }

    /// <summary>
    /// The merge of remote data into the record is done by SyncHelper; the merged record is then
    /// written.
    /// </summary>
    public static void RefreshUserProgress(SyncHelper helper, SocialPlayerData remoteData)
    {
        helper.ChangeUserProgress(_userData, remoteData);
        WriteUserData();
    }

    public static void PrepareMessage(SyncHelper sh, AuthenticationMessage message)
    {
        sh.PrepareMessage(_userData, message.@params);
    }

    /// <summary>
    /// WheelLastDay is written by AddWheelReward in the current culture's short-date format, and
    /// the parse here also uses the current culture.
    /// </summary>
    public static bool IsWheelToday()
    {
        if (DateTime.Parse(_userData.WheelLastDay).Equals(DateTime.Today))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stamps today's date first, so IsWheelToday is true for any reward, including Nothing.
    /// Shovels add Dolphins, Bomb adds Hoops and Mixer adds Tornados.
    /// </summary>
    public static void AddWheelReward(WheelRewards reward)
    {
        _userData.WheelLastDay = DateTime.Today.ToString("d");
        switch (reward)
        {
            case WheelRewards.Heart1:
                _userData.Lives += 1;
                break;

            case WheelRewards.Heart2:
                _userData.Lives += 2;
                break;

            case WheelRewards.Shovel1:
                _userData.Dolphins += 1;
                break;

            case WheelRewards.Shovel2:
                _userData.Dolphins += 2;
                break;

            case WheelRewards.Bomb:
                _userData.Hoops += 1;
                break;

            case WheelRewards.Mixer:
                _userData.Tornados += 1;
                break;

            case WheelRewards.Nothing:
                break;
        }
        WriteUserData();
    }

    /// <summary>
    /// Same booster mapping as the wheel: Bomb goes to Hoops, Shovel to Dolphins and Mixer to
    /// Tornados. The price is deducted for every type, including one that does not match a case.
    /// </summary>
    public static void BuyCandyShopItem(CandyShopType type, int count, int price)
    {
        switch (type)
        {
            case CandyShopType.Bomb:
                _userData.Hoops += count;
                break;

            case CandyShopType.Shovel:
                _userData.Dolphins += count;
                break;

            case CandyShopType.Mixer:
                _userData.Tornados += count;
                break;

            case CandyShopType.Lives:
                _userData.Lives += count;
                break;
        }
        _userData.Coins -= price;
        FireOnCoinsChangedEvent();
        WriteUserData();
    }

    /// <summary>
    /// Only Exp changes; LastPlayerLevel stays the same until RecalcPlayerLevel runs.
    /// </summary>
    public static void AddExp(int i)
    {
        _userData.Exp += i;
        WriteUserData();
    }
    
    /// <summary>
    /// Level 1 with 0 exp is the state RecalcPlayerLevel returns for any Exp below 10000.
    /// </summary>
    public static void ResetLevel()
    {
        _userData.Exp = 0;
        _userData.LastPlayerLevel = 1;
        WriteUserData();
    }

    public static bool IsSaveTransfered()
    {
        return _userData.IsSaveTransfered;
    }

    /// <summary>
    /// Copies the fields of the old record into the current one, with coins scaled by 100 (7
    /// becomes 700). It sets IsSaveTransfered so IsSaveTransfered reports true after the write.
    /// </summary>
    public static void TransferSaveFromOldCandyBoom(string oldJson)
    {
        var old = new JsonObject.JSON(oldJson);
        _userData.Coins = old.ToInt("coins")*100;
        _userData.Lives = old.ToInt("live");
        _userData.Hoops = old.ToInt("bonus1");
        _userData.Dolphins = old.ToInt("bonus2");
        _userData.Tornados = old.ToInt("bonus3");
        _userData.LastPlayerLevel = old.ToInt("level");
        _userData.Exp = old.ToInt("scores");
        _userData.IsSaveTransfered = true;
        WriteUserData();
    }
}
