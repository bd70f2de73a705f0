namespace Obremex.Download.BLL
{
    public class ProductInfo
    {
        /// <summary>
        /// Must match the product code inside the registration codes, or hasLicense fails on that
        /// comparison.
        /// </summary>
        public static string ProductCode = "PloverDownload";

        /// <summary>
        /// The product name sent to the vendor's pages (advert, buy link).
        /// </summary>
        public static string Name = ProductCode;
    }
}
