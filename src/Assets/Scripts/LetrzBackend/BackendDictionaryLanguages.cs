namespace LetrzBackend
{
    /// <summary>
    /// Dictionary languages; the value is the index of the language's word list.
    /// </summary>
    public enum BackendDictionaryLanguages
    {
        /// <summary>
        /// Renumbering would point a language at another word list.
        /// </summary>
        Dutch = 0,
        English = 1,
    }
}
