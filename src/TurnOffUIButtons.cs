/*
 * Each frame, hides the assigned object while CustomIcingCanvas.DisableUI is set and shows it
 * otherwise.
 */
using UnityEngine;

public class TurnOffUIButtons : MonoBehaviour
{

    [SerializeField]
    protected GameObject Disable;
    void Update()
    {
        if(CustomIcingCanvas.DisableUI)
            Disable.SetActive(false);
        else
            Disable.SetActive(true);
    }
}
