/*
 * A store tile that sells a number of StarCoins through an in-app product, optionally showing a
 * bonus line, a timer and a corner bubble. Create attaches the component, which runs Awake at once
 * and builds the child sprites, labels and buy button. Create then sets quantity, bonus and icon,
 * and calls Load, which picks the panel style and bubble from the flags and lays out the children
 * in UpdateView. Pressing the button raises AcceptButtonPressed if anyone subscribed; otherwise it
 * buys the product or first requests its data. An Accepted result adds Quantity to the player's
 * StarCoins, and LockInterface and UnlockInterface swap the button label for a waiting indicator
 * while a request is pending.
 */
using System;
using Alpha;
using UnityEngine;
using ralnoBex.InAppPurchases;
using Action = System.Action;

public class InAppTokensOffer : InAppOffer 
{
	//-------------------------------------------------------------------------
	//   Fields
	//-------------------------------------------------------------------------
	
	protected int _quantity,
	              _includedBonus;
	              
	protected KSprite _back,
	                  _icon,
	                  _mark;

	protected OldPriceLabel        _oldPriceLabel;
	protected KText                _quantityText,
	                               _bonusText,
	                               _timerText;
	protected KSpriteButton        _button;
	protected UIWaitingIndicator   _indicator;
	
	/// <summary>
	/// These are the sprites returned by MoneyPuff.Show for the last reward animation, kept so
	/// OnDestroy can reset their layer.
	/// </summary>
	private KSprite[] _coinsPuff;
    
    
    //-------------------------------------------------------------------------
    //   Interface Events
    //-------------------------------------------------------------------------

    public event EventHandler AcceptButtonPressed;


    //-------------------------------------------------------------------------
	//   Methods
	//-------------------------------------------------------------------------

    public static InAppTokensOffer Create(string keyName, uxIapProduct product, uxIapProduct additionalProduct, Vector2 size, string iconName, int quantity, int bonus, InAppOfferFlags flags = InAppOfferFlags.Autoload)
    {
        // AddComponent runs Awake immediately, so _quantityText, _bonusText and _icon already
        // exist when the property setters below write to them.
        var result = new GameObject("TokensOffer").AddComponent<InAppTokensOffer>();
        result.KeyName = keyName;
        result.Quantity = quantity;
        result.IncludedBonus = bonus;
        // The icon sprite is loaded before Load, because the Save50 branch in Load appends "Sale"
        // to the SpriteName set here.
        result.Icon.Load(OfferAtlas, iconName);            
        result.Load(product, additionalProduct, size, flags);    
        return result;
    }
    
        
    protected override void Awake()
    {
        base.Awake();
        
        _back = new GameObject("Back").AddComponent<KSprite>();
        _back.transform.parent = transform;
        _back.transform.localPosition = Vector3.zero;
        
        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = transform;
        
        _quantityText = new GameObject("Quantity").AddComponent<KText>();
        _quantityText.FontPath = "Fonts/RALXB";
        _quantityText.FontSize = 56;
        _quantityText.Color = Palette.Darkness;
        _quantityText.Text = string.Empty;
        _quantityText.Load();
        _quantityText.transform.parent = transform;
        
        
        _bonusText = new GameObject("Bonus").AddComponent<KText>();
        _bonusText.FontPath = "Fonts/RALXB";
        _bonusText.FontSize = 20;
        _bonusText.Color = Palette.Blue;
        _bonusText.Text = string.Empty;
        _bonusText.Load();
        _bonusText.transform.parent = transform;
        
        
        _timerText = new GameObject("Timer").AddComponent<KText>();
        _timerText.FontPath = "Fonts/OfficinaSerifC-Bold";
        _timerText.FontSize = 18;
        _timerText.Color = Color.white;
        _timerText.Text = string.Empty;
        _timerText.Load();
        _timerText.transform.parent = transform;
        
        
        _button = new GameObject("Buy").AddComponent<KSpriteButton>();
        _button.CollectionPath = "Atlases/Dialogs/Dialogs";
        _button.NormalSpritePath = "StoreButton";
        _button.FontPath = "Fonts/RALXB";
        _button.FontSize = 34;
        _button.NormalColor = Color.white;
        _button.DisabledColor = Color.white;
        _button.TextColor = Color.black;
        _button.Text = string.Empty;
        _button.Load();
        _button.transform.parent = transform;
        // Subscribers to AcceptButtonPressed take over the press completely. Without one, the
        // button purchases if product info is already known, or otherwise requests product data
        // first.
        _button.OnPressed += delegate(object sender, EventArgs args) 
        {
            if (AcceptButtonPressed != null)
                AcceptButtonPressed(this, null);                
            else 
            if (HasProductInfo)
                Purchase();
            else 
                RequestProductsData();
        }; 
    }
    
    
    public override void Load(uxIapProduct product, uxIapProduct additionalProduct, Vector2 size, InAppOfferFlags flags)
	{
	    base.Load(product, additionalProduct, size, flags);
	    
        string backStyle = "StorePanel";
        
        // The flags are tested in the order Save50, Popular, BestValue, and only the first match
        // applies. Popular|BestValue therefore gets the red "Popular" bubble.
        if ((flags & InAppOfferFlags.Save50) != 0)
        {            
            // The Save50 bubble gets no text of its own; _oldPriceLabel is placed on it instead,
            // at the spot where LoadMark would put a label.
            LoadMark(null, true);
            
            _oldPriceLabel = new GameObject("OldPrice").AddComponent<OldPriceLabel>();
            _oldPriceLabel.FontPath = "Fonts/RALXB";
            _oldPriceLabel.FontSize = 26;
            _oldPriceLabel.Color = Color.black;
            _oldPriceLabel.Text = string.Empty; 
            _oldPriceLabel.Load();            
            _oldPriceLabel.transform.parent = _mark.transform;
            _oldPriceLabel.transform.localPosition = new Vector3(0, 10f, -4f);
            
            
            backStyle = "StorePanelRed";
            
            _quantityText.Color = Color.white;
            
            _icon.SpriteName += "Sale";
            _icon.ReloadSprite();
            
            // A y scale of 0 collapses the bubble. OnProductsDataResponse later runs a horizontal
            // flip animation on it once the prices are known.
            _mark.transform.localScale = new Vector3(1, 0, 1);
            
        }
        else
        if ((flags & InAppOfferFlags.Popular) != 0)
        {
            LoadMark(LangLibrary.GetText("Market.Popular"), true);

        } 
        else if ((flags & InAppOfferFlags.BestValue) != 0)
        {            
            LoadMark(LangLibrary.GetText("Market.Best"), false);
        }
        
        
        // The panel is "StorePanelRed" for Save50 tiles and "StorePanel" for all others.
        _back.Load("Atlases/Dialogs/Dialogs", backStyle);
                                
        UpdateView();
	}
	
	
	/// <summary>
	/// Only the first call creates the bubble. Later calls return early even if they pass different
	/// text or a different color.
	/// </summary>
	public void LoadMark(string text, bool isRed)
	{
	    if (_mark != null)
	        return;
	        
	    _mark = new GameObject("rightMark").AddComponent<KSprite>(); 
        _mark.Load(OfferAtlas, isRed ? "RedBubble" : "BlueBubble");
        _mark.transform.parent = transform;
        _mark.transform.localPosition = new Vector3(120, 55, -0.3f);
        _mark.Layer = Dialog.LAYER;
        
        // A null text gives a bare bubble, which is how the Save50 case uses it.
        if (text != null)
        {
            var label = new GameObject("Text").AddComponent<KText>();         
            label.FontPath = "Fonts/RALXB";
            label.FontSize = 22;
            label.Color = Color.white;
            label.Text = text;
            label.Load();
            label.transform.parent = _mark.transform;
            label.transform.localPosition = new Vector3(0, 10f, -4f);
            label.Layer = Dialog.LAYER;
        }
        
	}         
	
	
	public void UnloadMark()
	{
	    if (_mark == null)
	        return;
	        
	    GameObject.Destroy(_mark.gameObject);	        
	}
	
	
	protected override void UpdateView()
	{
	    // x starts at the left edge of _size. For a width of 600, the icon lands at -180 and the
	    // quantity column at -14. Button placement below uses Size instead, which returns the back
	    // sprite's size.
	    float x = -_size.x * 0.5f;
	    x += 120;
        _icon.transform.localPosition = new Vector3(x, 0f, -1f);
        
        
        x += 166;
        
        // With a bonus, the quantity moves up to y 20 and the bonus line shows at -28. Without
        // one, the bonus label is hidden and the quantity sits near the centre at y 3. Setting
        // IncludedBonus alone does not rerun this layout.
        if (_includedBonus > 0)
		{
		    _bonusText.gameObject.SetActive(true);
		    _quantityText.transform.localPosition = new Vector3(x, 20, -2f);
            _bonusText.transform.localPosition = new Vector3(x, -28, -4f);
        } else
        {
            _bonusText.gameObject.SetActive(false);
            _quantityText.transform.localPosition = new Vector3(x, 3, -2f);
        }
        
        x += 100; 
        
        
        _button.Label.transform.localPosition = new Vector3(0f, 3f, -0.1f);
        // The button is right-aligned 20 inside the panel. For Size.x 600 and a 200-wide button, x
        // is 180. With a running offer timer it rises to y 10 and the timer sits under it at y
        // -40. Without a timer the timer label is not placed; it is only translated by -2.5 in z.
        if (OfferTime > 0)
        {
            _button.transform.localPosition = new Vector3((Size.x - _button.Size.x) * 0.5f - 20f, 10f, -0.1f);
            _timerText.transform.localPosition = new Vector3(_button.transform.localPosition.x, -40f, -4f);
        } else
        {
	        _button.transform.localPosition = new Vector3((Size.x - _button.Size.x) * 0.5f - 20f, 0f, -0.1f);
	        _timerText.transform.Translate(0f, 0f, -2.5f);
	    }     
	}
	
	
	/// <summary>
	/// Normal and disabled colors are kept equal. State is then assigned its own value, so the
	/// State setter runs again with the new colors.
	/// </summary>
	public Color ButtonColor
	{
	    get { return _button.NormalColor; }
	    set 
	    { 
	        _button.NormalColor = value;
	        _button.DisabledColor = value;
	        _button.State = _button.State;
	    }
	}
	
	
	public string ButtonSprite
	{
	    get { return _button.NormalSpritePath; }
	    set 
	    { 
	        _button.NormalSpritePath = value;
	        // State is reassigned for the same reason as in ButtonColor, so the new sprite path
	        // takes effect.
	        _button.State = _button.State;
	    }
	}
	
	
	public int Quantity 
	{
	    get { return _quantity; }
	    set 
	    { 
	        _quantity = value;
	        // The label shows the plain integer, so 100 displays as "100".
	        _quantityText.Text = _quantity.ToString();
	    }
	}
	
	
	public int IncludedBonus
	{
	    get { return _includedBonus; }
	    set
	    {
	        _includedBonus = value;
	        // The localized "Market.Free" text is used as a format string, with the bonus as {0}.
	        _bonusText.Text = string.Format(LangLibrary.GetText("Market.Free"), _includedBonus.ToString());
	    }
	}
	
	
	public KSprite Icon
	{
	    get { return _icon; }
	}
	
	
	protected override void LockInterface()
	{
	    // A second lock while the indicator exists does nothing, so only one indicator is ever
	    // attached to the button.
	    if (_indicator != null)
	        return;
	        
	    // The button is disabled and its label hidden, and the spinner takes the label's place on
	    // the button.
	    _button.State = KButton.States.Disabled;	    
	    _button.Label.gameObject.SetActive(false);
	    
	    _indicator = new GameObject("Waiting").AddComponent<UIWaitingIndicator>(); 
	    _indicator.LayerId = Layer;
        _indicator.transform.parent = _button.transform;
        _indicator.transform.localPosition = Help.Translate(_button.Label.transform.localPosition, 0f, -10f, 0f);
        _indicator.transform.localScale = new Vector3(1f, 1f, 1f);
        _indicator.Color = new Color(0f, 0f, 0f, 1f);
	}
	
	
	protected override void UnlockInterface()
	{
	    if (_indicator == null)
	        return;
	    
	    // This mirrors LockInterface. Clearing _indicator lets a later lock create a new one.
	    _button.State = KButton.States.Normal;
	    
	    Destroy(_indicator.gameObject);
	    _indicator = null;
	        
	    _button.Label.gameObject.SetActive(true);
	}
	
	
	protected override void OnOfferTimer(float seconds)
    {
        // Seconds are truncated to whole seconds, and hours come from TotalHours, so they do not
        // wrap at a day: 90061 seconds shows 25 hours, 1 minute and 1 second.
        TimeSpan dt = new TimeSpan(0, 0, (int)seconds);
        _timerText.Text = string.Format(_timeLeftFormat, (int)dt.TotalHours, dt.Minutes, dt.Seconds);
        
        base.OnOfferTimer(seconds);
    }
    
    protected override void OnProductsDataResponse(IapEventArgs args)
    {
        base.OnProductsDataResponse(args);
                
        // The price text loses ".00", and "RUB" becomes the ruble sign, so "99.00 RUB" displays as
        // "99 ₽".
        _button.Text = _product.FormattedPrice.Replace(".00", string.Empty).Replace("RUB", "₽");
        
        // Only Save50 tiles create _oldPriceLabel, so only they animate the bubble. StopAllActions
        // cancels any flip still running from an earlier response.
        if (_oldPriceLabel != null)
        {
            _mark.StopAllActions();
                                               
            if (AdditionalProduct != null)
            {
                _oldPriceLabel.Text = _additionalProduct.FormattedPrice;
                Animations.HorizontalFlipOut(_mark, 0, null);                
            }
            else
            {   
                // Without an additional product, the old price text is cleared only after the flip
                // has finished.
                Action callback = delegate() 
                                  {
                                      _oldPriceLabel.Text = string.Empty;                                                                  
                                  };    
                Animations.HorizontalFlipIn(_mark, 0, callback);                
            }
        }
    }
    
    
    protected override void OnOfferResult(GameOfferResultCode result)
    {         
        // The coins are credited before the base handler runs. The reward animation plays only
        // when no external AcceptButtonPressed handler owns the flow.
        if (result == GameOfferResultCode.Accepted)
        {
            Alpha.Player.RealPlayer.StarCoins += Quantity;

            if (AcceptButtonPressed == null)
                AnimateReward();
        }
        
        base.OnOfferResult(result);
    }
    
    
    public void AnimateReward()
    {
        // The icon scales up to 1.3 with an elastic ease, waits 0.2 seconds, then bounces back to
        // 1.
        _icon.RunAction(
                new ActionSequence(
	                new ActionEaseElasticOut(new ActionScaleTo(1.3f, 0.3f), .25f * 2 * (float)Math.PI),
	                new ActionDelay(0.2f),
	                new ActionEaseBounceOut(new ActionScaleTo(1, 0.5f))
                ));
                
        // There is one flying crystal per 20 coins, capped at 30: 100 coins give 5, 1000 coins
        // give 30, and 10 coins give 0.
        int fakeCoinsCount = Quantity / 20;
        if (fakeCoinsCount > 30)
            fakeCoinsCount = 30;   
            
        SoundManager.Instance.PlaySfx("Audio/SFX/ui_buy", false);
        
        // The crystals fly from just in front of the icon to Gameplay's coin position. Without a
        // Gameplay instance they fly to a point 50 above the top centre of the screen.
        _coinsPuff = MoneyPuff.Show(MoneyPuff.Types.Crystals,
                                    fakeCoinsCount,
                                    Help.Translate(_icon.transform.position, 0, 0, -5),
            Gameplay.Instance == null? new Vector3(Help.ScreenCenter.x,
                                    Help.TargetScreenMax.y + 50, -10) : Gameplay.Instance.CoinsPosition, 0, null, Dialog.LAYER);                        
    }
    
    //-------------------------------------------------------------------------
	//   Properties
	//-------------------------------------------------------------------------
	
	public override Vector2 Size
	{
	    get { return _back.Size; }
	    // The size always comes from the back sprite, so setting it is refused with an exception.
	    set { throw new NotSupportedException("InAppTokensOffer: You can't set the offer's size!"); }
	}
	
	
	/// <summary>
	/// Reward puff sprites that still exist are moved to layer 0 when this tile is destroyed.
	/// </summary>
	protected override void OnDestroy()
	{
	    if (_coinsPuff != null)
	    {
	        for (int i = 0; i < _coinsPuff.Length; i++)
	        {
	            if (_coinsPuff[i] != null)
	                _coinsPuff[i].gameObject.layer = 0;
	        }
	    }
        
        base.OnDestroy();
	}
}
