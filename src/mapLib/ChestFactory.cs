/*
 * Zenject factory that creates a Chest from an id, its XML node and server JSON.
 */
using System.Xml;
using LitJson;

using Zenject;

namespace mapLib
{
	public class ChestFactory : Factory<int, XmlNode, JsonData, Chest>
	{
	}
}
