/*
 * Switches from the current scene to a named one. SwitchScene marks a transition and starts a
 * coroutine that loads the scene additively and finds its root object. When an old scene existed,
 * the coroutine then has the translator animate and waits until it reports completion.
 * CurrentScene and TransitionInProgress are the state that callers read.
 */
using System.Collections;
using UnityEngine;

public class SceneTranslatorManager : MonoBehaviour
{
    public static SceneTranslatorManager Instance { get; private set; }

    public bool TransitionInProgress { get; private set; }

    // The root object of the current scene, named after it.
    public GameObject CurrentScene { get; private set; }

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void SwitchScene(string sceneName, SceneTranslator translator)
    {
        // The flag is set before the coroutine starts, so it reads true at once, even before
        // loading begins.
        TransitionInProgress = true;
        StartCoroutine(Switch(sceneName, translator));
    }

    private IEnumerator Switch(string sceneName, SceneTranslator translator)
    {
        translator.OldScene = CurrentScene;
        translator.SceneLoading = Application.LoadLevelAdditiveAsync(sceneName);
        yield return translator.SceneLoading;

        // NewScene and CurrentScene become null if no new root named sceneName is found.
        translator.NewScene = CurrentScene = FindRoot(sceneName, translator.OldScene);
        // On the first switch there is no old scene, so no animation runs and the transition ends
        // as soon as loading does.
        if (translator.OldScene != null)
        {
            translator.AnimateTranslation();
            while (!translator.OperationComplete)
                yield return null;
        }
        TransitionInProgress = false;
    }

    // The new scene's root; when a scene follows itself, the old root is still there.
    private static GameObject FindRoot(string sceneName, GameObject oldScene)
    {
        // Only parentless objects named exactly sceneName count. The old root is skipped, so a
        // scene that reloads itself yields its new copy.
        foreach (Transform candidate in FindObjectsOfType<Transform>())
            if (candidate.parent == null && candidate.name == sceneName && candidate.gameObject != oldScene)
                return candidate.gameObject;
        return null;
    }
}
