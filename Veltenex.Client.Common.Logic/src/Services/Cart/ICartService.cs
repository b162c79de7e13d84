namespace Veltenex.Client.Common.Logic.Services.Cart
{
    using System.Collections.Generic;
    using Veltenex.Client.Common.Logic.Repositories.Settings;

    /// <summary>
    /// Service interface to interact with the shopping cart.
    /// </summary>
    public interface ICartService
    {
        /// <summary>
        /// Cart status information.
        /// </summary>
        bool IsEmpty
        {
            get;
        }

        /// <summary>
        /// Get cart.
        /// </summary>
        /// <value>The full cart.</value>
        Dictionary<int, int> FullCart
        {
            get;
        }

        /// <summary>
        /// Sets the links to the repositories.
        /// </summary>
        /// <param name="settingsRepository">Repository for application settings.</param>
        void Connect(ISettingsRepository settingsRepository);

        /// <summary>
        /// Checks for previously added product to the cart.
        /// </summary>
        /// <param name="productId">Product id.</param>
        bool IsInCart(int productId);

        /// <summary>
        /// Add a product to the cart.
        /// </summary>
        /// <param name="productId">Product id.</param>
        /// <param name="qty">Quantity of adding products.</param>
        void AddProductUnit(int productId, int qty = 1);

        /// <summary>
        /// Removing a product from a cart.
        /// </summary>
        /// <param name="productId">Product id.</param>
        /// <param name="removeAllUnits">Remove all instances of this product.</param>
        void RemoveProductUnit(int productId, bool removeAllUnits = false);

        /// <summary>
        /// Gets the product count in cart.
        /// </summary>
        /// <param name="isTotalProductCount">Defines if the counting went by quantity or by quantity of positions in the cart.</param>
        /// <returns>The product count in cart.</returns>
        int GetProductCount(bool isTotalProductCount = false);

        /// <summary>
        /// Reset cart.
        /// </summary>
        void DropCart();

        /// <summary>
        /// All initialization actions must be defined here
        /// </summary>
        void Initialize();
    }
}
