/*
 * Tests ToolWindowLoad.GetInfo against add-ons compiled at run time with CodeDom into a fresh
 * temporary folder, checking the exception messages for a missing file, a missing class and a
 * class not derived from ToolWindow.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using Library;
using Microsoft.CSharp;
using Xunit;

namespace Tests
{
	public class ToolWindowLoadTests
	{
		private static String NewFolder()
		{
			// The trailing separator matters because the expected messages join the folder and the
			// file name with nothing between them.
			String dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(dir);
			return dir;
		}

		private static void Compile(String a_dir, String a_name, String a_source, params String[] a_references)
		{
			CompilerParameters options = new CompilerParameters(a_references, a_dir + a_name + ".DLL");
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options, a_source);
			Assert.Empty(results.Errors);
		}

		[Fact]
		public void GetInfoReportsMissingFileAndMissingClass()
		{
			String dir = NewFolder();
			Exception missing = Assert.Throws<Exception>(() => ToolWindowLoad.GetInfo(dir, "Grid"));
			Assert.StartsWith("ToolWindowLoad.GetInfo - Cannot load file \"" + dir + "Grid.DLL\"", missing.Message);

			// The file now loads, but its only class is Other.Grid, which GetInfo reports as not
			// found.
			Compile(dir, "Grid", "namespace Other { public class Grid { } }");
			Exception no_class = Assert.Throws<Exception>(() => ToolWindowLoad.GetInfo(dir, "Grid"));
			Assert.Equal("ToolWindowLoad.GetInfo - Cannot find class \"Grid\" in file \"" + dir + "Grid.DLL\"", no_class.Message);
		}

		[Fact]
		public void GetInfoFindsDependencyInAddOnFolder()
		{
			String dir = NewFolder();
			Compile(dir, "Helper", "namespace Helper { public class Base { } }");
			Compile(dir, "Plain", "namespace Plain { public class Plain : Helper.Base { } }", dir + "Helper.DLL");

			// Reaching the derivation check means Helper.DLL, which holds Plain's base class, was
			// resolved from the same folder.
			Exception e = Assert.Throws<Exception>(() => ToolWindowLoad.GetInfo(dir, "Plain"));
			Assert.Equal("ToolWindowLoad.GetInfo - Class \"Plain\" was not derived from Library.ToolWindow", e.Message);
		}
	}
}
