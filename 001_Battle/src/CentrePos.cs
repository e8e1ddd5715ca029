/*
 * Holds the name and coordinate labels for one UI entry.
 */
using UnityEngine;

public class CentrePos : MonoBehaviour 
{
    public UILabel Name;
    public UILabel Coord;
}
