using System;
using System.IO;
using System.Linq;

using WDEPro.Addin.Common;
using WDEPro.Addin.Common.Model;
using Xunit;

namespace Tests
{
    public class AddinTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private static readonly string binFolder = Path.GetDirectoryName(typeof(AddinTests).Assembly.Location);

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private void CopyIn(string file, string name)
        {
            File.Copy(Path.Combine(binFolder, file), Path.Combine(folder, name));
        }

        private class RecordingAddin : CommonAddin
        {
            public string Text, OutputAtParse;
            public override string AddinName { get { return "Recording"; } }
            public override string AddinDescription { get { return "Recording add-in"; } }
            public override void ParseInputData(string text)
            {
                Text = text;
                OutputAtParse = File.ReadAllText(OutputFile);
            }
        }

        [Fact]
        public void LoadFindsOnlyAddinLibrariesAndReplacesTheList()
        {
            CopyIn("WDEPro.Addin.LineStats.dll", "WDEPro.Addin.LineStats.dll");
            CopyIn("WDEPro.Addin.Common.dll", "WDEPro.Addin.Common.dll");
            CopyIn("xunit.assert.dll", "Other.dll");
            CopyIn("xunit.assert.dll", "WDEPro.Addin.Assert.txt");
            AddinLoader.Load(folder);
            AddinLoader.Load(folder);
            CommonAddin addin = AddinLoader.LoadedAddins.Single();
            Assert.Equal("LineStats: counts lines and words", addin.ToString());

            string input = Path.Combine(folder, "keywords");
            File.WriteAllText(input, "alpha beta\ngamma\n");
            addin.InputFile = input;
            addin.ParseInputFile();
            Assert.Equal("lines: 2" + Environment.NewLine + "words: 3" + Environment.NewLine, File.ReadAllText(Path.Combine(folder, "keywords.Result")));
        }

        [Fact]
        public void LoadSkipsALibraryWithoutAnAddin()
        {
            CopyIn("xunit.assert.dll", "WDEPro.Addin.Assert.dll");
            CopyIn("WDEPro.Addin.LineStats.dll", "WDEPro.Addin.LineStats.dll");
            AddinLoader.Load(folder);
            Assert.Equal("LineStats: counts lines and words", AddinLoader.LoadedAddins.Single().ToString());
        }

        [Fact]
        public void ParseInputFileNeedsAnExistingInput()
        {
            RecordingAddin addin = new RecordingAddin();
            Assert.Equal("Input file is not set", Assert.Throws<Exception>(() => addin.ParseInputFile()).Message);
            addin.InputFile = Path.Combine(folder, "missing.txt");
            Assert.StartsWith("File does not exsit", Assert.Throws<Exception>(() => addin.ParseInputFile()).Message);
            Assert.False(File.Exists(Path.Combine(folder, "missing.Result.txt")));
        }

        [Theory]
        [InlineData("keys.txt", "keys.Result.txt")]
        [InlineData("keywords", "keywords.Result")]
        [InlineData("keys.txt.txt", "keys.txt.Result.txt")]
        public void ParseInputFileEmptiesTheResultBesideTheInput(string input, string result)
        {
            File.WriteAllText(Path.Combine(folder, input), "one\ntwo");
            File.WriteAllText(Path.Combine(folder, result), "old result");
            RecordingAddin addin = new RecordingAddin { InputFile = Path.Combine(folder, input) };
            addin.ParseInputFile();
            Assert.Equal(Path.Combine(folder, result), addin.OutputFile);
            Assert.Equal("", addin.OutputAtParse);
            Assert.Equal("one\ntwo", addin.Text);
        }
    }
}
