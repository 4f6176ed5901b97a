/*
 * Loads, caches and refreshes article module data for the app: a configuration XML (colors,
 * categories, style) and a data XML (articles with their media). Each XML is first read from a
 * local file and at the same time requested from the server through RequestManager. The server
 * reply is saved to disk and then parsed, and the IModuleArticleDataDelegate is told of each
 * outcome. Parsing fills in-memory state: ColorMap, CategoryList, ArticleRubriqueMap and
 * ArticleAccueilList. ReInitAsync must run first, because it creates the module folders and job
 * queues that loading, saving and media downloads rely on. Two media download queues are
 * coordinated so the additional queue pauses while the main one works.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using PCLStorage;
using Xamarin.Forms;

using lorrotec;
using Sources.Backend.Common;
using Sources.Backend.Extension;
using Sources.Backend.Data.ModuleArticle;
using Sources.Backend.Download;
using Sources.Backend.Service.Common;
using static Sources.Backend.Service.Common.ServiceNotification;
using Sources.Backend.Service.JobsManagement;
using Sources.Backend.Service.Jobs;
using Sources.Backend.Service.Requests;
using Sources.Backend.Data;
using Sources.UI.MainMenu;

namespace Sources.Backend.Manager
{
	public sealed partial class ModuleArticleDataManager : ModuleDataManagerBase, IJobQueueDelegate
	{
		/// <summary>
		/// Shared instance used across the app; ColorByKey is also reached through it while
		/// articles are parsed.
		/// </summary>
		private static readonly ModuleArticleDataManager _instance = new ModuleArticleDataManager();

		/// <summary>
		/// Menu entries built by CreateRubriqueDataSourceMenu: the Accueil entry first, then one
		/// entry per configured category.
		/// </summary>
		public List<object> SubMenuRubriqueList;

		#region Module Article Config
		/// <summary>
		/// Element names read from the configuration XML; KNodeCategories and KNodeCategory are
		/// also used for an article's own category list.
		/// </summary>
		private readonly string KNodeCategories = "categories";
		private readonly string KNodeCategory = "category";
		#endregion


		#region Module Article Data
		/// <summary>
		/// Element names read from each article element of the data XML and from its media
		/// children; KAttrTimestamp is an attribute on the data root.
		/// </summary>
		private readonly string KNodePublicationId = "publication_id";
		private readonly string KNodeTitle = "title";
		private readonly string KNodeAuthor = "author";
		private readonly string KNodeContent = "content";
		private readonly string KNodeResume = "resume";
		private readonly string KNodeDateAndTime = "dateAndTime";
		private readonly string KNodeIsALaUne = "isALaUne";
		private readonly string KNodeIsAccueil = "isAccueil";
		private readonly string KNodeIsALaUneAccueil = "isALaUneAccueil";
		private readonly string KNodeMedias = "medias";
		private readonly string KNodeMedia = "media";
		private readonly string KNodeId = "id";
		private readonly string KNodeFilename = "filename";
		private readonly string KNodeLegend = "legend";
		private readonly string KNodeCredit = "credit";
		private readonly string KNodeSrc = "src";
		private readonly string KAttrTimestamp = "timestamp";
		#endregion

		public ModuleArticleDataManager()
		{
            Init();
        }

		#region Properties
		/// <summary>
		/// Filled only when the configuration XML has a categories node, already de-duplicated by
		/// UID.
		/// </summary>
		List<Category> CategoryList { get; set; }

		private bool IsConfigDownloading { get; set; }
		public bool IsModuleArticleConfigLoaded { get; set; }
		public	bool IsModuleArticleDataLoaded { get; private set; }
		public bool IsModuleArticleDataBeingRefreshed { get; private set; }

		/// <summary>
		/// Built from the category strings inside each article's categories element, not from
		/// CategoryList. It is replaced as a whole on every data parse.
		/// </summary>
		public Dictionary<string, List<Article>> ArticleRubriqueMap { get; set; }
		public List<Article> ArticleAccueilList { get; set; }

		private IFolder ModuleArticleDirectory { get; set; }
		private IFolder ModuleArticleMediaDirectory { get; set; }
		public string ModuleArticleMediaDirectoryString { get; set; }
		#endregion


		#region Module's graphic attibutes
		Dictionary<string, Color> ColorMap { get; set; }
		public ImageSource PlaceHolderImageSource {get; private set;}
		#endregion

		private JobQueue MediaDownloadJobQueue { get; set; }
		private JobQueue AdditionalMediaDownloadJobQueue { get; set; }

		/// <summary>
		/// Caches one opened media folder per PublicationId; it is reset on every data parse.
		/// </summary>
		private Dictionary<string, IFolder> SubMediaFolderMap { get; set; }

		public IModuleArticleDataDelegate Delegate { get; set; }

		public static ModuleArticleDataManager Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Resets flags and cached data to their unloaded state. Folders and job queues are left to
		/// ReInitAsync.
		/// </summary>
		public void Init()
		{
			this.IsConfigDownloading = false;
			this.IsModuleArticleConfigLoaded = false;
			this.IsModuleArticleDataLoaded = false;
			this.IsModuleArticleDataBeingRefreshed = false;

			this.ArticleRubriqueMap = null;
			this.ArticleAccueilList = null;

			this.ModuleArticleDirectory = null;
			this.ModuleArticleMediaDirectory = null;

			this.ColorMap = null;

			this.SubMenuRubriqueList = null;

			this.Delegate = null;

			this.PlaceHolderImageSource = ImageSource.FromFile("placeholder.png");
		}

		/// <summary>
		/// The article folder must exist before the media folder, because
		/// CreateArticleModuleMediaFolderAsync creates the media folder inside it. Only the media
		/// queue reports to this object; the additional queue is driven through the JobQueue
		/// callbacks below.
		/// </summary>
		public async Task ReInitAsync()
		{
			await this.CreateArticleModuleFolderAsync();
			await this.CreateArticleModuleMediaFolderAsync();

			this.MediaDownloadJobQueue = new JobQueue();
			this.MediaDownloadJobQueue.Delegate = this;

			this.AdditionalMediaDownloadJobQueue = new JobQueue();

			this.IsConfigDownloading = false;

			this.CategoryList = null;
			this.ColorMap = null;

			this.ArticleRubriqueMap = null;
			this.ArticleAccueilList = null;
		}

		/// <summary>
		/// Deletes both cached XML files so the next launch cannot load stale local data, then
		/// rebuilds folders and queues. ModuleArticleDirectory must already be set, so this
		/// requires an earlier ReInitAsync.
		/// </summary>
		public async Task ForceReinitAsync()
		{
			IsModuleArticleConfigLoaded = false;
			IFile LocalConfigFile = await ModuleArticleDirectory.CheckExistsAsync(LocalFilesConfig.KModuleArticleInitializationXmlFile) != ExistenceCheckResult.FileExists ? null
				: await ModuleArticleDirectory.GetFileAsync(LocalFilesConfig.KModuleArticleInitializationXmlFile);
			if (LocalConfigFile != null)
			{
				await LocalConfigFile.DeleteAsync();
			}

			IFile LocalDataFile = await ModuleArticleDirectory.CheckExistsAsync(LocalFilesConfig.KModuleArticleDataXmlFile) != ExistenceCheckResult.FileExists ? null
				: await ModuleArticleDirectory.GetFileAsync(LocalFilesConfig.KModuleArticleDataXmlFile);
			if (LocalDataFile != null)
			{
				await LocalDataFile.DeleteAsync();
			}
			this.IsModuleArticleDataBeingRefreshed = false;
			await this.ReInitAsync();
		}

		#region implements ModuleDataManagerBase

		/// <summary>
		/// The server request and the local file read run side by side. Whichever finishes first
		/// marks the config as loaded, and the other then takes its "already loaded" branch.
		/// </summary>
		public override void LaunchInitializationConfigModuleArticle()
		{
			this.IsConfigDownloading = true;
			RequestManager.Instance.PerformInitialization(WSUtils.MRWSInitModuleArticle,
														  new WSNotification(ModuleArticleInitializationNotification));

			ConsoleManager.Instance.WriteLine("----- ModuleArticleDataManager:: LaunchInitializationConfigModuleArticle !!");
			this.LocalArticleModuleXMLFileAsync(LocalFilesConfig.KModuleArticleInitializationXmlFile).ContinueWith(task =>
				{
					string dataxml = task.Result;
					// A missing local file yields null and is skipped. A config already loaded
					// from the server reply is not overwritten with the older local copy.
					if ((dataxml != null) && (this.IsModuleArticleConfigLoaded == false))
					{
						this.LoadModuleArticleInitializationXML(dataxml);
						this.IsModuleArticleConfigLoaded = true;

						this.Delegate.ModuleArticleData_localConfigLoaded();
					}
			    }
			);
		}

		/// <summary>
		/// Local data is loaded while the server is queried. The refresh flag keeps a second server
		/// request from starting while one is still pending.
		/// </summary>
		public override void LaunchInitializationDataModuleArticle()
		{			
			this.LocalArticleModuleXMLFileAsync(LocalFilesConfig.KModuleArticleDataXmlFile).ContinueWith(task =>	
					{
						string dataxml = task.Result;
						if ((dataxml != null) && (this.IsModuleArticleDataLoaded == false))
						{
							// The flag is set before parsing so that a server reply arriving
							// during the parse takes the timestamp-comparison branch.
							this.IsModuleArticleDataLoaded = true;
							this.LoadModuleArticleDataXML(dataxml);

							this.Delegate.ModuleArticleData_localDataLoaded();
						}
					}
			);

			if (this.IsModuleArticleDataBeingRefreshed == false)
			{
				this.IsModuleArticleDataBeingRefreshed = true;
				RequestManager.Instance.PerformGetArticle(new WSNotification(this.ModuleArticleDataNotification));
			}
		}
		#endregion

		/// <summary>
		/// Requires CategoryList to be non-null, meaning the configuration XML must have been
		/// parsed with a categories node.
		/// </summary>
		public void CreateRubriqueDataSourceMenu()
		{
			this.SubMenuRubriqueList = new List<object>();
			this.SubMenuRubriqueList.Add(new MenuRubrique { UID = MenuRubrique.KAccueilId, Name = MenuRubrique.KAccueilName });

			foreach(Category category in CategoryList)
			{
				this.SubMenuRubriqueList.Add(new MenuRubrique { UID = category.UID, Name = category.Label });
			}
		}

		public Color ColorByKey(string key)
		{
			Color color = Color.White;
			// A module configuration without a colors node leaves no map: every key gives white.
			if (this.ColorMap == null || !this.ColorMap.TryGetValue(key, out color))
			{
				color = Color.White;
			}
			return color;
		}

		#region Medias
		/// <summary>
		/// Requires SubMediaFolderMap, which exists only after a data XML has been parsed. A media
		/// that already has a folder keeps it.
		/// </summary>
		public void LookForSubMediaFolder(Media media)
		{
			if ((media.MediaFolder == null) &&
			    (this.SubMediaFolderMap.ContainsKey(media.PublicationId)))
			{ // Make sure we don't create the same folder several times
				media.MediaFolder = this.SubMediaFolderMap[media.PublicationId];
			}
		}

		/// <summary>
		/// OpenIfExists reuses the folder on later calls. Caching it by PublicationId lets
		/// LookForSubMediaFolder attach it to other media of the same article without touching the
		/// disk.
		/// </summary>
		public async Task<IFolder> OpenOrCreateSubMediaFolderAsync(Media media)
		{
			var subFolder = await this.ModuleArticleMediaDirectory.CreateFolderAsync(media.PublicationId, CreationCollisionOption.OpenIfExists);
			media.MediaFolder = subFolder;
			this.SubMediaFolderMap[media.PublicationId] = subFolder;

			return subFolder;
		}

		/// <summary>
		/// Unlike the initial load, this path reloads the server data without comparing timestamps.
		/// The started event fires only if no refresh was already running.
		/// </summary>
		public void RefreshArticlesFromServer()
		{
			if (this.IsModuleArticleDataBeingRefreshed == false)
			{
				this.IsModuleArticleDataBeingRefreshed = true;
				RequestManager.IsSilentMode = false;
				RequestManager.Instance.PerformGetArticle(new WSNotification(this.RefreshArticleDataNotification));   
				this.Delegate.ModuleArticleData_articleServerRefreshStarted();
			}
		}

		/// <summary>
		/// A media already downloading is not queued again. A media that is not downloading can
		/// still be added more than once.
		/// </summary>
		public void AddMediaDownloadJob(MediaDownloadJob job)
		{
			if (job.Media.IsDownloading == false )
			{
				this.MediaDownloadJobQueue.AddJobToQueue(job);
			}
		}

		/// <summary>
		/// Returns the first entry of Medias whatever its kind, or null if the list is empty.
		/// Medias must not be null.
		/// </summary>
		public Media FirstImageInArticle(Article article)
		{
			Media media = null;
			foreach(Media imedia in article.Medias)
			{// We found the first image and take it
				media = imedia;
				break;
			}
			return media;
		}

		/// <summary>
		/// Returns null when the folder or filename is missing or the file could not be read. The
		/// stream factory builds a new MemoryStream on each call, so the image can be loaded again
		/// from the same bytes.
		/// </summary>
		public async Task<ImageSource> ImageSourceFromDiskAsync(Media media)
		{
			if (media.MediaFolder == null)
			{
				ConsoleManager.Instance.WriteLine("--- ImageSourceFromDiskAsync: ASSERT");
			}
			ImageSource imageSource = null;

			if ((media.MediaFolder != null) && (media.Filename != null))
			{
				var imageBytes = await Tool.ReadBytesFileAsync(media.MediaFolder, media.Filename);
				if (imageBytes != null)
				{
					imageSource = ImageSource.FromStream(() => { return new System.IO.MemoryStream(imageBytes); });
				}
			}
			return imageSource;
		}

		/// <summary>
		/// Joins the media folder path set by CreateArticleModuleMediaFolderAsync with the
		/// article's id and the filename, for example "&lt;media dir&gt;/123/photo.jpg".
		/// </summary>
		public string MediaFullFilename(Media media)
		{
			return string.Format("{0}/{1}/{2}", ModuleArticleMediaDirectoryString, media.PublicationId, media.Filename);
		}
		#endregion
		/// <summary>
		/// Parses with the fr-FR culture, so "12/03/2015" is read day-first as 12 March 2015 and
		/// gives "jeudi 12 mars 2015". Only FormatException is caught; in that case an empty string
		/// is returned.
		/// </summary>
		public string ReadableDate(String dateStr)
		{
			var culture = new System.Globalization.CultureInfo("fr-FR");
			string RetReadableDate = string.Empty;
			try
			{
				DateTime date = DateTime.Parse(dateStr, culture);
				DayOfWeek day = date.DayOfWeek;
				string dateDay = date.Day.ToString();
				int month = date.Month;
				string dateYear = date.Year.ToString();
				string dateMonthName = culture.DateTimeFormat.GetMonthName(month);
				string dateDayName = culture.DateTimeFormat.GetDayName(day);

				RetReadableDate = string.Format("{0} {1} {2} {3}", dateDayName, dateDay, dateMonthName, dateYear);
			}
			catch (FormatException)
			{
				ConsoleManager.Instance.WriteLine("--- ModuleArticleDataManager::ReadableDate EXCEPTION BAD FORMAT: " + dateStr);

			}       
			return RetReadableDate;
		}


		#region Parse datafile auto
		/// <summary>
		/// Used by RefreshArticlesFromServer. A successful reply is always saved and reparsed, and
		/// the end or error event clears the refresh flag so a later refresh can start.
		/// </summary>
		private void RefreshArticleDataNotification(Dictionary<string, object> userInfo)
		{
			WSError error = userInfo[ServiceNotification.ServiceErrorKey] as WSError;

			if (error == null)
			{
				var getArticleJob = userInfo[ServiceNotification.ServiceJobKey] as WSGetArticleJob;
				var wsget = getArticleJob.Request as WSGetArticle;

				var serverDataXml = wsget.Dataxml;

				// SaveArticleModuleXMLFileAsync swallows write errors, so the continuation still
				// parses the in-memory XML even if the file was not written.
				Task SaveTask = this.SaveArticleModuleXMLFileAsync(serverDataXml, LocalFilesConfig.KModuleArticleDataXmlFile);
				SaveTask.ContinueWith(saveTask =>
				{
					this.LoadModuleArticleDataXML(serverDataXml);

					this.IsModuleArticleDataBeingRefreshed = false;
					this.Delegate.ModuleArticleData_articleServerRefreshEnded();
				});
			}
			else
			{
				this.IsModuleArticleDataBeingRefreshed = false;
				this.Delegate.ModuleArticleData_articleServerRefreshError(error);
			}
		}
 
		// Parse the XML when received from the server
		private void ModuleArticleDataNotification(Dictionary<string, object> userInfo)
		{
			WSError error = userInfo[ServiceNotification.ServiceErrorKey] as WSError;

			if (error == null)
			{
				var getArticleJob = userInfo[ServiceNotification.ServiceJobKey] as WSGetArticleJob;
				var wsget = getArticleJob.Request as WSGetArticle;

				var serverDataXml = wsget.Dataxml;

				// With local data already shown, the XML is saved and reparsed only when its
				// timestamp differs from Timestamp; otherwise only the refresh flag is cleared.
				if (this.IsModuleArticleDataLoaded == true)
				{	//	check if it is updated

					string newTimestamp = this.TimestampFromXML(serverDataXml);

					if (this.Timestamp != newTimestamp)
					{ //New version available
						Task SaveTask = this.SaveArticleModuleXMLFileAsync(serverDataXml, LocalFilesConfig.KModuleArticleDataXmlFile);
						SaveTask.ContinueWith(saveTask =>
						{
							this.LoadModuleArticleDataXML(serverDataXml);

							this.IsModuleArticleDataBeingRefreshed = false;
							this.Delegate.ModuleArticleData_dataFromServerUpdated();
						});
					}
					else // Repo unchanged
					{
						this.IsModuleArticleDataBeingRefreshed = false;					
					}
				}
				else // First time
				{
					// No local data existed, so the server copy becomes the first data to load and
					// is announced as localDataLoaded.
					Task SaveTask = this.SaveArticleModuleXMLFileAsync(serverDataXml, LocalFilesConfig.KModuleArticleDataXmlFile);
					SaveTask.ContinueWith(saveTask =>
					  {
						  this.LoadModuleArticleDataXML(serverDataXml);

						  this.IsModuleArticleDataLoaded = true;
						  this.IsModuleArticleDataBeingRefreshed = false;
						  this.Delegate.ModuleArticleData_localDataLoaded();
					  });
					                    
				}
			}
			else
			{ // Error		
				// => uses local data
				this.IsModuleArticleDataBeingRefreshed = false;
				this.Delegate.ModuleArticleData_errorGettingDataFromServer();
			}
		}


		private void ModuleArticleInitializationNotification(Dictionary<string, object> userInfo)
		{
			// Cleared before the outcome is checked, so it is reset on both success and error.
			this.IsConfigDownloading = false;
			 
			WSError error = userInfo[ServiceNotification.ServiceErrorKey] as WSError;

			if (error == null)
			{				
				var initializationJob = userInfo[ServiceNotification.ServiceJobKey] as WSInitializationJob;
				var wsinit = initializationJob.Request as WSInitialization;
				var serverDataXml = wsinit.Dataxml;
				ConsoleManager.Instance.WriteLine("--- ModuleArticleDataManager::ModuleArticleInitializationNotification: DATAXML : " + serverDataXml);

				// Same pattern as the data reply: reparse only when the timestamp changed, else
				// report the configuration as unchanged.
				if (this.IsModuleArticleConfigLoaded == true)
				{
					/* if local xml is already loaded, check version*/

					string newTimestamp = this.TimestampFromXML(serverDataXml);

					if (this.Timestamp != newTimestamp)
					{
						Task SaveTask = this.SaveArticleModuleXMLFileAsync(serverDataXml, LocalFilesConfig.KModuleArticleInitializationXmlFile);
						SaveTask.ContinueWith(saveTask =>
						  {
							  this.LoadModuleArticleInitializationXML(serverDataXml);

							  this.Delegate.ModuleArticleData_configFromServerUpdated();
						  });
					}
					else
					{
						this.Delegate.ModuleArticleData_configFromServerUnchanged();
					}
				}
				else
				{ // The local architecture has never been loaded
					Task SaveTask = this.SaveArticleModuleXMLFileAsync(serverDataXml, LocalFilesConfig.KModuleArticleInitializationXmlFile);
					SaveTask.ContinueWith(saveTask =>
					  {
						  // The loaded flag is set before parsing, so a local read finishing at
						  // that moment skips its own load.
						  this.IsModuleArticleConfigLoaded = true;

						  this.LoadModuleArticleInitializationXML(serverDataXml);							
						  this.Delegate.ModuleArticleData_localConfigLoaded();
					  });

				}
			}
			else // Error
			{
				this.Delegate.ModuleArticleData_errorGettingConfigFromServer();
			}
		}
		#endregion

		#region IJobQueueDelegate

		/// <summary>
		/// Only the media queue has this object as its delegate. While it runs, the additional
		/// queue is paused and then resumed when it ends, so the main downloads take priority.
		/// </summary>
		public void JobQueue_startProcessing(JobQueue queue)
		{
			if (queue == this.MediaDownloadJobQueue) 
			{
				ConsoleManager.Instance.WriteLine("ModuleArticleManager: MediaDownloadJobQueue.JobQueue_startProcessing");
				AdditionalMediaDownloadJobQueue.Pause();
			}
		}

		public void JobQueue_endProcessing(JobQueue queue)
		{
			if (queue == this.MediaDownloadJobQueue) 
			{
				ConsoleManager.Instance.WriteLine("ModuleArticleManager: MediaDownloadJobQueue.JobQueue_endProcessing");
				AdditionalMediaDownloadJobQueue.Resume();
			}
		}
		#endregion

		#region parsing
		/// <summary>
		/// Each field comes from a child element of the media node. PublicationId is filled in by
		/// ArticleFromXml.
		/// </summary>
		private Media MediaFromXml(XElement elt)
		{
			return new Media
			{
				Uid = Tool.elementValue(elt, this.KNodeId),
				Filename = Tool.elementValue(elt, this.KNodeFilename),
				Src = Tool.elementValue(elt, this.KNodeSrc),
				Title = Tool.elementValue(elt, this.KNodeTitle),
				Legend = Tool.elementValue(elt, this.KNodeLegend),
				Credit = Tool.elementValue(elt, this.KNodeCredit)
			};
		}

		private Article ArticleFromXml(XElement elt)
		{
			// Flags are true only for the exact text "true"; "True", "1" or a missing element all
			// give false.
			string strIsALaUne = Tool.elementValue(elt, this.KNodeIsALaUne);

			bool isALaUne = false;
			if ("true" == strIsALaUne)
				isALaUne = true;

			Article nodeArticle = new Article();
			nodeArticle.PublicationId = Tool.elementValue(elt, this.KNodePublicationId);
			nodeArticle.Title = Tool.elementValue(elt, this.KNodeTitle);
			nodeArticle.Author = Tool.elementValue(elt, this.KNodeAuthor);
			nodeArticle.Content = Tool.elementValue(elt, this.KNodeContent);
			nodeArticle.Resume = Tool.elementValue(elt, this.KNodeResume);
			nodeArticle.DateAndTime = Tool.elementValue(elt, this.KNodeDateAndTime);
			string strIsAccueil = Tool.elementValue(elt, this.KNodeIsAccueil);
			string strIsALaUneAccueil = Tool.elementValue(elt, this.KNodeIsALaUneAccueil);

			nodeArticle.IsALaUne = isALaUne;
			nodeArticle.IsAccueil = false;
			nodeArticle.IsALaUneAccueil = false;

			if ("true" == strIsAccueil)
				nodeArticle.IsAccueil = true;
			if ("true" == strIsALaUneAccueil)
				nodeArticle.IsALaUneAccueil = true;			

			// Medias is assigned only when a medias element exists; otherwise it keeps the
			// Article's default.
			XElement relNodeMedias = elt.Element(this.KNodeMedias);
			if (relNodeMedias != null)
			{ // Parse Medias
				List<Media> MediaList = new List<Media>();
				IEnumerable<XElement> Medialistelts = relNodeMedias.Elements(this.KNodeMedia);
				Media MediaResult = null;
				foreach (XElement nElt in Medialistelts)
				{
					MediaResult = this.MediaFromXml(nElt);
					MediaList.Add(MediaResult);
					// Each media carries its article's id, which names its sub-folder under the
					// media directory.
					MediaResult.PublicationId = nodeArticle.PublicationId;
				}
				nodeArticle.Medias = MediaList;
			}

			XElement relNodeCategories = elt.Element(this.KNodeCategories);
			if (relNodeCategories != null)
			{ // Parse Categories
				List<string> ArticleCategories = new List<string>();
                
                IEnumerable<XElement> categorylistelts = relNodeCategories.Elements(this.KNodeCategory);
                foreach (XElement xCategory in categorylistelts)
				{
                    // The element's text is used as the category key in ArticleRubriqueMap.
                    string category = (String)xCategory;
                    ArticleCategories.Add(category);
                }
                nodeArticle.Categories = ArticleCategories;
			}

			return nodeArticle;
		}
		#endregion

		private async Task CreateArticleModuleFolderAsync()
		{
			// Nested in the target folder owned by ModuleConfigManager, so that folder must exist
			// before ReInitAsync runs.
			this.ModuleArticleDirectory = await ModuleConfigManager.Instance.TargetDirectory.CreateFolderAsync(LocalFilesConfig.KModuleArticleDirectory, CreationCollisionOption.OpenIfExists);
		}

		private async Task CreateArticleModuleMediaFolderAsync()
		{
			this.ModuleArticleMediaDirectory = await ModuleArticleDirectory.CreateFolderAsync(LocalFilesConfig.KModuleArticleMediaDirectory, CreationCollisionOption.OpenIfExists);
			var documentsPath = DependencyService.Get<IFileHelper>().DocumentsPath();

			// Builds the same path as a plain string: documents path, target directory, target id,
			// article directory, then media directory. It serves MediaFullFilename, which needs a
			// path rather than an IFolder.
			var targetId = ModuleConfigManager.Instance.LocalSettings.TargetId;
			var mediaDirectoryPath = string.Format("{0}/{1}/{2}/{3}", LocalFilesConfig.KTargetDirectoryPath, 
														 targetId, 
			                                             LocalFilesConfig.KModuleArticleDirectory,
											             LocalFilesConfig.KModuleArticleMediaDirectory);			    
			
			this.ModuleArticleMediaDirectoryString = System.IO.Path.Combine(documentsPath, mediaDirectoryPath);
		}

		#region Load / Save
		/// <summary>
		/// Returns null if ReInitAsync has not yet created the module folder; callers treat null as
		/// "no local file".
		/// </summary>
		private async Task<string> LocalFileAsStringInArticleModuleDirectoryAsync(string filename)
		{
			string retString = null;

			if (this.ModuleArticleDirectory != null)
			{
				retString = await Tool.ReadTextFileAsync(this.ModuleArticleDirectory, filename);
			}

			return retString;
		}
			
		private async Task<string> LocalArticleModuleXMLFileAsync(string filename)
		{
			return await this.LocalFileAsStringInArticleModuleDirectoryAsync(filename);
		}

		/// <summary>
		/// Every exception is logged and swallowed, so the returned task completes normally and
		/// callers' continuations always run.
		/// </summary>
		private async Task SaveArticleModuleXMLFileAsync(string dataxml, String filename)
		{
			try
			{
				await Tool.WriteTextToFileAsync(this.ModuleArticleDirectory, filename, dataxml);
			}
			catch (Exception ex)
			{
				ConsoleManager.Instance.WriteLine("----- ModuleArticleDataManager::SaveArticleModuleXMLFileAsync " + ex);
			}
		}
		#endregion		

		#region Init
		/// <summary>
		/// Rebuilds the category map and home list from scratch, replacing the previous ones. Each
		/// child of the root is treated as an article. Only XmlException is caught, so the root
		/// must carry the timestamp attribute.
		/// </summary>
		private void LoadModuleArticleDataXML(string dataxml)
		{
			try
			{
                XDocument xml = XDocument.Parse(dataxml);

                this.TimestampData = xml.Root.Attribute(this.KAttrTimestamp).Value;
				 
                Article nodeArticle = null;
                List<Article> articles = null;

                this.ArticleRubriqueMap = new Dictionary<string, List<Article>>();
                this.ArticleAccueilList = new List<Article>();

				/* Parse all elements */
                IEnumerable<XElement> elts = xml.Root.Elements();
                foreach (XElement elt in elts)
                {
					nodeArticle = this.ArticleFromXml(elt); 

					// An article listed under several categories is added to each category's list,
					// so the same Article instance can appear in more than one list; an article
					// without a categories element has Categories left unset, and is in none.
					foreach(string category in nodeArticle.Categories ?? new List<string>())
					{ // Build the ArticleRubriqueMap
						bool found = this.ArticleRubriqueMap.TryGetValue(category, out articles);
						if (!found)
						{
							articles = new List<Article>();
							this.ArticleRubriqueMap.Add(category, articles);
						}
						articles.Add(nodeArticle);
					}

					if (nodeArticle.IsAccueil)
					{
						this.ArticleAccueilList.Add(nodeArticle);
					}

					// The title color comes from the configuration, so articles parsed before the
					// configuration loads get white titles.
					nodeArticle.TitleColor = ModuleArticleDataManager.Instance.ColorByKey(ConfigConst.KArticleTitleColor);
					nodeArticle.ResumeColor = Color.Gray;
					nodeArticle.SmallImageSource = this.PlaceHolderImageSource;
                }
                // The folder cache is cleared before the additional media queue is started, and
                // that start is not awaited.
                this.SubMediaFolderMap = new Dictionary<string, IFolder>();
                InitAdditionalMediaDownloadQueue().Forget();
			}
            catch (System.Xml.XmlException e)
			{
                ConsoleManager.Instance.WriteLine("----- ModuleArticleDataManager::LoadModuleArticleDataXML XmlException: " + e);
            }
		}

		/// <summary>
		/// Stores the timestamp, colors, de-duplicated categories and style. ColorMap and
		/// CategoryList are replaced only when their nodes are present, so an earlier value
		/// survives a configuration that lacks them.
		/// </summary>
		private void LoadModuleArticleInitializationXML(string dataxml)
		{
            try
            {
                XDocument xml = XDocument.Parse(dataxml);

                this.Timestamp = Tool.elementValue(xml.Root, KNodeTimestamp);

                XElement nelt = xml.Root.Element(this.KNodeColor);
                if (nelt != null)
                { // Parse colors

                    this.ColorMap = new Dictionary<string, Color>();
                    IEnumerable<XElement> elts = nelt.Elements();
                    foreach (XElement elt in elts)
                    {
                        // Keys are element names and values are hex strings; a repeated element
                        // name would make Add throw.
                        this.ColorMap.Add(elt.Name.ToString(), Color.FromHex(elt.Value));
                    }
                }

                XElement relNodeCategories = xml.Root.Element(this.KNodeCategories);
                if (relNodeCategories != null)
                { // Parse Categories
                    var purgedCategories = new Dictionary<string, string>();
                    CategoryList = new List<Category>();

                    IEnumerable<XElement> categorylistelts = relNodeCategories.Elements(this.KNodeNode);
                    foreach (XElement xCategory in categorylistelts)
                    {
                        string UID = xCategory.Element(this.KNodeUID).Value;
                        // Some categories are duplicated
                        if (!purgedCategories.ContainsKey(UID))
                        {
                            string Label = xCategory.Element(this.KNodeLabel).Value;
                            purgedCategories.Add(UID, Label);
                            Category category = new Category
                            {
                                UID = UID,
                                Label = Label
                            };
                            CategoryList.Add(category);
                        }
                    }
                }

                this.Style = Tool.elementValue(xml.Root, this.KNodeStyle);


            }
            catch (System.Xml.XmlException e)
            {
                ConsoleManager.Instance.WriteLine("----- ModuleArticleDataManager::LoadModuleArticleInitializationXML XmlException: " + e);
            }

		}
        #endregion
		/// <summary>
		/// Set from the configuration XML's style element when it is parsed.
		/// </summary>
		public string Style { get; set; }
       
	}  // End manager class
} // end namespace
