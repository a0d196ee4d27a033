/*
 * Holds the two scene positions where the spoon transfer's receiver and giver are placed.
 */
using UnityEngine;
using System.Security;
public class SpoonTransferSceneSetup : SceneSetup
{
    public Transform m_ReceiverAnchor;
    public Transform m_GiverAnchor;
}
