/*
 * Shows tutorial steps as a character sprite with a speech cloud, an optional voice clip and a
 * pointing hand, all kept in one lazily created object on layer 9. AddStep queues a Data step and
 * loads it at once only while nothing is loaded; later steps wait in Steps. Each loaded step
 * starts a timer that advances one second after the voice ends, or after 11 seconds without a
 * voice. A tap anywhere or the back button advances at once through Skip. Advancing runs the
 * step's callback, then either loads the next queued step once the cloud closes or, when the queue
 * is empty, animates everything out and destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alpha;
using TouchScript.Gestures;
using UnityEngine;
using Action = System.Action;

public class TutorialControl : KGUI, IBackCatcher
{
    const int LAYER = 9;
    const int BOTTOM_OFFSET = 250;
    /// <summary>
    /// Cleared in Destroy, so the next Instance access builds a fresh object.
    /// </summary>
    static TutorialControl _instance;

    KSprite _man;
    KSprite _arrow;
    public TalkCloud Cloud;
    /// <summary>
    /// Callback of the current step; it is nulled after running so it fires at most once.
    /// </summary>
    Action _callBack;
    /// <summary>
    /// Set once Destroy starts, so taps during the closing animation do not call Skip again.
    /// </summary>
    bool _destroying;
    /// <summary>
    /// Kept so Skip can stop the pending timer; otherwise the timer would later advance a second
    /// time.
    /// </summary>
    IEnumerator _destroyCoroutine;
    public Queue<Data> Steps = new Queue<Data>();

    public static TutorialControl Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("Tutor").AddComponent<TutorialControl>();
            }
            return _instance;
        }
    }

    public override int Layer
    {
        get { return gameObject.layer; }
        // Needs _man, _arrow and Cloud to exist, so setting it before Load(Data) throws on the
        // null fields.
        set { gameObject.layer = value; _man.gameObject.layer = value; _arrow.Layer = value; Cloud.Layer = value; }
    }

    public override void Load()
    {
        throw new NotSupportedException("Loading TutorialControl without parameters doesn't supported!");
    }

    public void Load(Data data)
    {
        _callBack = data.CallBack;
        gameObject.layer = LAYER;
        // The man, the full-screen collider, the tap gesture and the back-button registration are
        // created once; later steps reuse them.
        if (_man == null)
        {
            _man = new GameObject("Man").AddComponent<KSprite>();
            _man.Layer = Layer;
            _man.transform.parent = transform;
            _man.SortingOrder = 2;
            _man.transform.position = new Vector3(Help.TargetScreenMax.x, Help.TargetScreenZero.y, -5.0f);
            _man.Load("Atlases/Tutorial/Tutorial", "TutorMan");
            BoxCollider2D touchCollider = _man.gameObject.AddComponent<BoxCollider2D>();
            // The man stands at the bottom-right corner, so a box one screen in size, shifted half
            // a width left and half a height up, covers the screen left of and above him.
            touchCollider.offset = new Vector2(Help.TargetScreenSize.x * -0.5f, Help.TargetScreenSize.y * 0.5f);
            touchCollider.size = Help.TargetScreenSize;

            PressGesture tap = gameObject.AddComponent<PressGesture>();
            tap.StateChanged += (object sender, GestureStateChangeEventArgs e) =>
            {
                if (e.State == Gesture.GestureState.Ended && !_destroying)
                {
                    Skip();
                }
            };

            BackButtonHelper.Instance.Add(this);
        }

        CreateCloud(data.Text);
        // The first step shows the man and then the cloud; later steps only animate the new cloud.
        if (!_isLoaded)
        {
            base.Load();
            AnimateIn();
        }
        else Cloud.AnimateIn();
 
        if (data.Hand != null)
            CreateHand(data.Hand.Value, data.FlipHand);

        if (data.Voice != null)
        {
            SoundManager.Instance.PlayVoice(data.Voice, 0.5f);
            _destroyCoroutine = DestroyAsync(data.Voice.length);
        }
        else _destroyCoroutine = DestroyAsync(10.0f);
        StartCoroutine(_destroyCoroutine);
    }

    public void AddStep(string text, AudioClip voice = null, Action callBack = null, Vector3? handTarget = null, bool flipHand = false)
    {
        Steps.Enqueue(new Data()
        {
            Text = text,
            Voice = voice,
            Hand = handTarget,
            FlipHand = flipHand,
            CallBack = callBack
        });
        // Only the first step loads here; the rest are dequeued by SkipStep.
        if (!_isLoaded)
        {
            Load(Steps.Dequeue());
        }
    }

    public TutorialHand CreateHand(Vector3 position, bool flip = false)
    {
        TutorialHand hand = new GameObject("Hand").AddComponent<TutorialHand>();
        hand.Load(position, flip);
        return hand;
    }

    public void CreateCloud(string text)
    {
        KText cloudContent = new GameObject("Text").AddComponent<KText>();
        cloudContent.transform.parent = transform;
        cloudContent.SortingOrder = SortingOrder;
        cloudContent.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        cloudContent.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        cloudContent.FontSize = 30;
        cloudContent.FontPath = "Fonts/OfficinaSerifC-Bold";
        cloudContent.Color = Color.white;
        cloudContent.Text = text;
        cloudContent.MaxWidth = Help.TargetScreenSize.x * 0.8f;
        cloudContent.Load();

        // Lower-left anchored, 5% of the screen width in from the right edge, and 30 units above
        // the man's position plus his height.
        Cloud = TalkCloud.Create(gameObject, cloudContent, 
            new Vector3(Help.TargetScreenMax.x - Help.TargetScreenSize.x * 0.05f, _man.transform.position.y + _man.Size.y + 30.0f, -5.0f), 
            "Atlases/Tutorial/Tutorial", "Cloud", Palette.Darkness, true, true, false, false, tk2dBaseSprite.Anchor.LowerLeft);
        Cloud.Layer = Layer;

        _arrow = new GameObject("Arrow").AddComponent<KSprite>();
        // Parented to the cloud so it moves and scales with it.
        _arrow.transform.parent = Cloud.transform;
        _arrow.gameObject.layer = Layer;
        _arrow.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        _arrow.SortingOrder = 2;
        _arrow.transform.localPosition = new Vector3(-150.0f, 0, -4.0f);
        _arrow.Color = Palette.Darkness;
        _arrow.Load("Atlases/Tutorial/Tutorial", "Arrow");
    }

    public void AnimateIn()
    {
        // Starts from zero scale so the elastic scale-up grows from nothing; the cloud opens only
        // after the man has finished, and the null check covers a cloud that is already gone.
        _man.transform.localScale = new Vector3(0, 0f, 0f);
        Cloud.transform.localScale = new Vector3(0f, 0f, 0f);

        _man.RunAction(new ActionSequence(
            new ActionEaseElasticOut(new ActionScaleTo(new Vector3(1.0f, 1.0f, 1.0f), 0.5f), 45.0f.ToRadians()),
            new ActionCallFunc((fu) =>
                {
                    if (Cloud != null)
                        Cloud.AnimateIn();
                })));        
    }

    public void Destroy()
    {
        _destroying = true;
        _instance = null;
        BackButtonHelper.Instance.Free(this);
        // The cloud closes first, then the man shrinks after 0.3 s, and only then is the object
        // destroyed.
        Cloud.Destroy(() =>
            {
                _man.RunAction(new ActionSequence(
                    new ActionDelay(0.3f),
                    new ActionEaseElasticIn(new ActionScaleTo(new Vector3(0.0f, 0.0f, 0.0f), 0.5f), -45.0f.ToRadians()),
                    new ActionCallFunc((fu) =>
                        {
                            Destroy(gameObject);
                        })));
            }, 0);
    }

    public void Skip()
    {
        if (_destroyCoroutine != null)
        {
            StopCoroutine(_destroyCoroutine);
            _destroyCoroutine = null;
        }
        SkipStep();
    }

    void SkipStep()
    {
        SoundManager.Instance.StopVoice();
        if (Steps.Count == 0)
        {
            if (_callBack != null)
            {
                _callBack();
                _callBack = null;
            }
            Destroy();
        }
        else
        {
            if (TutorialHand.Instance != null)
                Animations.DestroyHand(TutorialHand.Instance);
            // The callback runs before Load, because Load replaces _callBack with the next step's
            // callback.
            Cloud.Destroy(() =>
                {
                    if (_callBack != null)
                    {
                        _callBack();
                        _callBack = null;
                    }
                    Load(Steps.Dequeue());
                }, 1);
        }
    }

    IEnumerator DestroyAsync(float delay)
    {
        // A 3 s voice advances after 4 s.
        yield return new WaitForSeconds(delay + 1);
        SkipStep();
    }

    /// <summary>
    /// The back button takes the same path as a tap.
    /// </summary>
    public Action OnBackButtonPressed
    {
        get
        {
            return () =>
                {
                    Skip();
                };
        }
    }


    /// <summary>
    /// One queued step; a null Hand shows no hand, and a null Voice uses the 10 s timer.
    /// </summary>
    public class Data
    {
        public string Text;
        public AudioClip Voice;
        public Vector3? Hand;
        public bool FlipHand;
        public Action CallBack;
    }
}
