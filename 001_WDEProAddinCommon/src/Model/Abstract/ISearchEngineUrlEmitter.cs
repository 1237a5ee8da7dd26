/*
 * Contract for building search engine URLs from keywords supplied by an IKeywordGenerator,
 * checking hyperlinks, and raising ResultParsing for each result.
 */
using System;

namespace WDEPro.Addin.Common.Model.Abstract
{
    public interface ISearchEngineUrlEmitter
    {
        int CurrentSearchEngineIndex { get; }

        IKeywordGenerator KeywordGenerator { get; set; }

        ISearchEngineUrlEmitter DefaultUrlEmitter { set; }

        string [] EmitSearchEngineUrls();

        /// <summary>
        /// Reports whether the link passes and returns the link to use in updatedUrl.
        /// </summary>
        bool IsValidHyperLink(string baseUrl, bool isBaseUrlAsSearchUrl, bool isUrlRelativeToBase, string url, out string updatedUrl);

        event Action<SearchEngineResult> ResultParsing;
    }
}
