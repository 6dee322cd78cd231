/*
 * A store tile that grants GameConst.VUNGLE_BONUS money for watching a rewarded video ad. Awake
 * builds the panel, icon, amount text and ad button, and Create runs Load, which marks the tile
 * loaded and lays it out without any product request. A button press, or Accept, calls
 * OnBeforeAccepting and shows the ad through AdHelper. The callback's bool becomes Accepted or
 * Declined, and Accepted adds the bonus to the current session's money before the base handler
 * runs.
 */
using System;
using Alpha;
using UnityEngine;


public class RewardedVideoOffer : GameOffer
{
    //-------------------------------------------------------------------------
	//   Fields
	//-------------------------------------------------------------------------
	
	private KSprite _back;
	private KSpriteButton _button;
	private KSprite _icon;
	
	private KText _txt;
	
	
	//-------------------------------------------------------------------------
    //   Interface Events
    //-------------------------------------------------------------------------

    public event EventHandler AcceptButtonPressed;
    
    
    //-------------------------------------------------------------------------
	//   Methods
	//-------------------------------------------------------------------------	
	
	public static RewardedVideoOffer Create(Vector2 size)
	{
	    var result = new GameObject("RewardedVideoOffer").AddComponent<RewardedVideoOffer>();	    
        // The GameObject is renamed after creation, so its final name is "Rewarded Video".
        result.name = "Rewarded Video";
	    result.Load();
	    return result;
	}
	
	
	//-------------------------------------------------------------------------
	//   Properties
	//-------------------------------------------------------------------------
	
	public override int Layer
	{
	    get { return gameObject.layer; }
	    // The layer is written through RuntimeTools.SetLayer on the whole object, and read back
	    // from this object's own layer.
	    set { RuntimeTools.SetLayer(gameObject, value, true); }
	}
	
	
	protected override void Awake()
    {
        base.Awake();
       
        _back = new GameObject("Back").AddComponent<KSprite>();
        _back.transform.parent = transform;
        _back.transform.localPosition = Vector3.zero;
        _back.Load(OfferAtlas, "StorePanelVideo");
        
        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = transform;
        _icon.Load(OfferAtlas, "VideoBonus");       
        
        _txt = new GameObject("Text").AddComponent<KText>();
        _txt.FontPath = "Fonts/RALXB";
        _txt.FontSize = 50;
        _txt.Color = Color.white;
        _txt.Load();
        _txt.transform.parent = transform;
        
        _button = new GameObject("Back").AddComponent<KSpriteButton>();
        _button.CollectionPath = OfferAtlas;
        _button.NormalSpritePath = "AdIconBig";
        _button.Load();
        _button.transform.parent = transform;
        _button.transform.localPosition = new Vector3(0, 0, -0.1f);
        // An external AcceptButtonPressed subscriber replaces the default behaviour. Only without
        // one does the press show the ad directly.
        _button.OnPressed += delegate(object sender, EventArgs args) 
        {
            if (AcceptButtonPressed != null)
                AcceptButtonPressed(this, null);                
            else
                ShowAd();
        };
    }
    
    
    public override void Load()
    {     
        // There is no store product to fetch, so loading only sets the flag and positions the
        // children.
        _isLoaded = true;
        UpdateView();
    }
    
    
    protected override void UpdateView()
    {
        // The text is a plus sign followed by the bonus formatted with Help.FormatMoney, with the
        // icon to its left at x -180 and the button to its right at x 182.
        _txt.Text = "+" + Help.FormatMoney(GameConst.VUNGLE_BONUS);
        _txt.transform.localPosition = new Vector3(-10, 0, -0.1f);
        _icon.transform.localPosition = new Vector3(-180, 14, -0.1f);
        
        _button.transform.localPosition = new Vector3(182, 0, -0.1f);
    }
    
    
    protected override void LockInterface()
	{         
	    // The button is disabled before the base lock runs, and re-enabled in UnlockInterface
	    // before the base unlock.
	    _button.State = KButton.States.Disabled;	    	    
	    base.LockInterface();
	}
	
	
	protected override void UnlockInterface()
	{
	    _button.State = KButton.States.Normal;
	            
	    base.UnlockInterface();
	}
	
	
	public override void Accept()
    {   
        ShowAd();        
    }          
	
	
	private void ShowAd()
	{        
	    // OnBeforeAccepting runs before the ad starts. The outcome arrives later through the
	    // callback passed to ShowRewardedVideo.
	    OnBeforeAccepting();
        AdHelper.ShowRewardedVideo(delegate(bool result) 
                                  { 
                                      // A true result from the ad maps to Accepted and false to
                                      // Declined, so only true pays out.
                                      OnOfferResult(result?GameOfferResultCode.Accepted:GameOfferResultCode.Declined);
                                  });        
	}     
    
    
    protected override void OnOfferResult(GameOfferResultCode result)
    {
        // Money is added before base.OnOfferResult, so anything the base triggers already sees the
        // new balance.
        if (result == GameOfferResultCode.Accepted)
            GameSession.Current.Money += GameConst.VUNGLE_BONUS;
        
        base.OnOfferResult(result);
    }
    
    //-------------------------------------------------------------------------
	//   Properties
	//-------------------------------------------------------------------------
	
	public override Vector2 Size
	{
	    // The getter always reports the back sprite's size. The setter forwards to the base, so a
	    // set value does not change what the getter returns.
	    get { return _back.Size; }
	    set { base.Size = value; }
	}	
}
