/*
 * Keeps a shopping cart as a map from product id to unit count and writes it to the settings
 * repository's ShoppingCart after each change. Connect must supply the repository first, and then
 * Initialize loads the cart from it. Every other member reads _cart, so both calls must be done
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltenex.Client.Common.Logic.Services.PushNotification;
using Veltenex.Client.Common.Logic.Repositories.Settings;

namespace Veltenex.Client.Common.Logic.Services.Cart
{
    internal sealed class UniversalCartService : ICartService
    {
		#region members

		private ISettingsRepository _settingsRepository;

		private Dictionary<int, int> _cart;

		#endregion

		#region public properties

		public bool IsEmpty
		{
			get { return _cart.Count <= 0; }
		}

		public Dictionary<int,int> FullCart
		{
			// Returns a copy, so changes made by callers don't reach the live cart.
			get { return new Dictionary<int, int>(_cart); }
		}

		#endregion

		#region constructors

		public UniversalCartService()
		{
		}

		#endregion

		#region public methods

		public void Connect(ISettingsRepository settingsRepository)
		{
			_settingsRepository = settingsRepository;
		}

		public bool IsInCart(int productId)
		{
			return _cart.ContainsKey(productId);
		}

		public void AddProductUnit(int productId, int qty = 1)
		{
			if(qty<1)
				throw new ArgumentOutOfRangeException("qty", "Qty < 1");

			int currentQty;

			// For an absent product, TryGetValue sets currentQty to 0, so adding 2 units of a new
			// product stores 2.
			_cart.TryGetValue(productId, out currentQty);

			currentQty += qty;

			_cart[productId] = currentQty;

			_settingsRepository.ShoppingCart = _cart;
		}

		public void RemoveProductUnit(int productId, bool removeAllUnits = false)
		{
			if (!removeAllUnits)
			{
				int currentQty;

				if (_cart.TryGetValue(productId, out currentQty))
				{
					// A count of 1 drops to 0 and the entry is removed, so no product is ever kept
					// with zero units.
					currentQty--;

					if (currentQty > 0)
					{
						_cart[productId] = currentQty;
					}
					else
					{
						_cart.Remove(productId);
					}
				}
			}
			else
				_cart.Remove(productId);

			_settingsRepository.ShoppingCart = _cart;
		}

		public int GetProductCount(bool isTotalProductCount = false)
		{
			// For {5:2, 7:3}, this returns 2 entries, or 5 units when isTotalProductCount is true.
			return isTotalProductCount ? _cart.Sum(kvp => kvp.Value) : _cart.Count;
		}

		public void DropCart()
		{
			_cart.Clear();
			_settingsRepository.ShoppingCart = null;
		}

		public void Initialize()
		{
			_cart = _settingsRepository.ShoppingCart;
		}

		#endregion
    }
}
