/*
 * Plain data holder pairing a category identifier with its display label.
 */
namespace Sources.Backend.Data.ModuleArticle
{
    public class Category
    {

        public Category ()
        {
        }

        public string UID { get; set; }
        public string Label { get; set; }

    }

}
