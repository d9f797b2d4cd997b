using System.Xml.Serialization;

namespace ObdaRo.Api
{
    /// <summary>
    /// An entry of a menu: a PDF (<see cref="XmlFile"/>) or a video (<see cref="XmlVideo"/>).
    /// </summary>
    public abstract class XmlActionItem
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public int Version { get; set; }

        public XmlTranslation Title { get; set; }

        /// <summary>
        /// File name under the manual's ImagePath.
        /// </summary>
        public string PreviewImage { get; set; }

        /// <summary>
        /// ';'-separated search tags.
        /// </summary>
        public XmlTranslation Tags { get; set; }
    }

    public class XmlFile : XmlActionItem
    {
        public XmlTranslation Pdf { get; set; }
    }

    public class XmlVideo : XmlActionItem
    {
        public XmlTranslation File { get; set; }

        public XmlTranslation Link { get; set; }
    }
}
