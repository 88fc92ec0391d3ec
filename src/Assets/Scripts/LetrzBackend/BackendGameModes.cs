namespace LetrzBackend
{
    /// <summary>
    /// Game modes, stored in PlayFab by their short strings (see <see cref="BackendGameModesUtils"/>).
    /// </summary>
    public enum BackendGameModes
    {
        /// <summary>
        /// Numeric values follow member order, so inserting a member renumbers every member after
        /// it.
        /// </summary>
        ClassicMultiplayer,
        SelectLettersMultiplayer,
        BlitzSingleplayer,
    }
}
