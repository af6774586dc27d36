// Stand-in for UnityEngine.Purchasing (Unity IAP; Unity cannot be had here): the product catalogue as the store reports it. Nothing here buys or pays; the store controller is the billing stand-in's (SIS) to give.
using System.Linq;

namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public ProductDefinition(string id) { this.id = id; }

        public string id { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString) { localizedPriceString = priceString; }

        public string localizedPriceString { get; private set; }
    }

    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
    }

    public class ProductCollection
    {
        readonly Product[] _all;

        public ProductCollection(Product[] products) { _all = products ?? new Product[0]; }

        // null when the store has no product with that id.
        public Product WithID(string id) { return _all.FirstOrDefault(p => p.definition.id == id); }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
    }
}
