/*
 * Data holder for one media item: its identifiers, file name, source, caption fields, a
 * downloading flag and a PCLStorage folder reference.
 */
using PCLStorage;

namespace Sources.Backend.Data.ModuleArticle
{
    public class Media
    {

        public Media ()
        {
        }

        public string PublicationId { get; set; }
        public string Uid { get; set; }
        public string Filename { get; set; }
        public string Src { get; set; }
        public string Title { get; set; }
        public string Legend { get; set; }
        public string Credit { get; set; }
        public bool IsDownloading { get; set; }

        public IFolder MediaFolder { get; set; }

    }

}
