using UnityEngine;

/// <summary>
/// Receives spoonfuls in the spoon transfer step: it owns the anchors (cups or holes) the spoon is
/// brought to, and is told when each transfer starts and ends.
/// </summary>
public interface ISpoonTransferReceiver
{
    void Init();
    SpoonTransferAnchor GetCurrentAnchor();
    SpoonTransferAnchor IsToolInDraggingZone(Vector3 toolPosition);
    int GetNumberOfRecipientsUnfilled();
    void OnTransferStarted();
    void OnTransferCompleted();
}
