// Stand-in for the platform's native message box (an alert with an OK button) that the game's GenericFunctions.ShowMessageBox opens: nothing is drawn; the messages are logged and kept in Shown.
using System.Collections.Generic;
using UnityEngine;

public static class NativeMessageBox
{
    public static readonly List<string> Shown = new List<string>();

    public static void Show(string message)
    {
        Shown.Add(message);
        Debug.Log("Message box: " + message);
    }
}
