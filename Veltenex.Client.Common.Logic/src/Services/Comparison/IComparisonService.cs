namespace Veltenex.Client.Common.Logic.Services.Comparison
{
    using System.Collections.Generic;
    using Veltenex.Client.Common.Logic.Repositories.Settings;
    using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

    /// <summary>
    /// Service interface for comparing products
    /// </summary>
    public interface IComparisonService
    {
        /// <summary>
        /// Check if list of products for comparing is not empty.
        /// </summary>
        bool HasComparingProducts
        {
            get;
        }

        /// <summary>
        /// Array of comparing products in the service.
        /// </summary>
        int[] ComparingProducts
        {
            get;
        }

        /// <summary>
        /// Sets the links to the repositories.
        /// </summary>
        /// <param name="settingsRepository">Repository for application settings.</param>
        void Connect(ISettingsRepository settingsRepository);

        /// <summary>
        /// All initialization actions must be defined here
        /// </summary>
        void Initialize();

        /// <summary>
        /// Adds a product to the list of products for comparing.
        /// </summary>
        /// <param name="productId">Product id.</param>
        void AddProductToCompare(int productId);

        /// <summary>
        /// Checks of existing product in the list of products for comparing.
        /// </summary>
        /// <param name="productId">Product id.</param>
        /// <returns>
        /// True if product is existing in the list.
        /// </returns>
        bool IsComparingProduct(int productId);

        /// <summary>
        /// Removes the product from the list of products for comparing.
        /// </summary>
        /// <param name="productId">Product id.</param>
        void RemoveComparingProduct(int productId);

        /// <summary>
        /// Removes all products from the list of products for comparing.
        /// </summary>
        void RemoveAllProducts();

        /// <summary>
        /// Creates properties list with values for products.
        /// </summary>
        /// <param name="products">List of products.</param>
        /// <returns>
        /// Properties list with values for products.
        /// </returns>
        List<string> PreparePropertiesList(List<ProductDetails> products);

        /// <summary>
        /// Finds property value in product.
        /// </summary>
        /// <param name="product">Product.</param>
        /// <param name="propertyName">Property name.</param>
        /// <returns>
        /// Property value.
        /// </returns>
        string FindPropertyValue(ProductDetails product, string propertyName);
    }
}
