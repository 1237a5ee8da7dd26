/*
 * Read-only record, filled by its constructor, of one page reached for a keyword: the referring
 * search engine URI, the downloaded URI, the cached body's file name and the body text. It is the
 * payload of ResultParsing.
 */
using System;

namespace WDEPro.Addin.Common.Model
{
    public class SearchEngineResult
    {
        public string Keyword { get; private set; }
        public Uri ReferrerSearchEngineUri { get; private set; }
        public Uri DownloadedUri { get; private set; }
        public string CachedBodyFileName { get; private set; }
        public string Body { get; private set; }

        public SearchEngineResult(string keyword, Uri referrerSearchEngineUri, Uri downloadedUri, string cachedBodyFileName, string body)
        {
            this.Keyword = keyword;
            this.ReferrerSearchEngineUri = referrerSearchEngineUri;
            this.DownloadedUri = downloadedUri;
            this.CachedBodyFileName = cachedBodyFileName;
            this.Body = body;
        }
    }
}
