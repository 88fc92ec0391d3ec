/*
 * Loads the store catalog from PlayFab and validates in-app purchase receipts against it.
 * Initialize starts a catalog request; a failure records LoadingError and retries after five
 * seconds, repeating until a request succeeds, and a success replaces Items wholesale. The
 * purchase methods credit the player only after validation succeeds and look up coins in the
 * loaded catalog, so they depend on Items having been filled first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace LetrzBackend {
	public class BackendStore : MonoBehaviour {
		/// <summary>
		/// Items is created here so GetItem and the purchase callbacks never see a null list, even
		/// before the catalog arrives.
		/// </summary>
		private void Awake() {
			this.Items = new List<BackendStoreItem>();
		}

		public void Initialize() {
			this.GetCatalogItems();
		}

		private IEnumerator GetCatalogItemsAfterDelay(float delay) {
			yield return new WaitForSeconds(delay);
			this.GetCatalogItems();
		}

		private void GetCatalogItems() {
			// Skips a request while one is in flight, so Initialize and a pending retry cannot run
			// two catalog calls at once.
			if(this.IsLoading) {
				return;
			}

			this.IsLoading = true;
			this.IsLoaded = false;
			this.LoadingError = null;

			var request = new GetCatalogItemsRequest();
			PlayFabClientAPI.GetCatalogItems(request, this.HandleGetCatalogItems, this.HandleGetCatalogItemsError);
		}

		private void HandleGetCatalogItems(GetCatalogItemsResult result) {
			if(Debug.isDebugBuild) {
				Debug.LogWarning(PlayFab.Json.PlayFabSimpleJson.SerializeObject(result));
			}

			this.IsLoading = false;
			this.IsLoaded = true;
			this.LoadingError = null;

			// Cleared before refilling so a reload does not duplicate entries.
			this.Items.Clear();
			foreach(var item in result.Catalog) {
				this.Items.Add(new BackendStoreItem(item));
			}
		}

		private void HandleGetCatalogItemsError(PlayFabError error) {
			if(Debug.isDebugBuild) {
				Debug.LogWarning(PlayFab.Json.PlayFabSimpleJson.SerializeObject(error));
			}

			this.IsLoading = false;
			this.IsLoaded = false;
			this.LoadingError = new BackendError(error);

			this.StartCoroutine(this.GetCatalogItemsAfterDelay(5));
		}

		public void PurchaseGooglePlayItem(BackendStoreItem item, string receiptJson, string signature, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null) {
			var request = new ValidateGooglePlayPurchaseRequest() {
				ReceiptJson = receiptJson,
				Signature = signature
			};

			PlayFabClientAPI.ValidateGooglePlayPurchase(
				request,
				result => {
					if(Debug.isDebugBuild) {
						Debug.Log(PlayFab.Json.PlayFabSimpleJson.SerializeObject(result));
					}

					// Only this one product ID marks the player premium; every validated purchase
					// still adds its catalog coins below.
					if(item.ID == "l2_inapp_removeads") {
						BackendPlayer.Instance.IsPremium.Value = true;
					}

					// Coins come from the catalog entry whose ID matches, found through GetItem,
					// not from the passed item object.
					BackendPlayer.Instance.Coins.Value += GetItem(item.ID).CoinsToReceive;

					if(successHandler != null) {
						successHandler();
					}
				},
				error => {
					if(Debug.isDebugBuild) {
						Debug.LogError(PlayFab.Json.PlayFabSimpleJson.SerializeObject(error));
					}

					if(errorHandler != null) {
						errorHandler(new BackendError(error));
					}
				}
            );
		}

		public void PurchaseItunesItem(BackendStoreItem item, string receiptData, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null) {
			var request = new ValidateIOSReceiptRequest() {
				ReceiptData = receiptData,
				CurrencyCode = "RM",
				PurchasePrice = 100
			};

			PlayFabClientAPI.ValidateIOSReceipt(
				request,
				result => {
					if(Debug.isDebugBuild) {
						Debug.Log(PlayFab.Json.PlayFabSimpleJson.SerializeObject(result));
					}

					if(item.ID == "l2_inapp_removeads") {
						BackendPlayer.Instance.IsPremium.Value = true;
					}

					BackendPlayer.Instance.Coins.Value += GetItem(item.ID).CoinsToReceive;

					if(successHandler != null) {
						successHandler();
					}
				},
				error => {
					if(Debug.isDebugBuild) {
						Debug.LogError(PlayFab.Json.PlayFabSimpleJson.SerializeObject(error));
					}

					if(errorHandler != null) {
						errorHandler(new BackendError(error));
					}
				}
            );
		}

		/// <summary>
		/// Returns the first item with the given ID, or null when the catalog has no match,
		/// including before it has loaded.
		/// </summary>
		public BackendStoreItem GetItem(string itemId) {
			return this.Items.Find(x => { return x.ID == itemId; });
		}

		public bool IsLoading { get; private set; }
		public bool IsLoaded { get; private set; }
		public BackendError LoadingError { get; private set; }

		public List<BackendStoreItem> Items { get; private set; }
	}
}
