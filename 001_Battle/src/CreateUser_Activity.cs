/*
 * Holds the widgets of the character-creation activity screen and exposes them through properties:
 * title, dialogue, owner art, voice, the card grid and the detail inputs. Two images are loaded on
 * demand through DownLoadManage, the owner picture through activityOwnerSpriteName and the owner
 * word through setActivityOwnerWord, and each load callback applies the loaded atlas and its
 * sprite to the widget. An empty value stops the sprite's coroutines and blanks the sprite
 * instead. Once the owner atlas arrives, tooltips are put on the name and territory inputs, so
 * those references must be set by then. clearObjects destroys every card in the grid and blanks
 * both images.
 */
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameData.SQLString;
using static ObleFen.GameManager.GLoader;
using ObleFen.Utilities.Common;

public class CreateUser_Activity
    : MonoBehaviour
{
    [HideInInspector]
    [SerializeField]
    private UISprite m_ActivityTitle;

    [HideInInspector]
    [SerializeField]
    private GameObject m_DialogueRoot;

    [HideInInspector]
    [SerializeField]
    private UISprite m_DialogueBackground;

    [HideInInspector]
    [SerializeField]
    private UILabel m_DialogueLabel;

    [HideInInspector]
    [SerializeField]
    private GameObject m_ActivitySelectRoot;

    [HideInInspector]
    [SerializeField]
    private UISprite m_ActivityOwner;
    /// <summary>
    /// Only updated when a non-empty name is set; clearing leaves the last name stored.
    /// </summary>
    [HideInInspector]
    private string m_ActivityOwnerSpriteName = string.Empty;

    [SerializeField]
    [HideInInspector]
    private GameObject m_VoiceName;
    [SerializeField]
    [HideInInspector]
    private UILabel m_Voice;
    [SerializeField]
    [HideInInspector]
    private GameObject m_VoiceBtn;

    [HideInInspector]
    [SerializeField]
    private UISprite m_ActivityOwnerWord;
    /// <summary>
    /// Kept so the load callback knows which sprite to apply once the word atlas arrives.
    /// </summary>
    [HideInInspector]
    private string m_ActivityOwnerWordFloderName = string.Empty;
    [HideInInspector]
    private string m_ActivityOwnerWordSpriteName = string.Empty;

    [HideInInspector]
    [SerializeField]
    private UIDraggablePanel m_ActivityDragPanel;

    [HideInInspector]
    [SerializeField]
    private UIGrid m_ActivityGrid;

    [HideInInspector]
    [SerializeField]
    private GameObject m_DetailRoot;

    [HideInInspector]
    [SerializeField]
    private UIInput m_DetailName;

    [HideInInspector]
    [SerializeField]
    private UIInput m_DetailTerritory;

    [SerializeField]
    [HideInInspector]
    private UIPopupListEXX m_DetailBirthDate;

    [SerializeField]
    [HideInInspector]
    private UIPopupListEXX m_DetailBirthMonth;

    public UISprite activityTitle
    {
        get
        {
            return m_ActivityTitle;
        }
        set
        {
            m_ActivityTitle = value;
        }
    }

    public GameObject dialogueRoot
    {
        get
        {
            return m_DialogueRoot;
        }
        set
        {
            m_DialogueRoot = value;
        }
    }

    public UISprite dialogueBackground
    {
        get
        {
            return m_DialogueBackground;
        }
        set
        {
            m_DialogueBackground = value;
        }
    }

    public UILabel dialogueLabel
    {
        get
        {
            return m_DialogueLabel;
        }
        set
        {
            m_DialogueLabel = value;
        }
    }

    public GameObject activitySelectRoot
    {
        get
        {
            return m_ActivitySelectRoot;
        }
        set
        {
            m_ActivitySelectRoot = value;
        }
    }

    public UISprite activityOwner
    {
        get
        {
            return m_ActivityOwner;
        }
        set
        {
            m_ActivityOwner = value;
        }
    }

    public string activityOwnerSpriteName
    {
        get
        {
            return m_ActivityOwnerSpriteName;
        }
        set
        {
            // Clearing stops coroutines running on the owner sprite, which is also the object
            // handed to LoadUnit, removes its atlas and resizes it to the empty sprite.
            if (string.IsNullOrEmpty(value))
            {
                m_ActivityOwner.StopAllCoroutines();

                m_ActivityOwner.atlas = null;

                m_ActivityOwner.spriteName = string.Empty;

                m_ActivityOwner.MakePixelPerfect();
            }
            else
            {
                m_ActivityOwnerSpriteName = value;

                // Loads the asset "select" under the CreateUser folder and the given sprite name,
                // and onActivityAtlasLoadFinish applies it when it arrives.
                DownLoadManage.LoadUnit(m_ActivityOwner,
                                        true,
                                        DownLoadManage.ResourceType.UI,
                                        typeof(FrameCreateUser.CreateUser).Name,
                                        m_ActivityOwnerSpriteName,
                                        "select",
                                        onActivityAtlasLoadFinish);
            }
        }
    }

    public GameObject VoiceName
    {
        get
        {
            return m_VoiceName;
        }
        set
        {
            m_VoiceName = value;
        }
    }

    public UILabel Voice
    {
        get
        {
            return m_Voice;
        }
        set
        {
            m_Voice = value;
        }
    }

    public GameObject VoiceBtn
    {
        get
        {
            return m_VoiceBtn;
        }
        set
        {
            m_VoiceBtn = value;
        }
    }
    /// <summary>
    /// Every owner atlas uses the sprite "Owner"; it sets that sprite, resizes it to pixel size,
    /// then adds tooltips to the name and territory inputs on each load.
    /// </summary>
    private void onActivityAtlasLoadFinish(GameObject receivedActive)
    {
        UIAtlas tUIAtlas = receivedActive.GetComponent<UIAtlas>();

        m_ActivityOwner.atlas = tUIAtlas;

        m_ActivityOwner.spriteName = "Owner";

        m_ActivityOwner.MakePixelPerfect();

        CommonTooltip.Create(detailName.gameObject, _STRINGDATA_.GetString(__STRINGDATA__.KEYWORD_CREATE_CHARACTER_NAME), false);
        CommonTooltip.Create(detailTerritory.gameObject, _STRINGDATA_.GetString(__STRINGDATA__.KEYWORD_CREATE_CHARACTER_TERRITORY), false);
    }

    public UISprite activityOwnerWord
    {
        get
        {
            return m_ActivityOwnerWord;
        }
        set
        {
            m_ActivityOwnerWord = value;
        }
    }

    public void setActivityOwnerWord(string pFloder, string pSpriteName)
    {
        // The image is loaded only when both the folder and the sprite name are non-empty;
        // otherwise it is blanked without changing the stored names.
        if (string.IsNullOrEmpty(pFloder) || string.IsNullOrEmpty(pSpriteName))
        {
            m_ActivityOwnerWord.StopAllCoroutines();

            m_ActivityOwnerWord.atlas = null;

            m_ActivityOwnerWord.spriteName = string.Empty;

            m_ActivityOwnerWord.MakePixelPerfect();
        }
        else
        {
            m_ActivityOwnerWordFloderName = pFloder;

            m_ActivityOwnerWordSpriteName = pSpriteName;

            // Loads the asset "Word" from the given folder under "PictureFont".
            DownLoadManage.LoadUnit(m_ActivityOwnerWord,
                                        true,
                                        DownLoadManage.ResourceType.UI,
                                        "PictureFont",
                                        m_ActivityOwnerWordFloderName,
                                        "Word",
                                        onOwnerWordLoadFinish);
        }
    }

    private void onOwnerWordLoadFinish(GameObject receivedActive)
    {
        UIAtlas tUIAtlas = receivedActive.GetComponent<UIAtlas>();

        m_ActivityOwnerWord.atlas = tUIAtlas;

        // Reads the field at callback time, so a later call made before this load finishes decides
        // which sprite name is applied.
        m_ActivityOwnerWord.spriteName = m_ActivityOwnerWordSpriteName;

        m_ActivityOwnerWord.MakePixelPerfect();
    }

    public void clearObjects()
    {
        // Includes inactive cards, so hidden ones are destroyed as well.
        CreateUser_Card[] tCreateCardObjects = m_ActivityGrid.GetComponentsInChildren<CreateUser_Card>(true);

        foreach (var tCreateCardObject in tCreateCardObjects)
        {
            Unity3DTools.DestroyGameObject(tCreateCardObject);
        }

        // Blanks both images through their own setters, which also stops their coroutines.
        activityOwnerSpriteName = string.Empty;

        setActivityOwnerWord(string.Empty, string.Empty);
    }

    public UIDraggablePanel activityDragPanel
    {
        get
        {
            return m_ActivityDragPanel;
        }
        set
        {
            m_ActivityDragPanel = value;
        }
    }

    public UIGrid activityGrid
    {
        get
        {
            return m_ActivityGrid;
        }
        set
        {
            m_ActivityGrid = value;
        }
    }

    public GameObject detailRoot
    {
        get
        {
            return m_DetailRoot;
        }
        set
        {
            m_DetailRoot = value;
        }
    }

    public UIInput detailName
    {
        get
        {
            return m_DetailName;
        }
        set
        {
            m_DetailName = value;
        }
    }

    public UIInput detailTerritory
    {
        get
        {
            return m_DetailTerritory;
        }
        set
        {
            m_DetailTerritory = value;
        }
    }

    public UIPopupListEXX detailBirthDate
    {
        get
        {
            return m_DetailBirthDate;
        }
        set
        {
            m_DetailBirthDate = value;
        }
    }

    public UIPopupListEXX detailBirthMonth
    {
        get
        {
            return m_DetailBirthMonth;
        }
        set
        {
            m_DetailBirthMonth = value;
        }
    }
}
