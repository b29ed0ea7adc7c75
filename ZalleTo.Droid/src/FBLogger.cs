/*
 * Sends app events through the Facebook SDK logger. These are a level-achieved event with the
 * user's email and level, and a purchase event whose price, currency and product type come from
 * config and the local subscription.
 */
using Android.Content;
using Android.OS;
using Newtonsoft.Json;
using System;
using Xamarin.Facebook.AppEvents;

namespace ZalleTo.Droid
{
    public class FBLogger
    {
        Context context;

        public FBLogger(Context _context)
        {
            context = _context;
        }

        public void LogSolution(string level)
        {
            // Any failure, including one in building the parameters, is swallowed, so logging
            // never interrupts the caller.
            try
            {
                var logger = AppEventsLogger.NewLogger(context);
                logger.LogEvent("Achieve Level", GetLevelParams(level));

            }catch{}
        }

        public void LogPurchase()
        {
            try
            {
                var logger = AppEventsLogger.NewLogger(context);
                logger.LogPurchase(getPurchasePrice(), getCurrency(), GetPurchaseParams());
            }
            catch { }
        }

        private Bundle GetLevelParams(string level)
        {
            Bundle bundle = new Bundle();
            var user = UserStateDTO.getLocal();

            bundle.PutString("Email", user.email);
            bundle.PutString("Level", level);

            return bundle;
        }

        private Bundle GetPurchaseParams()
        {
            var sub = UserStateDTO.getLocal().MWSubscriptionType;

            // MWTRegular and MWTFree subscriptions are reported as "Tutoring". Every other
            // subscription type keeps "Step-By-Step".
            string type = "Step-By-Step";

            if (sub == SubscriptionTypes.MWTRegular ||
                sub == SubscriptionTypes.MWTFree)
            {
                type = "Tutoring";
            }
            
            Bundle bundle = new Bundle();
            var user = UserStateDTO.getLocal();

            bundle.PutString("Email", user.email);
            bundle.PutString("Product", type);

            return bundle;
        }

        private Java.Math.BigDecimal getPurchasePrice()
        {
            
            try
            {
                // Reads the configured price. If it is missing or cannot be parsed, the catch
                // below returns 0.00.
                decimal price = Convert.ToDecimal(Config.Get("Purchase_Price"));
                var sub = UserStateDTO.getLocal().MWSubscriptionType;
                decimal discount = Convert.ToDecimal(3.5);

                if (sub == SubscriptionTypes.MWTTrial || sub == SubscriptionTypes.MWTFree)
                {
                    price = price * discount;
                }

                return new Java.Math.BigDecimal(price.ToString());
            }
            catch (Exception ex)
            {
                return new Java.Math.BigDecimal("0.00");
            }

        }

        /// <summary>
        /// Uses the configured currency code, and falls back to USD if that lookup throws.
        /// </summary>
        private Java.Util.Currency getCurrency()
        {
            try
            {
                return Java.Util.Currency.GetInstance(Config.Get("Purchase_Currency"));
            }
            catch(Exception ex)
            {
                return Java.Util.Currency.GetInstance("USD");
            }
        }


    }
}
