/*
 * Builds the broker upgrade purchase dialog, which shows the current level's income and capacity
 * beside the next level's values (in money green) above a money-priced buy button. Create attaches
 * the component and then calls three Load overloads in a fixed order: the base dialog setup with
 * the result handler, this class's layout built from the two levels, then the price taken from
 * current.Upgrade. The layout hangs every element off Back, and the stat labels and their icons
 * off Highlight, so moving either one moves its children with it.
 */
using Alpha;
using UnityEngine;

public class BrokersBoardDialog : PurchaseDialog 
{
    //-------------------------------------------------------------------------
	//   Fields
	//-------------------------------------------------------------------------

    public KSprite Highlight;	
	
	private KText _title,
                  _stats,
                  _nextStats;
	
	/// <summary>
	/// The three Load calls are different overloads, and the private one reads Back and LAYER, so
	/// it runs between the base dialog setup and the price setup.
	/// </summary>
	public static BrokersBoardDialog Create(BrokersBoard.Level current, BrokersBoard.Level next, DialogHandler result)
	{
		var window = new GameObject("BrokerUpgrade").AddComponent<BrokersBoardDialog>();
		window.Load(null, null, null, true, result, null, true);
		window.Load(current, next);				
		window.Load(PurchaseButton.Resource.Money, current.Upgrade, 1);
		// The buy button sits at y -150 in dialog space, below the Highlight strip at y 45 that
		// holds the stats.
		window.BuyButton.transform.localPosition = new Vector3(0f, -150, -0.1f);
		return window;
	}
	
	
	private void Load(BrokersBoard.Level current, BrokersBoard.Level next)
	{
	    // Back must be a KSlicedSprite here, because the as cast yields null for any other type
	    // and the next line would then throw.
	    var sliced = Back as KSlicedSprite;
        sliced.SetBorder(0.1f, 0.13592233f, 0.1f, 0.46879333f);
        sliced.Size = new Vector2(588f, 570f);
	    
	    _title = new GameObject("Title").AddComponent<KText>();
        _title.gameObject.layer = LAYER;
		_title.transform.parent = Back.transform;
		_title.transform.localPosition = new Vector3(-10f, 214 + 23, -2);
        _title.FontPath = "Fonts/OfficinaSerifC-Bold";
        _title.FontSize = 40;
        _title.Color = Color.white;
        // The heading is the localized title followed by the player's BrokerLevel plus 2, so level
        // 0 reads "<title> 2".
        _title.Text = string.Format("{0} {1}", LangLibrary.GetText("Broker.UpgradeTitle"), Alpha.Player.RealPlayer.BrokerLevel + 2);
		_title.Load();
		
		Highlight = new GameObject("Highlight").AddComponent<KSprite>();
		Highlight.transform.parent = Back.transform;
		Highlight.gameObject.layer = LAYER;		
		Highlight.transform.localPosition = new Vector3(0f, 45, -0.1f);		
		Highlight.Color = Palette.DarkDialogRed;
		Highlight.Load("Atlases/Dialogs/Dialogs", "Highlight");
		
		var icon = new GameObject("TitleIcon").AddComponent<KSprite>();
		icon.transform.parent = Back.transform;
		// The icon's x is the title's x minus half the title's width minus 25, so a 300-wide title
		// at x -10 puts it at -185, on the same y as the title.
		icon.transform.localPosition = new Vector3(_title.transform.localPosition.x - _title.Size.x * 0.5f - 25f, _title.transform.localPosition.y, -0.1f);
		icon.Layer = LAYER;
		icon.Load("Atlases/Gameplay/Gameplay", "BrokerUpgrade");
		
		_stats = new GameObject("Stats").AddComponent<KText>();
		_stats.transform.parent = Highlight.transform;
		_stats.Layer = LAYER;
        _stats.transform.localPosition = new Vector3(-240, -4, -2);
        _stats.FontPath = "Fonts/OfficinaSerifC-Bold";
        _stats.FontSize = 32;
		// Capacity is shortened only when it divides evenly: 2000000 gives "2KK", 5000 gives "5K",
		// and 1500000 is not a whole million but is a whole thousand, so it gives "1500K" in
		// Help.MoneyFormat. 1500 stays in full.
		_stats.Text = string.Format(LangLibrary.GetText("Broker.Stats"), current.Income,
	         (current.Capacity >= 1000000 && current.Capacity % 1000000 == 0 ?	(current.Capacity / 1000000).ToString("N0", Help.MoneyFormat) + "KK" : 
	         (current.Capacity >= 1000 && current.Capacity % 1000 == 0 ?	(current.Capacity / 1000).ToString("N0", Help.MoneyFormat) + "K" : current.Capacity.ToString("N0", Help.MoneyFormat))));
        _stats.Color = UnityEngine.Color.white;        
        _stats.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _stats.Load();
        // SpacingY is set on the label after Load and spaces the income line from the capacity
        // line.
        _stats.Label.SpacingY = 20;
        
        
        _nextStats = new GameObject("NewStats").AddComponent<KText>();
		_nextStats.transform.parent = Highlight.transform;
		_nextStats.Layer = LAYER;
        _nextStats.transform.localPosition = new Vector3(130, -4, -2);
        _nextStats.FontPath = "Fonts/OfficinaSerifC-Bold";
        _nextStats.FontSize = 32;
		// The next-level column shows only the two values, joined by a newline so they line up
		// with the two lines of _stats. It uses the same capacity shortening as _stats.
		_nextStats.Text = string.Format("{0}\n{1}", next.Income,
		         (next.Capacity >= 1000000 && next.Capacity % 1000000 == 0 ?	(next.Capacity / 1000000).ToString("N0", Help.MoneyFormat) + "KK" : 
	         (next.Capacity >= 1000 && next.Capacity % 1000 == 0 ?	(next.Capacity / 1000).ToString("N0", Help.MoneyFormat) + "K" : next.Capacity.ToString("N0", Help.MoneyFormat))));
        _nextStats.Color = Palette.MoneyGreen;        
        _nextStats.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _nextStats.Load();
        _nextStats.Label.SpacingY = 20;
        
        
        var incomeIcon = new GameObject("IncomeIcon").AddComponent<KSprite>();
        incomeIcon.transform.parent = _nextStats.transform.parent;
        // The first icon sits 15 left of and 25 above _nextStats's origin, beside the income line.
        // It has the same parent, so it moves with Highlight.
        var pos = _nextStats.transform.localPosition + new Vector3(-15f, 25, 0);
        pos.z = -0.1f;
		incomeIcon.transform.localPosition = pos;
		incomeIcon.Layer = _nextStats.Layer;		
		incomeIcon.Load("Atlases/Gameplay/Gameplay", "BrokerUpgradeParameter");
		
		var capacityIcon = new GameObject("CapacityIcon").AddComponent<KSprite>();
		capacityIcon.transform.parent = incomeIcon.transform.parent;
		// The capacity icon is 50 below the income icon, in line with the second text line.
		capacityIcon.transform.localPosition = incomeIcon.transform.localPosition + new Vector3(0, -50, 0);
		capacityIcon.Layer = incomeIcon.Layer;		
		capacityIcon.Load("Atlases/Gameplay/Gameplay", "BrokerUpgradeParameter");
	}
}
