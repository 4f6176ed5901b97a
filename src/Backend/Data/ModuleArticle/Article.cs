/*
 * Holds one article's text, flags, categories, media and display colours as a bindable object.
 * Only SmallImageSource and CellHeight raise PropertyChanged when set, so a bound view updates for
 * those two alone; later changes to the other properties send no notice.
 */
using PCLStorage;
using RestSharp;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Sources.Backend.Data.ModuleArticle
{
    public class Article : INotifyPropertyChanged
    {
        // Fields
        private ImageSource _smallImageSource;
        private int _cellHeight;

        // Constructor
        public Article()
        {
        }
        // Propriété de classe et status
        public string PublicationId { get; set; }
        public string Title { get; set; }
        public string Author { get; set; }
        public string Resume { get; set; }
        public string Content { get; set; }
        public string DateAndTime { get; set; }
        public bool IsALaUne { get; set; }
        public bool IsAccueil { get; set; }
        public bool IsALaUneAccueil { get; set; }
        public List<string> Categories { get; set; }
        public List<Media> Medias { get; set; }
        public Color TitleColor { get; set; }
        public Color ResumeColor { get; set; }
        public ImageSource SmallImageSource
        {
            get { return _smallImageSource; }
            set
            {
                // The field is stored before the notice is raised, so a handler that reads the
                // property sees the new value; assigning an unchanged value still notifies.
                _smallImageSource = value;
                this.OnPropertyChanged("SmallImageSource");
            }
        }
        public int CellHeight
        {
            get { return _cellHeight; }
            set
            {
                _cellHeight = value;
                this.OnPropertyChanged("CellHeight");
            }
        }

        // Event key
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Returns early when nothing has subscribed, since invoking a null delegate would
            // throw NullReferenceException; callers pass the exact property name so bindings can
            // match it.
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
