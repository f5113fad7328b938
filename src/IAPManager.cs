using System.Collections.Generic;
using Zenrovan;
using UnityEngine;

#if UNITY_PURCHASING
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#endif

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class IAPManager : IStoreListener
{
	public const string Wheel1Chapter34ProductID = "com.galbeto.samsara.wheel1.chapter_3_4";
	public const string Wheel1Chapter56ProductID = "com.galbeto.samsara.wheel1.chapter_5_6";
	public const string Wheel1Chapter78ProductID = "com.galbeto.samsara.wheel1.chapter_7_8";
	public const string Wheel1Chapter9ProductID = "com.galbeto.samsara.wheel1.chapter_9";
	public const string Wheel1Chapter56789ProductID = "com.galbeto.samsara.wheel1.chapter_5_6_7_8_9";
	public const string Wheel1Chapter789ProductID = "com.galbeto.samsara.wheel1.chapter_7_8_9";
	public const string Hints10ProductID = "com.galbeto.samsara.hints10";
	public const string Wheel1Chapter3456789ProductID = "com.marker.samsara.wheel1.chapter_3_4_5_6_7_8_9";
	public const string Wheel1Chapter3456789ProductIDiOS = "com.marker.samsara.wheel1.chapter_3_4_5_6_7_8_9_unlock";

	public const string PurchasedLevelPrefsKey = "PurchasedLevel";

	public const string Hints5ProductID = "com.marker.samsara.hints5";
	public const string Hints12ProductID = "com.marker.samsara.hints12";
	public const string Hints25ProductID = "com.marker.samsara.hints25";
	public const string HintsInfiniteProductID = "com.marker.samsara.hints_infinite_new";

    private static IAPManager instance;

	private List<IAPStoreButton> activeButtons = new List<IAPStoreButton>();

	#if UNITY_PURCHASING
	private IStoreController controller;							// The Unity Purchasing system.
	private IExtensionProvider extensions;							// The store-specific Purchasing subsystems.
	private ProductCatalog catalog;
	#endif

	#if UNITY_PURCHASING
	private IAPManager()
	{
		// Create the catalog.
		catalog = ProductCatalog.LoadDefaultCatalog();

		StandardPurchasingModule module = StandardPurchasingModule.Instance();
		module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

		// Create a builder, first passing in a suitable purchasing module
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);

		// Add a product to sell / restore by way of its identifier, associating the general identifier
		// with its store-specific identifiers.
		foreach(var product in catalog.allProducts)
		{
			if (product.allStoreIDs.Count > 0) // only store product normally will add to builder
			{
				IDs ids = new IDs();
				foreach(var storeID in product.allStoreIDs)
				{
					ids.Add(storeID.id, storeID.store);
				}

				builder.AddProduct(product.id, product.type, ids);
			}
			else // Non-store product will only add to builder for sandbox purpose.
			{
				builder.AddProduct(product.id, product.type);
			}
		}

		// Kick off the remainder of the set-up with an asynchrounous call, passing the configuration
		// and this class's instance. Expect a response either in OnInitialized or OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);
	}
	#endif

	public static IAPManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new IAPManager();
			}
			return instance;
		}
	}
	#if UNITY_PURCHASING

	public bool IsInitialized()
	{
		// Only say we are initialized if both the Purchasing references are set.
		return controller != null && extensions != null;
	}
	#endif

#if UNITY_PURCHASING
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Purchasing has succeeded initializing. Collect our Purchasing references.

		// Overall Purchasing system, configured with products for this application.
		this.controller = controller;
		// Store specific subsystem, for accessing device-specific store features.
		this.extensions = extensions;

		// Update the text of all products
		foreach (IAPStoreButton iapButton in activeButtons)
		{
			iapButton.UpdateText ();
		}
	}
		
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
		Debug.LogError ("IAP initialization failure, Reason: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		Debug.Log(string.Format("ProcessPurchase, Product: '{0}'", args.purchasedProduct.definition.id));

		// Verify the receipt
		bool isValid = true;

		// Prepare the validator with the secrets we prepared in the Editor 
		// obfuscation window.
		var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), 
			AppleTangle.Data(), Application.identifier);

		try {
			// On Google Play, result has a single product ID.
			// On Apple stores, receipts contain multiple products.
			var result = validator.Validate(args.purchasedProduct.receipt);
			// For informational purposes, we list the receipt(s)
			Debug.Log("Receipt is valid. Contents:");
			foreach (IPurchaseReceipt productReceipt in result) {
				Debug.Log(productReceipt.productID);
				Debug.Log(productReceipt.purchaseDate);
				Debug.Log(productReceipt.transactionID);
			}
		} catch (IAPSecurityException) {
			Debug.Log("Invalid receipt, not unlocking content");
			isValid = false;
		}

		// Unlocking the actual content
		if (isValid)
		{
			switch (args.purchasedProduct.definition.id)
			{
				case Wheel1Chapter34ProductID:
					{
						// Chapter Pack 3-4 purchased, unlock
						if (GameSaveManager.Instance.GetInt(PurchasedLevelPrefsKey, 0) < 40)
						{
							GameSaveManager.Instance.SetInt(PurchasedLevelPrefsKey, 40);
						}
						break;
					}
				case Wheel1Chapter56ProductID:
					{
						// Chapter Pack 5-6 purchased, unlock
						if (GameSaveManager.Instance.GetInt(PurchasedLevelPrefsKey, 0) < 56)
						{
							GameSaveManager.Instance.SetInt (PurchasedLevelPrefsKey, 56);
						}
						break;
					}
				case Wheel1Chapter78ProductID:
					{
						// Chapter Pack 7-8 purchased, unlock
						if (GameSaveManager.Instance.GetInt(PurchasedLevelPrefsKey, 0) < 72)
						{
							GameSaveManager.Instance.SetInt (PurchasedLevelPrefsKey, 72);
						}
						break;
					}
				case Wheel1Chapter9ProductID:
					{
						// Chapter Pack 9 purchased, unlock
						if (GameSaveManager.Instance.GetInt(PurchasedLevelPrefsKey, 0) < 80)
						{
							GameSaveManager.Instance.SetInt (PurchasedLevelPrefsKey, 80);
						}
						break;
					}
					case Wheel1Chapter3456789ProductID:
					case Wheel1Chapter3456789ProductIDiOS:
					{
						// All Chapters purchased, unlock
						if (GameSaveManager.Instance.GetInt(PurchasedLevelPrefsKey, 0) < 80)
						{
							GameSaveManager.Instance.SetInt (PurchasedLevelPrefsKey, 80);
							HintsManager.AddHints (15);
						}
						break;
					}
				case Wheel1Chapter56789ProductID:
				case Wheel1Chapter789ProductID:
					{
						// All Chapters purchased, unlock
						if (GameSaveManager.Instance.GetInt(PurchasedLevelPrefsKey, 0) < 80)
						{
							GameSaveManager.Instance.SetInt (PurchasedLevelPrefsKey, 80);
						}
						break;
					}
				// Hints shop
				case Hints5ProductID:
				{
					HintsManager.AddHints (5);
					break;
				}
				case Hints10ProductID:
				{
					HintsManager.AddHints (10);
					break;
				}
				case Hints12ProductID:
				{
					HintsManager.AddHints (12);
					break;
				}
				case Hints25ProductID:
				{
					HintsManager.AddHints (25);
					break;
				}
				case HintsInfiniteProductID:
				{
					HintsManager.SetInfiniteHints ();
					break;
				}
			}
		}

		PlayerPrefs.Save ();

		// Find the IAPButton by product id to perform product specific custom behaviour. This will also allow us to deactive the Pending purchase Overlay.
		foreach (IAPStoreButton iapButton in activeButtons)
		{
			if (iapButton.productId == args.purchasedProduct.definition.id)
			{
				if (isValid)
				{
					return iapButton.ProcessPurchase(args);
				}
				else
				{
					// Failed receipt validation
					iapButton.OnPurchaseFailed(args.purchasedProduct, PurchaseFailureReason.SignatureInvalid);
					break;
				}
			}
		}

		// We return Complete, informing IAP that the processing on our side is done. The purchase will not be saved unless we return Complete.
		// We return Pending, informing IAP that we are not completely finished with processing the purchase. The product will appear 
		// in Pending Transaction until ProcessPurchase is invoked again with "Complete" returned. This is useful if we need to save the
		// purchase to a server before fully committing to it
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		Debug.LogWarning(string.Format("Purchase Failed, Product: {0}, Reason: {1}", product.definition.id, reason.ToString()));

		// Find the IAPButton by product id to perform product specific custom behaviour. This will also allow us to deactive the Pending purchase Overlay.
		foreach (IAPStoreButton iapButton in activeButtons)
		{
			if (iapButton.productId == product.definition.id)
			{
				iapButton.OnPurchaseFailed(product, reason);
				return;
			}
		}

		Debug.LogWarning("Failed purchase not correctly handled for product \"" + product.definition.id + "\". Add an active IAPButton to handle this failure.");
	}

	// Called from IAPButton (OnClick()) and purchases the product referenced by id
	public void OnPurchaseClicked(string productId)
	{
		controller.InitiatePurchase(productId);
	}

	public IStoreController StoreController
	{
		get { return controller; }
	}

	public IExtensionProvider ExtensionProvider
	{
		get { return extensions; }
	}

	public bool HasProductInCatalog(string productID)
	{
		foreach (ProductCatalogItem p in catalog.allProducts)
		{
			if (p.id == productID)
			{
				return true;
			}
		}

		return false;
	}

	public Product GetProduct(string productID)
	{
		if (controller != null)
		{
			return controller.products.WithID(productID);
		}

		return null;
	}
	#endif

	// Called from IAPButton
	public void AddButton(IAPStoreButton button)
	{
		activeButtons.Add (button);
	}

	// Called from IAPButton
	public void RemoveButton(IAPStoreButton button)
	{
		activeButtons.Remove (button);
	}

#if UNITY_PURCHASING
	public void InitiatePurchase(string productID)
	{
		if (controller == null)
		{
			Debug.LogError("Purchase failed because Purchasing was not initialized correctly");
			return;
		}
		controller.InitiatePurchase(productID);
	}
#endif
}
