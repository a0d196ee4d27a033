// Stand-in for Mono's Mono.Xml.SecurityParser: parses an XML text (through System.Xml) into a System.Security.SecurityElement tree.
using System.Security;
using System.Xml;

namespace Mono.Xml
{
    public class SecurityParser
    {
        private SecurityElement m_Root;

        /// <summary>Parses the document; attribute values and text are stored escaped, as SecurityElement keeps them.</summary>
        public void LoadXml(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml.TrimStart('\uFEFF'));
            m_Root = ToSecurityElement(document.DocumentElement);
        }

        /// <summary>The root element of the last document parsed.</summary>
        public SecurityElement ToXml()
        {
            return m_Root;
        }

        private static SecurityElement ToSecurityElement(XmlElement element)
        {
            SecurityElement securityElement = new SecurityElement(element.Name);
            foreach (XmlAttribute attribute in element.Attributes)
            {
                securityElement.AddAttribute(attribute.Name, SecurityElement.Escape(attribute.Value));
            }
            string text = null;
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    securityElement.AddChild(ToSecurityElement((XmlElement)child));
                }
                else if (child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.CDATA)
                {
                    text += child.Value;
                }
            }
            if (text != null)
            {
                securityElement.Text = SecurityElement.Escape(text);
            }
            return securityElement;
        }
    }
}
