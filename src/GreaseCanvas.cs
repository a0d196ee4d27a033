using System.Security;
using UnityEngine;

using TelraTia.Extensions;


/**
 * A revealing canvas that reveals grease
 */
public class GreaseCanvas : RevealingCanvas {}
