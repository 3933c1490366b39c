using System;
using System.IO;
using System.Reflection;

namespace Library
{
	public class AssemblyUtility
	{
		public static Assembly Get(String a_file)
		{
			// LoadFile takes the file by its full path and does not probe its folder, so an
			// add-on's dependencies come through AssemblyResolve.
			return Assembly.LoadFile(Path.GetFullPath(a_file));
		}
	}
}
