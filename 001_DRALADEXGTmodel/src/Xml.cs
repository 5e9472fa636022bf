/*
 * Wraps XPath lookups and value reads on XmlNode, turning missing nodes or attributes into
 * exceptions unless the caller supplies a default.
 */
using System;
using System.Xml;

namespace GTLib
{
    // These functions are reused in other projects, so all exceptions refer to XmlNode as a general node
    public static class Xml
    {
        public static string GetNodeValue(XmlNode node)
        {
            // A null default means the value is required, so a null node throws.
            return GetNodeValue(node, null);
        }

        public static XmlNode GetNode(XmlNode root, string xpath)
        {
            return GetNode(root, xpath, true);
        }

        public static XmlNode GetNode(XmlNode root, string xpath, bool mustExist)
        {
            XmlNode node = root.SelectSingleNode(xpath);
            // When mustExist is false a missing node comes back as null, which the GetNodeValue
            // and GetAttrValue overloads that take a default can absorb.
            if ((node == null) & mustExist)
                throw new Exception("Node <" + root.Name + "/" + xpath + "> does not exist");
            return node;
        }

        public static string GetNodeValue(XmlNode node, string defaultValue)
        {
            // Only a null default forces the exception; an empty string is a valid default and is
            // returned as is.
            if (node == null)
                if (defaultValue == null)
                {
                    throw new Exception("XmlNode does not exist");
                }
                else
                    return defaultValue;
            else
                return node.InnerText;
        }

        public static string GetAttrValue(XmlNode node, string attrName)
        {
            return GetAttrValue(node, attrName, null);
        }

        public static string GetAttrValue(XmlNode node, string attrName, string defaultValue)
        {
            if (node == null)
                if (defaultValue == null)
                    throw new Exception("XmlNode does not exist");
                else
                    return defaultValue;
            else
            {
                // The attribute indexer yields null for an absent name, which leads to the default
                // or the exception below.
                XmlAttribute attr = node.Attributes[attrName];
                if (attr == null)
                    if (defaultValue == null)
                        throw new Exception("XmlAttribute <" + attrName + "> of <" + node.Name + "> does not exist");
                    else
                        return defaultValue;
                else
                    return attr.Value;
            }
        }
    }
}
