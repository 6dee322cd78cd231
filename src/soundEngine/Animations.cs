/*
 * Static tween helpers that build action sequences from delays, eased scale, position, color and
 * rotation actions and callback steps, then start them on an IActionTarget with RunAction. Many
 * helpers start two or three sequences on the same target with the same delay, so they play in
 * parallel and only one track carries the final callback. Several set a starting state, such as
 * zero alpha or a changed scale, at once rather than after the delay, so the target looks that way
 * while it waits. The compound flips chain an out animation's callback into the matching in
 * animation, with an optional action run in between.
 */
using Alpha;
using UnityEngine;

public static class Animations
{
    public static void CardFlip(IActionTarget target, float delay = 0, System.Action callBack = null, System.Action action=null)
    {

        // Three parallel tracks after the same delay: fade to zero alpha over 0.7s, move to 75
        // above screen center over 0.7s, and a scale track. The fade target keeps the RGB read at
        // call time.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseExponentialIn(new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 0), 0.7f))));
        target.RunAction(new ActionSequence(
            new ActionDelay(delay),
            new ActionEaseExponentialInOut(new ActionPositionTo(Help.ScreenCenter + new Vector3(0, 75, 0), 0.7f))));
        // Scale collapses x to zero in 0.35s, so the action runs while the card is edge-on and any
        // content change is hidden. It then grows to 1.5 in 0.35s before callBack, about 0.7s
        // after the delay.
        target.RunAction(new ActionSequence(new ActionDelay(delay),
            new ActionEaseExponentialIn(new ActionScaleTo(new Vector3(0f, 1.25f, 1.25f), 0.35f, Axes.All)),
            new ActionCallFunc(fu =>
                {
                    if (action!=null)
                        action();
                }),
            new ActionEaseExponentialOut(new ActionScaleTo(new Vector3(1.5f, 1.5f, 1.5f), 0.35f, Axes.All)),
            new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }


    public static void VerticalFlip(IActionTarget target, float delay = 0, System.Action action=null, System.Action callback=null, float scale=1)
    {
        // Plays the flip sound when the collapse starts. At the edge-on point it runs action, then
        // expands with no extra delay to the given scale.
        VerticalFlipOut(target, delay, SoundManager.Instance.GetClip(Audio.FlipSfx), () =>
            {
                if(action!=null) action();
                VerticalFlipIn(target, 0, callback, scale);

            });
    }

    public static void VerticalFlipIn(IActionTarget target, float? delay=null, System.Action callBack = null, float scale = 1)
    {
       
        // X is zeroed at once, so the target stays invisible during the delay. A null delay gives
        // a random 0 to 0.3s stagger, while an explicit 0 means none.
        target.Scale = new Vector3(0,scale, scale);
        target.RunAction(new ActionSequence(new ActionDelay(delay == null ? Random.Range(0, 0.3f) : delay.Value),
            new ActionEaseExponentialOut(new ActionScaleTo(new Vector3(scale, scale, scale), 0.3f, Axes.All)),
            new ActionCallFunc(arg =>
                {
                    if(callBack != null)
                        callBack();
                })));
    }

    public static void VerticalFlipOut(IActionTarget target, float? delay = null, AudioClip sound = null, System.Action callback = null)
    {
        
        // The current y scale is kept, so the target collapses to a vertical line without changing
        // its height. A null delay gives a random 0 to 0.5s stagger, and the sound plays after it.
        float scale = target.Scale.y;
        target.RunAction(new ActionSequence(new ActionDelay(delay == null ? Random.Range(0, 0.5f) : delay.Value),
            new ActionCallFunc(arg =>
                {
                    if (sound != null)
                        SoundManager.Instance.PlaySfx(sound);
                }),
            new ActionEaseExponentialIn(new ActionScaleTo(new Vector3(0, scale, scale), 0.3f, Axes.All)),
            new ActionCallFunc(arg =>
                {
                    if (callback != null)
                        callback();
                })));
    }

    public static void HorizontalFlipIn(IActionTarget target, float delay = 0, System.Action callBack = null, float scale = 1)
    {
        // Horizontal counterpart of VerticalFlipIn: y is zeroed at once and the target grows back
        // to a uniform scale.
        target.Scale = new Vector3(scale, 0, scale);
        target.RunAction(new ActionSequence(new ActionDelay(delay),
            new ActionEaseExponentialOut(new ActionScaleTo(new Vector3(scale, scale, scale), 0.3f, Axes.All)),
            new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void HorizontalFlipOut(IActionTarget target, float delay = 0, System.Action callBack = null)
    {
        // Collapses to a fixed (1, 0, 1), whatever the current scale, so x and z end at 1.
        target.RunAction(new ActionSequence(new ActionDelay(delay),
            new ActionEaseExponentialIn(new ActionScaleTo(new Vector3(1, 0, 1), 0.3f, Axes.All)),
            new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void HorizontalFlip(IActionTarget target, System.Action action=null)
    {
        // Starts with no delay and expands back to scale 1, with no completion callback.
        HorizontalFlipOut(target, 0, () =>
            {
                if (action != null) action();
                HorizontalFlipIn(target);
            });
    }

    public static void HorizontalFlip(IActionTarget target, float delay, System.Action action = null, System.Action callback = null)
    {
        // Same as the overload above, but with a start delay and a callback passed on to the
        // expand step.
        HorizontalFlipOut(target, delay, () =>
        {
            if (action != null) action();
            HorizontalFlipIn(target, 0, callback);
        });
    }

    public static void Stamp(IActionTarget target, System.Action callBack=null)
    {
        // Only the x scale is read, so a non-uniform scale ends uniform. Example: scale 2 starts
        // at 3, invisible, then shrinks to 2 while fading in over 0.7s.
        float scale = target.Scale.x;
        float bigScale = scale * 1.5f;
        target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0);
        target.Scale = new Vector3(bigScale, bigScale, bigScale);
        target.RunAction(new ActionSequence(new ActionEaseExponentialIn(new ActionUnion(new ActionScaleTo(new Vector3(scale, scale, scale), 0.7f),
            new ActionOpacityTo(1, 0.7f))),
            new ActionCallFunc(arg =>
                {
                    if(callBack != null)
                        callBack();
                })));
    }

    public static void Void(IActionTarget target, float delay = 0, System.Action action=null, System.Action callBack=null)
    {
        // Shrinks to zero with a back-in ease while the second track fades alpha. Both last 0.4s,
        // so callBack fires as both finish.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseBackIn(new ActionScaleTo(0, 0.4f, Axes.All))));
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionCallFunc(arg =>
            {
                if (action != null)
                    action();
            }), new ActionEaseExponentialIn(new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 0), 0.4f)),
            new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void ShadeVoid(IActionTarget target, float delay = 0,System.Action action=null)
    {
        // Once voided, the target is reset to scale 1 and transparent white, then tinted toward
        // NeutralRepLight over 0.2s by ApplyColor.
        Void(target, delay, action, () =>
            {
                target.Scale = new Vector3(1, 1, 1);
                target.Color = new Color(1, 1, 1, 0);
                ApplyColor(target, Palette.NeutralRepLight);
            });
    }

    public static void Shield(IActionTarget target, float delay = 0, System.Action callBack = null)
    {
        // Starts at zero scale and pops to 1 with a back-out overshoot.
        target.Scale = new Vector3(0, 0, 0);
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseBackOut(new ActionScaleTo(1, 0.3f, Axes.All)),
            new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));

    }

    public static void BreakShield(IActionTarget target,bool right, float delay = 0, System.Action callBack = null)
    {
        // Fade and tilt start 0.5s after the delay, lining up with the second slide. Right breaks
        // tilt by -20 degrees and left breaks by +20.
        target.RunAction(new ActionSequence(new ActionDelay(delay+0.5f),
            new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 0), 0.4f)));
        target.RunAction(new ActionSequence(new ActionDelay(delay + 0.5f),
            new ActionRotateBy(new Vector3(0, 0, right ? -20 : 20), 0.4f)));
        // A near-instant 4-unit nudge toward the break side, a 0.5s hold, then a 15-unit slide
        // over 0.4s. callBack runs at about delay + 0.91s.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionPositionBy(right ? 4 : -4, 0, 0, 0.01f), new ActionDelay(0.5f), new ActionPositionBy(right ? 15 : -15, 0, 0, 0.4f),
            new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static Action ApplyColor(IActionTarget target, Color color, float delay = 0, System.Action action = null, System.Action callback=null)
    {

        // Returns the sequence so the caller keeps a handle to it. The action runs after the
        // delay, then the color tweens over 0.2s before callback.
        var a=new ActionSequence(new ActionDelay(delay),
            new ActionCallFunc(arg =>
                {
                    if (action != null)
                        action();
                }),
                new ActionColorTo(color,0.2f), new ActionCallFunc(arg =>
                {
                    if(callback != null)
                        callback();
                }));
        target.RunAction(a);
        return a;
    }

    public static void FlyAway(IActionTarget target, float delay = 0, System.Action action = null, System.Action callBack=null)
    {
        // Hidden at once, then shown in 0.01s after the delay and raised 40 units over 1s.
        target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0);
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionCallFunc(arg =>
            {
                if (action != null)
                    action();
            }), new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 1), 0.01f),  new ActionEaseExponentialOut(new ActionPositionBy(0, 40,0, 1f))));
        // The fade starts 1.5s after the delay, so the target rests for about 0.49s after rising.
        // callBack runs at delay + 2s.
        target.RunAction(new ActionSequence(new ActionDelay(delay+1.5f), new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 0), 0.5f),
            new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void BlowRight(IActionTarget target, float delay, float zOffset, System.Action callBack=null)
    {
        // One random 1 to 1.5s duration drives both tracks, so the spin and the flight end
        // together. The integer Range calls give 20 to 59 degrees and -40 to 39 units of vertical
        // drift.
        float time = 1 + Random.Range(0, 0.5f);
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionRotateBy(
            new Vector3(0, 0, Random.Range(20, 60)), time)));
        // The target ends 100 units past the right edge of the target screen, at the given z.
        target.RunAction(new ActionSequence(new ActionDelay(delay),
            new ActionPositionTo(new Vector3(Help.TargetScreenMax.x + 100, target.Position.y + Random.Range(-40, 40), zOffset), time),
            new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void DropDown(IActionTarget target, float delay = 0, System.Action action=null, System.Action callBack = null, AudioClip sfx = null)
    {
        // Transparent and at scale 4 at once. After the delay the sound plays, alpha rises over
        // 0.3s and scale bounces to 1 over 0.6s. callBack follows the bounce.
        target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0);
        target.Scale = new Vector3(4,4,4);
        target.RunAction(new ActionSequence(new ActionDelay(delay),new ActionCallFunc(fu=>
        {
            if(sfx!=null)
                SoundManager.Instance.PlaySfx(sfx, true);
        }),new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 1), 0.3f)));
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionCallFunc(arg=>{if(action!=null)action();}),new ActionEaseBounceOut(new ActionScaleTo(new Vector3(1,1,1), 0.6f, Axes.All)),
            new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void Bubble(IActionTarget target)
    {
        // Ends at exactly scale 1 whatever the scale was before, because the second step is an
        // absolute scale-to.
        target.RunAction(new ActionSequence(new ActionEaseBackIn(new ActionScaleBy(0.3f, 0.2f, Axes.All)), new ActionEaseBounceOut(new ActionScaleTo(1, 0.2f, Axes.All))));
    }

    public static void GoTo(IActionTarget target, Vector3 position,  float delay = 0)
    {
        // Bounces to an absolute position over 0.4s.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseBounceOut(new ActionPositionTo(position, 0.4f))));
    }

    public static void XBounce(IActionTarget target,float x)
    {
        // Squashes to (1 + x, 1 - x/2, 1), e.g. x 0.2 gives (1.2, 0.9, 1), then bounces back to
        // uniform 1.
        target.RunAction(new ActionSequence(new ActionEaseElasticIn(new ActionScaleTo(new Vector3(1+x, 1-x*0.5f,1), 0.3f, Axes.All), -45.ToRad()),
            new ActionEaseBounceOut(new ActionScaleTo(1, 0.3f, Axes.All))));
    }

    public static void DestroyHand(IActionTarget target)
    {
        target.RunAction(new ActionSequence(new ActionEaseElasticIn(new ActionScaleTo(new Vector3(0, 0, 0), 0.5f, Axes.All), -45.ToRad()),
            new ActionCallFunc(fu =>
                {
                    // Only a KSprite target has its GameObject destroyed. Any other target stays
                    // at zero scale.
                    if(target as KSprite != null)
                        Object.Destroy((target as KSprite).gameObject);
                })));

    }

    public static void MMFlyIn(IActionTarget target, float width, float delay = 0)
    {
        // Remembers the final position, then moves the target left by half of the screen width
        // plus width, and 60 down. Example: screen 1024 and width 200 shift it 612 left. It then
        // springs back over 0.5s.
        Vector3 res=target.Position;
        target.Position += new Vector3((Help.TargetScreenSize.x + width) * -0.5f, -60, 0);
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseElasticOut(new ActionPositionTo(res, 0.5f), 45.ToRad())));
    }

    public static void MMBubble(IActionTarget target,float delay)
    {
        // Starts at zero scale and grows to 1 over 0.5s after the delay.
        target.Scale = new Vector3(0,0,0);
        target.RunAction(new ActionSequence(new ActionDelay(delay),new ActionEaseBackOut(new ActionScaleTo(1, 0.5f, Axes.All))));
    }

    public static void FadeOut(IActionTarget target, float delay, float scaleFactor=2, System.Action callBack = null, float callBackDelay=0)
    {
        // Scaling to scaleFactor and fading to zero both take 0.7s. The extra callBackDelay only
        // postpones callBack.
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseBackOut(new ActionScaleTo(scaleFactor, 0.7f, Axes.All))));
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseBackOut(new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 0), 0.7f)),
            new ActionDelay(callBackDelay),
            new ActionCallFunc(fu =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void FadeIn(IActionTarget target, float delay, float scaleFactor=2,System.Action callBack=null, float callBackDelay = 0)
    {
        // Mirror of FadeOut: starts transparent at scaleFactor and settles at scale 1 and full
        // alpha over 0.7s.
        target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0);
        target.Scale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseBackOut(new ActionScaleTo( 1, 0.7f, Axes.All))));
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseBackOut(new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 1), 0.7f)),
            new ActionDelay(callBackDelay),
            new ActionCallFunc(fu =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void Shake(IActionTarget target)
    {
        // Rotates +5, -10, +5 degrees in z over 0.4s, netting zero so the target returns to its
        // starting angle.
        target.RunAction(new ActionSequence(new ActionEaseExponentialOut(new ActionRotateBy(new Vector3(0, 0, 5),  0.1f)),
            new ActionEaseExponentialInOut(new ActionRotateBy(new Vector3(0, 0, -10), 0.2f)), 
            new ActionEaseExponentialIn(new ActionRotateBy(new Vector3(0, 0, 5),  0.1f))));
    }

    public static void Bomb(IActionTarget target,float transparent, float delay)
    {
        // Subtracting (-400, -400) starts the target 400 up and 400 right of where it will land.
        // It then slides back over 0.5s while alpha rises from zero to the given transparent
        // value.
        Vector3 bias=new Vector3(-400,-400,0);
        target.Position-=bias;
        target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0);
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseExponentialOut(new ActionPositionBy(bias, 0.5f))));
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseExponentialOut(new ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, transparent), 0.5f))));
    }

    public static void MagneticBlowUp(IActionTarget target, Vector3 collapsePoint, System.Action callBack=null)
    {
        // Moves 30% of the way toward collapsePoint over 2s, then a random move around that point.
        // callBack follows the second move, while the rotation track plays alongside.
        target.RunAction(new ActionSequence(new ActionEaseExponentialOut(new ActionPositionTo(Vector3.Lerp(target.Position, collapsePoint, 0.3f), 2)), new ActionEaseExponentialOut(new ActionPositionRandom(collapsePoint, 300, 100, 1)),
            new ActionCallFunc(fu =>
                {
                    if (callBack != null)
                        callBack();
                })));
        target.RunAction(new ActionSequence(new ActionEaseExponentialOut(new ActionRotateBy(new Vector3(0, 0, Help.Random.Next(-45, 45)), 2)), new ActionEaseExponentialOut(new ActionRotateBy(new Vector3(0, 0, Help.Random.Next(-90, 90)), 1))));
    }

    public static void FadeOnCam(IActionTarget target,  System.Action callBack=null)
    {
        // Doubles scale while tweening to WhiteTransparent, both over 0.5s.
        target.RunAction(new ActionSequence(new ActionUnion(new ActionScaleTo(2, 0.5f, Axes.All), new ActionColorTo(Palette.WhiteTransparent, 0.5f)),
            new ActionCallFunc(fu =>
                {
                    if (callBack != null)
                        callBack();
                })));
    }

    public static void FlyToBar(IActionTarget target,  Vector3 position, float delay,System.Action action=null, System.Action callBack = null)
    {
        // Aims 25 units above the given point. Vector3 is a struct, so the caller's value is
        // unchanged.
        position.y += 25;
        // Hidden at delay + 0.57s, finishing 0.03s later as the 0.6s move ends, so the target
        // vanishes on arrival.
        target.RunAction(new ActionSequence(new ActionDelay(delay+0.57f),new ActionColorTo(Palette.WhiteTransparent, 0.03f)));
        target.RunAction(new ActionSequence(new ActionDelay(delay), new ActionCallFunc(fu =>
            {
                if(action != null)
                    action();
            }) ,new ActionEaseExponentialIn(new ActionEaseSinIn(new ActionPositionDropTo(position, 0.6f, 0.95f))),
            new ActionCallFunc(arg =>
                {
                    if (callBack != null)
                        callBack();
                })));

    }
}
