namespace LetrzBackend {
	/// <summary>
	/// The avatar a user shows: the negative values are pictures (or none), 0 and up index the built-in avatar sprites.
	/// </summary>
	public enum BackendUserAvatars {
		/// <summary>
		/// Only Facebook and Google have a picture URL; None and the sprite indices make HasPicture
		/// false.
		/// </summary>
		None = -1,
		Facebook = -2,
		Google = -3,
	}
}
