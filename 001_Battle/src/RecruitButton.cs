/*
 * Selection button for one recruitable currency offer. Assigning the offer loads the background
 * and label sprites and takes a copy of the current discount list. RecruitBar creates these
 * buttons, assigns the offer and adds the checkbox kept in CurrentCheckBox.
 */
using ObleFen.GameManager;
using ObleFen.GameManager.Purchase;
using ObleFen.Utilities.Common;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A BoxCollider is required so the button can receive touches and checkbox clicks.
/// </summary>
[AddComponentMenu("")]
[RequireComponent(typeof(BoxCollider))]
public class RecruitButton : MonoBehaviour
{

    /// <summary>
    /// The background shows the currency image; the font sprite shows its name, and RecruitBar
    /// recolours it on selection.
    /// </summary>
    public UISprite m_SelectBackground;
    public UISprite m_SelectFontSprite;

    private PurchaseableBarDetails m_CurrentRecruit;
    /// <summary>
    /// Copy of every discount in the response, refilled each time an offer is assigned.
    /// </summary>
    private List<PurchaseableDiscount> m_CurrentDiscountLists = new List<PurchaseableDiscount>();
    private bool m_bNeedLateUpdate = false;

    private UICheckbox m_CurrentCheckBox;

    #region Field Get Set
    /// <summary>
    /// A null or None offer destroys the button's object instead of being stored. Otherwise the
    /// offer is stored before resetLabels runs, because the load callbacks read it back.
    /// </summary>
    public PurchaseableBarDetails currentRecruit
    {
        get { return m_CurrentRecruit; }
        set
        {
            if (value == null || value.buttonType == CurrencyType.None)
            {
                Unity3DTools.DestroyGameObject(gameObject);
                return;
            }

            m_CurrentRecruit = value;
            resetLabels(this);
            m_bNeedLateUpdate = true;
        }
    }

    public UICheckbox CurrentCheckBox
    {
        get { return m_CurrentCheckBox; }
        set { m_CurrentCheckBox = value; }
    }
    #endregion

    private static void resetLabels(RecruitButton receivedRecruitButton)
    {
        RecruitButton receivedObject = receivedRecruitButton;
        // The list is cleared first so that reassigning an offer does not duplicate discounts.
        receivedObject.m_CurrentDiscountLists.Clear();
        //for discount
        PurchaseableResponse ReceivePurchaseableResponse = GData.Instance.GetParam<PurchaseableResponse>();
        ArrayParams<PurchaseableDiscount> AllDiscountData = ReceivePurchaseableResponse.allDiscountParams;
        if (AllDiscountData != null)
        {
            receivedObject.m_CurrentDiscountLists.AddRange(AllDiscountData.GetAll());
        }


        // Gold and Goldex reuse the Crystal background sprite; other currencies use their enum
        // name.
        DownLoadManage.LoadUnit(receivedObject.m_SelectBackground,
                                true,
                                DownLoadManage.ResourceType.Prefab,
                                "RecruitGUI",
                                "Display",
                                theGameObject =>
                                {
                                    UIAtlas currentAtlas = theGameObject.GetComponent<UIAtlas>();
                                    receivedObject.m_SelectBackground.atlas = currentAtlas;
                                    receivedObject.m_SelectBackground.spriteName = (
                                        (int)receivedObject.currentRecruit.buttonType
                                            == (int)CurrencyType.Gold
                                        || (int)receivedObject.currentRecruit.buttonType
                                            == (int)CurrencyType.Goldex
                                        ? CurrencyType.Crystal.ToString()
                                        : System.Enum.GetName(
                                            typeof(CurrencyType),
                                            receivedObject.currentRecruit.buttonType
                                            ));
                                    receivedObject.m_SelectBackground.MakePixelPerfect();
                                });

        // The label comes from the versioned picture-font folder shared with RecruitBar and is
        // always named after the currency.
        DownLoadManage.LoadUnit(receivedObject.m_SelectFontSprite,
                                true,
                                DownLoadManage.ResourceType.Atlas,
                                "PictureFont",
                                RecruitBar.TargetFloder,
                                "Word",
                                theGameObject =>
                                {
                                    UIAtlas currentAtlas = theGameObject.GetComponent<UIAtlas>();
                                    receivedObject.m_SelectFontSprite.atlas = currentAtlas;
                                    receivedObject.m_SelectFontSprite.spriteName = System.Enum.GetName(
                                        typeof(CurrencyType),
                                        receivedObject.currentRecruit.buttonType);
                                    receivedObject.m_SelectFontSprite.MakePixelPerfect();
                                });
    }
}
