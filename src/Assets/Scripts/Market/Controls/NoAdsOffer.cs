/*
 * Builds a store tile that sells ad removal and reacts to its purchase outcome. Create adds the
 * component, which runs Awake at once, so the red button, icon, logo and two text lines exist
 * before KeyName is set and Load receives the product and size. A button press goes to
 * AcceptButtonPressed when anything is subscribed; otherwise the tile calls Purchase itself. When
 * the offer result comes back as Accepted, free-version ads are disabled before the base class
 * handles the result.
 */
using System;
using UnityEngine;
using ralnoBex.InAppPurchases;
using Alpha;

public class NoAdsOffer : InAppOffer 
{
	//-------------------------------------------------------------------------
	//   Fields
	//-------------------------------------------------------------------------	
	
	private KSpriteButton _button;
	private KSprite _icon,
	                _logo;
	
	private KText _label1,
					_label2;
	
	//-------------------------------------------------------------------------
    //   Interface Events
    //-------------------------------------------------------------------------

    public event EventHandler AcceptButtonPressed;
    
	//-------------------------------------------------------------------------
	//   Methods
	//-------------------------------------------------------------------------
	
	public static NoAdsOffer Create(uxIapProduct product, Vector2 size, InAppOfferFlags flags = InAppOfferFlags.None)
	{
	    // AddComponent runs Awake immediately, so the child visuals are built before Load is
	    // called below.
	    var result = new GameObject("NoAdsOffer").AddComponent<NoAdsOffer>();
        result.KeyName = "No Ads";
        result.Load(product, null, size, flags);  
	    return result;
	}
	
	
	protected override void Awake()
    {
        base.Awake();
        
        _button = new GameObject("Back").AddComponent<KSpriteButton>();
        _button.transform.parent = transform;        
        _button.transform.localPosition = new Vector3(0, 0, 0);
        _button.CollectionPath = "Atlases/Dialogs/Dialogs";
        _button.NormalSpritePath = "StorePanelRed";
        _button.Load();
        // With any subscriber attached, the press is handed to it with null event args and no
        // purchase starts here; only with no subscribers does the tile call Purchase itself.
        _button.OnPressed += delegate(object sender, EventArgs args) 
                             {
                                 if (AcceptButtonPressed != null)
                                    AcceptButtonPressed(this, null);
                                 else
                                    Purchase();
                             };
        
        _icon = new GameObject("Icon").AddComponent<KSprite>();
        // The icon, logo and labels are parented to the button rather than to the offer, so they
        // move with the button; their negative z offsets set them apart from the button's plane at
        // z 0.
        _icon.transform.parent = _button.transform;
        _icon.Load("Atlases/Dialogs/Dialogs", "AdsPresent");    
        _icon.transform.localPosition = new Vector3(-163f, 0, -0.1f);
        
    
        _logo = new GameObject("Logo").AddComponent<KSprite>();
        _logo.transform.parent = _button.transform;
        _logo.Load("Atlases/Dialogs/Dialogs", "LogoMini");    
        _logo.transform.localPosition = new Vector3(-6f, -11, -0.1f);
        
        
    
        _label1 = new GameObject("Label1").AddComponent<KText>();
        _label1.transform.parent = _button.transform;
        _label1.FontPath = "Fonts/RALXB";
        _label1.FontSize = 26;
        _label1.Color = Palette.PromoTeal;
        _label1.Text = LangLibrary.GetText("Full.Money");
        _label1.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        // This label sits at y +20 and the second at y -20, both left-aligned from x 65, giving
        // two stacked lines right of the icon at x -163.
        _label1.transform.localPosition = new Vector3(65f, +20f, -2f);
        _label1.Load();
        
        
        _label2 = new GameObject("Label2").AddComponent<KText>();
        _label2.transform.parent = _button.transform;
        _label2.FontPath = "Fonts/RALXB";
        _label2.FontSize = 26;
        _label2.Color = Color.white;
        _label2.Text = LangLibrary.GetText("Full.NoAds");
        _label2.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _label2.transform.localPosition = new Vector3(65f, -20f, -2f);
        _label2.Load();
    }
    
    
    protected override void OnOfferResult(GameOfferResultCode result)
    {
        // Only an Accepted result turns off the free-version ads; every result, accepted or not,
        // still reaches the base handler.
        if (result == GameOfferResultCode.Accepted)
            AdHelper.DisableFreeVersionAds();
            
        base.OnOfferResult(result);               
    }
    
    
}
