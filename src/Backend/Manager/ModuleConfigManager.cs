/*
 * Loads, caches and refreshes a module configuration XML for one target, and keeps local settings
 * in an XML-serialized file. InitLocalSettingAsync reads or creates the settings and opens a
 * per-target folder in local storage; DataInitializationAsync then parses any cached configuration
 * XML, notifies the Delegate, and requests fresh data from the server. InitializationNotification
 * handles the server reply: it compares timestamps, saves and re-parses the XML when needed, and
 * reports the outcome through the Delegate. Parsing fills shared state (module list, colour map,
 * logo images) that callers read through ColorByKey and the public properties, while
 * IsConfigLoaded and IsConfigDownloading track progress across these asynchronous steps.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.IO;


using Xamarin.Forms;

using PCLStorage;

using Sources.Backend.Common;
using Sources.Backend.Service.Common;
using Sources.Backend.Service.Requests;
using static Sources.Backend.Service.Common.ServiceNotification;
using Sources.Backend.Service.Jobs; 

namespace Sources.Backend.Manager
{
	/// <summary>
	/// Module configuration manager.
	/// </summary>
	public sealed class ModuleConfigManager : ModuleManagerBase
	{
		#region Singleton

		/// <summary>
		/// Created once when the type initializes; the private constructor runs Init, so every
		/// property starts null or false.
		/// </summary>
		private readonly static ModuleConfigManager _instance = new ModuleConfigManager ();

		private ModuleConfigManager()
		{
			Init ();
		}

		#endregion
		#region Properties (external)

		/// <summary>
		/// Stays null until InitLocalSettingAsync has run; InitTargetDirectoryAsync reads TargetId
		/// from it, so that call must come first.
		/// </summary>
		public LocalSettings LocalSettings { get; private set; }

		public bool IsConfigLoaded { get; set; }

		public bool IsConfigDownloading { get; set; }

		public IConfigManagerDelegate Delegate { get; set; }

		public IFolder TargetDirectory { get; set; }

		public List<string> Modules { get; set; }

		// color attribute Module
		Dictionary<string, Color> ColorMap { get; set; }

		string LogoTitleFilename { get; set; }

		public Image LogoTitleImage{ get; set; }

		string LogoSplashScreenFilename { get; set; }

		public Image LogoSplashScreenImage{ get; set; }

		#endregion
		#region Properties (accessor)

		public static ModuleConfigManager Instance
		{
			get{ return _instance; }
		}
		#endregion

		#region Constants (XML)

		readonly string KNodeLogoTitleFilename = "logoTitleFilename";

		readonly string KNodeLogoTitleData = "logoTitleBase64";

		readonly string KNodeLogoSplashScreenFilename = "logoSplashScreenHDFilename";

		readonly string KNodeLogoSplashScreenData = "logoSplashScreenHDBase64";

		#endregion
		#region external API method/functions

		/// <summary>
		/// Clears every property, including Delegate and any parsed configuration, so calling it
		/// after setup drops loaded data and the callback target.
		/// </summary>
		public void Init ()
		{
			LocalSettings = null;

			IsConfigLoaded = false;

			IsConfigDownloading = false;

			TargetDirectory = null;

			Modules = null;

			LogoTitleFilename = null;

			LogoTitleImage = null;

			LogoSplashScreenFilename = null;

			LogoSplashScreenImage = null;

			Delegate = null;

			ColorMap = null;
		}

		/// <summary>
		/// Returns true when the cached configuration file can be read as text from the target
		/// folder; the content itself is not parsed or checked.
		/// </summary>
		public async Task<bool> IsConfigReadyAsync()
		{
			var data = await LocalConfigurationXMLFileAsync ();
			if (data != null){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Opens or creates the KTargetDirectoryPath folder, then a subfolder named after TargetId
		/// inside it, and keeps that subfolder as TargetDirectory.
		/// </summary>
		private async Task InitTargetDirectoryAsync()
		{
			var local = FileSystem.Current.LocalStorage;
			var targetId = LocalSettings.TargetId;
			TargetDirectory = 
				await local.CreateFolderAsync (LocalFilesConfig.KTargetDirectoryPath, CreationCollisionOption.OpenIfExists);
			TargetDirectory = 
				await TargetDirectory.CreateFolderAsync (targetId, CreationCollisionOption.OpenIfExists);
		}

		public async Task InitLocalSettingAsync()
		{
			LocalSettings = await ReadLocalSettingAsync ();
			// With no settings file, a fixed default TargetId is used and written out, so the next
			// start reads it back instead of recreating it.
			if (LocalSettings == null) {
				LocalSettings = new LocalSettings{
					TargetId = "ZENRALIA_VOT"
				};
				await WriteLocalSettingAsync ();
			}
			await InitTargetDirectoryAsync ();
		}

		/// <summary>
		/// Returns white when no configuration has been parsed yet (ColorMap null), when key is
		/// null, or when the key is not in the map.
		/// </summary>
		public Color ColorByKey (string key)
		{
			Color result = Color.White;
			if (ColorMap == null || key == null || !ColorMap.TryGetValue (key, out result)) {
				// TryGetValue sets result to default(Color) on a miss, so white has to be assigned
				// again here.
				result = Color.White;
			}
			return result;
		}
		#endregion

		#region WRITING (private)

		/// <summary>
		/// Serializes LocalSettings to a string and then replaces the settings file; failures are
		/// only logged, so callers carry on with the in-memory settings.
		/// </summary>
		private async Task WriteLocalSettingAsync()
		{
			try {
				var serializer = new XmlSerializer(typeof(LocalSettings));
				var dir = FileSystem.Current.LocalStorage;
				var file = await dir.CreateFileAsync(LocalFilesConfig.KSettingFilePath, CreationCollisionOption.ReplaceExisting);

				string content;
				using (StringWriter sw = new StringWriter()) {
					serializer.Serialize(sw, LocalSettings);
					content = sw.ToString();
				}
				await file.WriteAllTextAsync(content);
			}
			catch (Exception ex) {
				ConsoleManager.Instance.WriteLine ("----- ModuleConfigManager::WriteLocalSettingAsync " + ex);
			}
		}


		#endregion
		#region READING (private)

		/// <summary>
		/// Returns null when the settings file does not exist; deserialization errors are not
		/// caught here and reach InitLocalSettingAsync.
		/// </summary>
		private async Task<LocalSettings> ReadLocalSettingAsync()
		{
			LocalSettings result = null;
			var dir = FileSystem.Current.LocalStorage;

			var hasFile = await dir.CheckExistsAsync(LocalFilesConfig.KSettingFilePath);
			if (hasFile == ExistenceCheckResult.FileExists) {
				var file = await dir.GetFileAsync (LocalFilesConfig.KSettingFilePath);
				using (TextReader reader = new StreamReader(await file.OpenAsync(PCLStorage.FileAccess.Read))) {
					XmlSerializer serializer = new XmlSerializer(typeof(LocalSettings));
					result = (LocalSettings)serializer.Deserialize (reader);
				}
			}
			return result;
		}
		private async Task<string> LocalFileAsStringInTargetDirectoryAsync(string filename)
		{
			string result = null;
			var targetDirectory = await LocalTargetDirectoryAsync ();
			if (targetDirectory != null) {
				result = await Tool.ReadTextFileAsync (targetDirectory, filename);
			}
			return result;
		}

		/// <summary>
		/// Uses TargetDirectory once it is set; otherwise it returns the top-level
		/// KTargetDirectoryPath folder if it exists, or null if it does not.
		/// </summary>
		private async Task<IFolder> LocalTargetDirectoryAsync()
		{
			IFolder result = null;

			if (TargetDirectory == null) {
				var local = FileSystem.Current.LocalStorage;
				var hasFolder = await local.CheckExistsAsync (LocalFilesConfig.KTargetDirectoryPath);
				if (hasFolder == ExistenceCheckResult.FolderExists) {
					result = await local.GetFolderAsync (LocalFilesConfig.KTargetDirectoryPath);
				}
			} else {
				result = TargetDirectory;
			}
			return result;
		}
		private async Task<string> LocalConfigurationXMLFileAsync ()
		{
			return await LocalFileAsStringInTargetDirectoryAsync (LocalFilesConfig.KInitializationXmlFile);
		}


		/// <summary>
		/// Write errors are logged and not rethrown, so the returned task completes normally and
		/// the continuations in InitializationNotification still run.
		/// </summary>
		private async Task SaveConfigurationXMLFileAsync (string dataxml)
		{
			var folder = await LocalTargetDirectoryAsync ();
			try {
				// create File
				await Tool.WriteTextToFileAsync (folder, LocalFilesConfig.KInitializationXmlFile, dataxml);
			} catch (Exception ex){
				ConsoleManager.Instance.WriteLine ("----- ConfigManager::SaveConfigurationXMLFileAsync " + ex);
			}
		}

		/// <summary>
		/// Applies only the sections that are present: Modules and ColorMap are replaced when their
		/// node exists, and logos are set only when their base64 node exists. Any exception stops
		/// parsing at that point, and state applied before it is kept.
		/// </summary>
		private void LoadInitializationDataXML (string xmlData)
		{
			ConsoleManager.Instance.WriteLine ("----- ModuleConfigManager::LoadInitializationDataXML STARTED");
			try {
				var doc = XDocument.Parse (xmlData);

				Timestamp = Tool.elementValue (doc.Root, KNodeTimestamp);

				var nodeModule = doc.Root.Element (KNodeModule);
				if (nodeModule != null) {
					Modules = new List<string> ();
					var nodes = nodeModule.Elements ();
					foreach (var node in nodes) {
						Modules.Add (node.Value);
					}
				}

				var nodeColor = doc.Root.Element (KNodeColor);
				if (nodeColor != null) {
					ColorMap = new Dictionary<string, Color> ();
					var nodes = nodeColor.Elements ();
					foreach (var node in nodes) {
						// Each child element's name becomes the key and its text is read as hex; a
						// repeated element name makes Add throw, which skips the logo sections
						// that follow.
						ColorMap.Add (node.Name.ToString (), Color.FromHex (node.Value));
					}
				}

				var logoTitleNode = doc.Root.Element (KNodeLogoTitleData);
				if (logoTitleNode != null) {
					LogoTitleFilename = Tool.elementValue (doc.Root, KNodeLogoTitleFilename);
					var logoTitleString = Tool.elementValue (doc.Root, KNodeLogoTitleData);

					// An invalid base64 string throws FormatException, which the generic catch
					// logs. The lambda captures the decoded bytes, so each stream request gets a
					// new MemoryStream over them.
					byte[] logoData = System.Convert.FromBase64String (logoTitleString);

					LogoTitleImage = new Image ();
					LogoTitleImage.Source = ImageSource.FromStream (() => new MemoryStream (logoData));
				}

				var logoSplashScreenNode = doc.Root.Element (KNodeLogoSplashScreenData);
				if (logoSplashScreenNode != null) {
					LogoSplashScreenFilename = Tool.elementValue (doc.Root, KNodeLogoSplashScreenFilename);
					var logoSplashScreenString = Tool.elementValue (doc.Root, KNodeLogoSplashScreenData);

					byte[] logoData = System.Convert.FromBase64String (logoSplashScreenString);

					LogoSplashScreenImage = new Image ();
					LogoSplashScreenImage.Source = ImageSource.FromStream (() => new MemoryStream (logoData));
				}
			}
			catch (System.Xml.XmlException ex){
				ConsoleManager.Instance.WriteLine ("----- ConfigManager::LoadInitializationDataXML XmlException: " + ex);
			}
			catch (Exception ex) {
				ConsoleManager.Instance.WriteLine ("----- ConfigManager::LoadInitializationDataXML Exception: " + ex);
			}
			ConsoleManager.Instance.WriteLine ("----- ModuleConfigManager::LoadInitializationDataXML ENDED");
		}
		#endregion

		#region Protocol
		/// <summary>
		/// Parses the cached XML first so the UI can use it right away, then asks the server for
		/// current data, whose reply reaches InitializationNotification.
		/// </summary>
		public async Task DataInitializationAsync()
		{
			ConsoleManager.Instance.WriteLine ("----- ModuleConfigManager::DataInitializationAsync STARTED");
			IsConfigDownloading = true;


			var dataxml = await LocalConfigurationXMLFileAsync ();
			if (dataxml != null) {
				// The silent mode flag is set only from whether cached configuration exists: true
				// when it does, false when it does not.
				RequestManager.IsSilentMode = true;
				// Cached data is parsed only once; later calls skip parsing but still send the
				// server request.
				if (!IsConfigLoaded) {
					LoadInitializationDataXML (dataxml);
					IsConfigLoaded = true;

					Delegate.ConfigManager_localConfigLoaded ();
				}
			} else {
				RequestManager.IsSilentMode = false;
			}
				
			RequestManager.Instance.PerformInitialization (WSUtils.MRWSInitConfig,
				new WSNotification (InitializationNotification));

			ConsoleManager.Instance.WriteLine ("----- ModuleConfigManager::DataInitializationAsync ENDED");
		}


		#endregion

		/// <summary>
		/// The reply dictionary must contain the error key. On success it must also contain a
		/// WSInitializationJob whose Request is a WSInitialization carrying the XML.
		/// </summary>
		private void InitializationNotification (Dictionary<string, object> userInfo)
		{
			var error = userInfo [ServiceNotification.ServiceErrorKey] as WSError;
			if (error == null) {
				var job = userInfo [ServiceNotification.ServiceJobKey] as WSInitializationJob;
				var result = job.Request as WSInitialization;

				var serverDataXml = result.Dataxml;

				ConsoleManager.Instance.WriteLine ("--- ConfigManager::InitializationNotification: DATAXML : " + serverDataXml);

				if (IsConfigLoaded) {
					var serverTimestamp = TimestampFromXML (serverDataXml);
					// A timestamp that differs from the loaded one means new data: save it, then
					// re-parse once the save has finished.
					if (Timestamp != serverTimestamp) {
						var task = SaveConfigurationXMLFileAsync (serverDataXml);
						task.ContinueWith (saveTask => {
							LoadInitializationDataXML (serverDataXml);

							IsConfigDownloading = false;

							Delegate.ConfigManager_configFromServerUpdated ();

						});

					} else {
						IsConfigDownloading = false;
						Delegate.ConfigManager_configFromServerUnchanged ();
					}
				} else {
					// No configuration was loaded, so the server XML becomes the first local copy
					// and is reported as a local load.
					var task = SaveConfigurationXMLFileAsync (serverDataXml);
					task.ContinueWith (saveTask => {
						LoadInitializationDataXML (serverDataXml);

						IsConfigLoaded = true;
						IsConfigDownloading = false;

						Delegate.ConfigManager_localConfigLoaded ();

					});
				}
			
			} else {
				// Only an invalid-target error shows a message, but every error clears the
				// downloading flag and notifies the Delegate.
				if (error.Code == WSError.ErrorCode.WSInvalidTargetError) {
					ErrorManager.Instance.DisplayErrorMessage ("Le target est invalide");
				}
				IsConfigDownloading = false;
				Delegate.ConfigManager_errorGettingConfigFromServer ();
			}
		}
	}
}
