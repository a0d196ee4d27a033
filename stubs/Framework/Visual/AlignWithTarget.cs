// Stand-in for the studio framework's AlignWithTarget: keeps its object over a target (x and y) while alignment is on.
using UnityEngine;

public class AlignWithTarget : MonoBehaviour
{
    public Transform m_Target;
    public bool m_ActiveAlign = true;

    private void LateUpdate()
    {
        if (m_ActiveAlign && m_Target != null)
        {
            Vector3 target = m_Target.position;
            transform.position = new Vector3(target.x, target.y, transform.position.z);
        }
    }
}
