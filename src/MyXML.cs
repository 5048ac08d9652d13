using System.Text;
using System.Xml;

namespace LordaVo.IO
{
    /// <summary>
    /// Writes an XML file element by element, and finds children of read nodes by name.
    /// </summary>
    public class MyXML
    {
        private readonly XmlTextWriter m_Writer;

        public MyXML(string filename)
        {
            m_Writer = new XmlTextWriter(filename, Encoding.UTF8);
            m_Writer.Formatting = Formatting.Indented;
            m_Writer.WriteStartDocument();
        }

        public void AddElement(string name)
        {
            m_Writer.WriteStartElement(name);
        }

        public void AddAttribute(string name, string value)
        {
            m_Writer.WriteAttributeString(name, value);
        }

        /// <summary>
        /// Writes a whole element &lt;name&gt;value&lt;/name&gt;.
        /// </summary>
        public void AddEndElement(string name, string value)
        {
            m_Writer.WriteElementString(name, value);
        }

        public void EndElement()
        {
            m_Writer.WriteEndElement();
        }

        public void Close()
        {
            m_Writer.WriteEndDocument();
            m_Writer.Close();
        }

        /// <summary>
        /// The first node of the list with that name, or null.
        /// </summary>
        public static XmlNode FromList(XmlNodeList list, string name)
        {
            foreach (XmlNode node in list)
            {
                if (node.Name == name) return node;
            }
            return null;
        }

        /// <summary>
        /// The inner text of the node's child with that name.
        /// </summary>
        public static string FromList(XmlNode node, string name)
        {
            return FromList(node.ChildNodes, name).InnerText;
        }
    }
}
