using System.Collections.Generic;

namespace ApolloLauncher
{
    public abstract class LicenseInformationBase
    {
        /// <summary>
        /// Keyed by product id; derived stores fill this when license info is obtained.
        /// </summary>
        protected Dictionary<string, ProductLicenseBase> _productLicenses = new Dictionary<string, ProductLicenseBase>();

        /// <summary>
        /// Gets all the licenses. The well known property, IsActive, will be set for all known product licenses at the time the license info was obtained.
        /// </summary>
        public Dictionary<string, ProductLicenseBase> ProductLicenses
        {
            get
            {
                return _productLicenses;
            }
        }
    }
}
