/*
 * Holds a link with the base URL and the two flags that IsValidHyperLink takes as arguments; only
 * Url can change after construction, so a rewritten link can be stored back.
 */
namespace WDEPro.Addin.Common.Model
{
    public class AddinHyperLink
    {
        public string BaseUrl { get; private set; }

        public bool IsBaseUrlAsSearchUrl { get; private set; }

        public bool IsUrlRelativeToBase { get; private set; }

        public string Url { get; set; }

        public AddinHyperLink(string baseUrl, bool isBaseUrlAsSearchUrl, bool isUrlRelativeToBase, string url)
        {
            this.BaseUrl = baseUrl;
            this.IsBaseUrlAsSearchUrl = isBaseUrlAsSearchUrl;
            this.IsUrlRelativeToBase = isUrlRelativeToBase;
            this.Url = url;
        }
    }
}
