using System;
using System.IO;
using System.Reflection;

namespace Library
{
	/// <summary>
	/// Finds the assemblies an add-on depends on in the add-on's own folder.
	/// </summary>
	public class AssemblyResolve
	{
		private String m_dir;

		public AssemblyResolve(String a_dir)
		{
			m_dir = a_dir;
		}

		public Assembly EventHandler(object sender, ResolveEventArgs args)
		{
			string file = m_dir + new AssemblyName(args.Name).Name + ".DLL";

			// null lets the runtime go on as it would without this handler.
			return File.Exists(file) ? AssemblyUtility.Get(file) : null;
		}
	}
}
