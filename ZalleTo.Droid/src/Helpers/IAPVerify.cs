/*
 * Checks in-app billing purchase signatures for the billing plugin. VerifyPurchase rebuilds a
 * base64 public key by passing three stored strings through InAppBillingSecurity.TransformString
 * with arguments 1, 2 and 3 and joining the results in that order. It then checks the signed data
 * and signature against that key.
 */
using System.Threading.Tasks;

using Plugin.InAppBilling.Abstractions;
using static Plugin.InAppBilling.InAppBillingImplementation;

namespace ZalleTo.Droid.Helpers
{
    public class IAPVerify : IInAppBillingVerifyPurchase
    {
        private const string key1 = "LHHCHk@OCfjpijhF8v1C@PDG@@NB@P9@LHHCBfJB@PD@n6[d7sK3fcCnHW[7.2596T6Nx*UOcskdMJj9IkecQJJDq6G15dEk`@3nWHuLcqx7hmdOPHheCWpCVYYDN[dgF7u";
        private const string key2 = "RAo;A6MvRehMPg6aQDdOD0tNVpo:NG3k1x;`)Smo:CqH-CoJS-TCTT{5flrwNiHveD1ZFdIS3Ln{sF-iAmcK-KPO[s:E-@@VT0kL2mHPG)NagvrRsR6@xk20;7`Sh7HLLUJ";
        private const string key3 = "s4(7j7bjhL3Zwatu4LWRNhopLNmNtekVoGWeImh`Oj{sJ4LdqsOdpKl3Jg6dF1v4dRWu3nnMoYBBWhsrQg3vNpgsldIZ:WhOjB55@WT:Kqh3TupzgrBj,H2{SwmRJGBRBA";

        public Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
        {
            var p0 = InAppBillingSecurity.TransformString(key1, 1);
            var p1 = InAppBillingSecurity.TransformString(key2, 2);
            var p2 = InAppBillingSecurity.TransformString(key3, 3);

            // The pieces must be joined in key1, key2, key3 order to form the single key string.
            var base64PublicKey = p0 + p1 + p2;

            // The check runs synchronously, and Task.FromResult only wraps the bool to fit the
            // plugin's async interface.
            return Task.FromResult(InAppBillingSecurity.VerifyPurchase(base64PublicKey, signedData, signature));
        }
    }
}
