/*
 * A price button that shows a money or star icon beside a formatted cost and charges the player
 * when pressed. Load picks sprite, icon and click sound by currency and builds the icon;
 * UpdateCost lays out label and icon and widens the button to fit. InvokePress runs the base press
 * only after CheckResources has deducted the cost, and on a shortfall opens a purchase dialog in
 * front of the current one instead.
 */
using Alpha;
using UnityEngine;

public class PurchaseButton : KSlicedButton
{
	private Resource _currentResource;
	private KSprite _icon;
    private int _cost;
	private Vector2 _minSize;
	
	public PurchaseButton() : base()
	{
        
	}

	/// <summary>
	/// The icon is a separate child, so sorting order and layer are forwarded to keep it in step
	/// with the button.
	/// </summary>
	public override int SortingOrder
	{
		get
		{
			return base.SortingOrder;
		}
		set
		{
			base.SortingOrder = value;
			if (_icon != null)
			{
				_icon.SortingOrder = value;
			}
		}
	}

	public override int Layer
	{
		get
		{
			return base.Layer;
		}
		set
		{
			base.Layer = value;
			if (_icon != null)
			{
				_icon.gameObject.layer = value;
			}
		}
	}

    protected override void Awake()
    {
        base.Awake();
        _isLoaded = true;        
    }
    
    public override void Load()
    {
        throw new System.NotSupportedException("Loading DialogButton without parameters doesn't supported!");
    }
    
	public void Load(Resource type, int count,  Vector2 minSize)
    {

		_currentResource = type;
		
        CollectionPath = "Atlases/Dialogs/Dialogs";
		_minSize = minSize;
        FontPath = "Fonts/RALXB";
        FontSize = 50;
        Text = Help.FormatMoney(count);
        TextColor = Palette.Darkness;
		TextOffsetY = 4;
		
		// Stays empty for any currency value not handled below.
		string spriteName = string.Empty;
		
		switch(type)
		{
			case Resource.Money:
				NormalSpritePath = "GreenButton";
				spriteName = "MoneyIcon";
                ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_buy");
				break;
			case Resource.Stars:
				NormalSpritePath = "BlueButton";
				spriteName = "CoinsIcon";
                ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_buy_star");
				break;
		}
		
		base.Load();

		_icon = new GameObject("Icon").AddComponent<KSprite>();
		_icon.transform.parent = this.transform;
		_icon.SortingOrder = this.SortingOrder;
		_icon.gameObject.layer = this.Layer;
		_icon.Load("Atlases/Dialogs/Dialogs", spriteName);
		UpdateCost(count);
    }
	
	public void UpdateCost(int cost)
	{
		_cost = cost;
		Label.Text = Help.FormatMoney(_cost);
		// Label and icon are pushed apart by half of each other's width plus 5; width is label
		// plus icon plus 70, never below _minSize.x. Example: label 100 and icon 40 give 210, so a
		// minimum of 250 wins.
		Label.transform.localPosition = new Vector3(_icon.Size.x * 0.5f + 5f, TextOffsetY, -2);
		_icon.transform.localPosition = new Vector3(Label.Size.x * -0.5f - 5f, 0f, -0.1f);

		float sizex = Label.Size.x + _icon.Size.x + 70f;
		Size = new Vector2(Mathf.Max(_minSize.x, sizex), _minSize.y);
	}

	private bool CheckResources()
	{
		switch(_currentResource)
		{
			case Resource.Stars:
				bool ok = Player.RealPlayer.StarCoins >= _cost;
				if (!ok) 
				{
					SceneController.Instance.DialogsPool.ShowDialogImmediate(BlackMarketDialog.Create());
				}
				else
				{
                    Player.RealPlayer.StarCoins -= _cost;
				}
				return ok;
			case Resource.Money:
				bool ok2 = GameSession.Current.Money >= _cost;
				if (!ok2)
				{
					// Blocks of one million covering the shortfall, plus one. Example: money
					// 300000, cost 2500000 gives -2200000 / -1000000 = 2, plus 1 = 3.
					int multiplier = (GameSession.Current.Money - _cost) / -1000000 + 1;
					SceneController.Instance.DialogsPool.ShowDialogImmediate(Dialogs.BuyMoney(multiplier, (res)=>
					{
						if (res == DialogResult.Positive)
						{
							// Only the money is credited; the press itself does not go through,
							// since this call returns false.
							GameSession.Current.Money += 1000000 * multiplier;
						}
					}));
				}
				else
				{
					GameSession.Current.Money -= _cost;
					GameSession.Current.MoneySpend += _cost;
				}
                return ok2;
		}
		// Any other currency passes without charge.
		return true;
	}

	public override void InvokePress()
	{
		if(this.CheckResources())
		{
			base.InvokePress();
		}
	}

	public override Color Color
	{
		get
		{
			return base.Color;
		}
		set
		{
			base.Color = value;
            
            // Only alpha goes to the icon, so it fades with the button but keeps its own tint.
            if (_icon != null)
				_icon.Color = new Color(_icon.Color.r, _icon.Color.g, _icon.Color.b, value.a);
		}
	}

	public enum Resource
	{
		Money,
		Stars
	}
}
