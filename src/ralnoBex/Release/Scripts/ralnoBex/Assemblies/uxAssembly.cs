/*
 * Holds the game's build settings on top of uxAssemblyBase: per-service settings objects, a map
 * from Achievements values to store achievement ids, in-app product descriptors, store page URLs
 * and typed access to the shared instance. IAP product ids are built from BundleId on first access
 * and cached. The static accessors cast the one uxAssemblyBase.Instance to the needed subclass, so
 * each works only when the live instance is of that type.
 */
using System.Collections.Generic;
using ralnoBex.Ads;
using ralnoBex.Assemblies;
using ralnoBex.Facebook;
using ralnoBex.GameCenter;
using ralnoBex.InAppPurchases;
using UnityEngine;

public class uxAssembly : uxAssemblyBase
{
    public string PaidAppID;

    /// <summary>
    /// Serialized so it can be set in the Unity inspector while code uses the CheatMode property.
    /// </summary>
    [SerializeField]
    private bool _cheatMode;

    public uxAppodealSettings Appodeal = new uxAppodealSettings();
    public uxFacebookSettings Facebook = new uxFacebookSettings();
    public uxGameCenterSettings GameCenter = new uxGameCenterSettings();
    public uxInAppPurchasesSettings InAppPurchases = new uxInAppPurchasesSettings();

    public uxAssembly()
        : base()
    {
        // Dictionary.Add throws on a duplicate key, so each Achievements value may be listed only
        // once here.
        _achievementsIds = new Dictionary<Achievements, string>();
        _achievementsIds.Add(Achievements.BudgetMaster, "ACHIEVEMENT_ID_BUDGET_MASTER");
        _achievementsIds.Add(Achievements.SayNo, "ACHIEVEMENT_ID_SAY_NO");
        _achievementsIds.Add(Achievements.ForTheSages, "ACHIEVEMENT_ID_FOR_THE_SAGES");
        _achievementsIds.Add(Achievements.ForThePeople, "ACHIEVEMENT_ID_FOR_THE_PEOPLE");
        _achievementsIds.Add(Achievements.Thinker, "ACHIEVEMENT_ID_THINKER");
        _achievementsIds.Add(Achievements.TrueLeader, "ACHIEVEMENT_ID_TRUE_LEADER");
        _achievementsIds.Add(Achievements.Traitor, "ACHIEVEMENT_ID_TRAITOR");
        _achievementsIds.Add(Achievements.Adored, "ACHIEVEMENT_ID_ADORED");
        _achievementsIds.Add(Achievements.SorcerersApprentice, "ACHIEVEMENT_ID_SORCERERS_APPRENTICE");
        _achievementsIds.Add(Achievements.Plots, "ACHIEVEMENT_ID_PLOTS");

        _achievementsIds.Add(Achievements.Performer, "ACHIEVEMENT_ID_PERFORMER");
        _achievementsIds.Add(Achievements.Untouchable, "ACHIEVEMENT_ID_UNTOUCHABLE");
        _achievementsIds.Add(Achievements.AllGold, "ACHIEVEMENT_ID_ALL_GOLD");
        _achievementsIds.Add(Achievements.Tyran, "ACHIEVEMENT_ID_TYRAN");
        _achievementsIds.Add(Achievements.Explorer, "ACHIEVEMENT_ID_EXPLORER");
        _achievementsIds.Add(Achievements.Monarch, "ACHIEVEMENT_ID_MONARCH");
        _achievementsIds.Add(Achievements.MasterBuilder, "ACHIEVEMENT_ID_MASTER_BUILDER");
        _achievementsIds.Add(Achievements.Punisher, "ACHIEVEMENT_ID_PUNISHER");
        _achievementsIds.Add(Achievements.StoneWall, "ACHIEVEMENT_ID_STONE_WALL");
        _achievementsIds.Add(Achievements.XXX, "ACHIEVEMENT_ID_XXX");

        _achievementsIds.Add(Achievements.Conqueror, "ACHIEVEMENT_ID_CONQUEROR");
        _achievementsIds.Add(Achievements.Rich, "ACHIEVEMENT_ID_RICH");
        _achievementsIds.Add(Achievements.Sommelier, "ACHIEVEMENT_ID_SOMMELIER");
        _achievementsIds.Add(Achievements.Inquisitor, "ACHIEVEMENT_ID_INQUISITOR");
        _achievementsIds.Add(Achievements.ChiefArchitect, "ACHIEVEMENT_ID_CHIEF_ARCHITECT");
        _achievementsIds.Add(Achievements.Victory, "ACHIEVEMENT_ID_VICTORY");
        _achievementsIds.Add(Achievements.Armageddon, "ACHIEVEMENT_ID_ARMAGEDDON");
        _achievementsIds.Add(Achievements.Anarchy, "ACHIEVEMENT_ID_ANARCHY");
        _achievementsIds.Add(Achievements.Collector, "ACHIEVEMENT_ID_COLLECTOR");
        _achievementsIds.Add(Achievements.Immortal, "ACHIEVEMENT_ID_IMMORTAL");

        _achievementsIds.Add(Achievements.SoRich, "ACHIEVEMENT_ID_SO_RICH");
        _achievementsIds.Add(Achievements.Patriot, "ACHIEVEMENT_ID_PATRIOT");
    }

    public bool CheatMode
    {
        get { return _cheatMode; }
        set { _cheatMode = value; }
    }

    private Dictionary<Achievements, string> _achievementsIds;

    /// <summary>
    /// Returns null for any Achievements value not added in the constructor.
    /// </summary>
    public string GetAchievementId(Achievements achievement)
    {
        string v;
        return _achievementsIds.TryGetValue(achievement, out v) ? v : null;
    }

    public string LeaderboardID_Turns
    {
        get
        {
            return "LEADERBOARD_ID_TURNS";
        }
    }

    uxIapProduct _iapStarCoins1;
    uxIapProduct _iapStarCoins2;
    uxIapProduct _iapStarCoins3;
    uxIapProduct _iapStarCoins3Sale;
    uxIapProduct _iapStarCoins4;
    uxIapProduct _iapStarCoins5;
    uxIapProduct _iapNoAds;


    /// <summary>
    /// Created on first read with BundleId plus ".iap.starcoins1", so a BundleId of "a.b" gives
    /// "a.b.iap.starcoins1"; later changes to BundleId do not alter the cached product. The other
    /// IAP properties follow the same pattern.
    /// </summary>
    public uxIapProduct IAP_StarCoins1
    {
        get
        {
            if (_iapStarCoins1 == null)
                _iapStarCoins1 = new uxIapProduct(BundleId + ".iap.starcoins1", uxIapProductType.Consumable);
            return _iapStarCoins1;
        }
    }

    public uxIapProduct IAP_StarCoins2
    {
        get
        {
            if (_iapStarCoins2 == null)
                _iapStarCoins2 = new uxIapProduct(BundleId + ".iap.starcoins2", uxIapProductType.Consumable);
            return _iapStarCoins2;
        }
    }

    public uxIapProduct IAP_StarCoins3
    {
        get
        {
            if (_iapStarCoins3 == null)
                _iapStarCoins3 = new uxIapProduct(BundleId + ".iap.starcoins3", uxIapProductType.Consumable);
            return _iapStarCoins3;
        }
    }

    public uxIapProduct IAP_StarCoins3_Sale
    {
        get
        {
            if (_iapStarCoins3Sale == null)
                _iapStarCoins3Sale = new uxIapProduct(BundleId + ".iap.starcoins3.sale", uxIapProductType.Consumable);
            return _iapStarCoins3Sale;
        }
    }

    public uxIapProduct IAP_StarCoins4
    {
        get
        {
            if (_iapStarCoins4 == null)
                _iapStarCoins4 = new uxIapProduct(BundleId + ".iap.starcoins4", uxIapProductType.Consumable);
            return _iapStarCoins4;
        }
    }

    public uxIapProduct IAP_StarCoins5
    {
        get
        {
            if (_iapStarCoins5 == null)
                _iapStarCoins5 = new uxIapProduct(BundleId + ".iap.starcoins5", uxIapProductType.Consumable);
            return _iapStarCoins5;
        }
    }

    /// <summary>
    /// The only product here marked NotConsumable; all the coin packs are Consumable.
    /// </summary>
    public uxIapProduct IAP_NoAds
    {
        get
        {
            if (_iapNoAds == null)
                _iapNoAds = new uxIapProduct(BundleId + ".iap.noads", uxIapProductType.NotConsumable);
            return _iapNoAds;
        }
    }

    public string GetApplicationGlobalHTTPUrl()
    {
        // string.Format with no arguments returns the literal unchanged.
        return string.Format("http://www.ixlaria.com");
    }

    public string IxlariaFbUrl
    {
        get { return "https://www.facebook.com/ixlaria"; }
    }

    public string GetApplicationHttpUrl(string appId = null)
    {
        // A null or empty appId falls back to the BundleId of the shared instance, not of this
        // object. The two market methods below use the same fallback.
        if (string.IsNullOrEmpty(appId)) { appId = uxAssembly.Instance.BundleId; }
        return string.Format("http://play.google.com/store/apps/details?id={0}", appId);
    }

    public string GetApplicationStoreUrl(string appId = null)
    {
        if (string.IsNullOrEmpty(appId)) { appId = uxAssembly.Instance.BundleId; }
        return string.Format("market://details?id={0}", appId);
    }

    /// <summary>
    /// Builds the same URL as GetApplicationStoreUrl.
    /// </summary>
    public string GetRateAndReviewUrl(string appId = null)
    {
        if (string.IsNullOrEmpty(appId)) { appId = uxAssembly.Instance.BundleId; }
        return string.Format("market://details?id={0}", appId);
    }

    /// <summary>
    /// Gets the instance of game assembly, allowing you to easily access assembly settings anywhere in the code
    /// </summary>
    public static uxAssembly Instance
    {
        // Direct casts throw InvalidCastException when the shared instance is of another type; the
        // platform accessors below behave the same way.
        get { return (uxAssembly) uxAssemblyBase.Instance; }
    }

    /// <summary>
    /// Gets the instance of game assembly without casting , allowing you to easily access ios assembly settings anywhere in the code
    /// </summary>
    public static uxIosAssembly Ios
    {
        get { return (uxIosAssembly)uxAssemblyBase.Instance; }
    }

    /// <summary>
    /// Gets the instance of game assembly without casting , allowing you to easily access android assembly settings anywhere in the code
    /// </summary>
    public static uxAndroidAssembly Android
    {
        get { return (uxAndroidAssembly)uxAssemblyBase.Instance; }
    }

    /// <summary>
    /// Gets the instance of game assembly without casting , allowing you to easily access google play assembly settings anywhere in the code
    /// </summary>
    public static uxGooglePlayAssembly GooglePlay
    {
        get { return (uxGooglePlayAssembly)uxAssemblyBase.Instance; }
    }

    /// <summary>
    /// Gets the instance of game assembly without casting , allowing you to easily access windows phone assembly settings anywhere in the code
    /// </summary>
    public static uxUwpAssembly WindowsPhoneAssembly
    {
        get { return (uxUwpAssembly)uxAssemblyBase.Instance; }
    }

    /// <summary>
    /// Gets the instance of game assembly without casting , allowing you to easily access amazon assembly settings anywhere in the code
    /// </summary>
    public static uxAmazonAssembly Amazon
    {
        get { return (uxAmazonAssembly)uxAssemblyBase.Instance; }
    }

}
