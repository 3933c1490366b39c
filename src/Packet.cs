/*
 * Stores named strings in a dictionary, with a list recording the order in which names first
 * arrived; the indexer setter keeps both in step, Import copies another packet through it, and
 * MarkupOut writes the items in that order as one-line XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Library
{
	/// <summary>
	/// Named String values, kept in the order in which they were first set.
	/// </summary>
	public class Packet
	{
		private List<String> m_names = new List<String>();
		private Dictionary<String, String> m_values = new Dictionary<String, String>();

		public String this[String a_name]
		{
			get
			{
				return m_values[a_name];
			}
			set
			{
				// Replacing a value keeps the name's first position.
				if (!m_values.ContainsKey(a_name))
				{
					m_names.Add(a_name);
				}
				m_values[a_name] = value;
			}
		}

		public void Import(Packet a_from)
		{
			foreach (String name in a_from.m_names)
			{
				this[name] = a_from[name];
			}
		}

		public String MarkupOut(bool a_header)
		{
			XElement root = new XElement("Packet");
			foreach (String name in m_names)
			{
				root.Add(new XElement("Item", new XAttribute("Name", name), m_values[name]));
			}

			String text = root.ToString(SaveOptions.DisableFormatting);
			if (a_header)
			{
				text = new XDeclaration("1.0", "utf-8", null).ToString() + text;
			}
			return text;
		}
	}
}
