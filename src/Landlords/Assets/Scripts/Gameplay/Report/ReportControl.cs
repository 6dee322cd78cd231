/*
 * Builds and runs the end-of-turn reputation report. Several public entry points (answer, news,
 * cataclysm, passion, war, saved state) feed the private Load. Load builds the title, fee header,
 * hint button and faction table, applies reputation deltas, gold crosses and warnings to the
 * session, and adjusts the fee. UpdatePanelAsync, or UpdateWarAsync when there is no answer, then
 * animates the values while IsLocked is held, and finally enables the continue button. Pressing
 * continue animates everything out, starts the next turn and destroys the control.
 * SaveState/LoadState keep per-row changes so a report can be rebuilt without applying them again.
 */
using System;
using System.Collections;
using Alpha;
using static Alpha.Player;
using UnityEngine;
using Action = System.Action;

public class ReportControl : KGUI, IGameState
{
    /// <summary>
    /// Step, in seconds, between the staggered animations of the header, rows and button; the waits
    /// below are multiples of it, e.g. with six factions the panel update starts after 0.1 * (6 +
    /// 3) = 0.9 s.
    /// </summary>
    private const float DELAY = 0.1f;

    private const int CONT_BUTTON_MARGIN = 30;

    private const int BUTTON_HEIGHT = 145;

    /// <summary>
    /// Vertical space reserved at the top for the title; the header and table sit below it, and it
    /// is subtracted when sizing the rows.
    /// </summary>
    private const int TITLE_HEIGHT = 170;

    public enum Type : byte
    {
        Audience,
        Passion,
        Cataclysm,
        War
    };

    private KText _title;

    private ReportHeader _header;

    private ReportTable _table;

    private KSpriteButton _continueButton;

    private KSpriteButton _hintButton;

    /// <summary>
    /// Copied from Load so that UpdatePanelAsync, which runs later, knows whether to replay the
    /// per-turn fee bonuses that Load already applied to the session.
    /// </summary>
    private bool _calculateFee;

    /// <summary>
    /// Passed to StartNextTurn when the report closes; set by LoadNews and restored by LoadState.
    /// </summary>
    private bool _doNotIncreaseTurn;

    /// <summary>
    /// Offset from a row icon at which money bonus labels appear.
    /// </summary>
    private static readonly Vector3 BONUS_OFFSET = new Vector3(27, 0, -4);

    public override void Load()
    {
        // Every report needs input, so the parameterless KGUI entry point is refused.
        throw new NotSupportedException("Loading ReportControl without parameters doesn't supported!");
    }

    public void Load(Answer answer, bool isActiveConsul = false)
    {
        Load(answer, isActiveConsul, null);
    }

    public void LoadNews(Answer answer)
    {
        _doNotIncreaseTurn = true;
        // News applies the answer's reputation changes but skips the per-turn fee calculation.
        Load(answer, false, null, false, null, false);
    }

    public void LoadCataclysm()
    {
        Answer a = new Answer { Reputation = new int[6] };
        for (int i = 0; i < GameSession.Current.Factions.Length; i++)
        {
            // Factions at 10 or above first get a delta that brings them back to exactly 10, then
            // every faction loses one more point; e.g. reputation 12 gives 10 - 12 - 1 = -3 (ends
            // at 9), reputation 5 gives -1 (ends at 4).
            if (GameSession.Current.Factions[i].Reputation >= 10)
            {
                a.Reputation[i] = 10 - GameSession.Current.Factions[i].Reputation;
            }
            a.Reputation[i]--;
        }
        // manualUpdate is true, so Load does not start the panel update itself; it runs as the
        // callback once the continue button has flipped in.
        Load(a, false, null, true, null, true, () => UpdatePanel(a));
    }

    public void LoadPassion(Faction passionFaction, Answer a, bool isPositive)
    {
        // Only a positive outcome passes the faction on to the table; a negative one is shown like
        // an ordinary answer.
        Load(a, false, isPositive ? passionFaction : null);
    }

    public void LoadWar()
    {
        // No answer makes UpdatePanel take the war branch.
        Load(null, false, null);
    }

    /// <summary>
    /// answer holds the deltas (null for war or a restored state); manualUpdate leaves starting the
    /// panel to the caller or callBack; changes are saved deltas that make the table non-live;
    /// calculateFee selects per-turn fee accounting; callBack runs once the continue button has
    /// appeared.
    /// </summary>
    private void Load(Answer? answer, bool isActiveConsul, Faction passionFaction, bool manualUpdate = false, int[] changes = null, bool calculateFee = true, Action callBack = null)
    {
        _calculateFee = calculateFee;

        transform.position = new Vector3(0f, 0f, -5f);

        // Button
        _continueButton = new GameObject("ContinueButton").AddComponent<KSpriteButton>();
        _continueButton.transform.parent = transform;
        _continueButton.transform.localPosition = new Vector3(
            Help.ScreenCenter.x, GameConst.GUI_BOTTOM, -0.3f);
        _continueButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _continueButton.NormalSpritePath = "NextButton";
        _continueButton.FontPath = "Fonts/OfficinaSerifC-Bold";
        _continueButton.FontSize = 40;
        _continueButton.Text = LangLibrary.GetText("Game.Next");
        _continueButton.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_stats_window_disappear");
        _continueButton.Load();
        // Kept disabled until the panel animation or war sequence finishes, so the turn cannot be
        // closed mid-update.
        _continueButton.State = KButton.States.Disabled;
        _continueButton.OnPressed += OnContinueButtonPressed;

        // Title
        _title = new GameObject("Title").AddComponent<KText>();
        _title.transform.parent = transform;
        _title.FontPath = "Fonts/OfficinaSerifC-Bold";
        _title.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        _title.VerticalAlignment = TextLabel.VerticalAlignment.Top;
        _title.FontSize = 35;
        // Starts fully transparent; AnimateIn fades it to black.
        _title.Color = new Color(0f, 0f, 0f, 0f);
        _title.Text = LangLibrary.GetText("Report.Title");
        _title.Load();
        _title.transform.localPosition = new Vector3(
            Help.ScreenCenter.x, Help.TargetScreenMax.y - TITLE_HEIGHT + 15f, -2f);

        // Header
        _header = new GameObject("Header").AddComponent<ReportHeader>();
        _header.transform.parent = transform;
        // The header starts from the fee as it was before this report; the adjustments below are
        // replayed onto it by UpdatePanelAsync, or set directly for a paid final answer.
        _header.Load(GameSession.Current.Fee);
        _header.transform.localPosition = new Vector3(
            Help.ScreenCenter.x, Help.TargetScreenMax.y - TITLE_HEIGHT - _header.Size.y * 0.5f, -0.1f);

        _hintButton = new GameObject("HintButton").AddComponent<KSpriteButton>();
        _hintButton.transform.parent = _header.transform;
        _hintButton.transform.localPosition = new Vector3(Help.ScreenCenter.x - 99, 0, -0.1f);
        _hintButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _hintButton.NormalSpritePath = "HintIcon";
        _hintButton.NormalColor = Color.white;
        _hintButton.PressedColor = Palette.MiddleGray;
        // The tutorial popup is parented to the header and placed just under the hint icon.
        _hintButton.OnPressed += (sender, e) =>
            {
                var go = _header.gameObject;
                var pos = new Vector3(_hintButton.transform.localPosition.x + 3, _hintButton.transform.localPosition.y - 30, 0);
                ReputationTutorial.Create(go,pos);
            };
        _hintButton.Load();

        // Table
        FactionReport.Height = (int)((Help.TargetScreenSize.y - GameConst.GUI_BOTTOM - _continueButton.Size.y * 0.5f -
            20f - TITLE_HEIGHT - _header.Size.y) / GameSession.Current.Factions.Length);
        // An active consul spares factions from losses: negative deltas are clamped to 0.
        if (isActiveConsul)
        {
            // Answer is a struct, so copying it still shares the Reputation array; cloning lets
            // the clamping leave the original answer untouched.
            Answer spared = answer.Value;
            spared.Reputation = (int[])spared.Reputation.Clone(); // the question keeps its own changes
            answer = spared;
            for (int i = 0; i < GameSession.Current.Factions.Length; i++)
            {
                if (answer.Value.Reputation[i] < 0)
                {
                    answer.Value.Reputation[i] = 0;
                }
            }
        }
        // A table built from saved changes is not live; a live table gets the answer's deltas, or
        // null when there is no answer.
        var isLive = changes == null;
        _table = new GameObject("Table").AddComponent<ReportTable>();
        _table.transform.parent = transform;
        _table.transform.localPosition = new Vector3(Help.ScreenCenter.x,
            Help.TargetScreenMax.y - TITLE_HEIGHT - _header.Size.y - FactionReport.Height * 0.5f, -0.1f);
        _table.Create(passionFaction, isLive && answer.HasValue ? answer.Value.Reputation : changes, isLive);

        // Logic
        base.Load();
        // AnimateIn runs callBack only after the continue button has flipped in.
        AnimateIn(callBack);

        // CloseAsync clears this only if it still points at this report.
        Gameplay.Instance.RootControl = this;
        GameSession.Current.State = GameSession.States.Report;
        SoundManager.Instance.PlaySfx("Audio/SFX/ui_stats_window_appear", false);

        // 1. Меняем репутацию
        // 2. Списываем деньги
        if (answer.HasValue)
        {
            for (int i = 0; i < GameSession.Current.Factions.Length; i++)
            {
                var faction = GameSession.Current.Factions[i];

                // Выплачиваем бонус
                if (answer.Value.Reputation[i] > 0)
                {
                    // Reputation above 10 turns into gold crosses, and only the part of the delta
                    // beyond 10 counts; e.g. reputation 8 with +5 gives 5 - (10 - 8) = 3 crosses,
                    // while reputation 11 with +2 gives 2.
                    if (faction.Reputation + answer.Value.Reputation[i] > 10)
                    {
                        var goldCrosses = answer.Value.Reputation[i];
                        if (faction.Reputation < 10)
                        {
                            goldCrosses -= 10 - faction.Reputation;
                        }
                        RealPlayer.SetGoldCount(faction, RealPlayer.GetGoldCount(faction) + goldCrosses);
                    }
                }

                // A warning is counted only when the faction crosses from above the warning level
                // to at or below it. Both checks read the reputation before the delta, so they
                // must run before the addition at the end of the loop.
                if (faction.Reputation > GameConst.REPUTATION_WARNING_LEVEL)
                {
                    if (faction.Reputation + answer.Value.Reputation[i] <= GameConst.REPUTATION_WARNING_LEVEL)
                    {
                        faction.Warnings++;
                        AchievementProgress.IncreaseBy(Achievements.XXX, 1); 
                    }
                }

                faction.Reputation += answer.Value.Reputation[i];
            }

            Help.SaveMark(answer.Value.Mark);
        }

        var tutorial = false;
        // With manualUpdate, the caller or callBack starts the panel. Otherwise the first report
        // shows a tutorial step, an answer with fun text shows that dialog, and UpdatePanel runs
        // from their callbacks or at once.
        if (!manualUpdate)
        {
            if (RealPlayer.IsReportTutorial)
            {
                // Cleared before the step is added, so this tutorial is shown only once.
                RealPlayer.IsReportTutorial = false;
                TutorialControl.Instance.AddStep(
                    LangLibrary.GetText("Tutorial.Report"),
                    LangLibrary.GetTutorial("mm_tutorial_08"),
                    () => UpdatePanel(answer));
            }
            else
            {
                if (answer.HasValue)
                {
                    if (!string.IsNullOrEmpty(answer.Value.FunText))
                    {
                        // The dialog receives whether NextQuestionId is -1 and the answer's cost.
                        SceneController.Instance.DialogsPool.ShowDialog(Dialogs.FunText(
                                LangLibrary.GetText(LangLibrary.GetText(answer.Value.FunText)),
                                answer.Value.NextQuestionId == -1,
                                answer.Value.Cost,
                                res => UpdatePanel(answer)));
                    }
                    else
                    {
                        UpdatePanel(answer);
                    }
                }
                else
                {
                    UpdatePanel(answer);
                }
            }
        }

        // Считаем итоговую фее
        if (calculateFee)
        {
            // Uses the reputations after the deltas above. An active war subtracts its spending
            // once. Each faction above 10 adds GOLD_CROSS_BONUS per point over 10, e.g. 13 adds 3
            // * GOLD_CROSS_BONUS. A jailed faction at or below 10 costs JAIL_SPENDINGS.
            if (GameSession.Current.Disasters.War.IsActive)
            {
                GameSession.Current.Fee -= GameSession.Current.Disasters.War.Spendings;
            }
            for (int i = 0; i < GameSession.Current.Factions.Length; i++)
            {
                if (GameSession.Current.Factions[i].Reputation > 10)
                {
                    GameSession.Current.Fee += GameConst.GOLD_CROSS_BONUS * (GameSession.Current.Factions[i].Reputation - 10);
                }
                else if (GameSession.Current.Factions[i].Jailed > 0)
                {
                    GameSession.Current.Fee -= GameConst.JAIL_SPENDINGS;
                }
            }
        }
        else if (answer.HasValue)
        {
            // Without per-turn accounting, an answer with NextQuestionId -1 pays its cost at once
            // and the header is set directly, because UpdatePanelAsync replays only the per-turn
            // bonuses.
            if (answer.Value.NextQuestionId == -1)
            {
                GameSession.Current.Fee -= answer.Value.Cost;
                _header.Value = GameSession.Current.Fee;
            }
        }

        AdHelper.ShowStagedInterstitial(0f);
    }

    private IEnumerator DelayedUpdate(float delay, Answer? a)
    {
        yield return new WaitForSeconds(delay);
        UpdatePanel(a);
    }

    private void UpdatePanel(Answer? a)
    {
        // Locks the control for the animation; it is released at the end of UpdatePanelAsync or in
        // the war sequence's final callback.
        IsLocked = true;
        if (a.HasValue)
        {
            StartCoroutine(UpdatePanelAsync(a.Value));
        }
        else
        {
            // Разыгрывание военного сценария
            if (RealPlayer.WarTutorial)
            {
                // WarTutorial is cleared only when the step's callback runs, together with
                // starting the war sequence.
                TutorialControl.Instance.AddStep(
                    LangLibrary.GetText("Tutorial.War"),
                    LangLibrary.GetTutorial("mm_tutorial_23"),
                    () =>
                    {
                        StartCoroutine(UpdateWarAsync());
                        RealPlayer.WarTutorial = false;
                    });
            }
            else
            {
                StartCoroutine(UpdateWarAsync());
            }
        }
    }

    private IEnumerator UpdatePanelAsync(Answer a)
    {
        // Waits one DELAY longer than the continue button's flip-in in AnimateIn, so the rows are
        // in place before their values change.
        yield return new WaitForSeconds(DELAY * (GameSession.Current.Factions.Length + 3));
        SceneController.Instance.TouchEnabled = true;

        bool gold = false, red = false;
        int maxRep = 0, topFaction = 0;
        for (int i = 0; i < _table.Length; i++)
        {
            // Rows follow Factions.ORDER, so row i reads the delta of faction ORDER[i].
            var delta = a.Reputation[Factions.ORDER[i]];
            if (delta != 0)
            {
                // gold, red and the highest resulting value with its row are tracked only over
                // rows that changed, and each change is followed by a 0.3 s pause.
                var value = _table[i].UpdateValue(delta, true);
                gold |= value > 10;
                red |= value <= GameConst.REPUTATION_WARNING_LEVEL;
                if (value > maxRep)
                {
                    maxRep = value;
                    topFaction = i;
                }
                yield return new WaitForSeconds(0.3f);
            }
        }
        // Считаем бонусы
        if (_calculateFee)
        {
            for (int i = 0; i < _table.Length; i++)
            {
                // Replays the fee arithmetic of Load row by row for display; during a war the army
                // row shows the war spending in place of any gold or jail entry.
                if (GameSession.Current.Disasters.War.IsActive && ReferenceEquals(GameSession.Current.Factions.Ordered(i), GameSession.Current.Factions.Army))
                {
                    _header.Value -= GameSession.Current.Disasters.War.Spendings;
                    Help.ShowMoneyBonus(-GameSession.Current.Disasters.War.Spendings, _table[i].transform, _table[i].Icon.transform.position + BONUS_OFFSET, TextLabel.VerticalAlignment.Top);
                    yield return new WaitForSeconds(0.3f);
                }
                else if (GameSession.Current.Factions.Ordered(i).Reputation > 10)
                {
                    var value = GameConst.GOLD_CROSS_BONUS * (GameSession.Current.Factions.Ordered(i).Reputation - 10);
                    _header.Value += value;
                    Help.ShowMoneyBonus(value, _table[i].transform, _table[i].Icon.transform.position + BONUS_OFFSET, TextLabel.VerticalAlignment.Top);
                    yield return new WaitForSeconds(0.3f);
                }
                else if (GameSession.Current.Factions.Ordered(i).Jailed > 0)
                {
                    _header.Value -= GameConst.JAIL_SPENDINGS;
                    Help.ShowMoneyBonus(-GameConst.JAIL_SPENDINGS, _table[i].transform, _table[i].Icon.transform.position + BONUS_OFFSET, TextLabel.VerticalAlignment.Top);
                    yield return new WaitForSeconds(0.3f);
                }
            }
        }
        _continueButton.State = KButton.States.Normal;

        if (RealPlayer.IsGoldCrossTutorial && gold)
        {
            TutorialControl.Instance.AddStep(
                LangLibrary.GetText("Tutorial.GoldCross"),
                LangLibrary.GetTutorial("mm_tutorial_12"),
                () =>
                {
                    RealPlayer.IsGoldCrossTutorial = false;
                });
        }

        if (RealPlayer.IsWarningTutorial && red)
        {
            TutorialControl.Instance.AddStep(
                LangLibrary.GetText("Tutorial.Warning"),
                LangLibrary.GetTutorial("mm_tutorial_13"),
                () =>
                {
                    RealPlayer.IsWarningTutorial = false;
                });
        }

        // When the overflow tutorial is pending and a value is above OVERFLOW_WARNING_ZONE,
        // CheckOverflow waits for the tutorial step's callback; otherwise it runs now.
        if (RealPlayer.IsOverflowTutorial && maxRep > GameConst.OVERFLOW_WARNING_ZONE)
        {
            TutorialControl.Instance.AddStep(
                LangLibrary.GetText("Tutorial.Overflow"),
                LangLibrary.GetTutorial("mm_tutorial_18"),
                () =>
                {
                    RealPlayer.IsOverflowTutorial = false;
                    CheckOverflow(maxRep, topFaction);
                });
        }
        else
        {
            CheckOverflow(maxRep, topFaction);
        }
        // Released here even when CheckOverflow is deferred to the tutorial callback.
        IsLocked = false;
    }

    private IEnumerator UpdateWarAsync()
    {
        // Set before the animation starts, so the war counts as active even while the sequence
        // plays.
        GameSession.Current.Disasters.War.IsActive = true;

        yield return new WaitForSeconds(DELAY * (GameSession.Current.Factions.Length + 3));

        // The army's row index, found through Factions.ORDER because rows are stored in that
        // order.
        int armyRow = Array.IndexOf(Factions.ORDER, (int)Names.Army);
        FactionReport military = _table[armyRow];
        military.SetInput(false);
        // Saved so the WarReport row can take the same place once the old row is destroyed.
        var pos = military.transform.localPosition;
        military.RunAction(new ActionEaseBackOut(new ActionScaleTo(1.2f, 0.5f, Axes.All)));
        Animations.HorizontalFlipOut(military, 0.5f, () =>
                {
                    Destroy(military.gameObject);

                    // An army that was jailed or had an active disorder is cleared of both and
                    // starts the war at WAR_BAD_REPUTATION; otherwise it starts at
                    // WAR_NORMAL_REPUTATION.
                    var wasJailed = false;
                    if (GameSession.Current.Factions.Army.Jailed > 0)
                    {
                        GameSession.Current.Factions.Army.Jailed = 0;
                        wasJailed = true;
                    }
                    if (GameSession.Current.Factions.Army.ActiveDisorder != null)
                    {
                        GameSession.Current.Factions.Army.ActiveDisorder = null;
                        wasJailed = true;
                    }
                    GameSession.Current.Factions.Army.Reputation = wasJailed ? GameConst.WAR_BAD_REPUTATION : GameConst.WAR_NORMAL_REPUTATION;

                    military = new GameObject("WarMilitary").AddComponent<WarReport>();
                    military.transform.parent = _table.transform;
                    military.transform.localPosition = pos;
                    military.transform.Translate(0, 0, -DELAY);
                    military.Load(GameSession.Current.Factions.Army, Palette.Military, 0);
                    // Replacing the entry keeps later lookups such as SaveState and CheckOverflow
                    // on the new row.
                    _table[armyRow] = military;

                    // delay is increased before each use, so the items drop in at 0.6 s, 0.7 s,
                    // 0.8 s and so on.
                    float delay = DELAY * 5;
                    foreach (var item in military.Items)
                    {
                        Animations.DropDown(item, delay += DELAY, () =>
                                SoundManager.Instance.PlaySfx("Audio/SFX/ui_x_appear", false));
                    }
                    Animations.HorizontalFlipIn(military, 0, () =>
                        {
                            // After 1.5 s the row bounces back from 1.2 to normal scale; only then
                            // is the lock set in UpdatePanel released and the continue button
                            // enabled.
                            military.RunAction(new ActionSequence(
                                new ActionDelay(1.5f),
                                new ActionEaseBounceOut(new ActionScaleTo(1f, 0.5f, Axes.All)),
                                new ActionCallFunc(fu =>
                                {
                                    IsLocked = false;
                                    _continueButton.State = KButton.States.Normal;
                                })
                            ));
                        }, 1.2f);
                });
    }

    /// <summary>
    /// faction is a table row index. Reaching REPUTATION_MAX_TWICE ends the game: continue is
    /// disabled, the row blows up, and the game-over dialog names that row's faction.
    /// </summary>
    private void CheckOverflow(int maxRep, int faction)
    {
        if (maxRep < GameConst.REPUTATION_MAX_TWICE)
        {
            return;
        }

        _continueButton.State = KButton.States.Disabled;
        _table[faction].SetInput(false);
        _table[faction].BlowItUp(() =>
            SceneController.Instance.DialogsPool.ShowDialog(Dialogs.GameOver(true, GameEnding.TooPowerfullFaction, _table[faction].Faction)));
    }

    private void OnContinueButtonPressed(object sender, EventArgs e)
    {
        // The button and touch are disabled before animating out, so a second press cannot start
        // another close.
        _continueButton.State = KButton.States.Disabled;
        SceneController.Instance.TouchEnabled = false;

        AnimateOut(() =>
                {
                    StartCoroutine(CloseAsync());
                });
    }

    private IEnumerator CloseAsync()
    {
        yield return null;
        if (!RealPlayer.IsSecondAudienceTutorial)
        {
            Gameplay.Instance.CentralButton.Show(true);
        }

        // _doNotIncreaseTurn comes from LoadNews or LoadState.
        Gameplay.Instance.StartNextTurn(false, _doNotIncreaseTurn);
        QuestManager.Instance.CheckQuest();
        // Cleared only if it still points at this report, leaving alone any control that took its
        // place.
        if (ReferenceEquals(Gameplay.Instance.RootControl, this))
        {
            Gameplay.Instance.RootControl = null;
        }
        Destroy(gameObject);
    }

    #region Animation

    private void AnimateIn(Action callBack)
    {
        // The header and rows enter staggered by DELAY. The continue button flips in after DELAY *
        // (Count + 2), e.g. 0.8 s for six rows, and callBack fires once it has finished.
        _title.RunAction(new ActionColorTo(Color.black, 0.6f));
        _header.AnimateIn(DELAY);
        _table.AnimateIn(DELAY);
        Animations.HorizontalFlipIn(_continueButton, DELAY * (_table.Count + 2), callBack, 1);
    }

    private void AnimateOut(Action callback)
    {
        // Runs in reverse order: the button leaves at once, then the rows, then the header after
        // DELAY * Count. The title fades last, and callback runs when that fade completes.
        Animations.HorizontalFlipOut(_continueButton, 0f);
        _table.AnimateOut(DELAY);
        _header.AnimateOut(DELAY * _table.Count);

        Animations.ApplyColor(_title, new Color(0f, 0f, 0f, 0f), DELAY * (_table.Count + 1), null, callback);
    }

    #endregion

    public override void Close(Action callBack)
    {
        // Only runs the exit animation; unlike the continue button, it neither starts the next
        // turn nor destroys the report.
        AnimateOut(callBack);
    }

    #region Save/Load

    public void SaveState(GameSession session)
    {
        // Saved per row, keyed by row index; LoadChanges maps them back to faction indices through
        // Factions.ORDER.
        for (int i = 0; i < 6; i++)
        {
            session.AddValue("ReputationChanges" + i, _table[i].Changes);
        }
        session.AddValue("ReportTurnIncrease", _doNotIncreaseTurn);
    }

    public void LoadState(GameSession session)
    {
        // Restored with no answer, manualUpdate set and no fee calculation, so the saved changes
        // are only displayed and the session is not changed again. The button is enabled at once
        // because no panel animation will run.
        _doNotIncreaseTurn = (bool)session.StateValues["ReportTurnIncrease"].Value;
        Load(null, false, null, true, LoadChanges(session), false);
        _continueButton.State = KButton.States.Normal;
    }

    public void LoadOverflow(int faction, GameSession session)
    {
        // Passing REPUTATION_MAX_TWICE makes CheckOverflow trigger for the saved row once the
        // report has appeared.
        Load(null, false, null, true, LoadChanges(session), false, () => CheckOverflow(GameConst.REPUTATION_MAX_TWICE, faction));
    }

    private int[] LoadChanges(GameSession session)
    {
        // Without saved changes this returns null, which leaves the table live with no deltas.
        if (!session.StateValues.ContainsKey("ReputationChanges0"))
        {
            return null;
        }

        var result = new int[6];
        for (int i = 0; i < 6; i++)
        {
            // Row i's value goes to faction ORDER[i], undoing the row order used by SaveState.
            result[Factions.ORDER[i]] = (int)session.StateValues["ReputationChanges" + i].Value;
        }
        return result;
    }

    #endregion
}
