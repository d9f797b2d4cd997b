/*
 * Wraps an XmlMenu for binding. It exposes the menu's title and a ClickCommand that passes the
 * wrapped XmlMenu to the callback given to the constructor; with a null callback a click does
 * nothing.
 */
using System;
using ObdaRo.Api;
using Xamarin.Forms;
namespace DocuApp.View.Controls
{
    public class MenuItemVm
    {
        public XmlMenu Data { get; }

        public string Title => Data.Title;
        public Action<XmlMenu> OnClicked { get; }

        public MenuItemVm(XmlMenu data, Action<XmlMenu> onClicked)
        {
            Data = data;
            OnClicked = onClicked;
            ClickCommand = new Command(ExecuteClicked);
        }

        public Command ClickCommand { get; }

        void ExecuteClicked()
        {
            OnClicked?.Invoke(Data);
        }
    }
}
