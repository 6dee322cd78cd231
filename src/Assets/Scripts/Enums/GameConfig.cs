/*
 * Holds game settings from the "gameconfig" node of the app configuration in static fields that
 * start with built-in defaults. StartService applies the node the configurator already holds.
 * UpdatePackage downloads the package from the configurator's URL, stores the parsed JSON back
 * into that node and applies it, after which the package is marked as updated. A failed download
 * is logged and leaves the current values unchanged.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using static Alpha.Player;
using ralnoBex.AppConfigurator;
using UnityEngine;
using NiceJson;

public class GameConfig : AppConfigService
{
	private const string SVC_NAME = "gameconfig";
	public static bool CrossPromoEnabled = false;
	public static int StagedInterstitialMin = 8;
	public static int StagedInterstitialMax = 12;

	public override string ServiceName { get { return SVC_NAME; } }
	
	protected override void StartService(ralnoBex.AppConfigurator.AppConfigurator configurator)
	{
		ParseAndSetup(configurator.Config.GetNode (SVC_NAME).Json);
	}
	
	protected override IEnumerator UpdatePackage(ralnoBex.AppConfigurator.AppConfigurator configurator, AppConfigPackage package)
	{
		using (var www = new WWW(configurator.Url + "/" + package.PackageName))
		{
			yield return www;
			if (www.error != null)
			{
				Debug.LogErrorFormat("An error has occurred while loading config of service '{0}': {1}", ServiceName, www.error);
				yield break;
			}
			
			var json = JsonNode.ParseJsonString(www.text);
			var node = configurator.Config.GetNode(SVC_NAME);
			node.Json = json;
			
			ParseAndSetup(json, package);
		}
	}
	
	private void ParseAndSetup(JsonNode json, AppConfigPackage package = null)
	{
		if (json == null)
			return;
		
		// Missing keys fall back to the same defaults the fields start with.
		CrossPromoEnabled = json.GetBoolean("crossPromoEnabled", false);
		StagedInterstitialMin = json.GetInt ("stagedInterstitialMin", 8);
		StagedInterstitialMax = json.GetInt ("stagedInterstitialMax", 12);
		string dateTimeString = json.GetString ("coinsBundleOfferMaxDate", null);

		if (!String.IsNullOrEmpty (dateTimeString))
		{
			DateTime maxDateTime = RealPlayer.CoinsBundleOfferTimeStamp;
			DateTimeStyles styles = DateTimeStyles.AssumeLocal;
			// The string is parsed with the current culture and read as local time when it gives
			// no zone. The stored offer timestamp only ever moves later: a string that cannot be
			// parsed, or an earlier moment, leaves it as it was.
			if (DateTime.TryParse (dateTimeString, CultureInfo.CurrentCulture, styles, out maxDateTime))
			{
				if (maxDateTime > RealPlayer.CoinsBundleOfferTimeStamp)
				{
					RealPlayer.CoinsBundleOfferTimeStamp = maxDateTime;
				}
			}
		}
		
		// Only the download path passes a package, so the startup path never marks anything as
		// updated.
		if (package != null)
			SetPackageIsUpdated(package);
	}
}
