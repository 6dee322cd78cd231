/*
 * Holds the state of a scene switch; by default, AnimateTranslation destroys the old scene, drops
 * the loading operation and marks it complete.
 */
using UnityEngine;

public class SceneTranslator {
    public AsyncOperation SceneLoading;
    public GameObject     OldScene;
    public GameObject     NewScene;
    public bool           OperationComplete;


    public virtual void AnimateTranslation() {
        Object.Destroy(OldScene);
        SceneLoading     = null;
        OperationComplete = true;
    }
}
