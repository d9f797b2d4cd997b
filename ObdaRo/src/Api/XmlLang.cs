using System.Xml.Serialization;

namespace ObdaRo.Api
{
    /// <summary>
    /// A language of the manual: Id is a culture name, Translations its name in each language.
    /// </summary>
    public class XmlLang
    {
        [XmlAttribute]
        public string Id { get; set; }

        public XmlTranslation Translations { get; set; }
    }
}
