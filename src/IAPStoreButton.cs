/*
 * A store button bought through the IAPManager singleton. While enabled, a Purchase-type button
 * registers with the manager and fills its optional texts from the product's localized metadata. A
 * click first checks reachability: with no network it raises onNetworkError, otherwise a Purchase
 * button starts the purchase by product id. ProcessPurchase and OnPurchaseFailed are called from
 * outside and pass the outcome on to the inspector events. A Restore-type button never registers
 * and starts nothing on click; it only raises the network error.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// A store button: buys its product through the IAPManager when clicked and shows the product's title, description and price
/// </summary>
[RequireComponent(typeof(Button))]
public class IAPStoreButton : MonoBehaviour
{
    public enum ButtonType
    {
        Purchase,
        Restore
    }

    [Serializable]
    public class OnPurchaseCompletedEvent : UnityEvent<Product> { }

    [Serializable]
    public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

    [Tooltip("The id of the product this button sells")]
    public string productId;
    [Tooltip("What the button does when clicked")]
    public ButtonType buttonType = ButtonType.Purchase;
    [Tooltip("The image of the item sold")]
    public Image itemImage;
    [Tooltip("Optional texts to fill with the product's title, description and price")]
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI descriptionText;
    public TextMeshProUGUI priceText;

    [Tooltip("Methods to invoke when the purchase is completed")]
    public OnPurchaseCompletedEvent onPurchaseComplete;
    [Tooltip("Methods to invoke when the purchase failed")]
    public OnPurchaseFailedEvent onPurchaseFailed;
    [Tooltip("Methods to invoke when clicked without a network connection")]
    public UnityEvent onNetworkError;

    void Awake()
    {
        // Added in code once per instance, on top of any listeners set up in the inspector.
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    void OnEnable()
    {
        // Restore buttons skip both registration and text filling. OnDisable applies the same
        // check, so registration and removal stay paired.
        if (buttonType == ButtonType.Purchase)
        {
            IAPManager.Instance.AddButton(this);
            UpdateText();
        }
    }

    void OnDisable()
    {
        if (buttonType == ButtonType.Purchase)
        {
            IAPManager.Instance.RemoveButton(this);
        }
    }

    void OnClick()
    {
        // The network check runs before the type check, so Restore buttons also raise
        // onNetworkError when offline.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            onNetworkError.Invoke();
        }
        else if (buttonType == ButtonType.Purchase)
        {
            IAPManager.Instance.InitiatePurchase(productId);
        }
    }

    /// <summary>
    /// Shows the product's listing, once the store is initialized and the product id is set
    /// </summary>
    public void UpdateText()
    {
        // Before the store is initialized, the texts keep their current contents. OnEnable calls
        // this again whenever the button is re-enabled.
        if (string.IsNullOrEmpty(productId) || !IAPManager.Instance.IsInitialized())
            return;

        Product product = IAPManager.Instance.GetProduct(productId);
        if (product == null)
            return;

        if (titleText != null)
            titleText.text = product.metadata.localizedTitle;
        if (descriptionText != null)
            descriptionText.text = product.metadata.localizedDescription;
        if (priceText != null)
            priceText.text = product.metadata.localizedPriceString;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        onPurchaseComplete.Invoke(args.purchasedProduct);
        // Complete tells Unity IAP the transaction is finished and should not be delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        onPurchaseFailed.Invoke(product, reason);
    }
}
