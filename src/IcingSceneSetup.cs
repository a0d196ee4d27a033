/*
 * The scene setup for icing steps; it adds nothing to the revealing scene setup.
 */
using UnityEngine;

public class IcingSceneSetup : RevealingSceneSetup
{
}
