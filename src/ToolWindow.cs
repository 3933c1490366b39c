/*
 * Loads a plug-in window class from a DLL by reflection, either to read its descriptive fields or
 * to run its dialog. Both loaders build the file name as directory plus name plus ".DLL" and the
 * type name as name.name. While loading, they hook an AssemblyResolve handler built for the
 * directory and check that the class derives directly from Library.ToolWindow. Each loader unhooks
 * the handler and only then throws any gathered error as one exception. ToolWindow is the base
 * whose public fields the loaders read and set and whose DoWindow the plug-ins override.
 */
using System;
using System.Windows;

using System.Reflection;
using System.Security;

namespace Library
{
	public class ToolWindowLoad
	{
		// ############
		// ### INFO ###
		// ############

		public static String GetInfoXML(String a_dir, String a_name)
		{
			// Any failure surfaces as the exception thrown by GetInfo, so no XML is produced then.
			Packet info = GetInfo(a_dir, a_name);
			return info.MarkupOut(false);
		}

		public static Packet GetInfo(String a_dir, String a_name)
		{
			Packet final_info = new Packet();

			string message = String.Empty;
			// a_dir is joined as is, so it must end with a separator; "plugins/" and "Grid" give
			// "plugins/Grid.DLL" and the type "Grid.Grid".
			string file = a_dir + a_name + ".DLL";
			string path = a_name + "." + a_name;

			AssemblyResolve checker = new AssemblyResolve(a_dir);
			// The handler is added before the load so the plug-in's dependencies can resolve. The
			// try below catches every exception, so the removal after it is always reached.
			AppDomain.CurrentDomain.AssemblyResolve += checker.EventHandler;

			try
			{
				Assembly assembly = AssemblyUtility.Get(file);
				Type the_class = assembly.GetType(path);

				if (the_class == null)
				{
					message = "Cannot find class \"" + a_name + "\" in file \"" + file + "\"";
				}
				else
				{
					// Comparing the base type's full name accepts only direct subclasses; a class
					// derived from another ToolWindow subclass is rejected.
					if (the_class.BaseType.FullName == "Library.ToolWindow")
					{
						FieldInfo vn = the_class.GetField("VNum");
						FieldInfo cm = the_class.GetField("Comment");
						FieldInfo nf = the_class.GetField("Info");

						try
						{
							// The instance is made only to read its fields, so the class needs a
							// public parameterless constructor; CloseWindow then lets it go.
							object obj = Activator.CreateInstance(the_class);

							String vnum = (String)vn.GetValue(obj);
							String comm = (String)cm.GetValue(obj);
							Packet info = (Packet)nf.GetValue(obj);

							CloseWindow(obj);

							// VNum and Comment are stored first, then the plug-in's own Info
							// packet is merged in by Import.
							final_info["VNum"] = vnum;
							final_info["Comment"] = comm;

							final_info.Import(info);
						}
						catch (Exception e)
						{
							message = "Cannot make class \"" + a_name + "\" {" + e.GetBaseException().Message + "}";
						}
					}
					else
					{
						message = "Class \"" + a_name + "\" was not derived from Library.ToolWindow";
					}
				}
			}
			catch (Exception e)
			{
				message = "Cannot load file \"" + file + "\" {" + e.GetBaseException().Message + "}";
			}

			AppDomain.CurrentDomain.AssemblyResolve -= checker.EventHandler;

			// Messages are set only on failure, so an empty message means the packet is complete.
			if (message.Length > 0)
			{
				throw new Exception("ToolWindowLoad.GetInfo - " + message);
			}

			return final_info;
		}

		// Closes a window made only to read its fields, so that it does not stay among the host's
		// windows, unless it became the host's main window, where closing it would end the host.
		private static void CloseWindow(object a_window)
		{
			// The main-window test is made only when an Application exists and the caller is on
			// its thread; otherwise Close is called directly.
			if (Application.Current == null || !Application.Current.CheckAccess() || Application.Current.MainWindow != a_window)
			{
				((Window)a_window).Close();
			}
		}

		// ##############
		// ### INVOKE ###
		// ##############

		public static bool? Invoke(String a_dir, String a_name, Window the_owner, bool store_local)
		{
			// false maps to StoreNone and true to StoreLocal; StoreRemote is reachable only
			// through the longer overloads.
			ToolWindowMode the_mode = ToolWindowMode.StoreNone;
			if (store_local)
			{
				the_mode = ToolWindowMode.StoreLocal;
			}

			Packet data_bank = new Packet();

			// The short form runs the window with a fresh empty data bank, no init file, no proxy
			// setup and no action callback.
			return Invoke(a_dir, a_name, the_owner, the_mode, data_bank, null, null);
		}

		public static bool? Invoke(String a_dir, String a_name, Window the_owner, ToolWindowMode the_mode, Packet data_bank, InitFile init_parent, ProxySetup proxy_setup)
		{
			return Invoke(a_dir, a_name, the_owner, the_mode, data_bank, init_parent, proxy_setup, null);
		}

		public static bool? Invoke(String a_dir, String a_name, Window the_owner, ToolWindowMode the_mode, Packet data_bank, InitFile init_parent, ProxySetup proxy_setup, CallbackToolWindowAction f_action)
		{
			bool? d_result = null;

			string message = String.Empty;
			string file = a_dir + a_name + ".DLL";
			string path = a_name + "." + a_name;

			AssemblyResolve checker = new AssemblyResolve(a_dir);
			AppDomain.CurrentDomain.AssemblyResolve += checker.EventHandler;

			try
			{
				Assembly assembly = AssemblyUtility.Get(file);
				Type the_class = assembly.GetType(path);

				if (the_class == null)
				{
					message = "Cannot find class \"" + a_name + "\" in file \"" + file + "\"";
				}
				else
				{
					if (the_class.BaseType.FullName == "Library.ToolWindow")
					{
						FieldInfo vn = the_class.GetField("VNum");
						FieldInfo cm = the_class.GetField("Comment");
						FieldInfo rp = the_class.GetField("RPath");
						FieldInfo da = the_class.GetField("DoAction");
						MethodInfo dw = the_class.GetMethod("DoWindow");

						try
						{
							object obj = Activator.CreateInstance(the_class);

							// RPath receives the load directory before DoWindow runs. DoAction
							// keeps the constructor's null when no callback is given.
							rp.SetValue(obj, a_dir);

							if (f_action != null)
							{
								da.SetValue(obj, f_action);
							}

							try
							{
								// The order must match DoWindow's parameters: owner, mode, data
								// bank, init file, proxy setup.
								object[] params_args = new object[5];
								params_args[0] = the_owner;
								params_args[1] = the_mode;
								params_args[2] = data_bank;
								params_args[3] = init_parent;
								params_args[4] = proxy_setup;

								// Exceptions thrown inside DoWindow arrive wrapped by reflection,
								// which is why the handlers report GetBaseException's message.
								d_result = (bool?)dw.Invoke(obj, params_args);
							}
							catch (Exception e)
							{
								message = "Error in class \"" + a_name + "\" (" + cm.GetValue(obj).ToString() + " Version " + vn.GetValue(obj).ToString() + ") {" + e.GetBaseException().Message + "}";
							}
						}
						catch (Exception e)
						{
							message = "Cannot make class \"" + a_name + "\" {" + e.GetBaseException().Message + "}";
						}
					}
					else
					{
						message = "Class \"" + a_name + "\" was not derived from Library.ToolWindow";
					}
				}
			}
			catch (Exception e)
			{
				message = "Cannot load file \"" + file + "\" {" + e.GetBaseException().Message + "}";
			}

			AppDomain.CurrentDomain.AssemblyResolve -= checker.EventHandler;

			if (message.Length > 0)
			{
				throw new Exception("ToolWindowLoad.Invoke - " + message);
			}

			return d_result;
		}
	}

	/// <summary>
	/// Plug-ins must derive from this class directly, be named name.name in name.DLL and have a
	/// public parameterless constructor.
	/// </summary>
	public class ToolWindow : Window
	{
		public String VNum; //Editor Version Number (for XML Files)
		public String Comment;

		public Packet Info;

		public String RPath; //Root Path

		public CallbackToolWindowAction DoAction;

		/// <summary>
		/// These defaults let the loaders read empty strings and an empty packet when a subclass
		/// sets nothing.
		/// </summary>
		public ToolWindow()
		{
			VNum = string.Empty;
			Comment = string.Empty;

			Info = new Packet();

			RPath = string.Empty;

			DoAction = null;
		}

		/// <summary>
		/// The base version returns null, which Invoke passes back unchanged as its result.
		/// </summary>
		public virtual bool? DoWindow(Window the_owner, ToolWindowMode the_mode, Packet data_bank, InitFile init_parent, ProxySetup proxy_setup)
		{
			return null;
		}
	}

	public delegate object CallbackToolWindowAction(String Command);
	public enum ToolWindowMode
	{
		StoreNone,
		StoreLocal,
		StoreRemote,
	}
}
