/*
 * Plain, overridable listing data for one product, such as price text, name, type and image.
 */
using System;
using System.Collections.Generic;

namespace ApolloLauncher
{
    public class ProductListingBase
    {
        /// <summary>
        /// Price is held as display text, for example "0.00" for the starter pack.
        /// </summary>
        public virtual string FormattedPrice { get; set; }

        public virtual string Name { get; set; }

        public virtual string Description { get; set; }

        public virtual List<string> Keywords { get; set; }

        public virtual string ProductId { get; set; }

        public virtual ApolloProductType ProductType { get; set; }

        public virtual string Tag { get; set; }

        public virtual Uri ImageUri { get; set; }
    }
}
