// Stands in for Google Play in-app billing (the Xamarin.InAppBilling component): nothing is ever purchased unless a test marks it.
using System.Collections.Generic;
using Android.Content;

namespace Xamarin.InAppBilling
{
    public class InAppBillingServiceConnection
    {
        static readonly HashSet<string> purchased = new HashSet<string>();

        public InAppBillingServiceConnection(Context context)
        {
        }

        public bool Connected { get; private set; }

        public void Connect()
        {
            Connected = true;
        }

        public void Disconnect()
        {
            Connected = false;
        }

        // The products this device owns.
        public IList<string> GetPurchases()
        {
            lock (purchased)
            {
                return new List<string>(purchased);
            }
        }

        // Google Play's purchase flow: true only if the product ends up owned, which here means a test marked it.
        public bool BuyProduct(string productId)
        {
            lock (purchased)
            {
                return purchased.Contains(productId);
            }
        }

        // Test-only: mark a product as owned (or not).
        public static void SetPurchasedForTest(string productId, bool isPurchased)
        {
            lock (purchased)
            {
                if (isPurchased)
                {
                    purchased.Add(productId);
                }
                else
                {
                    purchased.Remove(productId);
                }
            }
        }
    }
}
