// Stand-in for the TelraTia framework's SecurityElement extensions: child lookup by tag and attribute checks on System.Security.SecurityElement.
using System.Collections;
using System.Security;

namespace TelraTia.Extensions
{
    public static class SecurityElementExtensions
    {
        /// <summary>The element's direct children with that tag, in document order (an empty list when there are none).</summary>
        public static ArrayList GetElementsByTagName(this SecurityElement element, string tag)
        {
            ArrayList elements = new ArrayList();
            if (element.Children != null)
            {
                foreach (SecurityElement child in element.Children)
                {
                    if (child.Tag == tag)
                    {
                        elements.Add(child);
                    }
                }
            }
            return elements;
        }

        /// <summary>True when the element carries every one of the attributes named.</summary>
        public static bool HasAttributes(this SecurityElement element, params string[] attributeNames)
        {
            Hashtable attributes = element.Attributes;
            foreach (string attributeName in attributeNames)
            {
                if (attributes == null || !attributes.ContainsKey(attributeName))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
