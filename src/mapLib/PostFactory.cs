/*
 * Zenject factory that creates a Post from an id and its XML node.
 */
using System.Xml;

using Zenject;

namespace mapLib
{
	public class PostFactory : Factory<int, XmlNode, Post>
	{
	}
}
