/*
 * Sets up and animates a recruit reel. One of three setup methods assigns the atlas, stores the
 * mercenary data, builds three light sprite names and picks a reel sprite by rarity, leaving the
 * reel picture hidden and the light effect fully transparent. ReelTouchEffect then plays the
 * reveal as a coroutine: it cycles the light frames, fades the light effect in and out, flips the
 * reel to zero width and scales the card up in its place. A setup call must come first, because
 * the coroutine reads the light names and sprites it prepares.
 */
using System.Collections;

using UnityEngine;

using ObleFen.Utilities.Common;
using ObleFen.GameData;
using ObleFen.GameManager;

using static DownLoadManage;

public class RecruitReel : MonoBehaviour
{
	/// <summary>
	/// Reel face sprite; it stays hidden until the light effect has faded in, and is hidden again
	/// when the card turns.
	/// </summary>
	public UISprite m_ReelPic;
	public UISprite m_ReelLight;
	/// <summary>
	/// Overlay whose alpha is tweened from 0 to 1 and back, covering the swap from the light sprite
	/// to the reel picture.
	/// </summary>
	public UISprite m_LightEffect;

	/// <summary>
	/// Each setup method fills this with reelLight1 to reelLight3; index 0 is the idle frame, and
	/// indexes 1 and 2 are shown in turn during the spin.
	/// </summary>
	private string[] m_ReelLightName = new string[3];
	private string m_ReelName = string.Empty;

	private SQLMercenary._MERCENARYDATA_ m_MercenaryData;

	/// <summary>
	/// Slot in the ten-recruit layout; only SetDataReelRecruitTen writes it, so it stays 0 after
	/// the other setups.
	/// </summary>
	private int m_CurrentPositionIndex;

	public string[] ReelLightName
	{
		get { return m_ReelLightName; }
	}

	public int CurrentPositionIndex
	{
		get { return m_CurrentPositionIndex; }
	}

	/// <summary>
	/// Maps rarity groups to one of three reel sprites: COMMON, RARE and EPIC give reelGold, UNIQUE
	/// and LEGENDARY give reelSilver, and every other value gives reelRed. The switch reads the
	/// stored m_MercenaryData, so that field must be assigned before the call.
	/// </summary>
	private string GetReelNameByRarity(SQLMercenary.MERCENARYRARITY rarity)
	{
		switch(m_MercenaryData.rarity)
		{
			case SQLMercenary.MERCENARYRARITY.COMMON:
			case SQLMercenary.MERCENARYRARITY.RARE:
			case SQLMercenary.MERCENARYRARITY.EPIC:
			{
				return "reelGold";
			}
			case SQLMercenary.MERCENARYRARITY.UNIQUE:
			case SQLMercenary.MERCENARYRARITY.LEGENDARY:
			{
				return "reelSilver";
			}
			case SQLMercenary.MERCENARYRARITY.ONLYONE:
			case SQLMercenary.MERCENARYRARITY.UNIQUE5:
			case SQLMercenary.MERCENARYRARITY.SPECIAL:
			{
				return "reelRed";
			}
			default: { break; }
		}
		
		return "reelRed";
	}

	/// <summary>
	/// Single-recruit setup; it returns with nothing changed when the data is null or the currency
	/// is CurrencyType.None.
	/// </summary>
	public void SetDataRecruitOne(SQLMercenary._MERCENARYDATA_ mercenaryData, CurrencyType currentType, UIAtlas atlas)
	{
		if(null == mercenaryData || CurrencyType.None == currentType)
		{
			return;
		}

		m_ReelPic.atlas = atlas;
		m_ReelLight.atlas = atlas;

		m_MercenaryData = mercenaryData;

		// i runs from 1 to 3, so slot 0 gets reelLight1 and slot 2 gets reelLight3.
		for(int i=1; i<=3; ++i)
		{
			m_ReelLightName[(i-1)] = string.Format("{0}{1}", "reelLight", i.ToString());
		}
			
		m_ReelName = GetReelNameByRarity(m_MercenaryData.rarity);

		m_LightEffect.atlas = atlas;
		m_LightEffect.spriteName = m_ReelLightName[0];
		m_LightEffect.type = UISprite.Type.Sliced;
		// Keeps the current RGB and sets alpha to 0, so the effect is active but invisible until
		// ReelTouchEffect fades it in.
		m_LightEffect.color = new Color(m_LightEffect.color.r, m_LightEffect.color.g, m_LightEffect.color.b, 0f);

		Unity3DTools.SetGameObjectActive(m_LightEffect, true);

		if(null != m_ReelPic)
		{
			m_ReelPic.spriteName = m_ReelName;
			m_ReelPic.MakePixelPerfect();
			m_ReelPic.gameObject.transform.localPosition = new Vector3(0f, 0f, -2f);

			// The picture starts hidden and the light shown; ReelTouchEffect swaps them after the
			// fade-in.
			Unity3DTools.SetGameObjectActive(m_ReelPic.gameObject, false);
			Unity3DTools.SetGameObjectActive(m_ReelLight.gameObject, true);
		}

		if(null != m_ReelLight)
		{
			m_ReelLight.spriteName = m_ReelLightName[0];
			m_ReelLight.MakePixelPerfect();
		}
		
	}

	/// <summary>
	/// Ten-recruit setup for the reel at slot index. Null data is accepted: the previous mercenary
	/// and slot are kept, and the reel name is recomputed only when some data is present.
	/// </summary>
	public void SetDataReelRecruitTen(SQLMercenary._MERCENARYDATA_ mercenaryData, CurrencyType currentType, int index, UIAtlas atlas)
	{
		if(CurrencyType.None == currentType)
		{
			return;
		}

		if(null != mercenaryData)
		{
			m_MercenaryData = mercenaryData;
			m_CurrentPositionIndex = index;
		}

		m_ReelPic.atlas = atlas;
		m_ReelLight.atlas = atlas;

		for(int i=1; i<=3; ++i)
		{
			m_ReelLightName[(i-1)] = string.Format("{0}{1}", "reelLight", i.ToString());
		}

		if(null != m_MercenaryData)
		{
			m_ReelName = GetReelNameByRarity(m_MercenaryData.rarity);
		}

		m_LightEffect.atlas = atlas;
		m_LightEffect.spriteName = m_ReelLightName[0];
		m_LightEffect.type = UISprite.Type.Sliced;
		m_LightEffect.color = new Color(m_LightEffect.color.r, m_LightEffect.color.g, m_LightEffect.color.b, 0f);

		Unity3DTools.SetGameObjectActive(m_LightEffect, true);

		// Placement runs only for an index above 0, and it also deactivates the whole reel object,
		// so the caller must activate it before the reveal.
		if(null != m_ReelPic && m_CurrentPositionIndex > 0)
		{
			m_ReelPic.spriteName = m_ReelName;
			m_ReelPic.MakePixelPerfect();

			Unity3DTools.SetGameObjectActive(m_ReelPic.gameObject, false);
			Unity3DTools.SetGameObjectActive(gameObject, false);

			// Each slot keeps x at 0 and y at 250 and changes only z; for example, slot 3 sits at
			// z -4 and slot 7 at z -10.
			switch(m_CurrentPositionIndex)
			{
				case 0:{ gameObject.transform.localPosition = new Vector3(0f, 250f, -8f); break; }	// 가장 왼쪽.
				case 1:{ gameObject.transform.localPosition = new Vector3(0f, 250f, -6f); break; }
				case 2:{ gameObject.transform.localPosition = new Vector3(0f, 250f, -5f); break; }
				case 3:{ gameObject.transform.localPosition = new Vector3(0f, 250f, -4f); break; }
				case 4:{ gameObject.transform.localPosition = new Vector3(0f, 250f, -3f); break; }
				case 5:{ gameObject.transform.localPosition = new Vector3(0f, 250f, -2f); break; }
				case 6:{ gameObject.transform.localPosition = new Vector3(0f, 250f, -9f); break; }
				case 7:{ gameObject.transform.localPosition = new Vector3(0f, 250f, -10f); break; }
				case 8:{ gameObject.transform.localPosition = new Vector3(0f, 250f, -11f); break; }
				case 9:{ gameObject.transform.localPosition = new Vector3(0f, 250f, -12f); break; }
			}
		}

		if(null != m_ReelLight)
		{
			m_ReelLight.spriteName = m_ReelLightName[0];
			m_ReelLight.MakePixelPerfect();
		}
	}

	/// <summary>
	/// Setup for a reel added in the ten-recruit flow. It needs non-null data, leaves position and
	/// slot index untouched, and shows the light as the single setup does.
	/// </summary>
	public void SetDataReelRecruitTenAdd(SQLMercenary._MERCENARYDATA_ mercenaryData, CurrencyType currentType, UIAtlas atlas)
	{
		if(null == mercenaryData)
		{
			return;
		}

		if(CurrencyType.None == currentType)
		{
			return;
		}

		m_MercenaryData = mercenaryData;

		m_ReelPic.atlas = atlas;
		m_ReelLight.atlas = atlas;

		for(int i=1; i<=3; ++i)
		{
			m_ReelLightName[(i-1)] = string.Format("{0}{1}", "reelLight", i.ToString());
		}

		m_ReelName = GetReelNameByRarity(m_MercenaryData.rarity);

		m_LightEffect.atlas = atlas;
		m_LightEffect.spriteName = m_ReelLightName[0];
		m_LightEffect.type = UISprite.Type.Sliced;
		m_LightEffect.color = new Color(m_LightEffect.color.r, m_LightEffect.color.g, m_LightEffect.color.b, 0f);

		Unity3DTools.SetGameObjectActive(m_LightEffect, true);

		if(null != m_ReelPic)
		{
			m_ReelPic.spriteName = m_ReelName;
			m_ReelPic.MakePixelPerfect();

			Unity3DTools.SetGameObjectActive(m_ReelPic.gameObject, false);
			Unity3DTools.SetGameObjectActive(m_ReelLight.gameObject, true);
		}

		if(null != m_ReelLight)
		{
			m_ReelLight.spriteName = m_ReelLightName[0];
			m_ReelLight.MakePixelPerfect();
		}
	}

	/// <summary>
	/// Reveal coroutine; banner is sprung into place at the end, and card must carry a
	/// MercenaryCardSimple component.
	/// </summary>
	public IEnumerator ReelTouchEffect(GameObject banner, GameObject card)
	{
		// Removes any SoundManage already on this object; the wait below ends only after the spin
		// sound callback fetches one again.
		SoundManage sound = gameObject.GetComponent<SoundManage>();
		Unity3DTools.DestroyMonoBehaviour(sound);

		Unity3DTools.SetGameObjectActive(m_ReelLight, true);
		Unity3DTools.SetGameObjectActive(m_ReelPic, false);

		// Holds the spin until the parent has moved up to a local y of 50 or more.
		while(gameObject.transform.parent.transform.localPosition.y < 50f)
		{
			yield return new WaitForEndOfFrame();
		}

		SoundManage.LoadSE(SoundEffect.SE_016_REEL_SPIN, gameObject,
		(AudioClip x)=>
		{
			sound = gameObject.GetComponent<SoundManage>();
		});

		while(null == sound)
		{
			yield return new WaitForEndOfFrame();
		}

		// Steps through light frames 2 and 3, holding them for 0.1 s and then 0.3 s.
		m_ReelLight.spriteName = m_ReelLightName[1];
		m_ReelLight.MakePixelPerfect();
		yield return new WaitForSeconds(0.1f);
		
		m_ReelLight.spriteName = m_ReelLightName[2];
		m_ReelLight.MakePixelPerfect();
		yield return new WaitForSeconds(0.3f);

		// Fades the overlay to full alpha over 1 s; while it covers the reel, the light and the
		// picture are swapped.
		var effect = TweenAlpha.Begin(m_LightEffect.gameObject, 1f, 1f);
		
		while(effect.alpha < 1f)
		{
			yield return new WaitForEndOfFrame();
		}

		Unity3DTools.SetGameObjectActive(m_ReelLight, false);
		Unity3DTools.SetGameObjectActive(m_ReelPic, true);

		effect = TweenAlpha.Begin(m_LightEffect.gameObject, 1f, 0f);
		
		while(effect.alpha > 0f)
		{
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds(0.3f);

		SoundManage.LoadSE(SoundEffect.SE_017_CARD_TURN, gameObject, null);

		// Squashes x toward 0 over 0.3 s; once x drops to 0.1 or below, the reel picture is hidden
		// and the card scales up to 1.2 in its place.
		TweenScale.Begin(gameObject, 0.3f, new Vector3(0f, 0.8f, 1f));
		while(gameObject.transform.localScale.x > 0.1f)
		{
			yield return new WaitForEndOfFrame();
		}

		m_ReelPic.gameObject.SetActive(false);

		Unity3DTools.SetGameObjectActive(card, true);
		TweenScale.Begin(card, 0.3f, new Vector3(1.2f, 1.2f, 1f));
		while(card.transform.localScale.x < 1.2f)
		{
			yield return new WaitForEndOfFrame();
		}

		MercenaryCardSimple cardUnit = card.GetComponent<MercenaryCardSimple>();
		Unity3DTools.SetGameObjectActive(cardUnit.Name.gameObject, false);
		Unity3DTools.SetGameObjectActive(cardUnit.Name.gameObject, true);
		Unity3DTools.SetGameObjectActive(cardUnit.ForceMarkLabel.gameObject, false);
		Unity3DTools.SetGameObjectActive(cardUnit.ForceMarkLabel.gameObject, true);
		Unity3DTools.SetGameObjectActive(cardUnit.Mercenary.gameObject, false);
		Unity3DTools.SetGameObjectActive(cardUnit.Mercenary.gameObject, true);

		// Springs the banner to a y of -220 with strength 5 to finish the reveal.
		SpringPosition.Begin(banner, new Vector3(0f, -220f, 0f), 5.0f);
	}
}
