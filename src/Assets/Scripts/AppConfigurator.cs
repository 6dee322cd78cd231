/*
 * Supplies the app-configuration base class with its game-specific parts: the GameConfig service,
 * a bundled default config read from the "appconf" text resource, and persistence of the last
 * config through Storage under the key "appconfig".
 */
using System.IO;
using UnityEngine;
using ralnoBex;
using ralnoBex.AppConfigurator;

public class AppConfigurator : ralnoBex.AppConfigurator.AppConfigurator 
{
	private static AppConfigurator _instance;
	public static AppConfigurator Instance 
	{
		get 
		{
			// Reuses a configurator already in the scene, else creates a GameObject for one.
			if (_instance == null) 
			{
				_instance =  FindObjectOfType(typeof(AppConfigurator)) as AppConfigurator;
				if (_instance == null)
					_instance = new GameObject ("AppConfigurator").AddComponent<AppConfigurator> ();
			}
			
			return _instance;
		}
	}

	public override string Url {
		get {
			return "http://appconfdata.example/mymajesty";
		}
	}

	protected override void RegisterServices ()
	{
			AddService (new GameConfig ());
	}

	protected override ralnoBex.AppConfigurator.AppConfig LoadDefaultConfig ()
	{
			TextAsset asset = Resources.Load<TextAsset> ("appconf");
			return new ralnoBex.AppConfigurator.AppConfig (asset.text);
	}

	protected override ralnoBex.AppConfigurator.AppConfig LoadConfig ()
	{
			ConfigFile file = new ConfigFile ();
			Storage.Load (file, "appconfig");
			// No stored JSON yields null rather than an empty config.
			if (file.Json != null)
					return new ralnoBex.AppConfigurator.AppConfig (file.Json);
			else
					return null;
	}

	protected override void SaveConfig (ralnoBex.AppConfigurator.AppConfig config)
	{
			Storage.Save (new ConfigFile () { Json = config.ToJson ().ToJsonString () }, "appconfig");
	}

	/// <summary>
	/// Holds the config as one string; BinaryWriter.Write and ReadString share the same
	/// length-prefixed format, so save and load round-trip.
	/// </summary>
	private class ConfigFile : ISerializable {
		public string Json;

		public void Deserialize (BinaryReader reader) {
			Json = reader.ReadString ();
		}

		public void Serialize (BinaryWriter writer) {
			writer.Write (Json);
		}
	}
}
