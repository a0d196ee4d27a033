using System.Security;
using UnityEngine;

using TelraTia.Extensions;

/**
 * Add a specific grime canvas
 */
public class GreaseSceneSetup : RevealingSceneSetup {}
