/*
 * Reads extension install paths from the local machine registry, loads those assemblies into a MEF
 * composition container and fills this object's imports from them. The registry scan result is
 * kept in a static array, which the static AssemblyResolve handler also searches to load
 * dependencies found beside each registered extension. Subclasses can supply other paths by
 * overriding GetExtensionInstallPaths; the base constructor calls it, so an override runs before
 * the subclass constructor body.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Dravidor.Business;

namespace Dravidor.Cooperative.Business
{
	public class ExtensionConsumer
	{
		#region REGISTRY FOR EXTENSION

		private const string ASSEMBLIES = "Assemblies";
		private const string EXTENSIONS = @"Software\Dravidor\Cooperative\Extensions";
		private const string INSTALL_PATH = "InstallPath";
		private static string[] s_registeredExtensionInstallPaths = null;

		public static string[] GetRegisteredExtensionInstallPaths()
		{
			if (s_registeredExtensionInstallPaths == null)
			{
				RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(EXTENSIONS);

				// A 32-bit process sees the redirected registry view by default, so the 64-bit
				// view is tried when the key is not found there.
				if (registryKey == null)
				{
					using var _64bitRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
					if (_64bitRegistryKey != null)
						registryKey = _64bitRegistryKey.OpenSubKey(EXTENSIONS);
				}

				// A missing key returns null without caching, so every later call scans the
				// registry again.
				if (registryKey == null)
					return null;

				List<string> paths = new List<string>();

				using (registryKey)
				{
					// Expected layout is Extensions, then a class subkey, then Assemblies, then
					// one subkey per assembly holding an InstallPath value; a class without
					// Assemblies or an assembly without InstallPath is skipped.
					foreach (string className in registryKey.GetSubKeyNames())
					{
						using RegistryKey extensionKey = registryKey.OpenSubKey(className);
						if (extensionKey == null) continue;

						using RegistryKey assembliesKey = extensionKey.OpenSubKey(ASSEMBLIES);
						if (assembliesKey == null) continue;

						foreach (string assemblyName in assembliesKey.GetSubKeyNames())
						{
							using RegistryKey assemblyKey = assembliesKey.OpenSubKey(assemblyName);
							object installPath = assemblyKey.GetValue(INSTALL_PATH);
							if (installPath == null) continue;
							String path = PathHelper.ReplacePercentNetPercent(installPath.ToString());
							paths.Add(path);
						}
					}
				}
				s_registeredExtensionInstallPaths = paths.ToArray();
			}
			return s_registeredExtensionInstallPaths;
		}


		protected virtual string[] GetExtensionInstallPaths()
		{
			return GetRegisteredExtensionInstallPaths();
		}

		#endregion

		private CompositionContainer m_container;

		public ExtensionConsumer()
		{
			LoadPlugins();
		}

		private void LoadPlugins()
		{
			#region Load the PlugIn

			string[] installPaths = GetExtensionInstallPaths();
			// With no paths no container is built, m_container stays null and the imports stay
			// unfilled.
			if (installPaths == null || installPaths.Length == 0) return;

			AggregateCatalog catalog = new AggregateCatalog();
			ICollection<ComposablePartCatalog> catalogs = catalog.Catalogs;
			foreach (var installPath in installPaths) catalogs.Add(new AssemblyCatalog(installPath));

			//Create the CompositionContainer with the parts in the catalog
			m_container = new CompositionContainer(catalog);

			#endregion

			//Fill the imports of this object
			try
			{
				m_container.ComposeParts(this);
			}
			catch (ReflectionTypeLoadException ex)
			{
				// Each loader exception is passed to Dump before the original exception is
				// rethrown, because the outer exception alone does not show which types failed to
				// load.
				foreach (var exceptionSub in ex.LoaderExceptions) exceptionSub.Dump();
				throw;
			}
		}

		private static List<String> s_recurs = new List<string>();
		private static readonly object s_recursLock = new object();

		static ExtensionConsumer()
		{
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveEventHandler);
		}

		private static Assembly AssemblyResolveEventHandler(object sender, ResolveEventArgs args)
		{
			// Resolves run one at a time, so s_recurs only holds names this thread is already
			// resolving further up its stack.
			lock (s_recursLock)
			{
				String assemblyName = args.Name;
				if (s_recurs.Contains(assemblyName)) return null;
				// Before any successful registry scan there are no folders to search, so the
				// runtime is left to fail on its own.
				if (s_registeredExtensionInstallPaths == null) return null;

				try
				{
					s_recurs.Add(assemblyName);

					// Only the simple name before the first comma is used, so "Foo, Version=..."
					// looks for Foo.dll in each extension's folder, whatever its version.
					String[] splitted = args.Name.Split(',');
					String simpleName = splitted[0];
					String simpleNameDll = simpleName + ".dll";

					foreach (String extensionInstallPath in s_registeredExtensionInstallPaths)
					{
						String directoryName = Path.GetDirectoryName(extensionInstallPath);
						String path = Path.Combine(directoryName, simpleNameDll);
						// The first folder holding the file wins; a load failure is swallowed and
						// null is returned.
						if (File.Exists(path)) return Assembly.LoadFrom(path);
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					s_recurs.Remove(args.Name);
				}

				return null;
			}
		}
	}
}
