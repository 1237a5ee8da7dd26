using Licensing;

namespace Engine.MultiThreading.License
{
    public static class LicenseUtils
    {
        /// <summary>
        /// The result of the licence check that LicenseKeyProvider ran at start.
        /// </summary>
        public static class License
        {
            public static bool IsTrial
            {
                get { return LicenseKeyProvider.IsTrial; }
            }

            public static bool IsExtractWebDataComTeamLicense { get; set; }

            /// <summary>
            /// The registered licence's product name, with its customer name in front when asked;
            /// "" when no licence is registered.
            /// </summary>
            public static string ReadAdditonalLicenseInformation(bool includeCustomerName)
            {
                LicenseKeyProvider.LicenseData license = LicenseKeyProvider.RegisteredLicense;
                if (license == null)
                {
                    return "";
                }
                return includeCustomerName ? string.Format("{0} {1}", license.CustomerName, license.ProductName) : license.ProductName;
            }
        }
    }
}
