/*
 * Scene anchors where the revealing step places its tool, appliance buttons and recipe item.
 */
using UnityEngine;

public class RevealingSceneSetup : SceneSetup
{
    public Transform m_ToolAnchor;

    public BoxCollider m_ApplianceButtonsAnchor;

    public Transform m_RecipeItemAnchor;
}
