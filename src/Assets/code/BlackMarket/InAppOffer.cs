/*
 * Runs a countdown-timed offer base and an in-app purchase offer built on it. GameOffer counts
 * OfferTime down each frame, raising Timer whenever the whole second changes and OfferResult with
 * Timeout at zero. OnBeforeAccepting disables touch, locks the interface and pauses the countdown
 * until OnOfferResult restores them. InAppOffer fetches price data for its products through
 * uxIapManager, optionally collecting several offers between BeginRequestProducts and
 * EndRequestProducts into one store request. Accept then starts a purchase whose response becomes
 * Accepted or Failed, and a success saves the player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ralnoBex;
using Alpha;
using SmartLocalization;
using ralnoBex.InAppPurchases;

/// <summary>
/// Values combine bitwise; of these, only Autoload is read here, by InAppOffer.Load.
/// </summary>
[Flags]
public enum InAppOfferFlags
{
    None = 0,
    Save50 = 1 << 0,
    Popular = 1 << 1,
    BestValue = 1 << 2,
    SuperValue = 1 << 3,
    Autoload = 1 << 4,
}

public delegate void GameOfferResultDelegate(GameOffer sender, GameOfferResultCode result);

public delegate void GameOfferTimerDelegate(GameOffer sender, float seconds);

public abstract class GameOffer : KGUI
{
    public const string OfferAtlas = "Atlases/Dialogs/Dialogs";

    public static bool IsAllForFree
    {
        get
        {
            return false;
        }
    }

    public string KeyName;

    public event EventHandler BeforeAccepting;
    public event GameOfferResultDelegate OfferResult;
    public event GameOfferTimerDelegate Timer;

    protected static string _timeLeftFormat;
    
    /// <summary>
    /// Seconds remaining as a float; zero means no countdown is running.
    /// </summary>
    private float _offerTime;
    /// <summary>
    /// Last whole-second value reported, compared against the truncated time to detect second
    /// boundaries.
    /// </summary>
    private int _offerITime;
    /// <summary>
    /// Set while an accept is pending so the countdown stops until a result arrives.
    /// </summary>
    protected bool _offerTimerPaused;

    abstract public void Accept();

    protected GameOffer()
    {
    }
    
    protected static Vector2 OfferDefaultSize
    {
        get
        {
            return new Vector2(Help.TargetScreenSize.x - 23f, 145f);
        }
    }

    public static string TimeLeftFormat
    {
        get
        {
            return _timeLeftFormat;
        }
    }

    public float OfferTime
    {
        get
        {
            return _offerTime;
        }

        // Negative values clamp to zero, and _offerITime is set one above the truncated time, so
        // setting 5.3 stores 6. The next Update sees (int)5.28 = 5, which differs from 6, so Timer
        // fires at once with 5.
        set
        {
            _offerTime = value;

            if (_offerTime < 0)
                _offerTime = 0;

            _offerITime = 1 + (int)_offerTime;

            UpdateView();
        }
    }

    protected virtual void Awake()
    {
        if (_timeLeftFormat == null)
        {
            // Built once and shared by all offers; the format takes three integers (hours, then
            // minutes and seconds zero-padded to two digits).
            _timeLeftFormat = LangLibrary.GetText("Market.TimeLeft") + ": {0}:{1:00}:{2:00}" ;
        }
    }

    protected virtual void Update()
    {
        // Timeout fires once, because zeroing _offerTime fails this check on later frames.
        if (!_offerTimerPaused && _offerTime > 0)
        {
            _offerTime -= Time.deltaTime;

            if (_offerTime <= 0)
            {
                _offerTime = 0;
                OnOfferResult(GameOfferResultCode.Timeout);
            }
            else if (_offerITime != (int)_offerTime)
            {
                // Reports the truncated value, so 3.9 seconds left is reported as 3.
                _offerITime = (int)_offerTime;
                OnOfferTimer(_offerITime);
            }
        }
    }

    /// <summary>
    /// Must be followed by OnOfferResult, which re-enables touch and resumes the countdown.
    /// </summary>
    protected virtual void OnBeforeAccepting()
    {
        SceneController.Instance.TouchEnabled = false;

		LockInterface();
		
        _offerTimerPaused = true;

        if (BeforeAccepting != null)
            BeforeAccepting(this, null);
    }

    protected virtual void OnOfferResult(GameOfferResultCode result)
    {
        SceneController.Instance.TouchEnabled = true;

        _offerTimerPaused = false;

        // Zeroing the time on acceptance stops Update from counting down or later raising Timeout.
        if (result == GameOfferResultCode.Accepted)
        {
            _offerITime = 0;
            _offerTime = 0;
        }

        // Only a timeout result leaves the interface without an UnlockInterface call.
        if (result != GameOfferResultCode.Timeout)
            UnlockInterface();

        if (OfferResult != null)
            OfferResult(this, result);
    }

    protected virtual void OnOfferTimer(float seconds)
    {
        if (Timer != null)
            Timer(this, seconds);
    }

	protected virtual void LockInterface()
	{
	}
	
	protected virtual void UnlockInterface()
	{
    }

	protected virtual void UpdateView()
    {
    }
}

public class InAppOffer : GameOffer
{
    /// <summary>
    /// Non-null only between BeginRequestProducts and EndRequestProducts, while it collects offers
    /// instead of sending requests.
    /// </summary>
    static List<InAppOffer> _batch = null;
    
    public event EventHandler<IapEventArgs> ProductsDataResponse;
    
    protected uxIapProduct _product;
    protected uxIapProduct _additionalProduct;

    private bool _hasProductInfo;
	private bool _purchasingInProgress;

	public static InAppOffer Create(
		uxIapProduct product,
		uxIapProduct additionalProduct = null,
		InAppOfferFlags flags = InAppOfferFlags.Autoload)
	{
		// Passing Vector2.zero makes Load pick OfferDefaultSize.
		var dlg = new GameObject("InAppOffer").AddComponent<InAppOffer>();
		dlg.Load(product, additionalProduct, Vector2.zero, flags);
		
		return dlg;
	}

	public InAppOffer()
	{
	}

    public override int Layer
    {
        get
        {
            return gameObject.layer;
        }

        set
        {
            RuntimeTools.SetLayer(gameObject, value, true);
        }
    }

    public uxIapProduct Product
    {
        get
        {
            return _product;
        }
    }

    public uxIapProduct AdditionalProduct
    {
        get
        {
            return _additionalProduct;
        }
    }

    public bool HasProductInfo
    {
        get
        {
            return _hasProductInfo;
        }
    }
	
	public bool PurchasingInProgress
	{
		get
		{
			return _purchasingInProgress;
		}
	}

    public override void Load()
    {
        throw new NotSupportedException();
    }

    public virtual void Load(
        uxIapProduct product,
        uxIapProduct additionalProduct,
        Vector2 size,
        InAppOfferFlags flags)
    {
        // OfferDefaultSize is the target screen width minus 23 by a height of 145.
        if (size == Vector2.zero)
            size = OfferDefaultSize;

        _size = size;

        _product = product;
        _additionalProduct = additionalProduct;

        // Without Autoload, the caller must call RequestProductsData before prices are known.
        if ((flags & InAppOfferFlags.Autoload) != 0)
        {
            RequestProductsData();
        }

        _isLoaded = true;
    }

    public static void RequestProductsData(InAppOffer[] offers)
    {
        if (GameOffer.IsAllForFree)
        {
            for (var i = 0; i < offers.Length; i++)
            {
                offers[i].SetProductAsFree();
            }

            return;
        }
        
        // The Contains checks mean a product shared by several offers is requested only once. Each
        // offer stays locked until its response arrives.
        var productsToRequest = new List<uxIapProduct>(offers.Length);

        for (var i = 0; i < offers.Length; i++)
        {
            var offer = offers[i];

            offer.LockInterface();

            if (offer.Product != null && !productsToRequest.Contains(offer.Product))
                productsToRequest.Add(offer.Product);

            if (offer.AdditionalProduct != null && !productsToRequest.Contains(offer.AdditionalProduct))
                productsToRequest.Add(offer.AdditionalProduct);
        }

        // The single response is spread to each offer. Success needs both the overall request to
        // succeed and that offer's main Product to reach Updated; the args each offer receives
        // carry only its main product.
        uxIapManager.Instance.RequestProductsData(productsToRequest.ToArray(), (sender, args) =>
        {
            for (var i = 0; i < offers.Length; i++)
            {
                var success = false;

                if (args.IsSucceeded)
                    success = offers[i].Product.State == uxIapProductState.Updated;

                var newArgs = new IapEventArgs(success ? IapResultCodes.Ok : IapResultCodes.Failure, null);
                newArgs.Products = new uxIapProduct[1] { offers[i].Product };

                offers[i].OnProductsDataResponse(newArgs);
            }       
        });
    }

    public static void BeginRequestProducts()
    {
        if (_batch == null)
            _batch = new List<InAppOffer>();
    }

    /// <summary>
    /// Calls do not nest: a second Begin reuses the open batch, and the first End sends every
    /// collected offer.
    /// </summary>
    public static void EndRequestProducts()
    {
        if (_batch == null)
            return;

        // The list is copied and the batch closed before the request, so offers registering from
        // callbacks are requested at once.
        var offers = _batch.ToArray();
        _batch.Clear();
        _batch = null;

        RequestProductsData(offers);
    }

    public void RequestProductsData()
    {
        if (_batch != null)
            _batch.Add(this);
        else
            RequestProductsData(new InAppOffer[1] { this });
    }

    private void SetProductAsFree()
    {
        _hasProductInfo = true;
        _product.FormattedPrice = "Free";

        var args = new IapEventArgs(IapResultCodes.Ok, null);
        args.Products = new uxIapProduct[1] { _product };

        OnProductsDataResponse(args);
    }

    /// <summary>
    /// A failure marks the price "N/A". The interface is unlocked whether or not the request
    /// succeeded.
    /// </summary>
    protected virtual void OnProductsDataResponse(IapEventArgs args)
    {
        if (!args.IsSucceeded)
        {
            _hasProductInfo = false;
            _product.FormattedPrice = "N/A";
        }
        else
        {
            _hasProductInfo = true;
        }

        UnlockInterface();

        if (ProductsDataResponse != null)
            ProductsDataResponse(this, args);
    }

    public override void Accept()
    {
        Purchase();
    }

    public void Purchase()
    {
        if (GameOffer.IsAllForFree)
        {
            OnPurchaseResponse(this, new IapEventArgs(IapResultCodes.Ok, null));
            return;
        }
		
		// Stays true until OnPurchaseResponse runs, letting callers avoid starting a second
		// purchase.
		_purchasingInProgress = true;

        OnBeforeAccepting();

        // OnPurchaseResponse is passed as the callback, so the result arrives through it.
        uxIapManager.Instance.PurchaseProduct(_product, OnPurchaseResponse);
    }

    protected virtual void OnPurchaseResponse(object sender, IapEventArgs args)
    {
		_purchasingInProgress = false;

		// Any code other than Ok counts as Failed, and OnOfferResult restores touch and the
		// countdown in both cases.
		OnOfferResult(args.ResultCode == IapResultCodes.Ok ? GameOfferResultCode.Accepted : GameOfferResultCode.Failed);

        if (args.ResultCode == IapResultCodes.Ok)
        {
            // The player is saved only after a successful purchase.
            Alpha.Player.RealPlayer.SaveToFile(null, false);
        }
    }
}
