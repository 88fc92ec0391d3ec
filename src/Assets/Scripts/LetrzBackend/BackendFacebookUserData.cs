/*
 * Extends the base user data with a Facebook ID and full name, both set only through the
 * constructor.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;

namespace LetrzBackend {
	[Serializable]
	public class BackendFacebookUserData : BackendUserData {
		public BackendFacebookUserData(string FacebookID, string FullName) {
			this.FacebookID = FacebookID;
			this.FullName = FullName;
		}

		public string FacebookID;
		public string FullName;
	}
}
