/*
 * Defines the XML shape of the string resource: a stringresources root whose strings list holds
 * string elements. Each element has an id attribute and one child element per language code.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

[XmlRoot("stringresources")]
public class XMLLocalizedStringContainer
{
	[XmlArray("strings")]
	[XmlArrayItem("string")]
	public List<XMLLocalizedStringNode> xmlLocalizedStringNodes = new List<XMLLocalizedStringNode>();
}

public class XMLLocalizedStringNode {
    [XmlAttribute("id")]
    public string id;
    public string en;
    public string sk;
    public string es;
    public string pt;
    public string it;
    public string de;
    public string fr;
    public string chn;
    public string chns;
}
