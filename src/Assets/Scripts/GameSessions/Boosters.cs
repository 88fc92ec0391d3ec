using UnityEngine;
using LetrzBackend;

// What each booster does in a round and costs before it.
[CreateAssetMenu(fileName = "Boosters", menuName = "Boosters")]
public class Boosters : ScriptableObject
{
	[System.Serializable]
	public class Booster
	{
		public BackendBoosterTypes type;
		public int cost;
		public Sprite icon;
		public int multiplier = 1; // score factor of the word (DoubleWordValue) or of the bonus letter
		public float duration; // seconds added (ExtraTime) or seconds a bonus letter lasts
		public float delay; // seconds before each bonus letter
		public float feedback; // last seconds of a bonus letter
	}

	public Booster[] boosters;

	/// <summary>
	/// Returns the index of the first entry with this type, or -1 when none has it. Callers use the
	/// result directly as an index into boosters.
	/// </summary>
	public int GetBooster(BackendBoosterTypes type)
	{
		for (int i = 0; i < boosters.Length; i++)
		{
			if (boosters[i].type == type)
				return i;
		}
		return -1;
	}
}
