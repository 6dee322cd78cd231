/*
 * Shows a short intro splash before an audience: two background strips slide in, an icon and a
 * header appear, and after a fixed hold the splash dismisses itself. Create decides whether an
 * active disorder or the faction supplies the icon, header and sound, builds the visuals, makes
 * itself the gameplay root control and starts AnimateIn. AnimateIn's header sequence calls
 * Destroy, whose exit animation ends either by running a callback stored by Close or by going
 * through CloseAsync. CloseAsync resolves a disorder outcome or opens the next question, then
 * re-enables touch and clears the root control.
 */
using System;
using System.Collections;
using Alpha;
using static Alpha.Player;
using UnityEngine;
using Action = System.Action;

public class Splash : KGUI, IGameState
{
    KSprite _topBack;
    KSprite _bottomBack;
    KSprite _icon;
    KText _header;

    Faction _faction;
    Disorder _activeDisorder;
    bool _isActiveConsul;
    string _sfxPath;
    bool _animateIcon;
    Action _replacement;
    Question _plannedQuestion;

    public void Create(Faction faction, KSprite icon = null, Question question = default(Question), bool isActiveConsul = false)
    {
        _faction = faction;
        _plannedQuestion = question;
        _isActiveConsul = isActiveConsul;
        // The disorder takes over only when it is due: a non-Attempt disorder with no turns left,
        // or an Attempt while the faction's reputation is at or below the warning level. Otherwise
        // the faction's own sound and icon are used.
        if (_faction.ActiveDisorder != null &&  
            ((_faction.ActiveDisorder.Type != Disorder.Types.Attempt && _faction.ActiveDisorder.TurnsLeft <= 0) ||
            (_faction.ActiveDisorder.Type == Disorder.Types.Attempt && faction.Reputation <= GameConst.REPUTATION_WARNING_LEVEL)))
        {
            _activeDisorder = _faction.ActiveDisorder;
            _sfxPath = _activeDisorder.SfxPath;
            Gameplay.Instance.CentralButton.Hide();
        }
        else
        {
            _sfxPath = _faction.SfxPath;
            if (RealPlayer.IsConsulTutorial)
				Gameplay.Instance.CentralButton.Hide();
            else Gameplay.Instance.CentralButton.SetType(CentralButton.Types.Consul);
        }

        // An icon passed in by the caller keeps its own appearance and is not stamped in.
        _animateIcon = icon == null;

        _topBack = new GameObject("TopBack").AddComponent<KSprite>();
        _topBack.transform.parent = transform;
        _topBack.transform.localScale = new Vector3(Help.TargetScreenScale.x, 1.0f, 1.0f);
        _topBack.transform.localPosition = new Vector3(-910.0f * Help.TargetScreenScale.x, -216.0f, 0.0f);
        _topBack.Load("Atlases/Gameplay/Gameplay", "AudienceDialogTop");

        _bottomBack = new GameObject("BottomBack").AddComponent<KSprite>();
        _bottomBack.transform.parent = transform;
        _bottomBack.transform.localScale = new Vector3(Help.TargetScreenScale.x, 1.0f, 1.0f);
        _bottomBack.transform.localPosition = new Vector3(945.0f * Help.TargetScreenScale.x, 135.0f, -0.1f);
        _bottomBack.Load("Atlases/Gameplay/Gameplay", "AudienceDialogBottom");

        string personName = string.Empty;
        if (icon == null)
        {
            _icon = new GameObject("Icon").AddComponent<KSprite>();
            _icon.transform.parent = transform;
            _icon.Color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            _icon.transform.localPosition = new Vector3(0.0f, 26.0f, -0.2f);
            // Icon source priority: a Revolution disorder's red-zone image, then the question's
            // person portrait, then the disorder's icon, then the faction icon at 1.5 scale. Each
            // branch sets its own height.
            if (_activeDisorder != null && _activeDisorder.Type == Disorder.Types.Revolution)
            {
                _icon.transform.localPosition = new Vector3(0.0f, -74.0f, -0.2f);
                _icon.Load("Atlases/Endings/Endings", "RedZone" + faction.KeyName);
            }
            else if (question.PersonId > 0)
            {
                // The person name is kept because it takes precedence as the header text.
                personName = LangLibrary.GetText("Person." + question.PersonId);
                _icon.transform.localPosition = new Vector3(0.0f, 60.0f, -0.2f);
                _icon.Load("Atlases/NPC/NPC", question.PersonId.ToString());
            }
            else
            {
                _icon.transform.localPosition = new Vector3(0.0f, 26.0f, -0.2f);
                if (_activeDisorder != null)
                    _icon.Load("Atlases/Gameplay/Gameplay", _activeDisorder.KeyName);
                else
                {
                    _icon.Load("Atlases/Gameplay/Gameplay", _faction.KeyName);
                    _icon.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                }
            }
        }
        else
        {
            _icon = icon;
            _icon.transform.parent = transform;
            // The supplied icon is shifted by -3 on z, past the strips at 0 and -0.1.
            _icon.transform.Translate(0.0f, 0.0f, -3.0f);
        }

        _header = new GameObject("Header").AddComponent<KText>();
        _header.transform.parent = transform;
        _header.FontPath = "Fonts/OfficinaSerifC-Bold";
        _header.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        _header.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _header.FontSize = 48;
        _header.Text = !string.IsNullOrEmpty(personName) ? personName : (_activeDisorder != null ? _activeDisorder.Name : _faction.Name);
        _header.Color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        _header.transform.localPosition = new Vector3(0.0f, -136.0f, -4.0f);

        Gameplay.Instance.RootControl = this;
        GameSession.Current.State = GameSession.States.Splash;
        AnimateIn();
    }

    void AnimateIn()
    {
        _topBack.ActionsLocalMode = true;
        // Strip x positions are multiplied by TargetScreenScale.x, matching the x scale set on the
        // strips in Create, so their travel scales with screen width.
        _topBack.RunAction(new ActionEaseExponentialOut(new ActionPositionTo(83.0f * Help.TargetScreenScale.x, 40.0f, 0.0f, 0.6f)));
        _bottomBack.ActionsLocalMode = true;
        _bottomBack.RunAction(new ActionEaseExponentialOut(new ActionPositionTo(-92.0f * Help.TargetScreenScale.x, -130.0f, -0.1f, 0.6f)));

        if (_animateIcon)
        {
            Animations.Stamp(_icon);
        }
        // The header waits 0.5 s, fades in over 0.5 s and holds for 0.7 s. The splash therefore
        // starts closing 1.7 s after it appears, with no input needed.
        _header.RunAction(new ActionSequence(new ActionFiniteTime[]{
            new ActionDelay(0.5f),
            new ActionColorTo(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.5f),
            new ActionDelay(0.7f),
            new ActionCallFunc((target) =>
                {
                    Destroy();
                })
        }));

        // A disorder or faction sound replaces the default stripes sound; Destroy plays the
        // matching stripes-out sound only when no such sound was set.
        if (!string.IsNullOrEmpty(_sfxPath))
        {
            AudioClip c = SoundManager.Instance.GetClip(_sfxPath);
            SoundManager.Instance.PlaySfx(c, true);
        }
        else SoundManager.Instance.PlaySfx("Audio/SFX/ui_stripes_in");
    }

    void LoadNextQuestion()
    {
        QuestionControl question = new GameObject("Question").AddComponent<QuestionControl>();
        question.transform.parent = Gameplay.Instance.transform;
        // An Id of 0 means no question was planned, so the faction-only overload is used.
        if (_plannedQuestion.Id == 0)
        {
            question.Load(_faction);
        }
        else
        {
            question.Load(_plannedQuestion, _faction, _isActiveConsul);
        }
        // Every question opened from a splash increments both the current and the total audience
        // counters for the faction.
        RealPlayer.SetAudienceCount(_faction, RealPlayer.GetAudienceCount(_faction) + 1);
        RealPlayer.SetTotalAudienceCount(_faction, RealPlayer.GetTotalAudienceCount(_faction) + 1);
    }

    void Destroy()
    {
        Animations.Void(_icon);
        _header.RunAction(new ActionColorTo(new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.3f));
        _topBack.RunAction(new ActionEaseExponentialIn(new ActionPositionTo(918.0f * Help.TargetScreenScale.x, 309.0f, 0.0f, 0.6f)));
        _bottomBack.RunAction(new ActionSequence(new ActionEaseExponentialIn(new ActionPositionTo(-950.0f * Help.TargetScreenScale.x, -418.0f, -0.1f, 0.6f)),
            new ActionCallFunc((target) =>
                {
                    // A callback stored by Close replaces the whole normal outcome: no question is
                    // loaded and no disorder is resolved. The callback runs only after the exit
                    // animation.
                    if (_replacement != null)
                    {
                        _replacement();
                        Destroy(gameObject);
                    }
                    else StartCoroutine(CloseAsync());
                })));
        if (string.IsNullOrEmpty(_sfxPath)) SoundManager.Instance.PlaySfx("Audio/SFX/ui_stripes_out");
    }

    IEnumerator CloseAsync()
    {
        // Waits one frame before resolving the outcome.
        yield return null;
        if (_activeDisorder != null)
        {
            if (_activeDisorder.Id == 2001)
            {
                // With security bought, the disorder is cleared and play goes on to the next turn;
                // without it the game ends.
                if (GameSession.Current.SecurityBought)
                {
                    Gameplay.Instance.KillSecurity();
                    _activeDisorder.TurnsLeft = 0;
                    GameSession.Current.LastAudienceFaction = null;
                    Gameplay.Instance.CentralButton.Show(true);
                    Gameplay.Instance.StartNextTurn(false, false);
                }
                else SceneController.Instance.DialogsPool.ShowDialog(Dialogs.GameOver(true, GameEnding.AssassinationAttempt));
            }
            else if (_activeDisorder.Id == 2002)
            {
                SceneController.Instance.DialogsPool.ShowDialog(Dialogs.GameOver(false, GameEnding.RedZone, _faction));
            }
            else LoadNextQuestion();
        }
        else LoadNextQuestion();
        // Touch is re-enabled in every branch, and the root control is cleared only if nothing
        // else became root in the meantime.
        SceneController.Instance.TouchEnabled = true;
        if (Gameplay.Instance.RootControl == this) Gameplay.Instance.RootControl = null;
        Destroy(gameObject);
    }

    public override void Close(Action callBack)
    {
        // Does not close at once; the callback is stored and runs when the splash's own timed exit
        // finishes.
        _replacement = callBack;
    }

    /// <summary>
    /// The splash keeps nothing in the saved session.
    /// </summary>
    public void SaveState(GameSession session)
    {
    }

    public void LoadState(GameSession session)
    {
    }
}
