using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace ObdaRo.Api
{
    /// <summary>
    /// A menu of the manual; a list absent from the XML stays null.
    /// </summary>
    public class XmlMenu
    {
        [XmlAttribute]
        public string Id { get; set; }

        public XmlTranslation Title { get; set; }

        [XmlIgnore]
        public List<XmlMenu> SubMenus { get; set; }

        [XmlIgnore]
        public List<XmlActionItem> Files { get; set; }

        /// <summary>
        /// XmlSerializer fills a list property with an empty list even when its element is absent,
        /// but leaves an array null: these arrays carry the two lists.
        /// </summary>
        [XmlArray("SubMenus"), XmlArrayItem("Menu")]
        public XmlMenu[] SubMenusXml
        {
            get => SubMenus?.ToArray();
            set => SubMenus = value?.ToList();
        }

        [XmlArray("Files"), XmlArrayItem("File", typeof(XmlFile)), XmlArrayItem("Video", typeof(XmlVideo))]
        public XmlActionItem[] FilesXml
        {
            get => Files?.ToArray();
            set => Files = value?.ToList();
        }

        /// <summary>
        /// The first item of this menu or its sub menus, depth first, that matches.
        /// </summary>
        public XmlActionItem FirstOrDefaultRecursive(Func<XmlActionItem, bool> predicate)
        {
            return WhereRecursive(predicate).FirstOrDefault();
        }

        /// <summary>
        /// The items of this menu and of all its sub menus, depth first, that match.
        /// </summary>
        public IEnumerable<XmlActionItem> WhereRecursive(Func<XmlActionItem, bool> predicate)
        {
            var own = Files?.Where(predicate) ?? Enumerable.Empty<XmlActionItem>();
            var sub = SubMenus?.SelectMany(x => x.WhereRecursive(predicate)) ?? Enumerable.Empty<XmlActionItem>();
            return own.Concat(sub);
        }
    }
}
