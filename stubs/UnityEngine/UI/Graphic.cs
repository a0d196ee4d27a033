// Stand-in for UnityEngine.UI.Graphic: only here so that `using UnityEngine.UI;` in the game's files resolves.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
    }
}
