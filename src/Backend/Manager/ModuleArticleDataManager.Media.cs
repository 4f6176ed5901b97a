using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PCLStorage;
using Xamarin.Forms;

using Sources.Backend.Data.ModuleArticle;
using Sources.Backend.Download;
using Sources.Backend.Extension;
using Sources.Backend.Service.Common;

namespace Sources.Backend.Manager
{
	/// <summary>
	/// The media part of the manager: every media of the loaded articles is downloaded in the
	/// background, and an article's small image turns from the placeholder to its first image once
	/// that file is on disk.
	/// </summary>
	public sealed partial class ModuleArticleDataManager
	{
		public string Local_ImageFolderPath()
		{
			return this.ModuleArticleMediaDirectoryString;
		}

		private async Task InitAdditionalMediaDownloadQueue()
		{
			IEnumerable<Article> articles = this.ArticleAccueilList.Concat(this.ArticleRubriqueMap.Values.SelectMany(list => list)).Distinct();
			var jobs = new List<MediaDownloadJob>();
			foreach (Article article in articles.Where(article => article.Medias != null))
			{
				Media firstMedia = this.FirstImageInArticle(article);
				foreach (Media media in article.Medias)
				{
					this.LookForSubMediaFolder(media);
					if (media.MediaFolder == null)
					{
						await this.OpenOrCreateSubMediaFolderAsync(media);
					}

					if (await media.MediaFolder.CheckExistsAsync(media.Filename) != ExistenceCheckResult.FileExists)
					{
						jobs.Add(new MediaDownloadJob(media, userInfo => {
							if (userInfo[ServiceNotification.ServiceErrorKey] == null && media == firstMedia)
							{
								this.ShowSmallImageAsync(article, media).Forget();
							}
						}));
					}
					else if (media == firstMedia)
					{
						await this.ShowSmallImageAsync(article, media);
					}
				}
			}
			// The jobs are queued together, after every check, so that a job ending meanwhile
			// does not meet the queue being filled.
			jobs.ForEach(job => this.AdditionalMediaDownloadJobQueue.AddJobToQueue(job));
		}

		private async Task ShowSmallImageAsync(Article article, Media media)
		{
			ImageSource imageSource = await this.ImageSourceFromDiskAsync(media);
			Device.BeginInvokeOnMainThread(() => article.SmallImageSource = imageSource);
		}
	}
}
