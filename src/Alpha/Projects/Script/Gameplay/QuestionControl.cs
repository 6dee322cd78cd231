using System;
using System.Collections;
using System.Linq;
using Alpha;
using Alpha.Map;
using ralnoBex.GameCenter;
using UnityEngine;
using static Alpha.Player;
using Action = System.Action;

/// <summary>
/// Represents question window
/// </summary>
public class QuestionControl : KGUI, IGameState {
	#region Constants
	
	/// <summary>
	/// The height of answer buttons is 190.
	/// </summary>
	private const int BUTTONS_HEIGHT = 190;
	
	/// <summary>
	/// The size of question icon is 0.6.
	/// </summary>
	private const float ICON_SCALE = 0.6f;
	
	/// <summary>
	/// The size of NPC icon is 0.3.
	/// </summary>
	private const float NPC_ICON_SCALE = 0.3f;
	
	/// <summary>
	/// The localization key for 'Yes' button.
	/// </summary>
	public const string DEFAULT_YES_KEY = "Game.YesAnswer";
	
	/// <summary>
	/// The localization key for 'No' button.
	/// </summary>
	public const string DEFAULT_NO_KEY = "Game.NoAnswer";

	#endregion
	
	/// <summary>
	/// The future star of the current position
	/// </summary>
	private byte _starPosition = byte.MaxValue;
	
	/// <summary>
	/// The star's sprite
	/// </summary>
	private KSprite _star;
	
	/// <summary>
	/// The question's icon
	/// </summary>
	private KSprite _icon;
	
	/// <summary>
	/// The title of question
	/// </summary>
	private KText _title;
	
	/// <summary>
	/// The description of question
	/// </summary>
	private KText _text;
	
	/// <summary>
	/// The button for positive answer
	/// </summary>
	private KSpriteButton _yesButton;
	
	/// <summary>
	/// The button for negative answer
	/// </summary>
	private KSpriteButton _noButton;
	
	/// <summary>
	/// The jail icon
	/// </summary>
	private KSprite _jailIcon;
	
	/// <summary>
	/// The hint for positive answer
	/// </summary>
	private ReputationHint _yesHint;
	
	/// <summary>
	/// he hint for negative answer
	/// </summary>
	private ReputationHint _noHint;
	
	/// <summary>
	/// The faction of the question
	/// </summary>
	private Faction _faction;
	
	/// <summary>
	/// The question
	/// </summary>
	private Question _question;
	
	/// <summary>
	/// Is consul active?
	/// </summary>
	private bool _isActiveConsul;
	
	/// <summary>
	/// Is question plot?
	/// </summary>
	private bool _isPlot;
	
	/// <summary>
	/// The action will be invoked after positive answer
	/// </summary>
	public Action YesAction;
	
	/// <summary>
	/// The action will be invoked after negative answer
	/// </summary>
	public Action NoAction;

	/// <summary>
	/// Prevents loading like a KGUI
	/// </summary>
	public override void Load() {
		// This window needs a question or faction, so the parameterless KGUI load is refused.
		throw new NotSupportedException("Loading QuestionControl without parameters doesn't supported!");
	}

	/// <summary>
	/// Loads GUI with the specified question and faction.
	/// </summary>
	/// <param name="question">The question</param>
	/// <param name="faction">The faction</param>
	/// <param name="withActiveConsul">Is the consul active?</param>
	public void Load(Question question, Faction faction, bool withActiveConsul = false) {
		_question = question;
		_isActiveConsul = withActiveConsul;
		_faction = faction;
		
		NativePosition(0.5f, 0.68f, -2.5f);
		
		_text = new GameObject("Text").AddComponent<KText>();
		_text.transform.parent = transform;
		_text.transform.localPosition = new Vector3(0, 0, 0);
		_text.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
		_text.VerticalAlignment = TextLabel.VerticalAlignment.Center;
		_text.FontSize = 32;
		_text.FontPath = "Fonts/OfficinaSerifC-Bold";
		_text.MaxWidth = Help.ScreenSize.x * 0.95f;
		_text.Color = Palette.AlmostBlack;
		_text.Load();
		
		_icon = new GameObject("Icon").AddComponent<KSprite>();
		_icon.transform.parent = transform;
		if (question.PersonId == 0) {
			_icon.Load("Atlases/Gameplay/Gameplay", _faction.KeyName);
			_icon.transform.localScale = new Vector3(ICON_SCALE, ICON_SCALE, ICON_SCALE);
		} else {
			_icon.Load("Atlases/NPC/NPC", question.PersonId.ToString());
			_icon.transform.localScale = new Vector3(NPC_ICON_SCALE, NPC_ICON_SCALE, NPC_ICON_SCALE);
			if (!RealPlayer.GetNpcUnlocked(question.PersonId)) {
				// Shown only the first time this person appears. The callback marks the person
				// unlocked and advances both achievements.
				SceneController.Instance.DialogsPool.ShowDialog(Dialogs.HistoricalPerson(question.PersonId, res => {
					RealPlayer.SetNpcUnlocked(question.PersonId);
					AchievementProgress.IncreaseBy(Achievements.Explorer, 1);
					AchievementProgress.IncreaseBy(Achievements.Collector, 1);
				}));
			}
		}
		
		_title = new GameObject("Title").AddComponent<KText>();
		_title.transform.parent = transform;
		_title.FontPath = "Fonts/OfficinaSerifC-Bold";
		_title.FontSize = 37;
		_title.Text = question.PersonId == 0 ? _faction.Name : LangLibrary.GetText("Person." + question.PersonId);
		// Starts fully transparent so AnimateIn can fade it to AlmostBlack.
		_title.Color = new Color(0, 0, 0, 0);
		_title.Load();
		
		// The title sits right of the icon's scaled half-width and the icon sits left of the
		// title's half-width, so the title must be loaded first.
		_title.transform.localPosition = new Vector3(_icon.Size.x * 0.5f * _icon.transform.localScale.x + 10, 160, 0);
		_icon.transform.localPosition = new Vector3(_title.Size.x * -0.5f - 10, 160, 2);
		
		// Records this faction as the last one given an audience.
		GameSession.Current.LastAudienceFaction = _faction;
		
		_yesButton = new GameObject("YesButton").AddComponent<KSpriteButton>();
		_yesButton.transform.parent = transform;
		_yesButton.transform.localPosition = new Vector3(0, -210, 2);
		_yesButton.FontPath = "Fonts/OfficinaSerifC-Bold";
		// Default Yes/No keys get a larger font (40) than custom answer texts (32).
		_yesButton.FontSize = _question.Positive.Text == DEFAULT_YES_KEY ? 40 : 32;
		_yesButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		_yesButton.NormalSpritePath = "AnswerButton";
		_yesButton.OnPressed += YesButtonPressed;
		_yesButton.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_decision_accept");
		_yesButton.Load();
		_yesButton.Label.MaxWidth = _yesButton.Size.x * 0.95f;
		
		_noButton = new GameObject("NoButton").AddComponent<KSpriteButton>();
		_noButton.transform.parent = transform;
		_noButton.transform.localPosition = _yesButton.transform.localPosition;
		// Places the no button one button height plus 10 below the yes button, slightly nearer the
		// camera.
		_noButton.transform.Translate(0, -_yesButton.Size.y - 10, -0.1f);
		_noButton.FontPath = "Fonts/OfficinaSerifC-Bold";
		_noButton.FontSize = _question.Negative.Text == DEFAULT_NO_KEY ? 40 : 32;
		_noButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		_noButton.NormalSpritePath = "AnswerButton";
		_noButton.OnPressed += NoButtonPressed;
		_noButton.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_decision_deny");
		_noButton.Load();
		_noButton.Label.MaxWidth = _noButton.Size.x * 0.95f;
		
		// _isPlot is set only by LoadQuestion, so calling this overload directly never takes the
		// plot branch. This branch overwrites cost and reputation on the Question object itself.
		// The Negative array has six slots, so faction.Id must be 0–5.
		if (_isPlot) {
			_question.Positive.Cost = 0;
			_question.Negative.Cost = GameConst.BRIBE_COST;
			_question.Positive.Reputation = new[] { -1, -1, -1, -1, -1, -1 };
			_question.Negative.Reputation = new int[6];
			_question.Negative.Reputation[faction.Id] = 3;
			
			_jailIcon = new GameObject("Jail").AddComponent<KSprite>();
			_jailIcon.transform.parent = _yesButton.transform;
			_jailIcon.transform.localPosition = new Vector3(-245, 60, -0.1f);
			_jailIcon.Load("Atlases/Gameplay/Gameplay", "JailAnswer");
			
			if (RealPlayer.IsPlotTutorial) {
				RealPlayer.IsPlotTutorial = false;
				TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Plot"), LangLibrary.GetTutorial("mm_tutorial_14"));
			}
		} else if (_starPosition == byte.MaxValue) {
			// Only non-plot questions get a star, placed at random on button 1 (yes) or 2 (no).
			// byte.MaxValue means "not chosen yet", so a value restored by LoadState is kept and
			// not re-rolled.
			_starPosition = Help.Random.NextDouble() > .5 ? (byte)1 : (byte)2;
		}
		
		_text.Text = LangLibrary.GetText(_question.Text);
		// A positive cost shows as "Cost", a negative one as "Profit" with its absolute value, and
		// zero adds no second line.
		_yesButton.Text = LangLibrary.GetText(_question.Positive.Text) + 
			(_question.Positive.Cost != 0
				? string.Format("\n{0}: {1}", _question.Positive.Cost > 0 ? LangLibrary.GetText("Game.Cost") : LangLibrary.GetText("Game.Profit"),
							Help.FormatMoney(Math.Abs(_question.Positive.Cost)))
				: string.Empty);
		
		_noButton.Text = LangLibrary.GetText(_question.Negative.Text) +
			(_question.Negative.Cost != 0
				? string.Format("\n{0}: {1}", _question.Negative.Cost > 0 ? LangLibrary.GetText("Game.Cost") : LangLibrary.GetText("Game.Profit"),
							Help.FormatMoney(Math.Abs(_question.Negative.Cost)))
				: string.Empty);
		
		base.Load();
		
		// Removed again in OnDestroy.
		Events.Instance.AddListener<ConsulChangedEvent>(OnConsulCalled);
		
		AnimateIn();
		
		// Makes this the root control and the session state, so SaveState and LoadState are routed
		// here.
		Gameplay.Instance.RootControl = this;
		GameSession.Current.State = GameSession.States.Question;
		SoundManager.Instance.PlaySfx("Audio/SFX/ui_decision_window_appear", false);
		
		if (RealPlayer.IsQuestionTutorial) {
			Gameplay.Instance.CentralButton.Hide();
			TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Question"),
				LangLibrary.GetTutorial("mm_tutorial_07"));
		} else if (!RealPlayer.IsReportTutorial && RealPlayer.IsConsulTutorial) {
			Gameplay.Instance.CentralButton.Show(CentralButton.Types.Consul, () => {
				TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Consul"),
					LangLibrary.GetTutorial("mm_tutorial_10"), 
					() => TutorialControl.Instance.CreateHand(
						Gameplay.Instance.CentralButton.transform.position + new Vector3(0, 20, 0), true));
			});
			
			// Answers stay disabled during the consul tutorial until UnlockButtons is called.
			_yesButton.State = KButton.States.Disabled;
			_noButton.State = KButton.States.Disabled;
		}
		
		AdHelper.ShowStagedInterstitial();
	}
	
	/// <summary>
	/// Loads the star sprite.
	/// </summary>
	private void LoadStar() {
		// Idempotent. No star is created while the position is still unset.
		if (_star != null || _starPosition == byte.MaxValue) {
			return;
		}
		
		_star = new GameObject("Star").AddComponent<KSprite>();
		_star.transform.parent = _starPosition == 1 ? _yesButton.transform : _noButton.transform;
		_star.transform.localScale = new Vector3(1f, 1f, 1f);
		_star.Load("Atlases/Gameplay/Gameplay", "CoinsIcon");
		_star.transform.localPosition = new Vector3(-Help.ScreenCenter.x + 35, 0, -0.01f);
		_star.Color = Palette.WhiteTransparent;
		Animations.ApplyColor(_star, Color.white);
	}
	
	/// <summary>
	/// Animates the star.
	/// </summary>
	/// <param name="callback">The callback will be invoked after star animation</param>
	private void AnimateStar(Action callback) {
		LoadStar();
		// No star means the callback runs at once, so the answer still ends.
		if (_star == null) {
			if (callback != null) {
				callback();
			}
			return;
		}
		
		// The first callback detaches the star from the button so it keeps flying when the window
		// hides. The second callback credits the coin before destroying the star.
		_star.SortingOrder = 1;
		Animations.FlyToBar(_star, Gameplay.Instance.CoinsPosition, 0.6f,
			() => {
				_star.transform.parent = null;
			}, () => {
				RealPlayer.StarCoins++;
				if (callback != null) {
					callback();
				}
				SoundManager.Instance.PlaySfx("Audio/SFX/ui_digit_bonus", false);
				Destroy(_star.gameObject);
				_star = null;
			});
	}
	
	/// <summary>
	/// Unlock question buttons (after tutorial for example).
	/// </summary>
	public void UnlockButtons() {
		_yesButton.State = KButton.States.Normal;
		_noButton.State = KButton.States.Normal;
	}

	/// <summary>
	/// Loads GUI with specified arguments: faction, consul is active and question id (if you need a specified question).
	/// </summary>
	/// <param name="faction">The faction</param>
	/// <param name="withActiveConsul">Is consul active?</param>
	/// <param name="questionId">The question identifier</param>
	public void Load(Faction faction, bool withActiveConsul = false, int questionId = -1) {
		LoadQuestion(faction, questionId);

		Load(_question, faction, withActiveConsul);
	}

	/// <summary>
	/// Loads the specified question by faction and question id.
	/// </summary>
	/// <param name="faction">The faction</param>
	/// <param name="questionId">The question identifier</param>
	private void LoadQuestion(Faction faction, int questionId = -1) {
		_faction = faction;
		
		// choosing question by type and id
		if (_faction.ActiveDisorder != null && _faction.ActiveDisorder.Type == Disorder.Types.Plot && _faction.ActiveDisorder.TurnsLeft <= 0) {
			_isPlot = true;
			_question = questionId < 0 ? GetFactionPlotQuestion(_faction) : GetQuestionById(questionId);

			// Handlers are appended, so any YesAction or NoAction set before Load also runs.
			YesAction += () => {
				_faction.ActiveDisorder.DisorderHappened = true;
				_faction.SetJailed();
			};
			
			NoAction += () => {
				_faction.ActiveDisorder.DisorderHappened = true;
				RealPlayer.TotalBribes++;
			};
		} else {
			_question = questionId < 0 ? GetFactionQuestion(_faction) : GetQuestionById(questionId);
		}
	}

	/// <summary>
	/// Handle destruction of the native object.
	/// </summary>
	protected override void OnDestroy() {
		Events.Instance.RemoveListener<ConsulChangedEvent>(OnConsulCalled);
		
		base.OnDestroy();
	}
	
	/// <summary>
	/// Called when consul changed.
	/// </summary>
	/// <param name="e">The e</param>
	private void OnConsulCalled(ConsulChangedEvent e) {
		// Ignored unless e.Left is below RealPlayer.Consul. Otherwise hints are shown and the
		// consul button is hidden.
		if (e.Left >= RealPlayer.Consul) {
			return;
		}
		
		_isActiveConsul = true;
		ShowHints();
		Gameplay.Instance.CentralButton.Hide();
	}
	
	/// <summary>
	/// Shows the hints for both answers.
	/// </summary>
	private void ShowHints() {
		// Both hints are always created together, so the answer handlers check just one of them.
		_yesHint = new GameObject("ConsulHint").AddComponent<ReputationHint>();
		_yesHint.transform.parent = _yesButton.transform;
		_yesHint.transform.localPosition = new Vector3(0, 85, -2);
		_yesHint.Create(_question.Positive.Reputation);
		
		_noHint = new GameObject("ConsulHint").AddComponent<ReputationHint>();
		_noHint.transform.parent = _noButton.transform;
		_noHint.transform.localPosition = new Vector3(0, 85, -2);
		_noHint.Create(_question.Negative.Reputation);

		LoadStar();
		if (_star != null) {
			_star.Color = Palette.WhiteTransparent;
			_star.RunAction(new ActionColorTo(Color.white, 0.5f));
		}
		
		CheckNextQuestion(_question.Positive, true);
		CheckNextQuestion(_question.Negative, false);
	}
	
	/// <summary>
	/// Check is has next question, and show for specified answer.
	/// </summary>
	/// <param name="a">The answer</param>
	/// <param name="isPositive">Is positive answer or not?</param>
	private void CheckNextQuestion(Answer a, bool isPositive) {
		// An id of 0 or less means the answer has no follow-up question.
		if (a.NextQuestionId <= 0) {
			return;
		}

		var nextQuestion = new GameObject("nextQuestion").AddComponent<KSprite>();
		nextQuestion.transform.parent = isPositive ? _yesButton.transform : _noButton.transform;
		nextQuestion.transform.localRotation = Quaternion.Euler(0, 0, -90);
		nextQuestion.transform.localPosition = new Vector3(255, 0, -0.1f);
		nextQuestion.Load("Atlases/Gameplay/Gameplay", "BrokerUpgrade");
		nextQuestion.Color = Palette.WhiteTransparent;
		nextQuestion.RunAction(new ActionColorTo(Color.white, 0.5f));
	}
	
	/// <summary>
	/// Yeses the button pressed.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
	private void YesButtonPressed(object sender, EventArgs e) {
		// Disables both buttons and touch first, so a second tap cannot answer twice while
		// animations run.
		_yesButton.State = KButton.States.Disabled;
		_noButton.State = KButton.States.Disabled;
		SceneController.Instance.TouchEnabled = false;
		
		// Positive answers are keyed by the question id and negative ones by its negation
		// (question 12 → 12 or -12). Only the first achievement listing the id is incremented.
		UpdateAchievementsByAnswer(_question.Id);
		
		if (YesAction != null) {
			YesAction();
		}
		
		var hideDelay = 0f;
		if (_yesHint != null) {
			_yesHint.AnimateOut();
			_noHint.AnimateOut();
			// Gives the hints time to animate out before the window ends.
			hideDelay = 0.8f;
		}
		
		if (_starPosition == 1) {
			AnimateStar(() => StartCoroutine(EndQuestion(_question.Positive, true)));
		} else {
			StartCoroutine(EndQuestion(_question.Positive, true, hideDelay));
		}
	}
	
	/// <summary>
	/// Noes the button pressed.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
	private void NoButtonPressed(object sender, EventArgs e) {
		_yesButton.State = KButton.States.Disabled;
		_noButton.State = KButton.States.Disabled;
		SceneController.Instance.TouchEnabled = false;
		
		UpdateAchievementsByAnswer(-_question.Id);
		
		if (NoAction != null) {
			NoAction();
		}
		
		var hideDelay = 0f;
		if (_noHint != null) {
			_yesHint.AnimateOut();
			_noHint.AnimateOut();
			hideDelay = 0.8f;
		}
		
		if (_starPosition == 2) {
			AnimateStar(() => StartCoroutine(EndQuestion(_question.Negative, false)));
		} else {
			StartCoroutine(EndQuestion(_question.Negative, false, hideDelay));
		}
	}

	/// <summary>
	/// Updates the achievements by the selected answer identifier.
	/// </summary>
	/// <param name="answerId">The answer identifier</param>
	private static void UpdateAchievementsByAnswer(int answerId) {
		// Answering any question ends the question tutorial.
		if (RealPlayer.IsQuestionTutorial) {
			RealPlayer.IsQuestionTutorial = false;
		}
		
		uxAchievementsCollection achievements = uxGameCenter.Instance.Achievements;
		for (var i = 0; i < achievements.Count; i++) {
			var achievement = achievements[i] as Alpha.Achievement;
			if (achievement == null || achievement.AnswerIds == null) {
				continue;
			}
			
			for (var j = 0; j < achievement.AnswerIds.Length; j++) {
				// Returns after the first match, so an id listed in several achievements counts
				// once.
				if (achievement.AnswerIds[j] == answerId) {
					achievement.Value++;
					return;
				}
			}
		}
	}

	/// <summary>
	/// Gets the faction question.
	/// </summary>
	/// <param name="faction">The faction.</param>
	/// <returns></returns>
	private static Question GetFactionQuestion(Faction faction) {
		Question question;
		// The list must not be empty.
		if (faction.Questions.Count == 1) {
			question = faction.Questions[0];
		} else {
			question = faction.Questions[Help.Random.Next(0, faction.Questions.Count)];
		}
		// Removing the question keeps it from being drawn again. Only regular questions are
		// recorded in RemovedQuestions; plot questions are not.
		faction.Questions.Remove(question);
		
		GameSession.Current.RemovedQuestions.Add(question.Id);
		
		return question;
	}

	/// <summary>
	/// Gets the question by id.
	/// </summary>
	/// <param name="id">The identifier.</param>
	/// <returns></returns>
	private static Question GetQuestionById(int id) {
		// First throws when no question has this id.
		return DataBase.Instance.Questions
			.Where(q => q.Id == id)
			.First();
	}

	/// <summary>
	/// Gets plot question by faction.
	/// </summary>
	/// <param name="faction">The faction.</param>
	/// <returns></returns>
	public static Question GetFactionPlotQuestion(Faction faction) {
		Question question;
		if (faction.PlotQuestions.Count == 1) {
			question = faction.PlotQuestions[0];
		} else {
			question = faction.PlotQuestions[Help.Random.Next(0, faction.PlotQuestions.Count)];
		}
		faction.PlotQuestions.Remove(question);
		
		return question;
	}

	/// <summary>
	/// Animates window is appears
	/// </summary>
	private void AnimateIn() {
		_text.Color = Help.SetOpacity(_text.Color, 0);
		_icon.Color = Help.SetOpacity(_icon.Color, 0);
		
		if (_icon != null) {
			_icon.RunAction(new ActionColorTo(Color.white, 0.5f));
			_title.RunAction(new ActionColorTo(Palette.AlmostBlack, 0.5f));
		}
		
		Animations.HorizontalFlipIn(_yesButton);
		Animations.HorizontalFlipIn(_noButton);
		_text.RunAction(new ActionSequence(
			new ActionOpacityTo(1, 0.5f),
			new ActionCallFunc(arg => {
				// Touch comes back only after the text fades in. The consul button is enabled only
				// when no consul is active and the question is not a plot.
				SceneController.Instance.TouchEnabled = true;
				if (!_isActiveConsul && !_isPlot && Gameplay.Instance.CentralButton != null) {
					Gameplay.Instance.CentralButton.State = KButton.States.Normal;
				}
			}), 
			new ActionCallFunc(arg => {
				// Hints wait until the fade-in ends, so they appear over a fully shown window.
				if (_isActiveConsul) {
					ShowHints();
				}
			})));
	}

	/// <summary>
	/// Ends this question (animation and save session data).
	/// </summary>
	/// <param name="answer">The answer</param>
	/// <param name="positive">Is positive or not?</param>
	/// <param name="delay">The delay before window destruction</param>
	private IEnumerator EndQuestion(Answer answer, bool positive, float delay = 0) {
		// Waits for the hint fade-out when hints were shown.
		yield return new WaitForSeconds(delay);
		
		// Cost is negative for profit. For example, Cost -300 raises Fee by 300 and adds 300 to
		// TotalMoneyIncome.
		GameSession.Current.Fee -= answer.Cost;
		if (answer.Cost < 0) {
			RealPlayer.TotalMoneyIncome -= answer.Cost;
		}
		
		// Compares answer texts to tell whether the positive answer was picked. SecurityBought
		// makes this run at most once per session.
		if (_question.Id == 1338 && answer.Text == _question.Positive.Text && !GameSession.Current.SecurityBought) {
			GameSession.Current.SecurityBought = true;
			Gameplay.Instance.LoadSecurity();
		}

		// The result is scheduled for a random turn offset after the current turn and stored on
		// the shared Result object before it is queued.
		if (!answer.Result.IsEmpty && (float)Help.Random.NextDouble() <= answer.Result.Chance) {
			answer.Result.InvokeTurn = GameSession.Current.Turns +
			                           Help.Random.Next(answer.Result.MinStep, answer.Result.MaxStep);
			GameSession.Current.AnswerResults.Add(answer.Result);
		}

		// True only when a follow-up question was planned and this answer changes no reputation.
		// In that case the report is skipped and the planned question opens straight away.
		var emptyRep = false;
		if (answer.NextQuestionId > 0 && (float)Help.Random.NextDouble() <= answer.NextQuestionChance) {
			GameSession.Current.PlannedQuestionId = answer.NextQuestionId;
			
			emptyRep = true;
			for (var i = 0; i < answer.Reputation.Length; i++) {
				if (answer.Reputation[i] != 0) {
					emptyRep = false;
					break;
				}
			}
		}

		if (emptyRep) {
			Destroy(0, () => Gameplay.Instance.CheckPlannedQuestion(_isActiveConsul));
		} else {
			// Plot answers and custom answer texts do not count toward the yes/no totals or the
			// faction achievements.
			if (!_isPlot) {
				if (positive) {
					if (answer.Text == DEFAULT_YES_KEY) {
						RealPlayer.YesAnswers++;
						if (_faction != null) {
							if (_faction.Id == (int)Names.People) {
								AchievementProgress.IncreaseBy(Achievements.ForThePeople, 1);
							} else if (_faction.Id == (int)Names.Sages) {
								AchievementProgress.IncreaseBy(Achievements.ForTheSages, 1);
							}
						}
					}
				} else if (answer.Text == DEFAULT_NO_KEY) {
					RealPlayer.NoAnswers++;
				}
			}
			
			ReportControl report = new GameObject("Report").AddComponent<ReportControl>();
			report.transform.parent = transform.parent;
			report.Load(answer, _isActiveConsul);
			Gameplay.Instance.CentralButton.Hide();
			// A nonzero delay skips Hide and its callback; the object is destroyed after one
			// second.
			Destroy(1);
		}
	}

	/// <summary>
	/// Hides window.
	/// </summary>
	/// <param name="callBack">The call back will be invoked after hiding</param>
	/// <param name="destroy">Destroy after hide?</param>
	private void Hide(Action callBack = null, bool destroy = false) {
		RunAction(new ActionColorTo(new Color(Color.r, Color.g, Color.b, 0), 0.3f));
		if (_icon != null) {
			_icon.RunAction(new ActionColorTo(Palette.WhiteTransparent, 0.3f));
			_title.RunAction(new ActionColorTo(new Color(0, 0, 0, 0), 0.3f));
		}
		Animations.HorizontalFlipOut(_yesButton);
		Animations.HorizontalFlipOut(_noButton, 0, () => {
			if (callBack != null) {
				callBack();
			}
			if (destroy) {
				// Clears RootControl only if no other control has taken it since.
				if (Gameplay.Instance.RootControl == this) {
					Gameplay.Instance.RootControl = null;
				}
				Destroy(gameObject);
			}
		});
		Gameplay.Instance.CentralButton.State = KButton.States.Disabled;
	}

	/// <summary>
	/// Destroy this window with delay and callback
	/// </summary>
	/// <param name="delay">The delay</param>
	/// <param name="callBack">The call back will be invoked after destruction</param>
	public void Destroy(float delay, Action callBack = null) {
		StartCoroutine(CDestroy(delay, callBack));
	}
	
	/// <summary>
	/// Coroutine for destroying this window with delay
	/// </summary>
	/// <param name="delay">The delay</param>
	/// <param name="callBack">The call back will be invoked after destruction</param>
	private IEnumerator CDestroy(float delay = 0, Action callBack = null) {
		RunAction(new ActionColorTo(Palette.WhiteTransparent, 0.4f));
		yield return new WaitForSeconds(delay);
		// Only a zero delay runs the flip-out and the callback, then waits 1.5 seconds before
		// destroying.
		if (delay == 0) {
			Hide(callBack);
			yield return new WaitForSeconds(1.5f);

		}
		
		Destroy(gameObject);
	}

	/// <summary>
	/// Gets or sets the color of this window.
	/// </summary>
	/// <value>The color</value>
	public override Color Color {
		get { return base.Color; }
		set {
			base.Color = value;
			// Applies only the alpha to children, so their own tints are kept.
			_icon.Color = Help.SetOpacity(_icon.Color, value.a);
			_title.Color = Help.SetOpacity(_title.Color, value.a);
			_text.Color = Help.SetOpacity(_text.Color, value.a);
			_yesButton.Color = Help.SetOpacity(_yesButton.Color, value.a);
			_noButton.Color = Help.SetOpacity(_noButton.Color, value.a);
			if (_star != null) {
				_star.Color = Help.SetOpacity(_star.Color, value.a);
			}
			if (_jailIcon != null) {
				_jailIcon.Color = Help.SetOpacity(_jailIcon.Color, value.a);
			}
		}
	}

	/// <summary>
	/// Closes this window and invoke callBack function after close.
	/// </summary>
	/// <param name="callBack">The callback</param>
	public override void Close(Action callBack) {
		// Unlike Destroy, this also clears RootControl.
		Hide(callBack, true);
	}

	/// <summary>
	/// Saves game session.
	/// </summary>
	/// <param name="session">The game session</param>
	public void SaveState(GameSession session) {
		GameSession.Current.AddValue("Faction", _faction.Id);
		GameSession.Current.AddValue("Question", _question.Id);
		GameSession.Current.AddValue("Consul", _isActiveConsul);
		if (_star != null) {
			// Credits the pending star at save time and stores 0, which is neither 1 nor 2. The
			// answer handlers then never fly the coin again after a reload.
			RealPlayer.StarCoins++;
			Destroy(_star.gameObject);
			_star = null;
			_starPosition = 0;
		}
		GameSession.Current.AddValue("Coin", _starPosition);
	}

	/// <summary>
	/// Loads game session.
	/// </summary>
	/// <param name="session">The game session</param>
	public void LoadState(GameSession session) {
		// Keys and value types must match those written in SaveState.
		var questionId = (int) session.StateValues["Question"].Value;
		var faction = session.Factions[(int) session.StateValues["Faction"].Value];
		var consul = (bool) session.StateValues["Consul"].Value;
		_starPosition = (byte) session.StateValues["Coin"].Value;
		// Passing the saved id loads that exact question. Plot state is re-derived from the
		// faction's active disorder.
		Load(faction, consul, questionId);
		if (_question.Type == Question.Types.Plot || consul) {
			Gameplay.Instance.CentralButton.Hide();
		} else {
			Gameplay.Instance.CentralButton.SetType(CentralButton.Types.Consul);
		}
	}
}
