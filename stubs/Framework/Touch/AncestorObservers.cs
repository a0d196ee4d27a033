// Stand-in helper for the studio framework's subjects whose observers were wired in the editor (buttons, side panels, canvas evaluations): the observer scripts on the subject's object and its ancestors.
using UnityEngine;

internal static class AncestorObservers
{
    // Registers with the subject every observer script on its object and its ancestors (nearest
    // first), except the subject itself. In a prefab's copy the search stops at its root, as the
    // prefab's editor wiring does.
    public static void Register(Subject subject)
    {
        for (Transform t = subject.transform; t != null; t = t.gameObject.m_IsPrefabInstanceRoot ? null : t.parent)
        {
            foreach (MonoBehaviour behaviour in t.GetComponents<MonoBehaviour>())
            {
                IObserver observer = behaviour as IObserver;
                if (observer != null && !ReferenceEquals(behaviour, subject))
                {
                    subject.RegisterObserver(observer);
                }
            }
        }
    }
}
