using System.Collections.Generic;
using System.Xml.Serialization;
using ObdaRo.Models.Lang;

namespace ObdaRo.Api
{
    /// <summary>
    /// A text of the manual with one value per language, e.g. &lt;Title&gt;&lt;T lang="de"&gt;Pumpe&lt;/T&gt;&lt;/Title&gt;.
    /// </summary>
    public class XmlTranslation
    {
        [XmlElement("T")]
        public List<XmlTranslationValue> Values { get; set; } = new List<XmlTranslationValue>();

        /// <summary>
        /// The value in the active language, else the English one.
        /// </summary>
        public string Translate()
        {
            var active = Language.Instance.ActiveLanguage.Id;
            return (Values.Find(x => x.Lang == active) ?? Values.Find(x => x.Lang == "en"))?.Value;
        }

        public static implicit operator string(XmlTranslation translation)
        {
            return translation?.Translate();
        }
    }

    public class XmlTranslationValue
    {
        [XmlAttribute("lang")]
        public string Lang { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// A text of the app's surface, found by <see cref="Key"/>.
    /// </summary>
    public class XmlUiText : XmlTranslation
    {
        [XmlAttribute]
        public string Key { get; set; }
    }
}
