/*
 * Slides the old and new scenes sideways by one target screen width over half a second with
 * exponential easing, then runs the base translation step.
 */
using Alpha;
using UnityEngine;

public class LinearSceneTranslator : SceneTranslator {
    public enum Type {
        Left,
        Right
    }

    private Type _type;


    public LinearSceneTranslator(Type type) {
        _type = type;
    }

    public override void AnimateTranslation() {
        // Left gives a negative offset, so both scenes move left and the new scene starts one
        // width to the right.
        var cof = _type == Type.Left ? -Help.TargetScreenSize.x : Help.TargetScreenSize.x;
        NewScene.transform.Translate(-cof, 0, 0);
        OldScene.transform.RunAction(
            new ActionEaseExponentialInOut(
                new ActionPositionBy(new Vector3(cof, 0), .5f)
            )
        );
        // The base step sits at the end of the sequence, so it runs only after the new scene
        // arrives.
        NewScene.transform.RunAction(
            new ActionSequence(
                new ActionEaseExponentialInOut(
                    new ActionPositionBy(new Vector3(cof, 0), .5f)),
                new ActionCallFunc(func => base.AnimateTranslation())
            )
        );
    }
}
