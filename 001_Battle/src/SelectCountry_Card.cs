/*
 * Holds a selected country number and shows a card picture whose atlas is downloaded by name.
 * Setting cardSpriteName to null or empty stops coroutines and clears the sprite. A new non-empty
 * name starts a download, and onCardAtlasLoadFinish then applies the atlas with the sprite "Card".
 */
using UnityEngine;

using ObleFen.GameData;
using ObleFen.Utilities.Common;
using ObleFen.Utilities.Text;
using ObleFen.GameManager;
using Mercenary = ObleFen.GameManager.Mercenary;
using static ObleFen.GameManager.GData;
using static ObleFen.GameManager.GLoader;
using GUser = ObleFen.GameManager.User.UserParams;


public class SelectCountry_Card : MonoBehaviour
{
    public UISprite m_CardSprite;
    public UISprite m_UnSelectSprite;

    uint m_SelectCountry = 0;
    string m_CardSpriteName = string.Empty;

    public uint SelectCountry { get { return m_SelectCountry; } set { m_SelectCountry = value; } }

    public string cardSpriteName
    {
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                StopAllCoroutines();
                m_CardSprite.atlas = null;
                m_CardSprite.spriteName = string.Empty;
                m_CardSprite.MakePixelPerfect();
            }
            else if (m_CardSpriteName != value)
                DownLoadManage.LoadUnit(this, true, DownLoadManage.ResourceType.RT_Scenes, typeof(FrameCreateUser.CreateUser).Name, value, "select", onCardAtlasLoadFinish);

            // The name is stored in every branch, so setting the same name again does not start a
            // second download.
            m_CardSpriteName = value;
        }
        get { return m_CardSpriteName; }
    }

    void onCardAtlasLoadFinish(GameObject receivedActive)
    {
        UIAtlas current = receivedActive.GetComponent<UIAtlas>();
        m_CardSprite.atlas = current;
        m_CardSprite.spriteName = "Card";
        m_CardSprite.MakePixelPerfect();
    }
}
