/*
 * Shows one article as HTML in a web view. SetArticle stores the article, and each time the page
 * appears a loading placeholder and then the article page are written into the HTML source, with
 * the manager's shared style in the head. RefreshWebView pushes _htmlContent into the source, and
 * the SizeChanged and OnBindingContextChanged handlers push it again on resize or source change.
 * RefreshAsync_OLD composes a richer page with title, date, a highlighted first image, the content
 * and a slideshow of the other images, queueing downloads for images not yet on disk;
 * GetMediaNotification logs finished downloads.
 */
using Sources.Backend.Common;
using Sources.Backend.Data.ModuleArticle;
using Sources.Backend.Download;
using Sources.Backend.Manager;
using Sources.Backend.Service.Common;
using PCLStorage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sources.UI
{
    public partial class ArticleDetailPage : ContentPage
    {
        /// <summary>
        /// Format templates: doubled braces are literal CSS braces under string.Format, and {0}
        /// receives the color text from Tool.FormatHtml.
        /// </summary>
        const string KBodyCSS  = "body {{ text-align:center; margin:0; padding:0; font-family: 'Arial', 'Trebuchet', 'Tahoma'; background-color:{0};}}";
        const string KTitleCSS = "h1.zendero-title {{ margin-top:8px;margin-bottom:8px;font-weight:bold; text-align:left; color:{0};}}";

        string _cssFile;
        private Media _firstMedia;
        private string _htmlContent;
        /// <summary>
        /// Created at construction so RefreshWebView and the resize handler always have a source to
        /// write into.
        /// </summary>
        private HtmlWebViewSource _customHtmlWebSource = new HtmlWebViewSource();
        public ArticleDetailPage()
        {
			InitializeComponent();

			BindingContext = this;

			// On resize the same HTML is reapplied; clearing it first makes the second assignment
			// a real property change, so the view reloads even when the content is unchanged.
			this.SizeChanged += (sender, e) => {
				_customHtmlWebSource.Html = string.Empty;
				_customHtmlWebSource.Html = _htmlContent;
			};

			// Get Resource css file
			var assembly = typeof(ArticleDetailPage).GetTypeInfo().Assembly;
			// Reads the embedded stylesheet once; BuildCSS places it between the body rule and the
			// title rule.
			Stream stream = assembly.GetManifestResourceStream("lorrotec.Resources.article.css");

			using (var reader = new StreamReader(stream))
			{
				_cssFile = reader.ReadToEnd();
			}
        }

        public Color CustomBackgroundColor { get; set; }
        public Color CustomTitleColor { get; set; }
        public Sources.Backend.Data.ModuleArticle.Article Article { get; private set; }

		public HtmlWebViewSource CustomHtmlWebSource
		{
			get { return _customHtmlWebSource; }
			set
			{
				_customHtmlWebSource = value;
				OnPropertyChanged("CustomHtmlWebSource");
			}
		}

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Whenever the current source reports any property change, a new HtmlWebViewSource
            // carrying the latest _htmlContent and the page's binding context is posted to the
            // main thread, so the UI update runs there whatever thread raised the change.
            webView.Source.PropertyChanged += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    webView.Source = new HtmlWebViewSource { BindingContext = BindingContext, Html = _htmlContent };
                });
            };
        }

        /// <summary>
        /// Must be called before the page appears, because Refresh reads Article.Content.
        /// </summary>
        public void SetArticle(Sources.Backend.Data.ModuleArticle.Article article)
        {
            this.Article = article;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
			// A placeholder is pushed first; Refresh then builds the article page and pushes it in
			// turn.
			_htmlContent = "<p align=\"center\"> Chargement en cours...</p>";
			RefreshWebView();
			Refresh(false);
        }

		#region Manage WebView

		private void RefreshWebView()
		{
			// Clearing before reassigning guarantees a change notification even when _htmlContent
			// equals the current Html.
			_customHtmlWebSource.Html = string.Empty;
			_customHtmlWebSource.Html = _htmlContent;
		}

        private string BuildCSS()
        {
            // Body rule first, then the embedded file, then the title rule: with equal
            // specificity, later CSS rules win over earlier ones.
            var backgroundColor = Tool.FormatHtml(CustomBackgroundColor);
			var bodyCss = string.Format(KBodyCSS, backgroundColor);

			var titleColor = Tool.FormatHtml(CustomTitleColor);
			var titleCss = string.Format(KTitleCSS, titleColor);

			return string.Format("<style>{0}{1}{2}</style>", bodyCss, _cssFile, titleCss);
        }

		private string ImageHtmlCode(Media media, string filePath)
		{
            string html = "<div class='zendero-img'>";

			string imgTitle = media.Title;
            if (imgTitle != String.Empty)
            {
                html += string.Format("<div class='zendero-img-title'>{0}</div>", imgTitle);
            }
         
            // Update image height
			double imgHeight = (Height * 0.75);
			var imgHeightValue = string.Format("{0}", (int)(imgHeight + 0.5));

			html += string.Format("<div class='zendero-highlight-img' style='background-image:url(file://{0});height:{1}px'></div>", filePath, imgHeightValue);
			ConsoleManager.Instance.WriteLine("--- IMAGE HTML: " + html);
			html += "</div>";
			return html;
		}
        
        async Task<string> AdditionalImageAsync(List<Media> medias, bool noDownload)
		{
			// The slideshow wrapper is opened only when there are at least two medias, and closed
			// under the same test at the end.
			string html = (medias.Count > 1) ? "<div class='zendero-slideshow-deck'>" : "";

			var mediaLocalUrlPath = ModuleArticleDataManager.Instance.Local_ImageFolderPath();

            foreach (Media media in medias)
			{
                // Display all the image except the first
				if (media == _firstMedia)
					continue;

				var imageSourcePath = System.IO.Path.Combine(mediaLocalUrlPath, media.Filename);
				var imageSource = await ModuleArticleDataManager.Instance.ImageSourceFromDiskAsync(media);
				// Images already on disk become linked cards carrying the media Uid; missing ones
				// are queued for download unless noDownload is set, and add no HTML on this pass
				// either way.
				if (imageSource != null)
				{                    
                    html += string.Format("<div class='zendero-slideshow-card'><a href='zendero://display/&mediaId={0}'>", media.Uid);

					string imgTitle = media.Title;
					if (imgTitle != string.Empty)
					{
						html += string.Format("<div class='zendero-slideshow-caption'>{0}</div>", imgTitle);
					}
					html += string.Format("<img src='file://{0}' alt='{1}'/></a></div>", imageSourcePath, imgTitle);
				}
				else if (noDownload == false)
				{
					MediaDownloadJob downloadMediaJob = new MediaDownloadJob(media, GetMediaNotification);
					ModuleArticleDataManager.Instance.AddMediaDownloadJob(downloadMediaJob);
				}
			}

			html += (medias.Count > 1) ? "</div>" : "";
			return html;
		}

		private void Refresh(bool noDownload)
		{
            // Builds a minimal page: the manager's shared style in the head and the article's own
            // HTML as the body.
            string style = ModuleArticleDataManager.Instance.Style;
            string html = "<!DOCTYPE HTML><html><head><meta charset='utf-8'/>";
            html += string.Format("<style>{0}</style>", style);
            html += "</head>";
            html += "<body>";
            html += Article.Content;
            html += "</body></html>";

            _htmlContent = html;

			RefreshWebView();
		}

		private async Task RefreshAsync_OLD(bool noDownload)
		{
			string html = "<!DOCTYPE HTML><html><head><meta charset='utf-8'/>";

			html += BuildCSS();

			html += "</head>";
			html += "<body>";
			html += "<div class='zendero-main'>";
			html += string.Format("<h1 class='zendero-title'>{0}</h1>", Article.Title);

			// Add Date
			if (!string.IsNullOrEmpty(Article.DateAndTime))
			{
				var readableDate = ModuleArticleDataManager.Instance.ReadableDate(Article.DateAndTime);
				html += string.Format("<div class='zendero-auteur'>{0}</div>", readableDate);
			}

			// Add media
			var manager = ModuleArticleDataManager.Instance;

			// The first image is remembered in _firstMedia so AdditionalImageAsync skips it,
			// whether or not its file is on disk yet.
			var firstMedia = manager.FirstImageInArticle(Article);
			if (firstMedia != null)
			{
				_firstMedia = firstMedia;
				var imageSource = await manager.ImageSourceFromDiskAsync(firstMedia);
				if (imageSource != null)
				{
					string filePath = manager.MediaFullFilename(firstMedia);
					html += ImageHtmlCode(firstMedia, filePath);
				}
				else if (noDownload == false)
				{
					MediaDownloadJob downloadMediaJob = new MediaDownloadJob(firstMedia, GetMediaNotification);
					manager.AddMediaDownloadJob(downloadMediaJob);
				}
			}

			html += Article.Content;

			// Extra images are appended only when the article has more than one media, since the
			// first is already shown above the content.
			if (Article.Medias != null && Article.Medias.Count > 1)
			{
				html += await AdditionalImageAsync(Article.Medias, noDownload);
			}
			html += "</div></body></html>";

			_htmlContent = html;

			RefreshWebView();
		}

		#endregion

		#region MediaDownload notifiaction

		private void GetMediaNotification(Dictionary<string, object> userInfo)
		{
			// A null error entry means the download succeeded; the job entry then gives the media
			// whose filename is logged. Failed downloads get no handling here.
			var error = userInfo[ServiceNotification.ServiceErrorKey] as WSError;
			if (error == null)
			{
				var job = (userInfo[ServiceNotification.ServiceJobKey] as MediaDownloadJob);
				Media media = job.Media;
				ConsoleManager.Instance.WriteLine("ArticleDetailPage::GetMediaNotification:: " + media.Filename);
			}
		}
        
        #endregion
	}
}
