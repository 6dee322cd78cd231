/*
 * Builds a store dialog listing purchase offers: coins bundles, a no-ads offer or a fifth bundle,
 * and an optional rewarded video. Load creates the background, a stack panel headed by a caption,
 * and a close button. It then adds the offers between InAppOffer.BeginRequestProducts and
 * EndRequestProducts and sorts the panel. Accepting an offer hides the panel children, shows a
 * waiting control and then calls Accept. OnOfferResult later closes the waiting control or shows
 * an alert, then brings the offers back. Bundle 3 can be a timed sale that replaces itself with a
 * regular bundle once it is bought or times out.
 */
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;
using Alpha;
using static Alpha.Player;
using ralnoBex.InAppPurchases;
using ralnoBex;
using Utils;

public class BlackMarketDialog : BaseAnimationDialog
{
    /// <summary>
    /// Offers in display order. The caption is a panel child but is never in this list, so list
    /// index i corresponds to panel position i + 1.
    /// </summary>
    private List<GameOffer> _offers = new List<GameOffer>();

    private KSlicedSprite _back;
    private StackPanel _panel;
    private KSpriteButton _closeButton;
	private WaitingControl _waiting;

    /// <summary>
    /// Set in Load to the dialog width with a height of 155, and passed to every offer's Create
    /// call.
    /// </summary>
    public Vector2 _itemSize;

    public static BlackMarketDialog Create()
    {
        var res = new GameObject("BlackMarketDialog").AddComponent<BlackMarketDialog>();
        res.Load();

        return res;
    }

    public override void Load()
    {
        base.Load();

        openSfx = SoundManager.Instance.GetClip("Audio/SFX/click_shop");

        _back = new GameObject("Back").AddComponent<KSlicedSprite>();
        _back.Layer = LAYER;
        _back.transform.parent = transform;
        _back.transform.localPosition = new Vector3(0, 0, 0);
        _back.Load(GameOffer.OfferAtlas, "BackStore");

        // The Size setter writes to _back, so _back has to exist first, and _itemSize is read from
        // Size, so it has to come after.
        Size = new Vector2(619, 895);
        _itemSize = new Vector2(Size.x, 155);

        _panel = new GameObject("Panel").AddComponent<StackPanel>();
        _panel.Layer = LAYER;
        _panel.transform.parent = transform;
        _panel.transform.localPosition = new Vector3(0, -25, -0.1f);
        _panel.Offset = 16;

        var caption = new GameObject("Caption").AddComponent<KText>();
        caption.FontPath = "Fonts/OfficinaSerifC-Bold";
        caption.FontSize = 36;
        caption.Text = LangLibrary.GetText("Market.Title");
        caption.Color = Palette.AlmostBlack;
        caption.Load();
        _panel.AddChild(caption);

        _closeButton = new GameObject("CloseButton").AddComponent<KSpriteButton>();
        _closeButton.transform.parent = _back.transform;
        _closeButton.gameObject.layer = LAYER;
        _closeButton.CollectionPath = GameOffer.OfferAtlas;
        _closeButton.NormalSpritePath = "CloseButton";
        _closeButton.NormalColor = Palette.DarkRed;
        _closeButton.Load();
        // Places the button in the top-right corner: half the spare width and height, pulled in by
        // 23 and 15. The z of -0.1 keeps it in front of the background.
        _closeButton.transform.localPosition = new Vector3((Size.x - _closeButton.Size.x) * .5f - 23f, (Size.y - _closeButton.Size.y) * .5f - 15f, -0.1f);
        _closeButton.OnPressed += (sender, e) => OnCloseHandler(DefaultCloseAnswer);
			
		InAppOffer.BeginRequestProducts();
		
        AddOffer(CreateCoinsBundleOffer(1));                // Coins bundle 1
        AddOffer(CreateCoinsBundleOffer(2));                // Coins bundle 2
        AddOffer(CreateCoinsBundleOffer(3));                // Coins bundle 3

        // Both branches add five offers. Without no-ads, bundle 4 carries BestValue and the no-ads
        // offer takes the fifth slot. With no-ads already bought, bundle 5 takes that slot and the
        // BestValue flag.
        if (!RealPlayer.IsNoAdsPurchased)
        {
            AddOffer(CreateCoinsBundleOffer(4, InAppOfferFlags.BestValue));    // Coins bundle 4
            AddOffer(CreateNoAdsOffer());           // No ads
        }
        else
        {
            AddOffer(CreateCoinsBundleOffer(4));     // Coins bundle 4
            AddOffer(CreateCoinsBundleOffer(5, InAppOfferFlags.BestValue));    // Coins bundle 5
        }

        if (Gameplay.Instance != null && Gameplay.Instance.IsAbleToShowVungle)
        {
            AddOffer(CreateRewardedVideoOffer());

            // The background is centred, so growing it by 160 moves its top edge up by 80; the
            // close button moves by the same 80 to stay in the corner. CreateRewardedVideoOffer
            // undoes both changes.
            _back.Size += new Vector2(0, 160);
            _closeButton.transform.Translate(0, 80, 0);
        }
		
		InAppOffer.EndRequestProducts();

        _panel.Sort();
    }

    /// <summary>
    /// Maps bundle numbers 1 to 5 to their product and tier constants; any other number throws
    /// OverflowException. Only bundle 3 has a sale variant. With Save50 set, it passes the sale
    /// product first and the regular product second.
    /// </summary>
    private InAppTokensOffer CoinsBundleOffersFab(int bundleNumber, InAppOfferFlags flags)
    {
        InAppTokensOffer offer = null;

        switch (bundleNumber)
        {
            case 1:
                offer = InAppTokensOffer.Create("Coins Bundle 1", uxAssembly.Instance.IAP_StarCoins1, null, _itemSize, "tokensBundle1", GameConst.IAP_TIER1, GameConst.IAP_TIER1_BONUS, flags);
                break;

            case 2:
                offer = InAppTokensOffer.Create("Coins Bundle 2", uxAssembly.Instance.IAP_StarCoins2, null, _itemSize, "tokensBundle2", GameConst.IAP_TIER2, GameConst.IAP_TIER2_BONUS, flags);
                break;

            case 3:
                {
                    if ((flags & InAppOfferFlags.Save50) == 0)
                    {
                        offer = InAppTokensOffer.Create("Coins Bundle 3", uxAssembly.Instance.IAP_StarCoins3, null, _itemSize, "tokensBundle3", GameConst.IAP_TIER3, GameConst.IAP_TIER3_BONUS, flags);
                    }
                    else
                    {
                        offer = InAppTokensOffer.Create("Coins Bundle 3", uxAssembly.Instance.IAP_StarCoins3_Sale, uxAssembly.Instance.IAP_StarCoins3, _itemSize, "tokensBundle3", GameConst.IAP_TIER3, GameConst.IAP_TIER3_BONUS, flags);
                    }
                }
                    
                break;

            case 4:
                offer = InAppTokensOffer.Create("Coins Bundle 4", uxAssembly.Instance.IAP_StarCoins4, null, _itemSize, "tokensBundle4", GameConst.IAP_TIER4, GameConst.IAP_TIER4_BONUS, flags);
                break;

            case 5:
                offer = InAppTokensOffer.Create("Coins Bundle 5", uxAssembly.Instance.IAP_StarCoins5, null, _itemSize, "tokensBundle5", GameConst.IAP_TIER5, GameConst.IAP_TIER5_BONUS, flags);
                break;

            default:
                throw new System.OverflowException();
        }

        return offer;
    }

    /// <summary>
    /// Only bundle 3 checks the sale timer. With time left, it builds a Save50 offer that has a
    /// countdown and its own result handler, and drops Popular. Otherwise it just marks the bundle
    /// Popular. Every other bundle goes straight to CoinsBundleOffersFab with OnOfferResult
    /// attached.
    /// </summary>
    private GameOffer CreateCoinsBundleOffer(int bundleNumber, InAppOfferFlags flags = InAppOfferFlags.None)
    {
        InAppTokensOffer offer = null;

        if (bundleNumber == 3)
        {
            // With no current session the time counts as 0, so no sale is shown.
            var secondsLeft = GameSession.Current != null ? GameSession.Current.GetCoinsBundleSaleTime() : 0 ;

            if (secondsLeft > 0)
            {
                // Remove Popular
                flags = flags & ~InAppOfferFlags.Popular;

                offer = CoinsBundleOffersFab(bundleNumber, flags | InAppOfferFlags.Save50);
                offer.OfferTime = secondsLeft;
                offer.ButtonSprite = "StoreAdsButton";
                
                offer.OfferResult += (sender, result) =>
                {
                    if (result == GameOfferResultCode.Accepted)
                    {
                        // Resetting the sale time first means the recursive call below reads 0
                        // seconds and builds a regular Popular bundle rather than another sale.
                        GameSession.Current.ResetCoinsBundleSaleTime();

                        sender.OfferResult -= OnOfferResult;
                        RemoveOffer(offer);

                        // Inserted at offer index 2, which is panel position 3, where the sale
                        // offer was. The zero y-scale keeps it collapsed until ShowOffers flips it
                        // in. OnOfferResult receives the replacement, so the reward animation
                        // plays on the visible item.
                        var newOffer = CreateCoinsBundleOffer(bundleNumber, InAppOfferFlags.Autoload | InAppOfferFlags.Popular);
                        AddOffer(newOffer, 2);

                        newOffer.transform.localScale = new Vector3(1, 0, 1);

                        _panel.Sort();

                        OnOfferResult(newOffer, result);
                    }
                    else if (result == GameOfferResultCode.Timeout)
                    {
                        // On timeout no waiting control is involved. The sale offer flips out, is
                        // rebuilt through CreateCoinsBundleOffer in the same slot, and flips back
                        // in. The captured offer variable is reassigned so it points at the
                        // replacement.
                        System.Action handler = () =>
                        {
                            RemoveOffer(offer);

                            offer = CreateCoinsBundleOffer(bundleNumber, InAppOfferFlags.Autoload | InAppOfferFlags.Popular) as InAppTokensOffer;
                            AddOffer(offer, 2);
                            
                            _panel.Sort();

                            Animations.HorizontalFlipIn(offer, 0, null, 1.0f);
                        };

                        Animations.HorizontalFlipOut(offer, 0, handler);
                    }
                    else
                    {
                        OnOfferResult(offer, result);
                    }
                };
            }
            else
            {
                // In case sale time expired, set this item as Popular
                flags |= InAppOfferFlags.Popular;
            }
        }
            
        // Reached by every bundle except an active bundle 3 sale, which already has its own
        // handler.
        if (offer == null)
        {
            offer =  CoinsBundleOffersFab(bundleNumber, flags);
            offer.OfferResult += OnOfferResult;
        }

        offer.AcceptButtonPressed += (sender, args) =>
        {
            // Until product info has arrived, a press only requests it again instead of starting a
            // purchase, so the player has to press again.
            if (!offer.HasProductInfo)
            {
                offer.RequestProductsData();
            }
            else
            {
                AcceptOffer(offer);
            }
        };
            
        // Requested as soon as the offer is created, so price data can arrive before the first
        // press.
        offer.RequestProductsData();

        return offer;
    }

    /// <summary>
    /// Once the video has been watched, the offer removes itself, the in-game additional button is
    /// destroyed, and the background and close button return to their sizes from before Load. Every
    /// result is forwarded to OnOfferResult.
    /// </summary>
    public GameOffer CreateRewardedVideoOffer()
    {
        var offer = RewardedVideoOffer.Create(_itemSize);
        offer.AcceptButtonPressed += (sender, args) =>
        {
            AcceptOffer(offer);
        };

        offer.OfferResult += (sender, result) =>
        {
            if (result == GameOfferResultCode.Accepted)
            {
                Gameplay.Instance.DestroyAdditionalButton(true);
                RemoveOffer(offer);
                _panel.Sort();

                _back.Size -= new Vector2(0, 160);
                _closeButton.transform.Translate(0, -80, 0);
            }

            OnOfferResult(offer, result);
        };

        return offer;
    }

    public GameOffer CreateNoAdsOffer(InAppOfferFlags flags = InAppOfferFlags.None)
    {
        var offer = NoAdsOffer.Create(uxAssembly.Instance.IAP_NoAds, _itemSize, flags);
        offer.AcceptButtonPressed += (sender, args) =>
        {
            AcceptOffer(offer);
        };

        offer.OfferResult += (sender, result) =>
        {
            if (result == GameOfferResultCode.Accepted)
            {
                RemoveOffer(offer);

                // Bundle 5 takes the no-ads offer's place at offer index 4, which is panel
                // position 5, and starts collapsed like the other replacements.
                var newOffer = CreateCoinsBundleOffer(5, InAppOfferFlags.Autoload) as InAppTokensOffer;
                AddOffer(newOffer, 4);
                newOffer.transform.localScale = new Vector3(1, 0, 1);
                _panel.Sort();

                (_panel[4] as InAppTokensOffer).UnloadMark();
                newOffer.LoadMark(LangLibrary.GetText("Market.Best"), false);
            }

            OnOfferResult(null, result);
        };

        return offer;
    }

    public override Vector2 Size
    {
        get
        {
            return _back.Size;
        }

        set
        {
            _back.Size = value;
        }
    }

    /// <summary>
    /// A new control is made for each accept. It is centred, as wide as the dialog and 500 high.
    /// </summary>
    private WaitingControl CreateWaitingControl()
    {
        var dlg = new GameObject("splash").AddComponent<WaitingControl>();
        dlg.transform.parent = transform;
        dlg.transform.localPosition = Vector3.zero;
        dlg.Layer = LAYER;
        dlg.Size = new Vector2(_size.x, 500);
        dlg.Load();

        return dlg;
    }

    private void AddOffer(GameOffer offer, int index = -1)
    {
        // A negative or out-of-range index appends the offer. Otherwise the panel gets index + 1
        // to skip the caption, so index 2 lands at panel position 3.
        if (index < 0 || index >= _offers.Count)
        {
            _offers.Add(offer);
            _panel.AddChild(offer);
        }
        else
        {
            _offers.Insert(index, offer);
            _panel.AddChild(offer, index + 1);
        }
    }

    private void RemoveOffer(GameOffer offer)
    {
        // Offers this dialog doesn't track are ignored, so a second call for the same offer does
        // nothing.
        if (!_offers.Remove(offer))
            return;

        _panel.RemoveChild(offer);
        Destroy(offer.gameObject);
    }
	
	private void AcceptOffer(GameOffer offer)
	{
        // _waiting has to be assigned before the purchase starts, because OnOfferResult uses it
        // and then clears it. The order is: hide the offers, show the spinner, then call Accept.
        _waiting = CreateWaitingControl();
		HideOffers(true, () => _waiting.Show(()=>offer.Accept()));
	}
	
	/// <summary>
	/// Accepted closes the waiting control, flips the offers back in, and animates the reward if
	/// the sender is a tokens offer. Timeout leaves the control alone. Any other result shows a
	/// canceled-transaction alert, then shows the offers.
	/// </summary>
	private void OnOfferResult(GameOffer sender, GameOfferResultCode result)
	{
		if (result == GameOfferResultCode.Accepted)
		{
            _waiting.Close(() => ShowOffers(true, ()=> { if (sender is InAppTokensOffer) { (sender as InAppTokensOffer).AnimateReward(); }}));
		}
		else if (result != GameOfferResultCode.Timeout)
		{
			_waiting.Alert(LangLibrary.GetText("IAP.TransactionCanceled"), ()=>ShowOffers());
		}

        // Cleared so that the next AcceptOffer starts with a fresh control.
        _waiting = null;
	}

	/// <summary>
	/// Without animation, every child snaps to full scale at once. With animation, touch is
	/// disabled and the children flip in 0.05 s apart, so seven children finish their starts at 0.3
	/// s. Only the last child gets the handler that turns touch back on and runs the callback.
	/// </summary>
	public void ShowOffers(bool animate = true, System.Action callback = null)
	{
		SoundManager.Instance.PlaySfx(openSfx, true);
		
		var cnt = _panel.ChildsCount;
		
        if (!animate)
		{
			for (int i = 0; i < cnt; i++)
			{
				_panel[i].StopAllActions();
                _panel[i].Scale = new Vector3(1, 1, 1);
			}
			
			if (callback != null)
				callback();
			
			return;
		}
		else
		{
			SceneController.Instance.TouchEnabled = false;
			
			System.Action handler = () =>
			{
				SceneController.Instance.TouchEnabled = true;
				
				if (callback != null)
					callback();
			};

			for (int i = 0; i < cnt; i++)
			{
				_panel[i].StopAllActions();
				Animations.HorizontalFlipIn(_panel[i], 0.05f * i, i == cnt - 1 ? handler : null, 1.0f);
			}
		}
	}

	/// <summary>
	/// Mirrors ShowOffers but runs bottom-up: i = 0 is the last child, which gets no delay. The top
	/// child, at index 0, gets the longest delay and the handler, so the callback runs after the
	/// final flip.
	/// </summary>
	public void HideOffers(bool animate = true, System.Action callback = null)
	{
		var cnt = _panel.ChildsCount;
		
        if (!animate)
		{
			for (int i = 0; i < cnt; i++)
			{
				_panel[i].StopAllActions();
				// A y-scale of 0 collapses the item, which ShowOffers later restores to 1.
				_panel[i].Scale = new Vector3(1, 0, 1);
			}

			if (callback != null)
				callback();
			
			return;
		}
		else
		{
			SceneController.Instance.TouchEnabled = false;
			
			System.Action handler = () =>
			{
				SceneController.Instance.TouchEnabled = true;
				
				if (callback != null)
					callback();
			};
			
			for (int i = 0; i < cnt; i++)
			{
				var index = cnt - 1 - i;
				
				_panel[index].StopAllActions();
				Animations.HorizontalFlipOut(_panel[index], 0.05f * i, i == cnt - 1 ? handler : null);
			}
		}
	}
}
