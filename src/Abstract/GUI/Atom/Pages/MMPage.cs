using UnityEngine;

using Alpha;
using Facebook.Unity;
using ralnoBex;

/// <summary>
/// Abstract base for main-menu pages, built on KGUI. It stores the MainMenuController passed to
/// Load, sets layout levels from the screen height and provides helpers for the header and back
/// button. Update polls the login state every frame through UpdateFbStatus, which calls the
/// OnFbLoggedIn/OnFbLoggedOut hooks only when the state differs from the last one seen. That last
/// state is static, so every page shares it. OnFbButtonPressed toggles the login: when logged in it
/// asks for confirmation before logging out, otherwise it logs in and then fetches user data and
/// scores.
/// </summary>
public abstract class MMPage : KGUI
{
	protected MainMenuController _mm;

	/// <summary>
	/// Because this flag is shared, a page built after a login change would see no difference, so
	/// pages call UpdateFbStatus with force in Awake.
	/// </summary>
	static private bool _fbIsLoggedIn = false;

	/// <summary>
	/// Layout bands: the top level is 100 below the screen height and the header level 200 below
	/// it.
	/// </summary>
	protected float _guiTopLevel = Help.ScreenSize.y - 100;
	protected float _guiHeaderLevel = Help.ScreenSize.y - 200;

    public KText Header;
    public KSlicedButton BackButton;

	protected MMPage()
	{}

	/// <summary>
	/// _mm stays null until this is called, and the page handlers use it to switch pages.
	/// </summary>
	public virtual void Load(MainMenuController mm)
	{
		_mm = mm;
	}

    protected KText CreateHeader(string text)
    {
        Header = new GameObject("Header").AddComponent<KText>();
        Header.transform.parent = transform;
        Header.transform.localPosition = new Vector3(Help.ScreenCenter.x, _guiHeaderLevel, -4);
        Header.FontPath = "Fonts/OfficinaSerifC-Bold";
        Header.FontSize = 65;
        Header.Color = Color.white;
        Header.Text = text;
        Header.Load();

        return Header;
    }

    protected KSlicedButton CreateBackButton()
    {
        BackButton = new GameObject("BackButton").AddComponent<KSlicedButton>();
        BackButton.transform.parent = transform;
        BackButton.transform.localPosition = new Vector3(Help.ScreenCenter.x, 70, 0);
        BackButton.NormalSpritePath = "BlueButton";
        BackButton.CollectionPath = "Atlases/MainMenu/MainMenu";
        BackButton.FontPath = "Fonts/OfficinaSerifC-Bold";
        BackButton.FontSize = 29;
        BackButton.Text = LangLibrary.GetText("Message.Back");
        BackButton.Size = KSimpleButton.DEFAULT_SIZE;
        BackButton.TextColor = Palette.AlmostBlack;
        BackButton.TextOffsetY = 2;
        BackButton.Load();
        BackButton.SetBorder(0.10185185f, 0.07264151f, 0.08950617f, 0.18584907f);

        return BackButton;
    }

    /// <summary>
    /// Re-reads the back label after a language change.
    /// </summary>
    protected void UpdateBackButtonView()
    {
        BackButton.Text = LangLibrary.GetText("Message.Back");
    }

	protected internal virtual void OnEnterTransitionComplete(bool effect)
	{
		// Overrides call this base method so that touch input is turned back on after the
		// transition.
		Alpha.SceneController.Instance.TouchEnabled = true;
	}

	protected internal virtual void OnBackButtonPressed(MainMenuController mm)
	{
        mm.SwitchToPage(MainMenuPages.General);
	}

	/// <summary>
	/// Subclasses overriding Update must call the base to keep the login polling.
	/// </summary>
	protected virtual void Update()
	{
		UpdateFbStatus(true);
    }

	protected void OnFbButtonPressed(object sender, System.EventArgs eventArgs)
	{
		if (FB.IsLoggedIn)
		{
			Alpha.SceneController.Instance.DialogsPool.ShowDialog(
				Dialogs.FbLogout(
		            	(DialogResult res) =>
		            	{
		            		// The logout runs only on a Negative result from the logout dialog.
		            		if (res == DialogResult.Negative)
		            		{
								FacebookHelper.Logout();
		            		}
		            	}));
		}
		else
		{
			FacebookHelper.Login((ILoginResult res) =>
	        {
	            if (FB.IsLoggedIn)
	            {
					// Scores are requested only after the user data request completes, by chaining
					// them in its callback.
					FacebookHelper.RequestUserData(() => {FacebookHelper.RequestScores();});
					
					if (Player.RealPlayer.FBFirstLogin)
					{
						Player.RealPlayer.FBFirstLogin = false;
					}
	            }
	        });
		}
	}

	protected void UpdateFbStatus(bool animate, bool force = false)
	{
		// force re-applies the hook even when the state is unchanged. The static cache is updated
		// first so that the next poll sees no change.
		if (force || (FB.IsLoggedIn != _fbIsLoggedIn))
		{
			_fbIsLoggedIn = FB.IsLoggedIn;

			if (_fbIsLoggedIn)
			{
				OnFbLoggedIn(animate);
			}
			else
			{
				OnFbLoggedOut(animate);
			}
		}
	}
	
	protected virtual void OnFbLoggedIn(bool animate) 
	{
		
	}
	
	protected virtual void OnFbLoggedOut(bool animate)
	{
		
	}
}
