/*
 * Finds add-ins by scanning one directory for libraries named with the add-in prefix, leaving out
 * the shared common library, then loading each and creating its CommonAddin type through a
 * parameterless constructor. Results go into a static list that each Load call clears first, so
 * LoadedAddins reflects only the latest scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

namespace WDEPro.Addin.Common.Model
{
    public static class AddinLoader
    {
        private const string ADDIN_ASSEMBLY_PREFIX = @"WDEPro.Addin.";
        private const string ADDIN_COMMON_ASSEMBLY = @"WDEPro.Addin.Common.dll";

        private static List<CommonAddin> loadedAddins = new List<CommonAddin>();
        public static IEnumerable<CommonAddin> LoadedAddins
        {
            get
            {
                return loadedAddins;
            }
        }

        public static void Load(string sourceDir)
        {
            loadedAddins.Clear();
            DirectoryInfo di = new DirectoryInfo(sourceDir);
            Type commonAddinType = typeof(CommonAddin);
            // Both checks are case-sensitive, so a name such as wdepro.addin.x.dll or an extension
            // of .DLL is skipped.
            foreach (FileInfo fi in di.EnumerateFiles().Where(fn => fn.Name.StartsWith(ADDIN_ASSEMBLY_PREFIX) && fn.Extension == ".dll" && fn.Name != ADDIN_COMMON_ASSEMBLY))
            {
                Assembly a = Assembly.LoadFrom(fi.FullName);
                var types  = a.GetTypes();
                // Only the first CommonAddin type in each library is created. A library without
                // one is skipped.
                var type = types.Where(t => commonAddinType.IsAssignableFrom(t)).FirstOrDefault();
                if (type == null) continue;
                CommonAddin commonAddin = Activator.CreateInstance(type) as CommonAddin;
                loadedAddins.Add(commonAddin);
            }
        }
    }
}
