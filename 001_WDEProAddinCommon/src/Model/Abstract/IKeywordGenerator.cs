/*
 * Contract for stepping through keywords by index and fetching their text.
 */
namespace WDEPro.Addin.Common.Model.Abstract
{
    public interface IKeywordGenerator
    {
        int GetNextKeywordIndex();

        int GetCurrentKeywordIndex();

        string GetKeywordByIndex(int keywordIndex);
    }
}
