using System;

using Microsoft.AppCenter.Crashes;

using ObdaRo.Api;
using ObdaRo.Models.Lang;

using DocuApp.Model.Xml;
using DocuApp.View.InformationView;

namespace DocuApp.Model {
  /// <summary>
  /// Singleton holding app-wide setup; the private constructor keeps Instance the only object.
  /// </summary>
  public sealed class MainModel {

    public static MainModel Instance { get; } = new MainModel();

    private MainModel() {

    }

    /// <summary>
    /// Each call appends another info menu to the shared menu list, so call it once.
    /// </summary>
    public void Init() {
      AddInfoPage();
    }

    private void AddInfoPage() {
      try {
        var info = new XmlMenu() {
          Id = "info",
          Title = Translator.GetTranslation("Info"),
          SubMenus = new System.Collections.Generic.List<XmlMenu>(){
                     new XmlMenuWithPage() {
                       Id = "app-version",
                       Title = Translator.GetTranslation("AppVersion"),
                       Page = () => { return new AppVersion(); }
                     },
                     new XmlMenuWithPage() {
                       Id = "herstellerkontakt",
                       Title = Translator.GetTranslation("Contact"),
                       Page = () => { return new ManufacturerContact(); }
                     },
                     new XmlMenuWithPage() {
                       Id = "urheberschutz",
                       Title = Translator.GetTranslation("Copyright"),
                       Page = () => { return new Copyright(); }
                     },
          }
        };

        // Any failure while building or adding the menu is reported to App Center and swallowed,
        // leaving the app running without the info menu.
        ObdaRo.EmlStaticValues.BRATEROManual.Menus.Add(info);
      }
      catch (Exception exc) {
        Crashes.TrackError(exc);
      }
    }
  }
}
