/*
 * Picks the first school-yard state. Coming back from the "MAIN_MENU" view makes the sky fully
 * transparent and leads to LUNCHBOXOPENING_STATE; any other or missing FROM makes the sky opaque
 * and leads to INTRO_STATE.
 */
using UnityEngine;
using TelraTia.Extensions;

public class SchoolYardEnterState : SchoolYardState
{
    private const string CAFETERIA_VIEW = "MAIN_MENU";

    public override void OnBegin()
    {
        base.OnBegin();

        string from = string.Empty;
        if (m_SchoolYardContext.ViewParameters.ContainsKey("FROM"))
        {
            // A FROM value that is not a string becomes null here and so takes the intro branch.
            from = m_SchoolYardContext.ViewParameters["FROM"] as string;
        }

        string newState = string.Empty;

        Renderer r = m_SchoolYardContext.SkyRenderer.GetComponent<Renderer>();
        if (!string.IsNullOrEmpty(from) && (from.CompareTo(CAFETERIA_VIEW) == 0))
        {
            if (null != r)
            {
                r.material.color = new Color(r.material.color.r, r.material.color.g, r.material.color.b, 0f);
            }

            newState = eSchoolYardStateId.LUNCHBOXOPENING_STATE.ToString();
        }
        else
        {
            // First of all, reset the sky's appereance
            if (null != r)
            {
                r.material.color = new Color(r.material.color.r, r.material.color.g, r.material.color.b, 1f);
            }

            newState = eSchoolYardStateId.INTRO_STATE.ToString();
        }

        // Parameters are emptied before switching, so the next state starts with none.
        m_SchoolYardContext.ViewParameters.Clear();

        m_SchoolYardContext.SetCurrentState(newState);
    }
}
