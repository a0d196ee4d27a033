/*
 * Empty MonoBehaviour component that declares no fields or methods.
 */
using UnityEngine;
using System.Xml.Serialization;

public class EatingDebugButton : MonoBehaviour {
}
