/*
 * Turns a PlayFab catalog item into a store entry with its ID, display name and the coins its
 * bundle grants. CoinsToReceive stays 0 when the bundle holds no coins currency.
 */
using System;
using PlayFab.ClientModels;

namespace LetrzBackend {
	[Serializable]
	public class BackendStoreItem {
		public BackendStoreItem(CatalogItem item) {
			this.ID = item.ItemId;
			this.Name = item.DisplayName;

			uint coins;
			if(item.Bundle != null && item.Bundle.BundledVirtualCurrencies != null && item.Bundle.BundledVirtualCurrencies.TryGetValue(Backend.CURRENCY_COINS, out coins)) {
				this.CoinsToReceive = (int)coins;
			}
		}

		public string ID;
		public string Name;
		/// <summary>Coins the catalog item's bundle grants.</summary>
		public int CoinsToReceive;
	}
}
