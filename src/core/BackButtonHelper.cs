/*
 * A persistent singleton, made on first access, keeps the back-key catchers as a stack. On each
 * frame the Escape key goes down, it drops catchers already destroyed from the top, then runs the
 * action of the top catcher. Add moves a catcher that is already listed to the top.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IBackCatcher
{
    // Null means: ignore the back key for now.
    System.Action OnBackButtonPressed { get; }
}

// Hands the back key to the most recently added catcher.
public class BackButtonHelper : MonoBehaviour
{
    private static BackButtonHelper _instance;
    private readonly List<IBackCatcher> _catchers = new List<IBackCatcher>();

    public static BackButtonHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("BackButtonHelper").AddComponent<BackButtonHelper>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    public void Add(IBackCatcher catcher)
    {
        // Removing first keeps each catcher in the list once and moves a re-added one to the top.
        _catchers.Remove(catcher);
        _catchers.Add(catcher);
    }

    public void Free(IBackCatcher catcher)
    {
        _catchers.Remove(catcher);
    }

    void Update()
    {
        if (!Input.GetKeyDown(KeyCode.Escape))
            return;

        // A catcher destroyed without Free no longer catches.
        while (_catchers.Count > 0 && _catchers[_catchers.Count - 1] is Object dead && dead == null)
            _catchers.RemoveAt(_catchers.Count - 1);

        if (_catchers.Count == 0)
            return;

        // Only the top catcher is asked; when its action is null the key is ignored, and catchers
        // below it get nothing.
        System.Action action = _catchers[_catchers.Count - 1].OnBackButtonPressed;
        if (action != null)
            action();
    }
}
