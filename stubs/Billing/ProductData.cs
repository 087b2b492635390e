// Stand-in for the Amazon In-App Purchasing plug-in's product record (com.amazon.device.iap.cpt.ProductData).
namespace com.amazon.device.iap.cpt
{
    public class ProductData
    {
        public string Sku { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Price { get; set; }
    }
}
