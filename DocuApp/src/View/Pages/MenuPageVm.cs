/*
 * The view model runs a manual's menu page. At construction it builds a tab header from the given
 * menus and selects the first one, which fills either Files or Menus. Clicking a submenu pushes a
 * new page with its own view model. A search runs on a worker thread over every manual menu and
 * replaces Files with the matches. A language change swaps the page for a new main page, a QR scan
 * opens a matching file or a web link, and video playback goes through a static delegate that the
 * page which appeared last takes over.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DocuApp.Data.DB;
using DocuApp.Interfaces;
using DocuApp.Model.Xml;
using DocuApp.View.Controls;
using DocuApp.ViewModel;
using ObdaRo;
using ObdaRo.Api;
using ObdaRo.Models.Lang;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DocuApp.View.Pages
{
    public class MenuPageVm : ViewModelBase
    {
        /// <summary>
        /// The page this view model changes directly: its navigation stack, tab grid and media
        /// player.
        /// </summary>
        private readonly MenuPage _page;
        private bool _isMenusVisible;
        private bool _isFilesVisible;
        private string _searchText;
        private LangItem _selectedLang;

        /// <summary>
        /// Event is fired when the headers is selected.
        /// Used to move the potition of the selected header
        /// </summary>
        public event EventHandler HeaderSelected;
        public static Action<string> ShowVideo { get; set; }
        /// <summary>
        /// Builds one LangItem for each language of the manual, separately for each view model
        /// instance.
        /// </summary>
        public List<LangItem> Langs { get; } = EmlStaticValues.BRATEROManual.Languages.ConvertAll(x =>{ return new LangItem(x); });
        public XmlMenu CurrentMenuItem { get; private set; }
        /// <summary>
        /// Header clicks and searches replace this collection instead of changing it, and the
        /// private setter raises no notification, so every replacement is followed by a Notify
        /// call.
        /// </summary>
        public ObservableCollection<ManualItemViewModel> Files { get; private set; } = new ObservableCollection<ManualItemViewModel>();
        public ObservableCollection<MenuItemVm> Menus { get; private set; } = new ObservableCollection<MenuItemVm>();
        public bool IsMenusVisible
        {
            get => _isMenusVisible;
            private set
            {
                _isMenusVisible = value;
                Notify(nameof(IsMenusVisible));
                // IsSubMenuVisible is derived from this flag, so it is notified as well.
                Notify(nameof(IsSubMenuVisible));
            }
        }
        public bool IsFilesVisible
        {
            get => _isFilesVisible;
            private set
            {
                _isFilesVisible = value;
                Notify(nameof(IsFilesVisible));
            }
        }

        public bool IsSubPage { get; }
        public bool IsMainPage => !IsSubPage;
        public bool IsSubMenuVisible => IsMainPage && IsMenusVisible;

        public string Title { get; }
        public string LangSearch => Translator.Translate("Search");
        public string LangQRScanner => Translator.Translate("QR");
        public string DisplayLangSelect => Translator.Translate("SelectLanguage");
        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                Notify(nameof(SearchText));
            }
        }
        public LangItem SelectedLang
        {
            get => _selectedLang;
            set
            {
                _selectedLang = value;
                Notify(nameof(SelectedLang));
                // A language is only applied when it differs from the active one, so selecting the
                // current language does not rebuild the page.
                if (SelectedLang.Lang != Language.Instance.ActiveLanguage)
                {
                    ChangeLanguage(SelectedLang.Lang);
                }
            }
        }

        private void ChangeLanguage(XmlLang selectedLang)
        {
            // The previous language id is read here, before ActiveLanguage is overwritten below.
            Analytics.TrackEvent("Sprache geändert", new Dictionary<string, string>
            {
                { "Vorherige Sprache", Language.Instance.ActiveLanguage.Id },
                { "Neue Sprache", selectedLang.Id }
            });
            Language.Instance.ActiveLanguage = selectedLang;

            //Recreate current page - since most of the texts depend on the language.
            var newPage = new MenuPage();
            // The replacement is always a main page over all of the manual's menus, whichever page
            // the change was made on.
            newPage.BindingContext = new MenuPageVm(newPage, EmlStaticValues.BRATEROManual.Menus, "Main", false);
            // Inserting the new page below the current one and then popping the current one shows
            // the new page without leaving the old one on the stack.
            _page.Navigation.InsertPageBefore(newPage, _page);
            _page.Navigation.PopAsync();

            Notify(nameof(LangSearch));
            Notify(nameof(DisplayLangSelect));
        }

        private ObservableCollection<MenuItemVm> HeaderMenus { get; set; }

        public MenuPageVm(MenuPage page, List<XmlMenu> menus, string title, bool isSubPage = false)
        {
            _page = page;
            Title = title;
            // The active language must be in Langs with a matching Id, because the SelectedLang
            // setter reads .Lang from the value it gets.
            SelectedLang = Langs.Find(x => x.Lang.Id == Language.Instance.ActiveLanguage.Id);

            InitHeader(menus);
            // With an empty list nothing is selected and CurrentMenuItem stays null.
            if (menus.Count > 0)
            {
                OnHeaderClicked(menus[0]); //Select first entry in header
            }

            IsSubPage = isSubPage;

            BackCommand = new Command(ExecuteBack);
            TutorialCommand = new Command(ExecuteTutorial);
            QRScannerCommand = new Command(ExecuteQRScanner);
            SearchCommand = new Command(ExecuteSearch);
            MediaCloseCommand = new Command(ExecuteMediaClose);
            // A static slot, taken by each page as it appears, so the page on the screen owns video
            // playback, also after Back.
            _page.Appearing += (sender, e) => ShowVideo = (file) =>
            {
                _page.mediaHolder.IsVisible = true;
                _page.playerElement.IsVisible = true;
                _page.playerElement.Source = new FileMediaSource { File = file };
                //Play after a delay to give magic leap time to react to window change
                Device.BeginInvokeOnMainThread(() => { _page.playerElement.Play(); });
            };
        }
        /// <summary>
        /// Lays out 2n-1 auto-width columns in row 1: headers at the even columns and separators at
        /// the odd ones between them. For 3 menus that gives 5 columns, with headers at 0, 2 and 4
        /// and separators at 1 and 3. For 0 menus the total is -1 and neither loop runs.
        /// </summary>
        private void InitHeader(List<XmlMenu> menus)
        {
            HeaderMenus = new ObservableCollection<MenuItemVm>(menus.Select(x => new MenuItemVm(x, OnHeaderClicked)));

            int dividerTotal = HeaderMenus.Count * 2 - 1; //Trenner einfügen
            for (int i = 0; i < dividerTotal; i++)
                _page.TabGridRef.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            for (int i = 0; i < dividerTotal; i++)
            {
                // The loop variable advances twice in each pass, so i is always even here, and i /
                // 2 gives the header's index.
                var headerItem = HeaderMenus[i / 2];
                _page.TabGridRef.Children.Add(new HeaderMenuItem { BindingContext = headerItem }, i, 1);
                i++;
                // After the last header, i has reached dividerTotal, so no separator is added
                // after it.
                if (i < dividerTotal)
                {
                    _page.TabGridRef.Children.Add(new HeaderSeparator(), i, 1);
                }
            }
        }

        public Command BackCommand { get; }

        private void ExecuteBack()
        {
            _page.Navigation.PopAsync();
        }

        public Command TutorialCommand { get; }

        private void ExecuteTutorial()
        {
            EventTrackerHelper.TrackOpenPageEvent("Tutorial", null);
            _page.Navigation.PushAsync(new TutorialPage());
        }

        public Command MediaCloseCommand { get; }
        private void ExecuteMediaClose(object obj)
        {
            // Hides the player and stops it, and clears its source, which undoes what ShowVideo
            // set up.
            _page.mediaHolder.IsVisible = false;
            _page.playerElement.IsVisible = false;
            _page.playerElement.Stop();
            _page.playerElement.Source = null;
        }

        public Command QRScannerCommand { get; }
        /// <summary>
        /// The continuation after the scan is not bound to the UI thread, so the navigation and the
        /// link opening below are posted to the main thread.
        /// </summary>
        private async void ExecuteQRScanner()
        {
            EventTrackerHelper.TrackOpenPageEvent("QR-Scanner", null);
            try
            {
                var scanUri = await DependencyService.Get<IBarcodeScan>().Scan()
                    .ConfigureAwait(false);
                // A cancelled or empty scan does nothing.
                if (string.IsNullOrEmpty(scanUri))
                {
                    return;
                }

                XmlActionItem found = null;
                // Goes through the top-level menus in order and stops at the first one that
                // contains a file whose translated PDF name equals the scan text, ignoring case
                // under the current culture.
                foreach (XmlMenu menu in EmlStaticValues.BRATEROManual.Menus)
                {
                    found = menu.FirstOrDefaultRecursive(x => x is XmlFile f && f.Pdf.Translate().Equals(scanUri, StringComparison.CurrentCultureIgnoreCase));
                    if (found != null)
                    {
                        break;
                    }
                }

                if (found != null)
                {
                    var scanPage = new InfoPage
                    {
                        BindingContext = new ManualItemViewModel(new FileVm(found, DbFile.FromFile(found)))
                    };
                    Device.BeginInvokeOnMainThread(() => _page.Navigation.PushAsync(scanPage));
                }
                else if (scanUri.StartsWith("http://") || scanUri.StartsWith("https://"))
                {
                    //Is link --> head to link
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // This lambda runs later on the main thread, outside the outer try, so it
                        // needs its own catch.
                        try
                        {
                            Device.OpenUri(new Uri(scanUri));
                        }
                        catch (Exception e)
                        {
                            Crashes.TrackError(e);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Holds the source of the newest search, so starting a search or clearing the text can
        /// cancel the one still running.
        /// </summary>
        private CancellationTokenSource _searchTokenSource;
        public Command SearchCommand { get; }
        private void ExecuteSearch(object obj)
        {
            // A parameter that is not a string is ignored.
            if (obj is string search)
            {
                if (search.Length > 0)
                {
                    IsFilesVisible = true;
                    IsMenusVisible = false;

                    _searchTokenSource?.Cancel();
                    _searchTokenSource = new CancellationTokenSource();
                    var token = _searchTokenSource.Token;

                    // The token is also passed to Task.Run, so a search cancelled before it starts
                    // never runs.
                    Task.Run(() =>
                    {
                        // Takes the token of its own search, which a newer search cancels.
                        new Search(this, token).SearchFiles(search);
                    }, token);
                }
                else
                {
                    //Cancel search
                    _searchTokenSource?.Cancel();
                    // Clearing the text goes back to the menu that was last selected.
                    OnHeaderClicked(CurrentMenuItem);
                }
            }
        }
        /// <summary>
        /// Runs on a worker thread; it checks the token at each stage and publishes the result on the
        /// main thread only if still current, so stale results are dropped.
        /// </summary>
        private class Search
        {
            private readonly MenuPageVm _parent;
            public CancellationToken Token { get; }

            public Search(MenuPageVm parent, CancellationToken token)
            {
                Token = token;
                _parent = parent;
            }
            /// <summary>
            /// Splits the input on spaces and drops empty pieces. Input made only of spaces gives
            /// no terms and an empty result, and input containing ';' also gives an empty result.
            /// Otherwise an item matches when each term occurs, ignoring case under the active
            /// culture, in its title or in one of its translated ';'-separated tags. For example,
            /// "pump seal" matches the title "Pump" with the tags "seal;valve". Items without tags
            /// never match.
            /// </summary>
            public void SearchFiles(string searchString)
            {
                if (Token.IsCancellationRequested)
                {
                    return;
                }

                CultureInfo cultureInfo = Language.Instance.ActiveCultureInfo;
                string[] searchStrings = searchString.Split(new []{" "}, StringSplitOptions.RemoveEmptyEntries);
                ObservableCollection<ManualItemViewModel> files;
                if (searchStrings.Length > 0)
                {
                    List<XmlActionItem> linear;
                    if (searchString.Contains(";"))
                    {
                        linear = new List<XmlActionItem>();
                    }
                    else
                    {
                        linear = EmlStaticValues.BRATEROManual.Menus.SelectMany(menu => menu.WhereRecursive(@file => {
                            if (string.IsNullOrWhiteSpace(@file.Tags))
                            {
                                return false;
                            }

                            string[] tags = @file.Tags.Translate().Split(';');
                            var values = new List<string>(tags.Length + 1) {@file.Title};
                            values.AddRange(tags);
                            return MatchesAll(values, searchStrings);

                            bool MatchesAll(IEnumerable<string> source, IEnumerable<string> searchValues) {
                                foreach (string value in searchValues) {
                                    if (!source.Any(x => StringContains(x, value))) {
                                        return false;
                                    }
                                }

                                return true;
                            }

                            bool StringContains(string s, string substring) {
                                return cultureInfo.CompareInfo.IndexOf(s, substring, CompareOptions.IgnoreCase) >= 0;
                            }
                        })).ToList();
                    }

                    // The token is checked again after the scan of the tree and before the
                    // database is opened.
                    if (Token.IsCancellationRequested)
                    {
                        return;
                    }

                    // One context serves every item. The ObservableCollection constructor runs the
                    // Select completely inside the using block, so the context is not used after
                    // it is disposed.
                    using (DBContext context = new DBContext())
                    {
                        files = new ObservableCollection<ManualItemViewModel>(
                            linear.Select(file => new ManualItemViewModel(new FileVm(file, DbFile.FromFile(context, file))))
                        );
                    }
                }
                else
                {
                    files = new ObservableCollection<ManualItemViewModel>();
                }

                // Checked and published on the main thread, where newer searches and header clicks
                // run; the whole collection is replaced and the view rebinds on the notification.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (Token.IsCancellationRequested)
                    {
                        return;
                    }
                    _parent.Files = files;

                    _parent.Notify(nameof(Files));
                });
            }
        }

        /// <summary>
        /// Clears the search text and both collections, then fills Files if the menu has files, or
        /// Menus if it has submenus. Files win when a menu has both. A menu with neither shows
        /// nothing and leaves the visibility flags as they were. Any exception, such as the one a
        /// null menu causes, is caught and reported.
        /// </summary>
        public void OnHeaderClicked(XmlMenu menu)
        {
            try
            {
                CurrentMenuItem = menu;
                SearchText = "";
                Menus.Clear();
                Files.Clear();
                if (menu.Files?.Count > 0)
                {
                    using (DBContext context = new DBContext())
                    {
                        Files = new ObservableCollection<ManualItemViewModel>(
                            menu.Files.Select(file => new ManualItemViewModel(
                                new FileVm(file, DbFile.FromFile(context, file))
                            ))
                        );
                    }

                    IsFilesVisible = true;
                    IsMenusVisible = false;
                    Notify(nameof(Files), nameof(Menus));
                }
                else if (menu.SubMenus?.Count > 0)
                {
                    Menus = new ObservableCollection<MenuItemVm>(
                        menu.SubMenus.Select(x => new MenuItemVm(x, OnSubMenuClicked))
                    );

                    IsFilesVisible = false;
                    IsMenusVisible = true;
                    Notify(nameof(Menus), nameof(Files));
                }

                // Raised in every branch, including when the menu has no content.
                HeaderSelected?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        /// <summary>
        /// A menu whose SubMenus is not null, even if empty, opens a sub page that shows those
        /// submenus as its header tabs. Otherwise a menu with its own page pushes that page, and
        /// any other menu does nothing.
        /// </summary>
        public void OnSubMenuClicked(XmlMenu menu)
        {
            try
            {
                if (menu.SubMenus != null)
                {
                    var page = new MenuPage();
                    page.BindingContext = new MenuPageVm(page, menu.SubMenus, menu.Title, true);
                    _page.Navigation.PushAsync(page);
                }
                else if (menu is XmlMenuWithPage menuWithPage)
                {
                    _page.Navigation.PushAsync(menuWithPage.Page());
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        /// <summary>
        /// Wraps a language for the picker. Title and ToString give the same translated name and
        /// compute it each time they are read.
        /// </summary>
        public class LangItem
        {
            public XmlLang Lang { get; }
            public string Title => Lang.Translations.Translate();

            public LangItem(XmlLang lang)
            {
                Lang = lang;
            }
            public override string ToString()
            {
                return Lang.Translations.Translate();
            }
        }
    }
}
