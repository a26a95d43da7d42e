using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace utils
{
    /// <summary>
    ///     Reads the game's XML data; callable as static methods or as extensions on the nodes.
    ///     The attribute reads give 0, 0.0, false or an empty string for a missing attribute or a
    ///     null node; numbers are read in the invariant culture. Children are the element children.
    /// </summary>
    public static class XmlDataAdapter
    {
        /// <summary>
        ///     With required set, a missing attribute throws instead of reading as 0.
        /// </summary>
        public static int attrAsInt(this XmlNode node, string name, bool required = false)
        {
            var value = attribute(node, name, required);
            return string.IsNullOrEmpty(value) ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static string attrAsString(this XmlNode node, string name)
        {
            return attribute(node, name, false) ?? string.Empty;
        }

        public static float attrAsFloat(this XmlNode node, string name)
        {
            var value = attribute(node, name, false);
            return string.IsNullOrEmpty(value) ? 0f : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static double attrAsDouble(this XmlNode node, string name)
        {
            var value = attribute(node, name, false);
            return string.IsNullOrEmpty(value) ? 0.0 : double.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        ///     True for "true" (any case) and "1".
        /// </summary>
        public static bool attrAsBool(this XmlNode node, string name)
        {
            var value = attribute(node, name, false);
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        ///     Whether the node has the attribute.
        /// </summary>
        public static bool hasOwnProperty(this XmlNode node, string name)
        {
            return node?.Attributes?[name] != null;
        }

        /// <summary>
        ///     The first child that matches, or null.
        /// </summary>
        public static XmlNode findChild(this XmlNode node, Predicate<XmlNode> match)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && match(child))
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        ///     Calls action for each child, or for each that matches when a filter is given.
        /// </summary>
        public static void foreachChild(this XmlNode node, Action<XmlNode> action, Predicate<XmlNode> filter = null)
        {
            foreach (var child in getChildrenAsList(node))
            {
                if (filter == null || filter(child))
                {
                    action(child);
                }
            }
        }

        /// <summary>
        ///     Calls action for each child element of that name.
        /// </summary>
        public static void foreachChild(this XmlNode node, Action<XmlNode> action, string name)
        {
            foreach (var child in getChildrenOfType(node, name))
            {
                action(child);
            }
        }

        public static List<XmlNode> getChildrenOfType(this XmlNode node, string name)
        {
            return getChildrenAsList(node).FindAll(child => child.Name == name);
        }

        public static int countChildrenOfType(this XmlNode node, string name)
        {
            return getChildrenOfType(node, name).Count;
        }

        public static List<XmlNode> getChildrenAsList(this XmlNode node)
        {
            var children = new List<XmlNode>();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    children.Add(child);
                }
            }

            return children;
        }

        /// <summary>
        ///     The nodes keyed by the attribute's value; a later node replaces an earlier one with
        ///     the same value.
        /// </summary>
        public static Dictionary<string, XmlNode> asDictionary(this List<XmlNode> nodes, string attributeName)
        {
            var dictionary = new Dictionary<string, XmlNode>();
            foreach (var node in nodes)
            {
                dictionary[attrAsString(node, attributeName)] = node;
            }

            return dictionary;
        }

        /// <summary>
        ///     Sets the attribute and returns the node, so calls chain.
        /// </summary>
        public static XmlNode appendAttribute(this XmlNode node, string name, string value)
        {
            var attribute = node.OwnerDocument.CreateAttribute(name);
            attribute.Value = value;
            node.Attributes.SetNamedItem(attribute);
            return node;
        }

        /// <summary>
        ///     Appends a copy of a node from another document (or none) to the parent.
        /// </summary>
        public static void AppendExternalChild(this XmlNode parent, XmlNode child)
        {
            parent.AppendChild(parent.OwnerDocument.ImportNode(child, true));
        }

        /// <summary>
        ///     The root element of the XML text, in a document of its own.
        /// </summary>
        public static XmlNode nodeFromText(string text)
        {
            var document = new XmlDocument();
            document.LoadXml(text);
            return document.DocumentElement;
        }

        private static string attribute(XmlNode node, string name, bool required)
        {
            var attribute = node?.Attributes?[name];
            if (attribute == null && required)
            {
                throw new KeyNotFoundException("XML attribute \"" + name + "\" is missing");
            }

            return attribute?.Value;
        }
    }
}
