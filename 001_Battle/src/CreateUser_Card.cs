/*
 * Keeps a code and picture for one selectable card on the character-creation screen; setting a
 * non-empty new cardSpriteName loads that card's atlas, whose callback shows its "Card" sprite,
 * and an empty name stops the card's coroutines and blanks the picture.
 */
using UnityEngine;
using static ObleFen.GameManager.GLoader;

public class CreateUser_Card
    : MonoBehaviour
{
    public UISprite m_CardSprite;
    public UISprite m_UnselectSprite;

    private int m_CurrentCode;
    public int currentCode
    {
        get
        {
            return m_CurrentCode;
        }
        set
        {
            m_CurrentCode = value;
        }
    }

    [HideInInspector]
    private string m_CardSpriteName = string.Empty;

    public string cardSpriteName
    {
        get
        {
            return m_CardSpriteName;
        }
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                StopAllCoroutines();

                m_CardSprite.atlas = null;

                m_CardSprite.spriteName = string.Empty;

                m_CardSprite.MakePixelPerfect();
            }
            else
            {
                // Repeats are skipped: setting "A" twice loads once, but "A", then empty, then "A"
                // loads twice, because clearing also resets the stored name.
                if (m_CardSpriteName != value)
                {
                    DownLoadManage.LoadUnit(this,
                                            true,
                                             DownLoadManage.ResourceType.UI,
                                             typeof(FrameCreateUser.CreateUser).Name,
                                             value,
                                             "select",
                                             onCardAtlasLoadFinish);
                }
            }

            // Stored in every case, including empty, so the next comparison uses the latest value.
            m_CardSpriteName = value;
        }
    }

    private void onCardAtlasLoadFinish(GameObject receivedActive)
    {
        UIAtlas tUIAtlas = receivedActive.GetComponent<UIAtlas>();

        m_CardSprite.atlas = tUIAtlas;

        m_CardSprite.spriteName = "Card";

        m_CardSprite.MakePixelPerfect();
    }
}
