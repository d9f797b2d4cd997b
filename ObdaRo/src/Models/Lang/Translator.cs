using ObdaRo.Api;

namespace ObdaRo.Models.Lang
{
    /// <summary>
    /// The app's texts, as the loaded manual holds them.
    /// </summary>
    public static class Translator
    {
        /// <summary>
        /// The text itself, so whoever keeps it follows a later language change; null for an
        /// unknown key.
        /// </summary>
        public static XmlTranslation GetTranslation(string key)
        {
            return EmlStaticValues.BRATEROManual.Texts.Find(x => x.Key == key);
        }

        /// <summary>
        /// The text in the active language; an unknown key gives the key.
        /// </summary>
        public static string Translate(string key)
        {
            return GetTranslation(key)?.Translate() ?? key;
        }
    }
}
