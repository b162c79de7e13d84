/*
 * Keeps the set of product ids chosen for comparison and mirrors it into the settings repository.
 * Connect must run before Initialize and before any method that reads or writes settings,
 * otherwise _settingsRepository is null. Initialize reloads the set from settings, and each change
 * writes the whole set back. PreparePropertiesList works on full product details and returns the
 * property names whose values differ between products.
 */
using System.Collections.Generic;
using System.Linq;
using Veltenex.Client.Common.Logic.Repositories.Settings;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Common.Logic.Services.Comparison
{
    internal sealed class UniversalComparisonService : IComparisonService
    {
        /// <summary>
        /// The set drops duplicate ids. This same instance is what gets assigned to the settings
        /// repository on every change.
        /// </summary>
        private readonly HashSet<int> _productIds;

        private ISettingsRepository _settingsRepository;

        public UniversalComparisonService()
        {
            _productIds = new HashSet<int>();
        }

        public void Connect(ISettingsRepository settingsRepository)
        {
            _settingsRepository = settingsRepository;
        }

        public void Initialize()
        {
            // The set is cleared first, so a repeated Initialize drops ids no longer stored. A
            // null or empty stored list leaves the set empty.
            var settingsProductIds = _settingsRepository.ComparingProducts;
            _productIds.Clear();
            if (settingsProductIds != null && settingsProductIds.Count > 0) {
                foreach (var settingsProductId in settingsProductIds) {
                    _productIds.Add(settingsProductId);
                }
            }
        }

        public void AddProductToCompare(int productId)
        {
            // HashSet.Add returns false for an id already present, so settings are written only
            // when the set really changes.
            if (_productIds.Add(productId)) {
                _settingsRepository.ComparingProducts = _productIds;
            }
        }

        public bool IsComparingProduct(int productId)
        {
            return _productIds.Contains(productId);
        }

        public void RemoveComparingProduct(int productId)
        {
            if (_productIds.Remove(productId)) {
                _settingsRepository.ComparingProducts = _productIds;
            }
        }

        public void RemoveAllProducts()
        {
            _productIds.Clear();
            // Settings are written even when the set was already empty.
            _settingsRepository.ComparingProducts = _productIds;
        }

        public bool HasComparingProducts
        {
            get { return _productIds.Count > 0; }
        }

        public int[] ComparingProducts
        {
            // Each read returns a fresh array. Its order follows HashSet enumeration, which is not
            // guaranteed to be insertion order.
            get { return _productIds.ToArray(); }
        }

        /// <summary>
        /// Returns the names whose value differs in at least one product, in order of first
        /// appearance. For example, if A has Color=Red and B has Color=Blue, while both have
        /// Weight=1, the result is ["Color"]. checkedProperties keeps each name from being tested
        /// twice.
        /// </summary>
        public List<string> PreparePropertiesList(List<ProductDetails> products)
        {
            var properties = new List<string>();
            var checkedProperties = new List<string>();
            for (int i = 0; i < products.Count; i++) {
                foreach (var specification in products[i].Specifications) {
                    foreach (var property in specification.Properties) {
                        if (properties.Contains(property.Name) || checkedProperties.Contains(property.Name)) {
                            continue;
                        }
                        foreach (var product in products) {
                            // A product lacking the name yields null, which differs from any
                            // non-null value, so the name is included.
                            if (property.Value != FindPropertyValue(product, property.Name)) {
                                properties.Add(property.Name);
                                break;
                            }
                        }
                        checkedProperties.Add(property.Name);
                    }
                }
            }
            return properties;
        }

        /// <summary>
        /// Returns the value of the first property with this name across specifications in order,
        /// or null when none matches.
        /// </summary>
        public string FindPropertyValue(ProductDetails product, string propertyName)
        {
            foreach (var specification in product.Specifications) {
                foreach (var property in specification.Properties) {
                    if (property.Name == propertyName) {
                        return property.Value;
                    }
                }
            }
            return null;
        }
    }
}
