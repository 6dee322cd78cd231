using Alpha;
using UnityEngine;

// A burst of confetti over the screen (and its dialogs) that clears itself away.
public static class Confetti
{
    private const float LIFETIME = 2.5f;

    public static void Show()
    {
        var confetti = new GameObject("Confetti");
        confetti.layer = Dialog.LAYER;
        confetti.transform.position = Help.ScreenCenter + new Vector3(0, 0, -20);
        confetti.transform.RunAction(new ActionSequence(
            new ActionDelay(LIFETIME),
            new ActionDestroy(confetti)));
    }
}
