/*
 * Holds a menu entry's id, name and optional target page for binding; DisplayName returns Name
 * unchanged.
 */
using Xamarin.Forms;

namespace DocuApp.ViewModel
{
    public class MenuItemViewModel : ViewModelBase
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string DisplayName
        {
            get
            {
                return Name;
            }
        }

        public ContentPage Page { get; set; }

        /// <summary>
        /// Leaves Page null, for entries that open no page.
        /// </summary>
        public MenuItemViewModel(int id, string name)
        {
            ID = id;
            Name = name;
            Page = null;
        }
        public MenuItemViewModel(int id, string name, ContentPage page)
        {
            ID = id;
            Name = name;
            Page = page;
        }

    }
}
