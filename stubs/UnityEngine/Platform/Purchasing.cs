// Stand-in for UnityEngine.Purchasing (Unity IAP; Unity cannot be had here): the product catalogue as the store reports it. Nothing here buys or pays; the store controller is the billing stand-in's (SIS) to give.
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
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

        public Product[] all { get { return (Product[])_all.Clone(); } }

        // null when the store has no product with that id.
        public Product WithID(string id) { return _all.FirstOrDefault(p => p.definition.id == id); }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
    }
}
