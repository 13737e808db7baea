// Stand-in for the platform's moniker factory: a moniker is the full name of a class in one of the
// application's assemblies (the module's own, or the stand-ins of this folder).
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

namespace Welririx.Core
{
	public static class Monikers
	{
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		/// <summary>The class a moniker names, or null when no loaded or bin assembly holds it.</summary>
		public static Type Find(string moniker)
		{
			lock (s_Types)
			{
				Type type;
				if (s_Types.TryGetValue(moniker, out type))
					return type;
				type = Search(moniker);
				if (type == null)
				{
					LoadBinAssemblies();
					type = Search(moniker);
				}
				s_Types[moniker] = type;
				return type;
			}
		}

		/// <summary>Makes the class a moniker names through its constructor without arguments.</summary>
		public static object Create(string moniker)
		{
			Type type = Find(moniker);
			if (type == null)
				return Welririx.UI.Web.StandIns.StandInApplet.Create(moniker);
			return type.IsAbstract ? null : Activator.CreateInstance(type);
		}

		/// <summary>Makes the first class of the interface's assembly that implements it.</summary>
		public static object CreateImplementation(Type contract)
		{
			foreach (Type type in contract.Assembly.GetTypes())
			{
				if (contract.IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
					return Activator.CreateInstance(type);
			}
			return null;
		}

		static Type Search(string name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.IsDynamic ? null : assembly.GetType(name, false);
				if (type != null)
					return type;
			}
			return null;
		}

		static void LoadBinAssemblies()
		{
			string dir = AppDomain.CurrentDomain.RelativeSearchPath;
			dir = string.IsNullOrEmpty(dir) ? AppDomain.CurrentDomain.BaseDirectory : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dir);
			if (!Directory.Exists(dir))
				return;
			foreach (string file in Directory.GetFiles(dir, "Welririx*.dll"))
			{
				try { Assembly.LoadFrom(file); }
				catch (Exception) { }
			}
		}
	}
}
