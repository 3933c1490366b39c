/*
 * Checks that Import overwrites VNum in its original first place and appends Author after Comment,
 * and that MarkupOut escapes the ampersand and angle brackets, with or without the declaration.
 */
using System;
using Library;
using Xunit;

namespace Tests
{
	public class PacketTests
	{
		[Fact]
		public void ImportReplacesAndAddsAndMarkupEscapes()
		{
			Packet info = new Packet();
			info["VNum"] = "1.0";
			info["Comment"] = "Grid & <Lines>";

			Packet more = new Packet();
			more["VNum"] = "2.0";
			more["Author"] = "Me";
			info.Import(more);

			String body = "<Packet><Item Name=\"VNum\">2.0</Item><Item Name=\"Comment\">Grid &amp; &lt;Lines&gt;</Item><Item Name=\"Author\">Me</Item></Packet>";
			Assert.Equal(body, info.MarkupOut(false));
			Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + body, info.MarkupOut(true));
		}
	}
}
