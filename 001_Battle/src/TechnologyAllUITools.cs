/*
 * Refreshes an open technology window by checking ForgingWND, Military_Atk, Military_Def,
 * Military_Unit, then TentWND. Only the first with a non-null Self gets UpdateAll, so each call
 * refreshes at most one window.
 */
using UnityEngine;

public class TechnologyAllUITools
{
    public static void UpdateAllCheck()
    {
        if (TechnologyUI<ForgingWND>.Self != null)
        {
            TechnologyUI<ForgingWND>.Self.UpdateAll();
        }
        else if (TechnologyUI<Military_Atk>.Self != null)
        {
            TechnologyUI<Military_Atk>.Self.UpdateAll();
        }
        else if (TechnologyUI<Military_Def>.Self != null)
        {
            TechnologyUI<Military_Def>.Self.UpdateAll();
        }
        else if (TechnologyUI<Military_Unit>.Self != null)
        {
            TechnologyUI<Military_Unit>.Self.UpdateAll();
        }
        else if (TechnologyUI<TentWND>.Self != null)
        {
            TechnologyUI<TentWND>.Self.UpdateAll();
        }
    }
}
