using Alpha;
using UnityEngine;

// The broker's gift (an easter egg after many taps): it pops up mid-screen, then goes.
public class BrokerPresent : MonoBehaviour
{
    void Start()
    {
        transform.position = Help.ScreenCenter + new Vector3(0, 0, -20);
        var gift = gameObject.AddComponent<KSprite>();
        gift.Load("Atlases/Dialogs/Dialogs", "AdsPresent");
        gift.transform.localScale = Vector3.zero;
        gift.RunAction(new ActionSequence(
            new ActionEaseBackOut(new ActionScaleTo(1f, 0.4f)),
            new ActionDelay(1.5f),
            new ActionEaseExponentialIn(new ActionScaleTo(0f, 0.3f)),
            new ActionDestroy(gameObject)));
        SoundManager.Instance.PlaySfx(Audio.CastleBuildFinishedSfx, true);
    }
}
