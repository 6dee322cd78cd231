/*
 * Hosts the main menu pages. On start it builds the background and a version label, shows the
 * general page and starts the menu music if none is playing. It also shows the quest button,
 * registers for the back button and marks the current session as being in the main menu.
 * SwitchToPage swaps pages with a half-second slide that pushes the old page out, brings the new
 * one to the centre and then destroys the old one. _inSwitchAction keeps back presses from
 * reaching a page during the slide.
 */
using System;
using UnityEngine;
using Alpha;
using Action = System.Action;

public class MainMenuController : KGUI, IBackCatcher
{
    KSlicedSprite _back;
    KText _txtVersion;
    MMPage _currentPageObject; 
    MainMenuPages _currentPageId;
    
    /// <summary>
    /// True from the start of a slide until the new page reports its enter transition complete.
    /// </summary>
    bool _inSwitchAction;

    protected void Awake()
    {
        // create background
        _back = new GameObject("back").AddComponent<KSlicedSprite>();
        _back.transform.parent = transform;
        _back.transform.localPosition = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, 2);
        _back.Load("Atlases/MainMenu/MainMenu", "Back");
        _back.Size = Help.TargetScreenSize;
        // Left and right borders as fractions of the screen width, e.g. a 1136-wide screen gives
        // about 0.316 and 0.684.
        float headerSize = (359f / Help.ScreenSize.x);
        _back.SetBorder(headerSize, 0.5f, 1 - headerSize, 0.5f);

        // Version
        _txtVersion = new GameObject("version").AddComponent<KText>();
        _txtVersion.transform.parent = transform;
        _txtVersion.FontPath = "Fonts/OfficinaSerifC-Bold";
        _txtVersion.FontSize = 22;
        _txtVersion.Text = "v1.0";
        _txtVersion.Color = Palette.WhiteTransparent;
        _txtVersion.Load();
        Vector3 verPos = Help.ScreenSize;
        // Bottom-left corner, 10 units in from both edges of the target area, at z -4 in front of
        // the pages.
        verPos.x = _txtVersion.Size.x * 0.5f + 10 + Help.TargetScreenZero.x;
        verPos.y = _txtVersion.Size.y * 0.5f + 10;
        verPos.z = -4;
        _txtVersion.transform.localPosition = verPos;
        // create main menu page
        SwitchToPage(MainMenuPages.General);

        if (!SoundManager.Instance.IsMusicPlaying)
        {
            SoundManager.Instance.PlayMusic("Audio/BGM/MyMajesty_Main_v5");
        }

        // Quest Button
        QuestControl.Instance.ShowButton(true);
        
        BackButtonHelper.Instance.Add(this);
        // GameSession.Current must already be set when the menu starts.
        GameSession.Current.State = GameSession.States.MainMenu;
    }

    protected override void OnDestroy()
    {
        // Pairs with the Add in Awake so the helper stops calling this controller.
        BackButtonHelper.Instance.Free(this);
        base.OnDestroy();
    }

    public void SwitchToPage(MainMenuPages page)
    {
        // init new page
        MMPage newPage = null;
        Vector3 newPagePos = Vector3.zero;
        switch (page)
        {
            case MainMenuPages.General:
                newPage = new GameObject("MenuPage").AddComponent<MMGeneralPage>();
                newPagePos = new Vector3(0, 0, -1);
                // The general page starts on the side where the leaving page pushed it, so
                // returning reverses the way out. For example, Options came in from +x and pushed
                // General to -x, so General comes back from -x.
                switch (_currentPageId)
                {
                    case MainMenuPages.Options:
                        newPagePos.x = -Help.TargetScreenSize.x;
                        break;
                    case MainMenuPages.Achievements:
                        newPagePos.x = Help.TargetScreenSize.x;
                        break;
                    case MainMenuPages.Statistic:
                        newPagePos.y = -Help.TargetScreenSize.y;
                        break;
                }
                _txtVersion.StopAllActions();
                // The version label fades out here and for the Achievements and Statistic pages,
                // and fades in only for Options.
                _txtVersion.RunAction(new ActionEaseExponentialIn(new ActionOpacityTo(0, 0.5f)));

                break;
            case MainMenuPages.Achievements:
                newPage = new GameObject("MenuPage").AddComponent<MMAchievementsPage>();
                newPagePos = new Vector3(-Help.TargetScreenSize.x, 0, -2);
                _txtVersion.StopAllActions();
                _txtVersion.RunAction(new ActionEaseExponentialOut(new ActionOpacityTo(0, 0.5f)));
                break;
            case MainMenuPages.Statistic:
                newPage = new GameObject("MenuPage").AddComponent<MMStatisticPage>();
                newPagePos = new Vector3(0, Help.TargetScreenSize.y, -2);
                _txtVersion.StopAllActions();
                _txtVersion.RunAction(new ActionEaseExponentialOut(new ActionOpacityTo(0, 0.5f)));
                break;
            case MainMenuPages.Options:
                newPage = new GameObject("MenuPage").AddComponent<MMOptionsPage>();
                newPagePos = new Vector3(Help.TargetScreenSize.x, 0, -2);
                _txtVersion.StopAllActions();
                _txtVersion.RunAction(new ActionEaseExponentialOut(new ActionOpacityTo(1, 0.5f)));
                break;
        }
        // page must be one of the four handled values, since newPage is used here without a null
        // check.
        newPage.Load(this);
        // if it's first page - we just show it
        if (_currentPageObject == null)
        {
            // The first page is placed at the centre at once, with no slide.
            _currentPageObject = newPage;
            _currentPageObject.transform.parent = transform;
            _currentPageObject.transform.localPosition = new Vector3(0, 0, newPagePos.z);
            _currentPageObject.OnEnterTransitionComplete(true);
            return;
        }
        // otherwise - move the old page to the position of new one 
        // and move the new one into the center (0,0)
        SceneController.Instance.TouchEnabled = false;
        // The old page moves by the opposite of the new page's offset, so both travel together;
        // after that, its GameObject is destroyed.
        _currentPageObject.RunAction(new ActionSequence(
            new ActionEaseExponentialInOut(new ActionPositionBy(-newPagePos.x, -newPagePos.y, 0, 0.5f)),
            new ActionDestroy(_currentPageObject.gameObject)));
        _inSwitchAction = true;
        _currentPageId = page;
        _currentPageObject = newPage;
        _currentPageObject.transform.parent = transform;
        _currentPageObject.transform.localPosition = newPagePos;
        _currentPageObject.RunAction(new ActionSequence(
            new ActionEaseExponentialInOut(new ActionPositionTo(0, 0, newPagePos.z, 0.5f)),
            new ActionCallFunc((target) =>
            {
                // Runs when the new page reaches the centre and clears the flag that blocks back
                // presses.
                _currentPageObject.OnEnterTransitionComplete(false);
                _inSwitchAction = false;
            })));
    }

    #region IBackCatcher implementation

    public Action OnBackButtonPressed
    {
        get
        {
            // A new delegate each time it is read. It ignores presses during a slide or before any
            // page exists, and otherwise hands the press to the current page with this controller.
            return () =>
            {
                if (_inSwitchAction || _currentPageObject == null)
                    return;
                _currentPageObject.OnBackButtonPressed(this);
            };
        }
    }
    #endregion
}
