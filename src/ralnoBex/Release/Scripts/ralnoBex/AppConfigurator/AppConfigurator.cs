/*
 * A subclass registers its services and supplies the URL, the default config and the load and save
 * of the config; Load starts everything. Services start synchronously with the config before any
 * network call. The packages are then handled one at a time in the same coroutine. A package's
 * version is recorded only when its service marks it updated.
 */
using UnityEngine;
using System.Collections;
using systemCollections = System.Collections.Generic;
using NiceJson;

namespace ralnoBex.AppConfigurator {
	// Loads the cached config (or else the default one), starts each service with it, then asks Url for
	// the packages list {"packages": [{"service": name, "name": package name, "version": n}]} and lets each
	// service update from the packages newer than the config's; an updated config is saved.
	public abstract class AppConfigurator : MonoBehaviour {
		//--------------------------------

		const string JSON_PACKAGES_KEY = "packages";

		readonly systemCollections.List<AppConfigService> _services = new systemCollections.List<AppConfigService>();

		AppConfig _config;
		public AppConfig Config { get { return _config; } }

		public abstract string Url { get; }

		protected abstract void RegisterServices();
		protected abstract AppConfig LoadDefaultConfig();
		protected abstract AppConfig LoadConfig();
		protected abstract void SaveConfig(AppConfig config);

		protected void AddService(AppConfigService service) {
			_services.Add(service);
		}

		//--------------------------------

		public void Load() {
			// Cleared first, so a second Load does not register the services twice.
			_services.Clear();
			RegisterServices();
			// A null from LoadConfig falls back to the default config.
			_config = LoadConfig() ?? LoadDefaultConfig();
			for (int i=0; i<_services.Count; i++) {
				_services[i].Start(this);
			}
			StartCoroutine(UpdatePackages());
		}

		IEnumerator UpdatePackages() {
			JsonArray packages = null;
			using (var www = new WWW(Url)) {
				yield return www;
				// On a failed request nothing in the config changes and nothing is saved.
				if (www.error != null) {
					Debug.Log("AppConfigurator: the packages list can't be loaded: " + www.error);
					yield break;
				}
				var json = JsonNode.ParseJsonString(www.text);
				// When parsing fails or there is no "packages" array, packages stays null, the
				// loop does nothing and nothing is saved.
				if (json != null) {
					packages = json.GetArray(JSON_PACKAGES_KEY);
				}
			}

			bool updated = false;
			for (int i=0; packages != null && i<packages.Count; i++) {
				// A missing version reads as 0. Example: with stored versions {"shop":3}, a shop
				// package at version 4 is applied and one at version 3 is skipped.
				var package = new AppConfigPackage(packages[i].GetString("service", null), packages[i].GetString("name", null), packages[i].GetInt("version", 0));
				// A package naming no registered service is skipped; the first service whose name
				// matches is used.
				var service = _services.Find(s => s.ServiceName == package.ServiceName);
				if (service == null || package.Version <= _config.GetVersion(package.ServiceName)) {
					continue;
				}
				// The service's enumerator runs as a nested coroutine, and the next package waits
				// until it ends.
				yield return service.Update(this, package);
				if (package.IsUpdated) {
					_config.SetVersion(package.ServiceName, package.Version);
					updated = true;
				}
			}

			// Saved once, after all packages, and only if some package was marked updated.
			if (updated) {
				SaveConfig(_config);
			}
		}

		//--------------------------------
	}

	// The config: one JSON object, a node per service and the versions of the packages it holds.
	public class AppConfig {
		//--------------------------------

		const string JSON_VERSIONS_KEY = "versions";

		readonly JsonNode _json;

		public AppConfig(string json) {
			// A null result, or a JSON value that is not an object, gives an empty config.
			_json = JsonNode.ParseJsonString(json) as JsonObject ?? new JsonObject();
		}

		public JsonNode ToJson() {
			return _json;
		}

		public AppConfigNode GetNode(string serviceName) {
			return new AppConfigNode(_json, serviceName);
		}

		/// <summary>
		/// Returns 0 when there is no "versions" object or no entry for the service.
		/// </summary>
		public int GetVersion(string serviceName) {
			var versions = _json[JSON_VERSIONS_KEY];
			return versions == null ? 0 : versions.GetInt(serviceName, 0);
		}

		internal void SetVersion(string serviceName, int version) {
			if (_json[JSON_VERSIONS_KEY] == null) {
				_json[JSON_VERSIONS_KEY] = new JsonObject();
			}
			// Example: on {} SetVersion("shop", 4) leaves {"versions":{"shop":4}}.
			_json[JSON_VERSIONS_KEY][serviceName] = version;
		}

		//--------------------------------
	}

	/// <summary>
	/// A live view of the config's top-level key named after the service; setting Json writes
	/// straight into the object that SaveConfig stores.
	/// </summary>
	public class AppConfigNode {
		readonly JsonNode _config;
		readonly string _serviceName;

		internal AppConfigNode(JsonNode config, string serviceName) {
			_config = config;
			_serviceName = serviceName;
		}

		public JsonNode Json {
			get { return _config[_serviceName]; }
			set { _config[_serviceName] = value; }
		}
	}

	public class AppConfigPackage {
		public readonly string ServiceName;
		public readonly string PackageName;
		public readonly int Version;
		internal bool IsUpdated;

		public AppConfigPackage(string serviceName, string packageName, int version) {
			ServiceName = serviceName;
			PackageName = packageName;
			Version = version;
		}
	}

	/// <summary>
	/// The internal Start and Update let the configurator call the protected hooks. The default
	/// hooks do nothing, so a package stays not updated unless the service calls
	/// SetPackageIsUpdated.
	/// </summary>
	public abstract class AppConfigService {
		//--------------------------------

		public abstract string ServiceName { get; }

		protected virtual void StartService(AppConfigurator configurator) {
		}

		protected virtual IEnumerator UpdatePackage(AppConfigurator configurator, AppConfigPackage package) {
			yield break;
		}

		protected void SetPackageIsUpdated(AppConfigPackage package) {
			package.IsUpdated = true;
		}

		internal void Start(AppConfigurator configurator) {
			StartService(configurator);
		}

		internal IEnumerator Update(AppConfigurator configurator, AppConfigPackage package) {
			return UpdatePackage(configurator, package);
		}

		//--------------------------------
	}

} // namespace ralnoBex.AppConfigurator
