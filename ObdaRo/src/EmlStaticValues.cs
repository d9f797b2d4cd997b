using System.IO;
using System.Xml.Serialization;
using ObdaRo.Api;

namespace ObdaRo
{
    public static class EmlStaticValues
    {
        /// <summary>
        /// The loaded manual.
        /// </summary>
        public static XmlManual BRATEROManual { get; set; }

        /// <summary>
        /// Reads a manual XML and makes it the loaded manual.
        /// </summary>
        public static XmlManual LoadManual(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                BRATEROManual = (XmlManual)new XmlSerializer(typeof(XmlManual)).Deserialize(reader);
            }
            return BRATEROManual;
        }
    }
}
