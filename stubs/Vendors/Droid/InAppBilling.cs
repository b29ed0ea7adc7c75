// Stand-in for the Plugin.InAppBilling binding (namespaces Plugin.InAppBilling and Plugin.InAppBilling.Abstractions).
// The store answers unpaid: it lists the plans of its own small catalogue, owns nothing, and a purchase does not go through
// (PurchaseError.PaymentNotAllowed: no payment can be made here). Only a test's own call, InAppBillingImplementation.PutPurchase,
// puts a purchase into the store; the purchase is then handed out with its signed data and signature, and the verifier
// the app passes decides whether it counts. InAppBillingSecurity does not undo the app's key obfuscation and makes no key.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling.Abstractions
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public enum PurchaseState
    {
        Purchased,
        Canceled,
        Refunded
    }

    public enum PurchaseError
    {
        BillingUnavailable,
        DeveloperError,
        ItemUnavailable,
        GeneralError,
        UserCancelled,
        AppStoreUnavailable,
        PaymentNotAllowed,
        PaymentInvalid,
        InvalidProduct,
        ProductRequestFailed,
        RestoreFailed,
        ServiceUnavailable,
        AlreadyOwned,
        NotOwned
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public long MicrosPrice { get; set; }
        public string CurrencyCode { get; set; }
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public DateTime TransactionDateUtc { get; set; }
        public PurchaseState State { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public PurchaseError PurchaseError { get; }

        public InAppBillingPurchaseException(PurchaseError error, string message = null) : base(message ?? error.ToString())
        {
            PurchaseError = error;
        }
    }

    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }

    public interface IInAppBilling : IDisposable
    {
        Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase = null);
        Task<InAppBillingPurchase> ConsumePurchaseAsync(string productId, string purchaseToken);
    }
}

namespace Plugin.InAppBilling
{
    public class CrossInAppBilling
    {
        static readonly IInAppBilling current = new InAppBillingImplementation();

        public static IInAppBilling Current => current;
    }

    public class InAppBillingImplementation : IInAppBilling
    {
        // The store's own catalogue: the plans and prices it lists.
        static readonly InAppBillingProduct[] catalogue =
        {
            new InAppBillingProduct { ProductId = "monthlysteps", MicrosPrice = 9990000, CurrencyCode = "USD", LocalizedPrice = "$9.99" },
            new InAppBillingProduct { ProductId = "monthly_tutoring", MicrosPrice = 39990000, CurrencyCode = "USD", LocalizedPrice = "$39.99" },
            new InAppBillingProduct { ProductId = "yearlysteps", MicrosPrice = 39990000, CurrencyCode = "USD", LocalizedPrice = "$39.99" },
            new InAppBillingProduct { ProductId = "yearly_tutoring", MicrosPrice = 149990000, CurrencyCode = "USD", LocalizedPrice = "$149.99" }
        };

        class Held
        {
            public InAppBillingPurchase Purchase;
            public string SignedData;
            public string Signature;
        }

        static readonly List<Held> held = new List<Held>();

        /// <summary>
        /// A test's own call: the store holds this purchase (as if paid), signed with signedData and signature.
        /// </summary>
        public static void PutPurchase(InAppBillingPurchase purchase, string signedData, string signature)
        {
            lock (held)
                held.Add(new Held { Purchase = purchase, SignedData = signedData, Signature = signature });
        }

        /// <summary>
        /// The store's purchase flow starts no outside activity here, so no result is waited for.
        /// </summary>
        public static void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase)
        {
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            IEnumerable<InAppBillingProduct> found = catalogue.Where(p => productIds.Contains(p.ProductId))
                .Select(p => new InAppBillingProduct { ProductId = p.ProductId, MicrosPrice = p.MicrosPrice, CurrencyCode = p.CurrencyCode, LocalizedPrice = p.LocalizedPrice })
                .ToList();
            return Task.FromResult(found);
        }

        public async Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            List<Held> all;
            lock (held)
                all = held.ToList();
            var purchases = new List<InAppBillingPurchase>();
            foreach (var h in all)
            {
                if (await Verified(h, verifyPurchase))
                    purchases.Add(h.Purchase);
            }
            return purchases;
        }

        public async Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            Held h;
            lock (held)
                h = held.FirstOrDefault(x => x.Purchase.ProductId == productId);
            if (h == null)
                throw new InAppBillingPurchaseException(PurchaseError.PaymentNotAllowed, "No payment can be made: the purchase did not go through.");
            return await Verified(h, verifyPurchase) ? h.Purchase : null;
        }

        public Task<InAppBillingPurchase> ConsumePurchaseAsync(string productId, string purchaseToken)
        {
            Held h;
            lock (held)
            {
                h = held.FirstOrDefault(x => x.Purchase.ProductId == productId && x.Purchase.PurchaseToken == purchaseToken);
                if (h != null)
                    held.Remove(h);
            }
            return Task.FromResult(h?.Purchase);
        }

        static async Task<bool> Verified(Held h, IInAppBillingVerifyPurchase verifyPurchase)
        {
            return verifyPurchase == null
                || await verifyPurchase.VerifyPurchase(h.SignedData, h.Signature, h.Purchase.ProductId, h.Purchase.PurchaseToken);
        }

        public void Dispose()
        {
        }

        public class InAppBillingSecurity
        {
            /// <summary>
            /// Stands in for the key de-obfuscation step: it returns the string as given, so no key is made from the app's pieces.
            /// </summary>
            public static string TransformString(string key, int i)
            {
                return key;
            }

            /// <summary>
            /// Checks an RSA (SHA-1, PKCS#1) signature of signedData with a base64 X.509 public key; anything that does not decode or match is false.
            /// </summary>
            public static bool VerifyPurchase(string publicKey, string signedData, string signature)
            {
                if (string.IsNullOrEmpty(publicKey) || string.IsNullOrEmpty(signedData) || string.IsNullOrEmpty(signature))
                    return false;
                try
                {
                    using (var rsa = RSA.Create())
                    {
                        rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
                        return rsa.VerifyData(Encoding.UTF8.GetBytes(signedData), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
