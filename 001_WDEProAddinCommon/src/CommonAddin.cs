/*
 * Base for add-ins that read one input file as text and pass it to a derived parser.
 * ParseInputFile requires InputFile to be set, then SetWorkingDirectoryAndOutputFile checks the
 * file exists and derives and prepares OutputFile beside it. Only after that is the text read and
 * handed to ParseInputData. Any OutputFile assigned earlier is replaced on each call.
 */
using System;
using System.IO;

using WDEPro.Addin.Common.Model.Abstract;

namespace WDEPro.Addin.Common
{
    public abstract class CommonAddin
    {
        public abstract string AddinName { get; }
        public abstract string AddinDescription { get; }

        public string InputFile { get; set; }
        public string OutputFile { get; set; }

        /// <summary>
        /// Stays null unless a derived class assigns it.
        /// </summary>
        public ISearchEngineUrlEmitter UrlEmitter { get; protected set; }

        public void ParseInputFile()
        {
            if (string.IsNullOrEmpty(InputFile))
            {
                throw new Exception(@"Input file is not set");
            }
            SetWorkingDirectoryAndOutputFile();
            string text = File.ReadAllText(InputFile);
            ParseInputData(text);
        }

        public abstract void ParseInputData(string text);

        public override string ToString()
        {
            return AddinDescription;
        }

        private string workingDirectory = string.Empty;

        private void SetWorkingDirectoryAndOutputFile()
        {
            FileInfo fi = new FileInfo(InputFile);
            if (!fi.Exists)
            {
                throw new Exception(string.Format(@"File does not exsit: {0}", InputFile));
            }
            workingDirectory = fi.DirectoryName;
            // The result file sits beside the input, e.g. C:\data\keys.txt gives
            // C:\data\keys.Result.txt, and C:\data\keywords gives C:\data\keywords.Result.
            OutputFile = Path.Combine(workingDirectory, string.Format(@"{0}.Result{1}", Path.GetFileNameWithoutExtension(fi.Name), fi.Extension));
            try 
	        {
                // Writing an empty string creates the file or empties an existing one, so an
                // unwritable location fails before parsing starts.
                File.WriteAllText(OutputFile, string.Empty);
	        }
	        catch (Exception ex)
	        {
                throw new Exception(string.Format("File cannot be written: {0}\r\n. Error: {1}", OutputFile, ex.Message));
	        }
        }
    }
}
