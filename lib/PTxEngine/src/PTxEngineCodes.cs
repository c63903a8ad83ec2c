namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// The result a caller of the engine hands on for a whole step: 0 approved, 1 approved (with
    /// signature where required), 2 approved without PIN, 3 declined, 5 cancelled (also the success
    /// value of the PIN pad maintenance commands), 6 fatal error.
    /// </summary>
    public enum PTxEngineResult
    {
        Approved = 0,
        Success = Approved,
        ApprovedWithSignature = 1,
        ApprovedPinless = 2,
        Declined = 3,
        Cancelled = 5,
        FatalError = 6,
        Error = FatalError
    }

    /// <summary>
    /// Where a transaction stands after an engine step, and so which step comes next:
    /// StartTransaction gives CardCaptured (GetCardEntry is next); GetCardEntry gives
    /// ApplicationSelected for a chip card (the caller supplies its tags, WaitingTagsToCalculate,
    /// then ProcessEmv) or HostAuthorizationRequired; ProcessEmv gives HostAuthorizationRequired
    /// when the card asks to go online (FinishEmv takes the host's answer) or STATE_CLOSE when the
    /// card decided offline; FinishEmv gives STATE_WRITE_RECEIPT (approved) or STATE_CLOSE;
    /// FinishTransaction gives STATE_COMPLETE. A step that fails gives STATE_ERROR, STATE_ABORT
    /// (cancelled) or STATE_TIMEOUT.
    /// </summary>
    public enum PTxEngineStateCode
    {
        Success = 0,
        CardCaptured,
        ApplicationSelected,
        WaitingPinEntry,
        TransactionPrepared,
        WaitingTagsToCalculate,
        HostAuthorizationRequired,
        STATE_CARD_INVALID,
        STATE_ERROR,
        STATE_TIMEOUT,
        STATE_ABORT,
        STATE_CLOSE,
        STATE_WRITE_RECEIPT,
        STATE_COMPLETE,
        // States the point of sale (EmvInterface) sets for the card's decision; no engine step gives them.
        CARD_TAKEN_OUT,
        CARD_HOLDER_DECISION,
        CARD_FORCED,
        ecAuthorizeWithDCC
    }
}
