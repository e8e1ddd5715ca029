/*
 * Holds two inspector-assigned sprites for a turn button and has no behaviour of its own.
 */
using UnityEngine;

[AddComponentMenu("ObleFen/Town/TrunBtn")]
public class TrunBtn : MonoBehaviour 
{
    public UISprite Trun;
    public UISprite m_BG;
}
