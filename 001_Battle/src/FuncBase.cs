/*
 * Stores a BuildingUnit and a TownUnit reference behind read-write properties, and both stay null
 * until assigned. ForgingWND requires this component on its GameObject.
 */
using UnityEngine;
using ObleFen.GameManager.Town;

public class FuncBase : MonoBehaviour
{
    [HideInInspector]
    private BuildingUnit m_CalledBuildingUnit = null;

	[HideInInspector]
    private TownUnit m_CalledTownUnit = null;

    public BuildingUnit calledBuildingUnit { get { return m_CalledBuildingUnit; } set { m_CalledBuildingUnit = value; } }

    public TownUnit calledTownUnit { get { return m_CalledTownUnit; } set { m_CalledTownUnit = value; } }

}
