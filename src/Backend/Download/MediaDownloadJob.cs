/*
 * Runs as a Job. Start marks the Media as downloading and hands its Src to an EDDownloadRequest,
 * with this job as the request's delegate. When the request reports back, EDRequest_finished
 * stores the bytes through PCLStorage, clears the downloading flag, ends the job and then calls
 * the notification. Error ends up holding the request's failure, or an internet access error if
 * storing failed, and stays null on success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using PCLStorage;

using Sources.Backend.Data.ModuleArticle;
using Sources.Backend.Manager;
using Sources.Backend.Service.Common;
using Sources.Backend.Service.JobsManagement;

namespace Sources.Backend.Download
{
	/// <summary>
	/// Downloads one media into its article's media folder, under its filename, then ends so that
	/// its queue moves on and tells its notification, as a WSRequestJob does.
	/// </summary>
	public class MediaDownloadJob : Job, IEDDownloadRequestDelegate
	{
		/// <summary>
		/// May be null; then nobody is told when the job ends.
		/// </summary>
		private ServiceNotification.WSNotification _serviceNotification;

		public MediaDownloadJob(Media media, ServiceNotification.WSNotification serviceNotification)
		{
			Media = media;
			_serviceNotification = serviceNotification;
		}

		public Media Media { get; private set; }

		public WSError Error { get; set; }

		public override void Start()
		{
			base.Start();
			Media.IsDownloading = true;
			EDDownloadRequest request = new EDDownloadRequest { Url = Media.Src, Delegate = this };
			request.Start();
		}

		public void EDRequest_finished(EDDownloadRequest request)
		{
			// The continuation runs once SaveAsync has ended, whether or not the save worked.
			// JobTerminated comes before the notification, so the queue can already start its next
			// job before the listener reads Error.
			SaveAsync(request).ContinueWith(saveTask => {
				Media.IsDownloading = false;
				JobTerminated();

				if (_serviceNotification != null)
				{
					Dictionary<string, object> info = new Dictionary<string, object>();
					info.Add(ServiceNotification.ServiceErrorKey, this.Error);
					info.Add(ServiceNotification.ServiceJobKey, this);
					_serviceNotification(info);
				}
			});
		}

		private async Task SaveAsync(EDDownloadRequest request)
		{
			// A failed request skips the save entirely, and its error is the one reported.
			Error = request.Error;
			if (Error != null)
			{
				return;
			}
			try
			{
				ModuleArticleDataManager manager = ModuleArticleDataManager.Instance;
				manager.LookForSubMediaFolder(Media);
				if (Media.MediaFolder == null)
				{
					await manager.OpenOrCreateSubMediaFolderAsync(Media);
				}
				// ReplaceExisting yields an empty file, so writing Data from offset 0 leaves no
				// tail of an older, longer copy.
				IFile file = await Media.MediaFolder.CreateFileAsync(Media.Filename, CreationCollisionOption.ReplaceExisting);
				using (Stream stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
				{
					await stream.WriteAsync(request.Data, 0, request.Data.Length);
				}
			}
			catch (Exception ex)
			{
				ConsoleManager.Instance.WriteLine("----- MediaDownloadJob::SaveAsync " + ex);
				// Folder and file failures are reported with the same internet access error as a
				// failed download.
				Error = WSError.ErrorWithDomain(WSError.DomainCode.WSInternet, WSError.ErrorCode.WSInternetAccessError,
					"erreur de téléchargement à localiser");
			}
		}
	}
}
