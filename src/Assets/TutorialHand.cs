/*
 * Shows a tutorial hand sprite at a given position that pops in with an elastic scale-up, then
 * bobs up and down without end; Awake stores the latest instance in a static field.
 */
using UnityEngine;
using Alpha;

public class TutorialHand : KSprite
{
    public static TutorialHand Instance;

	// Use this for initialization
    void Awake()
    {
        Instance = this;
	}

    public override void Load()
    {
        // Callers must use the overload that takes a position.
        throw new System.NotSupportedException("Loading TutorialControl without parameters doesn't supported!");
    }
    
    public void Load(Vector3 position, bool flip=false)
    {
		SortingOrder=2;
        transform.localPosition = position;

        base.Load("Atlases/Tutorial/Tutorial", "Hand");

        // Starting at zero scale lets the elastic scale-to-1 grow the hand from nothing.
        transform.localScale = new Vector3(0, 0, 0);
        Sprite.FlipY = flip;
        RunAction(new ActionSequence(new ActionEaseElasticOut(new ActionScaleTo(new Vector3(1, 1, 1), 0.5f), 45.ToRad()),
            new ActionCallFunc(f =>
                {
                    // Runs only after the pop-in ends; each cycle moves 20 units (up when flipped,
                    // else down) and back over 0.5 s each, so the net drift is zero.
                    RunAction(new ActionRepeatForever(new ActionSequence(
                        new ActionEaseExponentialOut(new ActionPositionBy(0, flip ? 20 : -20, 0, 0.5f)),
                        new ActionEaseExponentialIn(new ActionPositionBy(0, flip ? -20 : 20, 0, 0.5f)))));
                })));
    }
}
