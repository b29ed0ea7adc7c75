// Stand-in for the Amazon In-App Purchasing binding (namespace com.amazon.device.iap.cpt): the request and response
// shapes that UpgradeCarouselActivity reads. Nothing in the app obtains an IAmazonIapV2, so no store answers here:
// no product data, no receipts, no purchase.
using System.Collections.Generic;

namespace com.amazon.device.iap.cpt
{
    public interface IAmazonIapV2
    {
        RequestOutput GetPurchaseUpdates(ResetInput resetInput);
        void NotifyFulfillment(NotifyFulfillmentInput notifyFulfillmentInput);
    }

    public sealed class RequestOutput
    {
    }

    public sealed class ResetInput
    {
    }

    public sealed class SkuInput
    {
    }

    public sealed class NotifyFulfillmentInput
    {
        public string ReceiptId { get; set; }
        public string FulfillmentResult { get; set; }
    }

    public sealed class ProductData
    {
        public string Price { get; set; }
    }

    public sealed class PurchaseReceipt
    {
        public string ReceiptId { get; set; }
        public string Sku { get; set; }
        public long PurchaseDate { get; set; }
    }

    public sealed class PurchaseResponse
    {
        public string Status { get; set; }
        public PurchaseReceipt PurchaseReceipt { get; set; }
    }

    public sealed class GetProductDataResponse
    {
        public Dictionary<string, ProductData> ProductDataMap { get; set; }
    }

    public sealed class GetPurchaseUpdatesResponse
    {
        public List<PurchaseReceipt> Receipts { get; set; }
    }

    public sealed class GetUserDataResponse
    {
    }
}
