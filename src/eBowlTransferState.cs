/// <summary>
/// Steps of a bowl transfer, in the order BowlTransferController goes through them: the bowl
/// waits, is dragged, moves to the pouring spot, waits to be tilted, pours, and is done. A drag
/// released away from the destination sends the bowl back to its anchor and to IDLE.
/// </summary>
public enum eBowlTransferState
{
    NONE = 0,
    IDLE,
    DRAGGED,
    MOVE_TO_TRANSFER_ANCHOR,
    READY_TO_POUR,
    POURING,
    TRANSFER_COMPLETED,
    MOVE_TO_IDLE_ANCHOR
}
