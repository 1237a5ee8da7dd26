using System;
using System.IO;
using System.Linq;

using WDEPro.Addin.Common;

namespace WDEPro.Addin.LineStats
{
    /// <summary>
    /// Example add-in: counts the non-empty lines of the input and the words in them.
    /// </summary>
    public class LineStatsAddin : CommonAddin
    {
        public override string AddinName { get { return @"LineStats"; } }
        public override string AddinDescription { get { return @"LineStats: counts lines and words"; } }

        public override void ParseInputData(string text)
        {
            string[] lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            int words = lines.Sum(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Length);
            File.WriteAllText(OutputFile, string.Format("lines: {0}{2}words: {1}{2}", lines.Length, words, Environment.NewLine));
        }
    }
}
