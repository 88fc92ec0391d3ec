/*
 * Holds the price of each booster type, loaded from a JSON object whose top-level keys are
 * two-letter booster codes and whose values each carry a "cost" field. Initialize rebuilds the
 * whole table, creating one BackendBooster per BackendBoosterTypes value. The two static switches
 * translate between enum values and those codes, so they must stay exact inverses of each other.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;

namespace LetrzBackend {
	[Serializable]
	public class BackendBooster : IDisposable {
		public BackendBooster(string id, BackendBoosterTypes boosterType) {
			this.ID = id;
			this.BoosterType = boosterType;
		}

		/// <summary>
		/// Reads the cost through its string form, so a JSON number 50 becomes "50" and then 50; a
		/// value that is not an integer string throws FormatException.
		/// </summary>
		public void Update(PlayFab.Json.JsonObject json) {
			this.Cost = Convert.ToInt32(json["cost"].ToString());
		}

		public void Dispose() {
		}

		public string ID;
		public BackendBoosterTypes BoosterType;
		public int Cost;
	}


	public class BackendBoosters : MonoBehaviour, IDisposable {
		public BackendBoosters() { }


		/// <summary>
		/// Dispose runs first so any previous table is dropped; every enum value must have a code
		/// in BoosterTypeToShortString, or this throws before the table is complete.
		/// </summary>
		public void Initialize(PlayFab.Json.JsonObject json) {
			this.Dispose();

			this.Boosters = new Dictionary<BackendBoosterTypes, BackendBooster>();

			var boostersEnum = Enum.GetValues(typeof(BackendBoosterTypes));
			foreach(var boosterTypeValue in boostersEnum) {
				BackendBoosterTypes boosterType = (BackendBoosterTypes)boosterTypeValue;
				BackendBooster booster = new BackendBooster(BackendBoosters.BoosterTypeToShortString(boosterType), boosterType);
				booster.Update((PlayFab.Json.JsonObject)json[booster.ID]);

				this.Boosters.Add(booster.BoosterType, booster);
			}
		}

		public BackendBooster GetBooster(string boosterId) {
			if(this.Boosters == null) {
				return null;
			}

			// An unknown code throws NotSupportedException from BoosterTypeFromShortString rather
			// than returning null; null is returned only before Initialize or after Dispose.
			return this.Boosters[BoosterTypeFromShortString(boosterId)];
		}

		public BackendBooster GetBooster(BackendBoosterTypes boosterType) {
			if(this.Boosters == null) {
				return null;
			}

			return this.Boosters[boosterType];
		}

		public void Dispose() {
			if(this.Boosters != null) {
				foreach(var booster in this.Boosters) {
					if(booster.Value != null) {
						booster.Value.Dispose();
					}
				}
			}
			this.Boosters = null;
		}

		private Dictionary<BackendBoosterTypes, BackendBooster> Boosters;

		public static string BoosterTypeToShortString(BackendBoosterTypes boosterType) {
			switch(boosterType) {
				case BackendBoosterTypes.DoubleWordValue:
					return "DW";
				case BackendBoosterTypes.KeyboardBonus:
					return "DL";
				case BackendBoosterTypes.ExtraTime:
					return "ET";
				case BackendBoosterTypes.FreeWords:
					return "FW";
				case BackendBoosterTypes.WordfieldBonus:
					return "SM";
			}

			throw new NotImplementedException();
		}

		public static BackendBoosterTypes BoosterTypeFromShortString(string abbreviation) {
			switch(abbreviation) {
				case "DW":
					return BackendBoosterTypes.DoubleWordValue;
				case "DL":
					return BackendBoosterTypes.KeyboardBonus;
				case "ET":
					return BackendBoosterTypes.ExtraTime;
				case "FW":
					return BackendBoosterTypes.FreeWords;
				case "SM":
					return BackendBoosterTypes.WordfieldBonus;
			}

			throw new NotSupportedException(String.Format("No known booster type found with abbreviation {0}", abbreviation));
		}
	}
}
