namespace Engine.MultiThreading.WebScraper
{
    public static class WebScraperEngine
    {
        public static string ApplicationName = "";
        public static string ApplicationTitle = "";
        public static bool IsEnabledSafeButSlowMode = false;
    }
}

namespace Engine.MultiThreading.WebScraper.Override
{
    public static class WebPageTask
    {
        public static bool IsDebug = false;
    }
}

namespace Engine.MultiThreading
{
    public static class EngineGlobal
    {
        public static class Behaviour
        {
            public static bool UsesGZip = true;
            public static bool UsesSaveSessionToFile = false;
            public static bool UsesAdvancedVisualCustomDataEditor = false;
            public static bool UsesUnderConstruction = false;
        }
    }
}
