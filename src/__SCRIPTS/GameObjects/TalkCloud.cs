/*
 * Builds a speech bubble: a nine-sliced sprite sized to wrap a KGUI content control, with the
 * content reparented under the sprite and placed inside its padding. Create stores the layout
 * options in fields before calling Load, which reads them. When a collider is built, a
 * screen-sized touch box closes the cloud on any completed press. AnimateIn and Destroy scale the
 * cloud in and out and disable scene touch until each animation finishes.
 */
using UnityEngine;
using Alpha;
using static Alpha.Player;
using TouchScript.Gestures;

public class TalkCloud : UnityObject
{
    const float THIN_BORDER = 0.22f;
    float BORDER = 0.4f;
    public const int ORDER = 3;

    public tk2dSlicedSprite Sprite;
    public KGUI Content;

    bool _flip;
    bool _destroying;
    bool _thin;
    tk2dBaseSprite.Anchor _anchor;

    public int Layer
    {
        get { return gameObject.layer; }
        set { gameObject.layer = value; Content.Layer = value; }
    }

    /// <summary>
    /// The anchor decides content placement only for UpperLeft and LowerLeft; for other anchors
    /// Load leaves the content's local position unchanged.
    /// </summary>
    public static TalkCloud Create(GameObject parent, KGUI content, Vector3 localPosition, string atlas, string sprite, Color cloudColor,
        bool flip = false, bool center = true, bool buildCollider = true, bool thin = true, tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.UpperLeft)
    {
        TalkCloud talkCloud = new GameObject("Cloud").AddComponent<TalkCloud>();
        talkCloud.transform.parent = parent.transform;
        talkCloud.transform.localPosition = localPosition;
        talkCloud.Content = content;
        talkCloud._flip = flip;
        talkCloud._thin = thin;
        talkCloud._anchor = anchor;
        talkCloud.Load(atlas, sprite, cloudColor, center, buildCollider);
        return talkCloud;
    }

    void Load(string atlas, string sprite, Color cloudColor, bool center, bool buildCollider)
    {
        Sprite = gameObject.AddComponent<tk2dSlicedSprite>();
        Sprite.SetSprite(Resources.Load<tk2dSpriteCollectionData>(atlas), sprite);
        Sprite.anchor = _anchor;
        Sprite.SetBorder(BORDER, THIN_BORDER, BORDER, BORDER);
        Sprite.color = cloudColor;
        Sprite.SortingOrder = ORDER;
        Bounds b = Sprite.GetBounds();

        // All padding comes from the sprite's default bounds width, including the vertical
        // padding; the top uses the thin border fraction when _thin is set.
        float contentOffsetXLeft = b.size.x * BORDER;
        float contentOffsetXRight = b.size.x * BORDER;
        float contentOffsetXMiddle = contentOffsetXLeft + contentOffsetXRight;
        float contentOffsetYTop = b.size.x * (_thin ? THIN_BORDER : BORDER);
        float contentOffsetYBottom = b.size.x * BORDER;
        float contentOffsetYMiddle = contentOffsetYTop + contentOffsetYBottom;

        if (_flip) Sprite.FlipX = true;
        Vector3 contentSize = Content.Size;
        // The sliced sprite grows to the content plus padding on both sides. A bounds width of 10
        // gives 4 on the left and 4 on the right, so content 100 wide makes a cloud 108 wide.
        Sprite.dimensions = new Vector2(contentSize.x + contentOffsetXMiddle, contentSize.y + contentOffsetYMiddle);
        Content.transform.parent = Sprite.transform;
        
        switch (_anchor)
        {
            case tk2dBaseSprite.Anchor.UpperLeft:
                // The content is centred inside the padding from the anchor corner. When flipped,
                // x moves left by the cloud's full width, so with the numbers above x is 54
                // unflipped and -54 flipped. z -1.1 keeps the content in front of the sprite.
                Content.transform.localPosition = new Vector3(contentSize.x * 0.5f + contentOffsetXLeft - (_flip ? contentSize.x + contentOffsetXMiddle : 0), 
                    contentSize.y * -0.5f - contentOffsetYBottom, -1.1f);
                break;
            case tk2dBaseSprite.Anchor.LowerLeft:
                Content.transform.localPosition = new Vector3(contentSize.x * 0.5f + contentOffsetXLeft - (_flip ? contentSize.x + contentOffsetXMiddle : 0),
                    contentSize.y * 0.5f + contentOffsetYTop, -1.1f);
                break;
        }
        
        Content.SortingOrder = ORDER;
        // Content that is not centred is shifted left by half its width.
        if (!center) Content.transform.Translate(contentSize.x * -0.5f, 0.0f, 0.0f);

        if (buildCollider)
        {
            BoxCollider2D touchCollider = gameObject.AddComponent<BoxCollider2D>();
            // The offset is the screen centre minus the cloud's world position, so the
            // screen-sized box lies over the whole screen wherever the cloud sits.
            touchCollider.offset = Help.ScreenCenter - new Vector3(transform.position.x, transform.position.y, transform.position.z);
            touchCollider.size = Help.TargetScreenSize;

            PressGesture tap = gameObject.AddComponent<PressGesture>();
            tap.StateChanged += (object sender, GestureStateChangeEventArgs e) =>
            {
                if (e.State == Gesture.GestureState.Ended)
                {
                    // A press anywhere closes the cloud with no callback; further presses are
                    // ignored by the _destroying guard.
                    Destroy(null);
                }
            };
        }
    }

    public void AnimateIn(System.Action callBack = null)
    {
        SceneController.Instance.TouchEnabled = false;
        // The action runs on Sprite, which lives on this same GameObject, so the whole cloud and
        // its content scale from zero to full size over 0.5 s.
        transform.localScale = new Vector3(0, 0, 1.0f);
        Sprite.RunAction(new ActionSequence(
            new ActionEaseElasticOut(new ActionScaleTo(new Vector3(1.0f, 1.0f, 1.0f), 0.5f), 45.0f.ToRadians()),
            new ActionCallFunc((fu) =>
                {
                    SceneController.Instance.TouchEnabled = true;
                    if (callBack != null) callBack();
                })));
    }

    public void Destroy(System.Action callBack, float callBackDelay = 0)
    {
        // Makes the close one-shot: the first call wins and the callbacks of later calls are
        // dropped.
        if (_destroying) return;
        _destroying = true;
        SceneController.Instance.TouchEnabled = false;
        Sprite.RunAction(new ActionSequence(
            new ActionEaseElasticIn(new ActionScaleTo(new Vector3(0.0f, 0.0f, 1.0f), 0.4f), -45.0f.ToRadians()),
            new ActionDelay(callBackDelay),
            new ActionCallFunc((fu) =>
                {
                    SceneController.Instance.TouchEnabled = true;
                    if (callBack != null) callBack();
                    // The callback runs before the cloud's GameObject is destroyed, after the 0.4
                    // s shrink and callBackDelay.
                    Destroy(gameObject);
                })));
    }

    /// <summary>
    /// Size of the sliced sprite's bounds, which include the padding around the content.
    /// </summary>
    public Vector3 Size { get { return Sprite.GetBounds().size; } }
}
