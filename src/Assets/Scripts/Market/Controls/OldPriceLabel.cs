/*
 * Shows a text label with a sliced line sprite laid over it, sized to the text's bounds. The line
 * is created only in Load; after that, UpdateLineSize resizes it, which the Text setter does on
 * every assignment. Before Load, resizing does nothing.
 */
using Alpha;
using UnityEngine;

public class OldPriceLabel : KText 
{
    //-------------------------------------------------------------------------
	//   Fields
	//-------------------------------------------------------------------------
	
	private KSlicedSprite _line;


	//-------------------------------------------------------------------------
	//   Methods
	//-------------------------------------------------------------------------
	
	public override void Load()
	{
	    base.Load();
	    
	    _line = new GameObject("Line").AddComponent<KSlicedSprite>();
	    _line.Load(GameOffer.OfferAtlas, "offerLine");
        _line.transform.parent = transform;
        _line.transform.localPosition = new Vector3(0, 0, -0.1f);
        _line.SetBorder(0, 0, 0, 0);
        
        UpdateLineSize();
	}
	
	
	//-------------------------------------------------------------------------
	//   Properties
	//-------------------------------------------------------------------------
	
	public new string Text 
	{
	    get { return base.Text; }
	    set 
	    { 
	        base.Text = value;
	        UpdateLineSize();
	    }
	}
	
	//-------------------------------------------------------------------------
	//   Methods
	//-------------------------------------------------------------------------	
	
	
	public void UpdateLineSize()
	{
	    // The line is null until Load runs, so text set earlier is just stored and Load sizes the
	    // line afterwards.
	    if (_line == null)
	        return;
	        
	    var size = Size;
	    // The height has a floor of 20: a 100x12 label gets a 100x20 line, while a 100x30 label
	    // keeps its size.
	    if (size.y < 20)
	        size.y = 20;
	        
	    _line.Size = size;
	}
}
