/*
 * Pairs an item from the feed (XmlFile) with its stored database record (DbFile), so the two
 * versions can be compared.
 */
using System;
using DocuApp.Data.DB;
using ObdaRo.Api;

namespace DocuApp.ViewModel
{
    public class FileVm : ViewModelBase
    {

        /// <summary>
        /// True when the stored version is lower: stored 2 and feed 3 give true, while equal
        /// versions give false.
        /// </summary>
        public bool HasNewVersion => this.DbFile.Version < this.XmlFile.Version;
        public XmlActionItem XmlFile { get; }
        public DbFile DbFile { get; set; }

        public FileVm(XmlActionItem xmlFile, DbFile dbFile)
        {
            this.XmlFile = xmlFile;
            this.DbFile = dbFile;
        }


    }
}
