/*
 * Kinds of booster; Boosters.GetBooster finds a configured booster by one of them.
 */
namespace LetrzBackend {
	public enum BackendBoosterTypes {
		DoubleWordValue = 0,
		KeyboardBonus = 1,
		ExtraTime = 2,
		FreeWords = 3,
		WordfieldBonus = 4,
	}
}
