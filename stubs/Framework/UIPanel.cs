// Stand-in for the studio framework's UIPanel: a group of interface objects shown and hidden together.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
