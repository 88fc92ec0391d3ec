/*
 * Holds a player's level, experience and total experience as ManagedInt values, filled either from
 * PlayFab statistics or from a JSON string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using LetrzBackend;
using PlayFab;
using PlayFab.ClientModels;

namespace LetrzBackend {
	[Serializable]
	public class BackendUserStats : IDisposable {
		public BackendUserStats() { }

		public BackendUserStats(List<StatisticValue> statistics) {
			if(statistics != null) {
				for(int i = 0, c = statistics.Count; i < c; ++i) {
					// Names are compared in lower case, so "PlayerLevel" and "playerlevel" both
					// set Level; unrecognized statistics are ignored and missing ones leave the
					// value at its default.
					switch(statistics[i].StatisticName.ToLower()) {
						case "playerlevel":
							this.Level.Value = statistics[i].Value;
							break;

						case "playerexperience":
							this.Experience.Value = statistics[i].Value;
							break;

						case "playertotalexperience":
							this.TotalExperience.Value = statistics[i].Value;
							break;
					}
				}
			}
		}

		public void Dispose() {
			if(this.Level != null) { this.Level.Dispose(); }
			this.Level = null;

			if(this.Experience != null) { this.Experience.Dispose(); }
			this.Experience = null;

			if(this.TotalExperience != null) { this.TotalExperience.Dispose(); }
			this.TotalExperience = null;
		}

		/// <summary>
		/// Each key is optional, so a JSON object holding only "level" changes Level and leaves the
		/// other two as they were.
		/// </summary>
		public void Update(string json) {
			var jsonObject = (PlayFab.Json.JsonObject)PlayFab.Json.PlayFabSimpleJson.DeserializeObject(json);
			if(jsonObject.ContainsKey("level")) {
				this.Level.Value = Convert.ToInt32(jsonObject["level"]);
			}

			if(jsonObject.ContainsKey("experience")) {
				this.Experience.Value = Convert.ToInt32(jsonObject["experience"]);
			}

			if(jsonObject.ContainsKey("totalExperience")) {
				this.TotalExperience.Value = Convert.ToInt32(jsonObject["totalExperience"]);
			}

		}

		public ManagedInt Level = new ManagedInt();
		public ManagedInt Experience = new ManagedInt();
		public ManagedInt TotalExperience = new ManagedInt();
	}
}
