// Stand-in for Unity IAP's UnityEngine.Purchasing (billing; there is no store nor payment here): a purchase is
// answered as failed (PaymentDeclined: unpaid) unless the host called StoreController.AnswerNextPurchasePaid();
// the next purchase is then answered as paid with the receipt {"productId":"<id>","paid":true}, the shape the
// PlayFab stand-in's ValidateGooglePlayPurchase accepts. Answers come at once.
using System;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { PaymentDeclined }

    public class Product
    {
        public string receipt;
        public string signature;
    }

    public static class StoreController
    {
        static bool nextPaid;

        // Host/test only: the next purchase is paid.
        public static void AnswerNextPurchasePaid() { nextPaid = true; }

        public static void InitiatePurchase(string productId, Action<Product> purchased, Action<Product, PurchaseFailureReason> failed)
        {
            Product product = new Product();
            bool paid = nextPaid;
            nextPaid = false;
            Debug.Log("Purchasing: " + productId + (paid ? " paid" : " not paid"));
            if (!paid)
            {
                failed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.receipt = JsonConvert.SerializeObject(new { productId, paid = true });
            product.signature = "stand-in";
            purchased(product);
        }
    }
}
