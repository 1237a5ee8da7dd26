using System;

namespace Engine.MultiThreading.Common
{
    public static class EngineUtils
    {
        /// <summary>
        /// Finds /name or -name (any case) among the arguments, with an optional :value or =value.
        /// Returns the value, "" for a bare switch and null when the switch is absent.
        /// </summary>
        public static string ExtractCmdArgument(string name, string[] args)
        {
            foreach (string arg in args)
            {
                if (arg.Length <= name.Length || (arg[0] != '/' && arg[0] != '-') ||
                    string.Compare(arg, 1, name, 0, name.Length, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    continue;
                }
                if (arg.Length == name.Length + 1)
                {
                    return "";
                }
                if (arg[name.Length + 1] == ':' || arg[name.Length + 1] == '=')
                {
                    return arg.Substring(name.Length + 2);
                }
            }
            return null;
        }
    }
}
