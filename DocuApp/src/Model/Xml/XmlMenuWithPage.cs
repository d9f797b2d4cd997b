/*
 * Menu entry that carries a page factory; XmlIgnore keeps the delegate out of XML serialization.
 */
using System;
using System.Xml.Serialization;
using ObdaRo.Api;
using Xamarin.Forms;

namespace DocuApp.Model.Xml {
  public class XmlMenuWithPage : XmlMenu {
    [XmlIgnore]
    public Func<Page> Page { get; set; }
  }
}
