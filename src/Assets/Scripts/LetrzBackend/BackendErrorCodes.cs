namespace LetrzBackend
{
    /// <summary>
    /// Server error codes the game handles itself (<see cref="BackendError.ErrorCode"/>).
    /// </summary>
    public static class BackendErrorCodes
    {
        public const int ServerErrorSingleplayerGameAlreadyStarted = (int)BackendError.CustomErrors.SingleplayerGameAlreadyStarted;
        public const int ServerErrorSingleplayerGameAlreadyCompleted = (int)BackendError.CustomErrors.SingleplayerGameAlreadyEnded;
        /// <summary>
        /// One past UnknownCustomError, so 2044; no CustomErrors member has this value.
        /// </summary>
        public const int ServerErrorMustSelectBoosters = (int)BackendError.CustomErrors.UnknownCustomError + 1;
    }
}
