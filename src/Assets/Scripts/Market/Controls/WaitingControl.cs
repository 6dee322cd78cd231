/*
 * A modal "please wait" panel with a spinner that can turn into a message with an OK button. Load
 * registers the panel with BackButtonHelper, builds the spinner, text and a hidden button, and
 * collapses the panel to zero height; Show then flips it in. Alert swaps the spinner for a message
 * and the OK button. OK or the back button closes the panel and runs the callback stored by Alert.
 * Close unregisters the panel, flips it out, and destroys its GameObject before invoking the given
 * callback.
 */
using System;
using Alpha;
using UnityEngine;
using Action = System.Action;

public class WaitingControl : KGUI, IBackCatcher 
{
	//-------------------------------------------------------------------------
	//   Fields
	//-------------------------------------------------------------------------	
	
	private UIWaitingIndicator _wi;
	
	private KSpriteButton _button;
	private KText _text;
	                                      
	
    //-------------------------------------------------------------------------
	//   Fields
	//-------------------------------------------------------------------------
	
	private Action _onAlertClosed;
	
        
    
	//-------------------------------------------------------------------------
	//   Methods
	//-------------------------------------------------------------------------			
	
	
	public override void Load()
	{        
        // The panel is registered here so OnBackButtonPressed is consulted, and Close frees it
        // again.
        BackButtonHelper.Instance.Add(this);
        
        _wi = new GameObject("Waiting").AddComponent<UIWaitingIndicator>();
        _wi.transform.parent = transform;
        _wi.transform.localPosition =  new Vector3(0, -120, -0.2f);
        _wi.LayerId = Layer;
        _wi.Color = Palette.Darkness;
        
        _text = new GameObject("waitingText").AddComponent<KText>();
        _text.transform.parent = transform;
        _text.transform.localPosition =  new Vector3(0, 30, -0.1f);
        _text.Layer = Layer;
        _text.Color = Palette.Darkness;
        _text.FontPath = "Fonts/OfficinaSerifC-Bold";
        _text.FontSize = 44;     
        _text.MaxWidth = Help.ScreenSize.x * 0.85f;
        _text.Text = LangLibrary.GetText("Market.PleaseWait");   
		
		_button = new GameObject("Button").AddComponent<KSpriteButton>();
		_button.Layer = Layer;
		// The OK button starts hidden. Its active state is what Close and OnBackButtonPressed use
		// to tell alert mode from waiting mode.
		_button.gameObject.SetActive(false);		
		_button.FontPath = "Fonts/OfficinaSerifC-Bold";
		_button.FontSize = 40;
		_button.TextColor = Palette.Darkness;
		_button.Text = "OK";		
		_button.CollectionPath = "Atlases/Dialogs/Dialogs";
		_button.NormalSpritePath = "StoreButton";
		_button.Load();
		_button.transform.parent = transform;
        _button.transform.localPosition =  new Vector3(0, -110, -0.1f);
        _button.transform.localScale = new Vector3(1, 0, 1);		
	
        // The whole panel starts with a y scale of 0, so it stays invisible until Show flips it
        // in.
        transform.localScale = new Vector3(1, 0, 1);
		base.Load();		
	}
	
	
	public void Alert(string message, Action callback)
	{			
	    _onAlertClosed = callback;
	    
	    // The spinner is destroyed and the text shrinks to size 32 to fit the message.
	    Destroy(_wi.gameObject);
	    _text.FontSize = 32;
	    _text.Text = message;
		_button.gameObject.SetActive(true);
	    // The button is disabled before closing, so the close path starts from a disabled button.
	    _button.OnPressed += (s, e) => 
		                    {
								_button.State = KButton.States.Disabled;
								CloseAlert();
		                    };			
	    
		
		Animations.HorizontalFlipIn(_text);
		Animations.HorizontalFlipIn(_button, 0.3f);
		
	} 
	
	
	private void CloseAlert()
	{	    		
		// Close receives the callback before the field is cleared. Its lambda captures that value,
		// so clearing the field does not stop it from running.
		Close(_onAlertClosed);	    										
		_onAlertClosed = null;			
	}
	
	
	public void Show(Action callback = null)
	{		
		Animations.HorizontalFlipIn(this, 0f, callback);
	}
	
	
	public override void Close(Action callback = null)
	{
	    BackButtonHelper.Instance.Free(this);
	    Action c = () => 
	               {
	                   Destroy(gameObject);	  
	                   if (callback != null)
		                    callback();
                    };
		
		// In waiting mode the panel flips out at once. In alert mode the button flips out first
		// and the panel follows after 0.3 seconds, with destruction and the callback only after
		// the panel's flip ends.
		if (!_button.gameObject.activeSelf)
		{
		    Animations.HorizontalFlipOut(this, 0f, c);		    		    
		}
        else
        {                        
            Animations.HorizontalFlipOut(_button);		          		    
		    Animations.HorizontalFlipOut(this, 0.3f, c);
        }
	} 
	
	
	public virtual Action OnBackButtonPressed 
	{
	    get 
	    { 	  
            // Back closes the alert only while the OK button is active; in waiting mode this
            // returns null.
            if (_button.gameObject.activeInHierarchy)
                return CloseAlert; 
            else 
                return null;
		}
	} 
}
