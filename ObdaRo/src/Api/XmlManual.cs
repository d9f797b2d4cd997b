using System.Collections.Generic;
using System.Xml.Serialization;

namespace ObdaRo.Api
{
    /// <summary>
    /// Root of the manual XML: its languages, the app's texts and the menus.
    /// </summary>
    [XmlRoot("Manual")]
    public class XmlManual
    {
        /// <summary>
        /// Address the preview images' file names are relative to.
        /// </summary>
        [XmlAttribute]
        public string ImagePath { get; set; }

        [XmlArrayItem("Lang")]
        public List<XmlLang> Languages { get; set; }

        [XmlArrayItem("Text")]
        public List<XmlUiText> Texts { get; set; }

        [XmlArrayItem("Menu")]
        public List<XmlMenu> Menus { get; set; }
    }
}
