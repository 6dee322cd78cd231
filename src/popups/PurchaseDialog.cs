/*
 * Builds a popup whose action is a PurchaseButton. Create loads the base content, then shifts art,
 * title back and text up to make room, adds the button and a dark red close button.
 */
using Alpha;
using UnityEngine;

public class PurchaseDialog : PopupDialog
{
    public PurchaseButton BuyButton;

    public static PurchaseDialog Create(string title, string text, string art, bool isRed, DialogHandler result, 
                                        PurchaseButton.Resource currency, int cost, int multiplier, string openSfx = null)
    {
        var dialog = new GameObject(title).AddComponent<PurchaseDialog>();
        dialog.Load(title, text, art, isRed, result, openSfx);
        dialog.Load(currency, cost, multiplier);
        return dialog;
    }

	protected void Load(PurchaseButton.Resource currency, int cost, int multiplier)
    {
		if (Art != null) Art.transform.Translate(0, 120f, 0f);
		if (TitleBack != null) TitleBack.transform.Translate(0, 30f, 0f);
		if (Text != null) Text.transform.Translate(0f, 20f, 0f);
		
		BuyButton = new GameObject("PurchaseButton").AddComponent<PurchaseButton>();
		BuyButton.Layer = LAYER;
		BuyButton.transform.parent = Back.transform;
		BuyButton.transform.localPosition = new Vector3(0, -260f, -0.1f);
        BuyButton.Load(currency, cost, BUTTON_SIZE);
		
		// InvokePress forwards to the base press only after CheckResources succeeds, so a positive
		// result here means the cost was already deducted.
		BuyButton.OnPressed += (object sender, System.EventArgs e) => OnCloseHandler(DialogResult.Positive);
		    
		LoadCloseButton(Palette.DarkRed);
    }
}
