/*
 * Tags a button with a resource; setting resourceType shows the sprite of that name on mask, so
 * mask must be assigned first.
 */
using UnityEngine;
using ObleFen.GameManager.Town;

public class ResourcesBtnManager : MonoBehaviour
{
    private RESOURCE m_ResourceType;
    public UISprite mask;

    public RESOURCE resourceType
    {
        get
        {
            return m_ResourceType;
        }
        set
        {
            m_ResourceType = value;
            changeMask();
        }
    }

    public void changeMask()
    {
        mask.spriteName = m_ResourceType.ToString();
        mask.MakePixelPerfect();
    }
}
