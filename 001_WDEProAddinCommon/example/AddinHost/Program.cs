using System;

using WDEPro.Addin.Common;
using WDEPro.Addin.Common.Model;

namespace AddinHost
{
    /// <summary>
    /// The host's part: loads the add-ins beside this program and runs each on the input file.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            try
            {
                AddinLoader.Load(AppDomain.CurrentDomain.BaseDirectory);
                foreach (CommonAddin addin in AddinLoader.LoadedAddins)
                {
                    Console.WriteLine(addin.ToString());
                    addin.InputFile = args.Length > 0 ? args[0] : null;
                    addin.ParseInputFile();
                    Console.WriteLine(addin.OutputFile);
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
