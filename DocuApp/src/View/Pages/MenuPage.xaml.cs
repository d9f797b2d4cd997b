/*
 * Code-behind for a menu page. List taps go to the view model, and the selection is then cleared.
 * The page keeps one HeaderSelected subscription on whichever view model is its binding context;
 * when that event fires, it moves GrayPillar under the matching header tab and scrolls the tab
 * strip to it. Search input without semicolons runs the search command once per distinct text.
 * After each layout pass, the media element's play state and position are restored.
 */
using System;
using DocuApp.View.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocuApp.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage
    {
        private string _lastSearchString;
        private MenuPageVm Vm => BindingContext as MenuPageVm;
        public Grid TabGridRef => TabGrid;

        public MenuPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        void ListView_MenuSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (sender is ListView l)
            {
                if(l.SelectedItem is MenuItemVm m) 
                    Vm.OnSubMenuClicked(m.Data);
                // Clearing the selection lets the same row be tapped again. The event this raises
                // carries null, which fails the pattern check, so the view model is not called
                // twice.
                l.SelectedItem = null;
            }
        }
        void ListView_FileSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (sender is ListView l)
            {
                l.SelectedItem = null;
            }
        }

        private MenuPageVm _subscribedVm;

        void ContentPage_BindingContextChanged(object sender, EventArgs e)
        {
            // The subscription moves from the previous view model to the new one, if any.
            if (_subscribedVm != null)
                _subscribedVm.HeaderSelected -= Vm_HeaderSelected;
            _subscribedVm = Vm;
            if (Vm != null)
                Vm.HeaderSelected += Vm_HeaderSelected;
        }

        void Vm_HeaderSelected(object sender, EventArgs e)
        {
            var m = Vm.CurrentMenuItem;
            // Starts at -1, so the column is the child's position minus one: a match at the third
            // child gives column 1.
            int i = -1;
            foreach (var child in TabGrid.Children)
            {
                if (child is HeaderMenuItem hm && hm.BindingContext is MenuItemVm mvm && mvm.Data == m)
                {
                    TabGrid.Children.Add(GrayPillar, i, 2);
                    // Column 0 pins the tab to the start, and the last column (count minus two)
                    // pins it to the end; any other tab is centered.
                    if (i == 0)
                        TabScroll.ScrollToAsync(hm, ScrollToPosition.Start, false);
                    else if (i == TabGrid.Children.Count - 2)
                        TabScroll.ScrollToAsync(hm, ScrollToPosition.End, false);
                    else
                        TabScroll.ScrollToAsync(hm, ScrollToPosition.Center, false);
                    return;
                }
                i++;
            }
        }

        void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue.Contains(";"))
            {
                // Putting the old text back raises this handler again. If that text was the last
                // one searched, the comparison below stops a second search.
                EntrySearch.Text = e.OldTextValue;
                return;
            }
            if (_lastSearchString!= e.NewTextValue)
            {
                _lastSearchString = e.NewTextValue;
                Vm.SearchCommand.Execute(e.NewTextValue);
            }
        }

        void EntrySearch_Focused(object sender, FocusEventArgs e)
        {
            EventTrackerHelper.TrackOpenPageEvent("Suche", null);

        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            Device.BeginInvokeOnMainThread(() =>
            {
                var playing = playerElement.CurrentState == MediaElementState.Playing;
                var pos = playerElement.Position;
                playerElement.Pause();
                if (playing)
                    playerElement.Play();
                // The position is restored in a separate, later dispatch, which queues it behind
                // the pause and play calls.
                Device.BeginInvokeOnMainThread(() =>
                {
                    playerElement.SetValue(MediaElement.PositionProperty, pos);
                });
            });
        }
    }
}
