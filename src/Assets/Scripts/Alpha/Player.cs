/*
 * Keeps one player's persistent state (currency, settings, statistics, tutorial flags and
 * timestamps) as keyed values in a DataTree that Storage saves and loads. Only the instance held
 * as RealPlayer may load or save. Writes into the tree set a dirty flag, and SaveToFile uses that
 * flag to skip saves when nothing has changed. Several properties cache their value in a field
 * whose sentinel means "not read yet", so LoadFromFile has to run before those properties are
 * first read. Some setters also raise change events or advance achievement progress.
 */
using System;

using UnityEngine;

namespace Alpha
{
  /// <summary>
  /// Any number of instances can be created and read, but only the one held in _instance can load
  /// or save; on the others those calls return without doing anything.
  /// </summary>
  public class Player
  {
    /// <summary>
    /// Storage key used by both SaveToFile and LoadFromFile.
    /// </summary>
    public const string FILE_NAME = "player";

    /// <summary>
    /// Each player starts with its own empty tree, so until LoadFromFile runs the getters return
    /// their defaults.
    /// </summary>
    public Player()
    {
      _dataRoot = new DataTree();
    }

    #region Players controll
    /// <summary>
    /// Backing field for RealPlayer. IsRealPlayer compares against it, so this field decides which
    /// instance may touch storage.
    /// </summary>
    private static Player _instance = null;
    /// <summary>
    /// Created on first read if nothing was assigned. Assigning a different instance makes it the
    /// real player, and from then on the previous one's save and load calls do nothing. Assigning
    /// null lets the next read create a fresh, empty player.
    /// </summary>
    public static Player RealPlayer
    {
      get
      {
        if (_instance == null)
        {
          _instance = new Player();
        }
        return _instance;
      }
      set
      {
        _instance = value;
      }
    }

    /// <summary>
    /// Compares by reference identity, not by data, so an instance holding the same values is still
    /// not real. Until RealPlayer is read or assigned, _instance is null and this is false for
    /// every instance.
    /// </summary>
    public bool IsRealPlayer
    {
      get { return ReferenceEquals(this, _instance); }
    }
    #endregion

    #region Data Saving
    private DataTree _dataRoot;
    /// <summary>
    /// Exposes the tree as its node type so callers can read and write keys directly. Writes made
    /// that way do not set dirty.
    /// </summary>
    public DataTreeNode DataRoot
    {
      get { return _dataRoot; }
    }

    /// <summary>
    /// Stays false until LoadFromFile runs, so a tree that was never loaded is never saved.
    /// </summary>
    private bool _isLoaded = false;
    /// <summary>
    /// Writes into the tree set this, and only a save or a load clears it. It is protected, so
    /// subclasses can set it as well.
    /// </summary>
    protected bool dirty = false;
    /// <summary>
    /// Order of checks: a non-real player or an unloaded tree returns even when force is true;
    /// force only skips the dirty test. Quest progress is saved before the tree is written. dirty
    /// is cleared only after Storage.Save returns, so an exception there leaves it set.
    /// </summary>
    public void SaveToFile(string filename = null, bool force = false)
    {
      if (!IsRealPlayer) return;

      if (!_isLoaded)
        return;
      if (!dirty && !force)
        return;

      QuestManager.Instance.SaveProgress();
      Storage.Save(_dataRoot, FILE_NAME);
      dirty = false;
    }

    /// <summary>
    /// Passes the existing tree to Storage.Load without reassigning the field. Cached fields such
    /// as _consul, _starCoins, _language and _safeUtcNow are not reset, so a value read before this
    /// call stays cached afterwards. Clearing dirty drops the record of any unsaved changes made
    /// before loading.
    /// </summary>
    public void LoadFromFile(string filename = null)
    {
      if (!IsRealPlayer) return;

      Storage.Load(_dataRoot, FILE_NAME);
      _isLoaded = true;
      dirty = false;
    }
    #endregion

    #region Basic values
    /// <summary>
    /// MinValue means "not yet seeded from storage".
    /// </summary>
    private DateTime _safeUtcNow = DateTime.MinValue;
    /// <summary>
    /// A clock that does not go backwards across sessions. It starts from the time stored under
    /// Player.LastDateTime (or the current time if none is stored) and moves forward only when the
    /// system clock is at or past it. Example: stored 10:00 and the clock set back to 09:30, reads
    /// return 10:00; once the clock reaches 10:05, a read returns 10:05 and stores it. Each
    /// advancing read writes the tree and sets dirty.
    /// </summary>
    public DateTime SafeUtcNow
    {
      get
      {
        if (_safeUtcNow == DateTime.MinValue)
        {
          _safeUtcNow = new DateTime(DataRoot.GetInt64("Player.LastDateTime", DateTime.UtcNow.Ticks), DateTimeKind.Utc);
        }

        var t = DateTime.UtcNow;
        if (t >= _safeUtcNow)
        {
          _safeUtcNow = t;
          DataRoot.SetInt64("Player.LastDateTime", _safeUtcNow.Ticks);
          dirty = true;
        }

        return _safeUtcNow;
      }
    }

    /// <summary>
    /// -1 means "not read yet"; a stored value of -1 would therefore be read again from the tree on
    /// every access.
    /// </summary>
    private int _consul = -1;
    /// <summary>
    /// Defaults to 6 when nothing is stored.
    /// </summary>
    public int Consul
    {
      get
      {
        if (_consul == -1)
        {
          _consul = DataRoot.GetInt32("Player.Consul", 6);
        }

        return _consul;
      }
      set
      {
        // Compares against the cached field rather than the getter. Before the first read the
        // field holds -1, so any other value counts as a change and raises the event.
        dirty |= _consul != value;
        if (_consul != value)
        {
          // The event is raised before the cache and the tree are updated, so a handler that reads
          // Consul during it still sees the old value; the new value arrives in the event itself.
          Events.Instance.Raise(new ConsulChangedEvent(value));
          _consul = value;
          DataRoot.SetInt32("Player.Consul", value);
        }
      }
    }

    /// <summary>
    /// Uses the same -1 sentinel scheme as Consul; the default comes from GameConst.STARTING_COINS.
    /// </summary>
    private int _starCoins = -1;
    public int StarCoins
    {
      get
      {
        if (_starCoins == -1)
        {
          _starCoins = DataRoot.GetInt32("Player.Coins", GameConst.STARTING_COINS);
        }

        return _starCoins;
      }
      set
      {
        dirty |= _starCoins != value;
        if (_starCoins != value)
        {
          // As with Consul, the event fires before the update, so a handler that reads StarCoins
          // still sees the previous amount.
          Events.Instance.Raise(new CoinsChangedEvent(value));
          _starCoins = value;
          DataRoot.SetInt32("Player.Coins", value);
        }
      }
    }

    /// <summary>
    /// Plain in-memory field; it is never written to the tree, so a save followed by a load does
    /// not keep it.
    /// </summary>
    public bool IsActiveConsul = false;

    private bool _firstLaunch = false;
    /// <summary>
    /// Derived from NextQuestTime being unset. Once true, it stays true for this instance even
    /// after NextQuestTime is assigned, because nothing sets the field back to false.
    /// </summary>
    public bool FirstLaunch
    {
      get
      {
        if (NextQuestTime == DateTime.MinValue)
        {
          _firstLaunch = true;
        }
        return _firstLaunch;
      }
    }

    /// <summary>
    /// MinValue serves both as the cache sentinel and as the stored default, so while no quest time
    /// is stored every read goes back to the tree.
    /// </summary>
    private DateTime _nextQuestTime = DateTime.MinValue;
    public DateTime NextQuestTime
    {
      get
      {
        if (_nextQuestTime == DateTime.MinValue)
        {
          // DateTimeKind.Utc is applied to whatever ticks were stored.
          _nextQuestTime = new DateTime(DataRoot.GetInt64("Player.NextQuestTime", DateTime.MinValue.Ticks), DateTimeKind.Utc);
        }
        return _nextQuestTime;
      }

      set
      {
        // Marks dirty even when the value is unchanged.
        dirty = true;
        _nextQuestTime = value;
        DataRoot.SetInt64("Player.NextQuestTime", value.Ticks);
      }
    }

    private string _fbAccessToken = null;
    public string FbAccessToken
    {
      get
      {
        // If the tree yields null, the cache stays null and the next read queries the tree again.
        if (_fbAccessToken == null)
        {
          _fbAccessToken = DataRoot.GetString("Player.FbAccessToken");
        }
        return _fbAccessToken;
      }

      set
      {
        dirty = true;
        _fbAccessToken = value;
        DataRoot.SetString("Player.FbAccessToken", value);
      }
    }

    /// <summary>
    /// Read straight from the tree on every access, with no cached field; the setter writes
    /// unconditionally.
    /// </summary>
    public bool IsNoAdsPurchased
    {
      get { return DataRoot.GetBoolean("Player.NoAds"); }
      set
      {
        DataRoot.SetBoolean("Player.NoAds", value);
        dirty = true;
      }
    }

    public bool FBFirstLogin
    {
      // Defaults to true when the key is absent. The key lives under Stats rather than Player.
      get { return DataRoot.GetBoolean("Stats.FBFirstLogin", true); }
      set
      {
        DataRoot.SetBoolean("Stats.FBFirstLogin", value);
        dirty = true;
      }
    }
    #endregion

    #region Game Statistics
    /// <summary>
    /// From here on, statistics are read from the tree on every access, with GetInt32's default for
    /// a missing key. Each setter writes and marks dirty even when the value is unchanged.
    /// </summary>
    public int TotalTurns
    {
      get { return DataRoot.GetInt32("Stats.Turns"); }
      set
      {
        DataRoot.SetInt32("Stats.Turns", value);
        dirty = true;
      }
    }

    public int MaxTurnsInOneSession
    {
      get { return DataRoot.GetInt32("Stats.MaxTurnsInOneSession"); }
      set
      {
        DataRoot.SetInt32("Stats.MaxTurnsInOneSession", value);
        dirty = true;
      }
    }

    public int TotalMoneySpend
    {
      get { return DataRoot.GetInt32("Stats.MoneySpend"); }
      set
      {
        DataRoot.SetInt32("Stats.MoneySpend", value);
        dirty = true;
      }
    }

    public int TotalMoneyIncome
    {
      get { return DataRoot.GetInt32("Stats.TotalMoneyIncome"); }
      set
      {
        // Achievement progress advances by the difference between the new value and the stored
        // total, read before the write. Example: stored 100 and set to 150, so both Rich and
        // SoRich advance by 50. Setting a lower value passes a negative difference.
        AchievementProgress.IncreaseBy(Achievements.Rich, value - TotalMoneyIncome);
        AchievementProgress.IncreaseBy(Achievements.SoRich, value - TotalMoneyIncome);
        DataRoot.SetInt32("Stats.TotalMoneyIncome", value);
        dirty = true;
      }
    }

    public int ConsulUsed
    {
      get { return DataRoot.GetInt32("Stats.ConsulUsed"); }
      set
      {
        DataRoot.SetInt32("Stats.ConsulUsed", value);
        dirty = true;
      }
    }

    public int TotalBribes
    {
      get { return DataRoot.GetInt32("Stats.TotalBribes"); }
      set
      {
        DataRoot.SetInt32("Stats.TotalBribes", value);
        dirty = true;
      }
    }

    public int TotalJails
    {
      get { return DataRoot.GetInt32("Stats.TotalJails"); }
      set
      {
        DataRoot.SetInt32("Stats.TotalJails", value);
        dirty = true;
      }
    }

    public int PlotsRemoved
    {
      get { return DataRoot.GetInt32("Stats.PlotsRemoved"); }
      set
      {
        DataRoot.SetInt32("Stats.PlotsRemoved", value);
        dirty = true;
      }
    }

    public int TotalPlotsCount
    {
      get { return DataRoot.GetInt32("Stats.TotalPlotsCount"); }
      set
      {
        DataRoot.SetInt32("Stats.TotalPlotsCount", value);
        dirty = true;
      }
    }

    public int YesAnswers
    {
      get { return DataRoot.GetInt32("Stats.YesAnswers"); }
      set
      {
        DataRoot.SetInt32("Stats.YesAnswers", value);
        dirty = true;
      }
    }

    public int NoAnswers
    {
      get { return DataRoot.GetInt32("Stats.NoAnswers"); }
      set
      {
        DataRoot.SetInt32("Stats.NoAnswers", value);
        // SayNo advances by exactly 1 on every assignment, whatever the difference from the old
        // count, so assigning the same value twice advances it twice.
        AchievementProgress.IncreaseBy(Achievements.SayNo, 1);
        dirty = true;
      }
    }

    public int WarsVictored
    {
      get { return DataRoot.GetInt32("Stats.WarsVictored"); }
      set
      {
        DataRoot.SetInt32("Stats.WarsVictored", value);
        dirty = true;
      }
    }

    public int WarsDefeated
    {
      get { return DataRoot.GetInt32("Stats.WarsDefeated"); }
      set
      {
        DataRoot.SetInt32("Stats.WarsDefeated", value);
        dirty = true;
      }
    }

    public int SecurityHired
    {
      get { return DataRoot.GetInt32("Stats.SecurityHired"); }
      set
      {
        DataRoot.SetInt32("Stats.SecurityHired", value);
        dirty = true;
      }
    }

    public int SecurityKilled
    {
      get { return DataRoot.GetInt32("Stats.SecurityKilled"); }
      set
      {
        DataRoot.SetInt32("Stats.SecurityKilled", value);
        dirty = true;
      }
    }

    public int AttemptsAvoided
    {
      // The stored key is spelled differently from the property. The key string is what is saved,
      // so changing it would leave earlier values under the old key.
      get { return DataRoot.GetInt32("Stats.AttempAvoided"); }
      set
      {
        DataRoot.SetInt32("Stats.AttempAvoided", value);
        dirty = true;
      }
    }

    public int LongestRule
    {
      get { return DataRoot.GetInt32("Stats.LongestRule"); }
      set
      {
        DataRoot.SetInt32("Stats.LongestRule", value);
        dirty = true;
      }
    }

    public int PopularPassions
    {
      get { return DataRoot.GetInt32("Stats.PopularPassions"); }
      set
      {
        DataRoot.SetInt32("Stats.PopularPassions", value);
        dirty = true;
      }
    }

    public int PopularPassionsAccepted
    {
      get { return DataRoot.GetInt32("Stats.PopularPassionsAccepted"); }
      set
      {
        DataRoot.SetInt32("Stats.PopularPassionsAccepted", value);
        dirty = true;
      }
    }

    public int PopularPassionsDeclined
    {
      get { return DataRoot.GetInt32("Stats.PopularPassionsDeclined"); }
      set
      {
        DataRoot.SetInt32("Stats.PopularPassionsDeclined", value);
        dirty = true;
      }
    }

    public int Plagues
    {
      get { return DataRoot.GetInt32("Stats.Plagues"); }
      set
      {
        DataRoot.SetInt32("Stats.Plagues", value);
        dirty = true;
      }

    }

    public int Wildfires
    {
      // Stored under Stats.Cataclysms; Catastrophes adds this to Plagues.
      get { return DataRoot.GetInt32("Stats.Cataclysms"); }
      set
      {
        DataRoot.SetInt32("Stats.Cataclysms", value);
        dirty = true;
      }
    }

    public int GamesPlayed
    {
      get { return DataRoot.GetInt32("Stats.GamesPlayed"); }
      set
      {
        DataRoot.SetInt32("Stats.GamesPlayed", value);
        dirty = true;
      }
    }

    /// <summary>
    /// Computed from the two counters and not stored.
    /// </summary>
    public int Catastrophes
    {
      get
      {
        return Plagues + Wildfires;
      }
    }

    public int GetAudienceCount(Faction faction)
    {
      // The key embeds faction.KeyName, so two factions with the same KeyName share one counter; a
      // missing key reads as 0.
      return DataRoot.GetInt32(string.Format("Stats.Factions.Instance.{0}.AudienceCount", faction.KeyName), 0);
    }

    public void SetAudienceCount(Faction faction, int value)
    {
      DataRoot.SetInt32(string.Format("Stats.Factions.Instance.{0}.AudienceCount", faction.KeyName), value);
      dirty = true;
    }

    /// <summary>
    /// Sums the TotalAudienceCount counter, not the per-faction AudienceCount, over the factions of
    /// GameSession.Current, so reading it needs an active session.
    /// </summary>
    public int AllAudienceCount
    {
      get
      {
        int res = 0;
        GameSession.Current.Factions.ForEach((Faction f) =>
        {
          res += GetTotalAudienceCount(f);
        });
        return res;
      }
    }

    public int GetGoldCount(Faction faction)
    {
      return DataRoot.GetInt32(string.Format("Stats.Factions.Instance.{0}.GoldCount", faction.KeyName), 0);
    }

    public void SetGoldCount(Faction faction, int value)
    {
      DataRoot.SetInt32(string.Format("Stats.Factions.Instance.{0}.GoldCount", faction.KeyName), value);
      dirty = true;
    }

    /// <summary>
    /// Sums GetGoldCount over the current session's factions only; stored counts for factions
    /// outside that list are not included.
    /// </summary>
    public int GoldCrossGained
    {
      get
      {
        int res = 0;
        GameSession.Current.Factions.ForEach((Faction f) =>
        {
          res += GetGoldCount(f);
        });
        return res;
      }
    }

    public int GetTotalAudienceCount(Faction faction)
    {
      return DataRoot.GetInt32(string.Format("Stats.Factions.Instance.{0}.TotalAudienceCount", faction.KeyName), 0);
    }

    public void SetTotalAudienceCount(Faction faction, int value)
    {
      DataRoot.SetInt32(string.Format("Stats.Factions.Instance.{0}.TotalAudienceCount", faction.KeyName), value);
      dirty = true;
    }

    public bool GetWasGold(Faction faction)
    {
      // These flags live under Stats.{KeyName} rather than the Stats.Factions.Instance prefix used
      // by the counters above.
      return DataRoot.GetBoolean(string.Format("Stats.{0}.WasGold", faction.KeyName), false);
    }

    public bool GetWasRed(Faction faction)
    {
      return DataRoot.GetBoolean(string.Format("Stats.{0}.WasRed", faction.KeyName), false);
    }

    public void SetWasGold(Faction faction)
    {
      // The flag is checked before it is written, so AllGold advances only the first time a
      // faction is marked; later calls just write true again.
      if (!GetWasGold(faction))
      {
        AchievementProgress.IncreaseBy(Achievements.AllGold, 1);
      }
      DataRoot.SetBoolean(string.Format("Stats.{0}.WasGold", faction.KeyName), true);
      dirty = true;
    }

    public void SetWasRed(Faction faction)
    {
      // Tyran advances only on a faction's first red mark, for the same check-before-write reason
      // as SetWasGold.
      if (!GetWasRed(faction))
      {
        AchievementProgress.IncreaseBy(Achievements.Tyran, 1);
      }
      DataRoot.SetBoolean(string.Format("Stats.{0}.WasRed", faction.KeyName), true);
      dirty = true;
    }

    /// <summary>
    /// Defaults to true. The write happens whenever dirty is set after the comparison: either this
    /// value changed, or other unsaved changes were already pending, in which case the same value
    /// is written again.
    /// </summary>
    public bool EnabledMyMajestyPromo
    {
      get { return DataRoot.GetBoolean("Promo.MyMajesty", true); }
      set
      {
        dirty |= EnabledMyMajestyPromo != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Promo.MyMajesty", value);
        }
      }
    }

    public bool IsApplicationRated
    {
      get { return DataRoot.GetBoolean("Game.IsRated", false); }
      set
      {
        dirty |= IsApplicationRated != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Game.IsRated", value);
        }
      }
    }

    private string _language = null;
    /// <summary>
    /// With nothing stored, the language comes from the device setting ("ru" for Russian, "en"
    /// otherwise) and is written to the tree at once, so later reads keep that choice even if the
    /// device language changes.
    /// </summary>
    public string Language
    {
      get
      {
        if (_language == null)
        {
          _language = DataRoot.GetString("Game.Language");
          if (_language == null)
          {
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
              _language = "ru";
            }
            else
            {
              _language = "en";
            }
            dirty = true;
            DataRoot.SetString("Game.Language", _language);
          }
        }
        return _language;
      }
      set
      {
        // Compares against the cached field, so if the getter was never read the comparison is
        // with null and any non-null value counts as a change.
        dirty |= _language != value;
        if (dirty)
        {
          _language = value;
          DataRoot.SetString("Game.Language", value);
        }
      }
    }

    public long InGameTicks
    {
      // Raw ticks, read and written without conversion to a DateTime.
      get { return DataRoot.GetInt64("Player.InGameTicks"); }
      set
      {
        DataRoot.SetInt64("Player.InGameTicks", value);
        dirty = true;
      }
    }

    public bool MusicEnabled
    {
      get
      {
        return DataRoot.GetBoolean("Player.MusicEnabled", true);
      }
      set
      {
        dirty |= MusicEnabled != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.MusicEnabled", value);
        }
      }
    }

    public bool SfxEnabled
    {
      get
      {
        // The stored key is spelled SxfEnabled, unlike the property name, and defaults to true.
        return DataRoot.GetBoolean("Player.SxfEnabled", true);
      }
      set
      {
        dirty |= SfxEnabled != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.SxfEnabled", value);
        }
      }
    }

    /// <summary>
    /// Broker values are kept under their own Broker prefix, with the same write-and-mark-dirty
    /// setter as the statistics.
    /// </summary>
    public int BrokerLevel
    {
      get { return DataRoot.GetInt32("Broker.Level"); }
      set
      {
        DataRoot.SetInt32("Broker.Level", value);
        dirty = true;
      }
    }

    public int BrokerIncome
    {
      get { return DataRoot.GetInt32("Broker.Income"); }
      set
      {
        DataRoot.SetInt32("Broker.Income", value);
        dirty = true;
      }
    }

    private DateTime _brokerLastUse = DateTime.MinValue;
    /// <summary>
    /// A stored -1 means nothing is stored, and the current SafeUtcNow is taken as the last use.
    /// Both branches assign through the setter, which fills the cache, writes the tree and sets
    /// dirty; storage is read again only while the cached value equals MinValue.
    /// </summary>
    public DateTime BrokerLastUse
    {
      get
      {
        if (_brokerLastUse == DateTime.MinValue)
        {
          var ticks = DataRoot.GetInt64("Broker.LastUse", -1L);
          if (ticks == -1L)
          {
            BrokerLastUse = DateTime.SpecifyKind(SafeUtcNow, DateTimeKind.Utc);
          }
          else
          {
            BrokerLastUse = new DateTime(ticks, DateTimeKind.Utc);
          }
        }
        return _brokerLastUse;
      }
      set
      {
        _brokerLastUse = value;
        DataRoot.SetInt64("Broker.LastUse", value.Ticks);
        dirty = true;
      }
    }
    #endregion

    #region NPC
    public void SetNpcUnlocked(int npc)
    {
      // The key is built from the number, for example npc 3 gives NPC3.Unlocked. This method only
      // sets the flag to true.
      DataRoot.SetBoolean(string.Format("NPC{0}.Unlocked", npc), true);
      dirty = true;
    }

    public bool GetNpcUnlocked(int npc)
    {
      return DataRoot.GetBoolean(string.Format("NPC{0}.Unlocked", npc), false);
    }
    #endregion

    #region Tutorial Data
    /// <summary>
    /// Sets every tutorial flag back to true. The consul check must run before IsConsulTutorial is
    /// set to true, or it would always see true. When that flag was false, one consul is added, and
    /// it goes to RealPlayer even if this method runs on another instance.
    /// </summary>
    public void ResetTutorial()
    {
      IsMainTutorial = true;
      IsQuestionTutorial = true;
      IsReportTutorial = true;
      IsSecondAudienceTutorial = true;
      if (!IsConsulTutorial)
        RealPlayer.Consul++;
      IsConsulTutorial = true;
      IsGoldCrossTutorial = true;
      IsWarningTutorial = true;
      IsPlotTutorial = true;
      IsJailTutorial = true;
      IsQuestTutorial = true;
      IsOverflowTutorial = true;
      YouCanEarnTutorial = true;
      AttemptTutorial = true;
      EndAttemptTutorial = true;
      BuySecurityTutorial = true;
      PassionTutorial = true;
      WarTutorial = true;
      PlagueTutorial = true;
      WildfireTutorial = true;
      BrokersBoardTutorial = true;
      StatueTutorial = true;
      NpcTutorial = true;
    }

    /// <summary>
    /// Sets every tutorial flag to false and leaves Consul alone, so a later ResetTutorial adds a
    /// consul.
    /// </summary>
    public void SkipTutorial()
    {
      IsMainTutorial = false;
      IsQuestionTutorial = false;
      IsReportTutorial = false;
      IsSecondAudienceTutorial = false;
      IsConsulTutorial = false;
      IsGoldCrossTutorial = false;
      IsWarningTutorial = false;
      IsPlotTutorial = false;
      IsJailTutorial = false;
      IsQuestTutorial = false;
      IsOverflowTutorial = false;
      YouCanEarnTutorial = false;
      AttemptTutorial = false;
      EndAttemptTutorial = false;
      BuySecurityTutorial = false;
      PassionTutorial = false;
      WarTutorial = false;
      PlagueTutorial = false;
      WildfireTutorial = false;
      BrokersBoardTutorial = false;
      StatueTutorial = false;
      NpcTutorial = false;
    }

    /// <summary>
    /// Tutorial flags default to true, the state ResetTutorial restores, while SkipTutorial sets
    /// false. They use the same write-when-dirty pattern as EnabledMyMajestyPromo.
    /// </summary>
    public bool IsMainTutorial
    {
      get { return DataRoot.GetBoolean("Player.IsMainTutorial", true); }
      set
      {
        dirty |= IsMainTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.IsMainTutorial", value);
        }
      }
    }

    public bool IsQuestionTutorial
    {
      get { return DataRoot.GetBoolean("Player.IsQuestionTutorial", true); }
      set
      {
        dirty |= IsQuestionTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.IsQuestionTutorial", value);
        }
      }
    }

    public bool IsReportTutorial
    {
      get { return DataRoot.GetBoolean("Player.IsReportTutorial", true); }
      set
      {
        dirty |= IsReportTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.IsReportTutorial", value);
        }
      }
    }

    public bool IsSecondAudienceTutorial
    {
      get { return DataRoot.GetBoolean("Player.IsSecondAudienceTutorial", true); }
      set
      {
        dirty |= IsSecondAudienceTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.IsSecondAudienceTutorial", value);
        }
      }
    }

    public bool IsConsulTutorial
    {
      get { return DataRoot.GetBoolean("Player.IsConsulTutorial", true); }
      set
      {
        dirty |= IsConsulTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.IsConsulTutorial", value);
        }
      }
    }

    public bool IsGoldCrossTutorial
    {
      get { return DataRoot.GetBoolean("Player.IsGoldCrossTutorial", true); }
      set
      {
        dirty |= IsGoldCrossTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.IsGoldCrossTutorial", value);
        }
      }
    }

    public bool IsWarningTutorial
    {
      get { return DataRoot.GetBoolean("Player.IsWarningTutorial", true); }
      set
      {
        dirty |= IsWarningTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.IsWarningTutorial", value);
        }
      }
    }

    public bool IsPlotTutorial
    {
      get { return DataRoot.GetBoolean("Player.IsPlotTutorial", true); }
      set
      {
        dirty |= IsPlotTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.IsPlotTutorial", value);
        }
      }
    }

    public bool IsJailTutorial
    {
      get { return DataRoot.GetBoolean("Player.IsJailTutorial", true); }
      set
      {
        dirty |= IsJailTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.IsJailTutorial", value);
        }
      }
    }

    public bool IsQuestTutorial
    {
      get { return DataRoot.GetBoolean("Player.IsQuestTutorial", true); }
      set
      {
        dirty |= IsQuestTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.IsQuestTutorial", value);
        }
      }
    }

    public bool IsOverflowTutorial
    {
      get { return DataRoot.GetBoolean("Player.IsOverflowTutorial", true); }
      set
      {
        dirty |= IsOverflowTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.IsOverflowTutorial", value);
        }
      }
    }

    public bool YouCanEarnTutorial
    {
      get { return DataRoot.GetBoolean("Player.YouCanEarnTutorial", true); }
      set
      {
        dirty |= YouCanEarnTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.YouCanEarnTutorial", value);
        }
      }
    }

    public bool AttemptTutorial
    {
      get { return DataRoot.GetBoolean("Player.AttemptTutorial", true); }
      set
      {
        dirty |= AttemptTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.AttemptTutorial", value);
        }
      }
    }

    public bool EndAttemptTutorial
    {
      get { return DataRoot.GetBoolean("Player.EndAttemptTutorial", true); }
      set
      {
        dirty |= EndAttemptTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.EndAttemptTutorial", value);
        }
      }
    }

    public bool BuySecurityTutorial
    {
      get { return DataRoot.GetBoolean("Player.BuySecurityTutorial", true); }
      set
      {
        dirty |= BuySecurityTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.BuySecurityTutorial", value);
        }
      }
    }

    public bool PassionTutorial
    {
      get { return DataRoot.GetBoolean("Player.PassionTutorial", true); }
      set
      {
        dirty |= PassionTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.PassionTutorial", value);
        }
      }
    }

    public bool WarTutorial
    {
      get { return DataRoot.GetBoolean("Player.WarTutorial", true); }
      set
      {
        dirty |= WarTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.WarTutorial", value);
        }
      }
    }

    public bool PlagueTutorial
    {
      get { return DataRoot.GetBoolean("Player.PlagueTutorial", true); }
      set
      {
        dirty |= PlagueTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.PlagueTutorial", value);
        }
      }
    }

    public bool WildfireTutorial
    {
      get { return DataRoot.GetBoolean("Player.WildfireTutorial", true); }
      set
      {
        dirty |= WildfireTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.WildfireTutorial", value);
        }
      }
    }

    public bool BrokersBoardTutorial
    {
      get { return DataRoot.GetBoolean("Player.BrokersBoardTutorial", true); }
      set
      {
        dirty |= BrokersBoardTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.BrokersBoardTutorial", value);
        }
      }
    }

    public bool StatueTutorial
    {
      get { return DataRoot.GetBoolean("Player.StatueTutorial", true); }
      set
      {
        dirty |= StatueTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.StatueTutorial", value);
        }
      }
    }

    public bool NpcTutorial
    {
      get { return DataRoot.GetBoolean("Player.NpcTutorial", true); }
      set
      {
        dirty |= NpcTutorial != value;
        if (dirty)
        {
          DataRoot.SetBoolean("Player.NpcTutorial", value);
        }
      }
    }
    #endregion

    #region Coins Promo Fields
    /// <summary>
    /// Kept in local time, unlike the other timestamps. With nothing stored, it becomes SafeUtcNow
    /// converted to local time plus 2*24*60*60 = 172800 seconds. For example, a first read at 12:00
    /// local gives 12:00 local two days later. Later reads return the stored value.
    /// </summary>
    public DateTime CoinsBundleOfferTimeStamp
    {
      get
      {
        var ticks = DataRoot.GetInt64("Player.CoinsBundleOfferTimeStamp", -1L);
        if (ticks < 0)
        {
          ticks = SafeUtcNow.ToLocalTime().AddSeconds(2 * 24 * 60 * 60).Ticks;
          // Writing through the setter stores the deadline and marks dirty, so it is fixed at the
          // first read instead of moving forward on each read.
          CoinsBundleOfferTimeStamp = new DateTime(ticks, DateTimeKind.Local);
        }
        return new DateTime(ticks, DateTimeKind.Local);
      }
      set
      {
        // Only the ticks are stored, so the getter rebuilds a Local value whatever kind was passed
        // in.
        DataRoot.SetInt64("Player.CoinsBundleOfferTimeStamp", value.Ticks);
        dirty = true;
      }
    }
    #endregion
  }
}
