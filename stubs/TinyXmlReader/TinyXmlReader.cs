// Stand-in for the TinyXmlReader helper (not available), over System.Xml.XmlReader: each Read moves to the next tag
// (the declaration, an opening tag or a closing tag; a self-closing tag counts as one opening tag).
using System.IO;
using System.Xml;

public class TinyXmlReader
{
    readonly XmlReader reader;

    public string Name { get; private set; }
    public bool IsOpeningTag { get; private set; }

    public TinyXmlReader(string xml)
    {
        var settings = new XmlReaderSettings { IgnoreComments = true, IgnoreWhitespace = true, DtdProcessing = DtdProcessing.Ignore };
        reader = XmlReader.Create(new StringReader(xml.TrimStart('\uFEFF')), settings);
        Name = string.Empty;
    }

    public bool Read()
    {
        while (reader.Read())
        {
            XmlNodeType type = reader.NodeType;
            if (type == XmlNodeType.Element || type == XmlNodeType.EndElement || type == XmlNodeType.XmlDeclaration)
            {
                Name = reader.Name;
                IsOpeningTag = type != XmlNodeType.EndElement;
                return true;
            }
        }
        return false;
    }

    /// <summary>The attribute's value on the current opening tag, or null.</summary>
    public string GetAttribute(string name)
    {
        return reader.GetAttribute(name);
    }
}
