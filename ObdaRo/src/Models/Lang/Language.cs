/*
 * Keeps one process-wide selected language. Its Id is saved through the settings service and
 * applied as the current thread's culture. On first access to Instance, the private constructor
 * restores the language by trying the saved token, then the current culture's two-letter name,
 * then "en". Setting ActiveLanguage saves the Id, switches the culture and raises LanguageChanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using ObdaRo.Api;
using ObdaRo.Services;

namespace ObdaRo.Models.Lang
{
    public sealed class Language
    {
        /// <summary>
        /// Assigned only through the ActiveLanguage setter, so the saved token and culture stay in
        /// step with it.
        /// </summary>
        private XmlLang _activeLanguage;

        /// <summary>
        /// Token of the last active language setting, <see cref="XmlLang.Id"/>.
        /// </summary>
        public static string SettingActiveLanguageToken
        {
            get { return SettingsService.Instance.Get("SettingActiveLanguageToken"); }
            set { SettingsService.Instance.Set("SettingActiveLanguageToken", value); }
        }
        /// <summary>
        /// Singleton instance
        /// </summary>
        public static Language Instance { get; } = new Language();

        /// <summary>
        /// Get the active language.
        /// </summary>
        public XmlLang ActiveLanguage
        {
            get { return _activeLanguage; }
            set
            {
                if (value == null) throw new ArgumentNullException();
                _activeLanguage = value;
                SettingActiveLanguageToken = _activeLanguage.Id;
                // The Id doubles as a culture name, so "en" gives the neutral English culture.
                // GetCultureInfo throws for a name it does not know.
                ActiveCultureInfo = CultureInfo.GetCultureInfo(_activeLanguage.Id);
                // Only the calling thread's cultures change.
                Thread.CurrentThread.CurrentCulture = ActiveCultureInfo;
                Thread.CurrentThread.CurrentUICulture = ActiveCultureInfo;
                // The sender is the Language type object, not this instance.
                LanguageChanged?.Invoke(typeof(Language), EventArgs.Empty);
            }
        }

        public CultureInfo ActiveCultureInfo { get; private set; }

        public event EventHandler LanguageChanged;

        private Language()
        {
            // This runs while the static Instance is being initialized, so the first
            // LanguageChanged fires before anyone can subscribe.
            ActiveLanguage = LoadActiveLanguage();
        }

        /// <summary>
        /// Load Active language value or default from <see cref="SettingsService"/>.
        /// </summary>
        private XmlLang LoadActiveLanguage()
        {
            // Get setting value, if available then return.
            var xmlLangToken = SettingActiveLanguageToken;
            if (xmlLangToken != null)
            {
                var xLang = EmlStaticValues.BRATEROManual.Languages.Find(x => x.Id == xmlLangToken);
                if (xLang != null) return xLang;
            }
            // Find by current culture.
            xmlLangToken = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            // For example, a de-DE machine culture yields "de", which is matched against the
            // language Ids.
            var xmlLang = EmlStaticValues.BRATEROManual.Languages.Find(x => x.Id == xmlLangToken);
            // If nothing matches, First below throws InvalidOperationException when no language
            // has the Id "en".
            if (xmlLang != null) return xmlLang;
            // Take first (English)
            return EmlStaticValues.BRATEROManual.Languages.First(x => x.Id == "en");
        }
    }
}
