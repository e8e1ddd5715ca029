/*
 * Builds one card per recruited mercenary and per post. The normal and special lists are merged,
 * with mercenaries first. Each card opens a RecruitedMercenary display through openDisplay. When
 * the display fires a card, removeCard drops it from the grid. g_Self is the most recently
 * awakened box, and startBoxTutorialProcess reaches it through that reference. Closing the box
 * restores RecruitBar with the currency the box was filled for.
 */
using System.Collections.Generic;
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Post;
using ObleFen.Utilities.Common;

/// <summary>
/// The box of a finished recruit: one card per new mercenary and per mercenary sent to the
/// mail. Tapping a card shows it (RecruitedMercenary) with a button to dismiss it at once;
/// dismissed cards leave the box. Closing the box brings the recruit bar back.
/// </summary>
[AddComponentMenu("ObleFen/Recruit/RecruitedBox")]
public class RecruitedBox : MonoBehaviour
{
	public delegate void onFireActiveMercenary(GameObject card, MercenaryUnit mercenary);
	public delegate void onFireActivePost(GameObject card, PostUnit post);

	public UIGrid m_Grid;
	public UIEventListener m_ExitButton;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy only by the same instance, so a box destroyed later
	/// than a newer one can't clear the newer reference.
	/// </summary>
	private static RecruitedBox g_Self = null;
	private CurrencyType m_CurrencyType = CurrencyType.None;
	/// <summary>
	/// Once set, this stays true for the life of the box and strips the fire action from every
	/// display it opens.
	/// </summary>
	private bool m_bTutorial = false;
	/// <summary>
	/// Holds the live card objects. removeCard takes entries out here before destroying them.
	/// </summary>
	private List<GameObject> m_Cards = new List<GameObject>();

	void Awake() { g_Self = this; }

	void OnDestroy()
	{
		if (g_Self == this) g_Self = null;
	}

	/// <summary>
	/// Fills the box; the currency and sell type are those of the recruit that made the cards.
	/// </summary>
	public void startBoxProcess(List<MercenaryUnit> newMercenaries, List<PostUnit> newPosts, List<MercenaryUnit> newSpMercenaries,
	                            List<PostUnit> newSpPosts, CurrencyType currencyType, RecruitSellType sellType)
	{
		m_CurrencyType = currencyType;
		if (m_ExitButton != null) m_ExitButton.onClick = onExitClick;
		// The input lists are copied, with null treated as empty, so merging the special lists
		// never changes the caller's lists. Two normal and one special mercenary give three
		// mercenary cards, in that order.
		List<MercenaryUnit> mercenaries = new List<MercenaryUnit>(newMercenaries ?? new List<MercenaryUnit>());
		if (newSpMercenaries != null) mercenaries.AddRange(newSpMercenaries);
		List<PostUnit> posts = new List<PostUnit>(newPosts ?? new List<PostUnit>());
		if (newSpPosts != null) posts.AddRange(newSpPosts);

		DownLoadManage.LoadUI(this, GLoader.TargetLayer.CACHE, "MercenaryPrefab", typeof(MercenaryCardSimple).Name, delegate(GameObject template)
		{
			// The loaded template is hidden and used only as a clone source. Each clone is
			// re-shown in newCard, and the template is destroyed after the loops.
			Unity3DTools.SetGameObjectActive(template, false);
			foreach (MercenaryUnit mercenary in mercenaries)
			{
				MercenaryCardSimple card = newCard(template);
				card.currentMercUnit = mercenary;
				card.currentMercData = mercenary.mercenaryData;
				card.CardUpdate();
			}
			foreach (PostUnit post in posts)
			{
				MercenaryCardSimple card = newCard(template);
				card.currentPostUnit = post;
				// A post card has no mercenary unit, so its display data is looked up by the
				// post's number.
				card.currentMercData = ObleFen.GameData.SQLMercenary._MERCENARYDATA_.GetData(post.uPostNumber);
				card.CardUpdate();
			}
			Unity3DTools.DestroyGameObject(template);
			// Reposition runs once after all cards exist, so the grid lays them out in the order
			// they were added.
			if (m_Grid != null) m_Grid.Reposition();
		}, null);
	}

	/// <summary>
	/// The tutorial's box (the box just loaded): its cards can be looked at, not dismissed.
	/// </summary>
	public static void startBoxTutorialProcess(List<MercenaryUnit> newMercenaries, List<PostUnit> newPosts, List<MercenaryUnit> newSpMercenaries,
	                                           List<PostUnit> newSpPosts, CurrencyType currencyType, RecruitSellType sellType)
	{
		// Does nothing if no box has awakened, so the tutorial flag is never set on a missing box.
		if (g_Self == null) return;
		g_Self.m_bTutorial = true;
		g_Self.startBoxProcess(newMercenaries, newPosts, newSpMercenaries, newSpPosts, currencyType, sellType);
	}

	MercenaryCardSimple newCard(GameObject template)
	{
		GameObject clone = Instantiate(template) as GameObject;
		// Falls back to the box's own transform when no grid is assigned, so the cards still
		// belong to this box.
		clone.transform.parent = m_Grid != null ? m_Grid.transform : transform;
		clone.transform.localPosition = Vector3.zero;
		clone.transform.localScale = Vector3.one;
		Unity3DTools.SetGameObjectActive(clone, true);
		MercenaryCardSimple card = clone.GetComponent<MercenaryCardSimple>();
		card.m_OpenMercenary = onOpenMercenary;
		card.m_OpenPost = onOpenPost;
		// The card's own click handler is bound here, and it calls back into onOpenMercenary or
		// onOpenPost through the delegates set just above.
		UIEventListener.Get(clone).onClick = card.onCardClick;
		m_Cards.Add(clone);
		return card;
	}

	void onOpenMercenary(GameObject card, MercenaryUnit mercenary)
	{
		openDisplay(card, delegate(RecruitedMercenary display) { display.recruitMercenary = mercenary; });
	}

	void onOpenPost(GameObject card, PostUnit post)
	{
		openDisplay(card, delegate(RecruitedMercenary display) { display.recruitPost = post; });
	}

	void openDisplay(GameObject card, System.Action<RecruitedMercenary> show)
	{
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.LAYER_UI, "Recruit", typeof(RecruitedMercenary).Name, delegate(GameObject received)
		{
			RecruitedMercenary display = received.GetComponent<RecruitedMercenary>();
			display.m_ProcessSimpleCard = card;
			// Both fire callbacks ignore the unit and only remove the card that was passed in as
			// m_ProcessSimpleCard.
			display.m_FireMercenary = delegate(GameObject fired, MercenaryUnit mercenary) { removeCard(fired); };
			display.m_FirePost = delegate(GameObject fired, PostUnit post) { removeCard(fired); };
			// Clearing recruitFire in tutorial mode leaves a display that can be viewed but not
			// used to dismiss.
			if (m_bTutorial) display.recruitFire = null;
			if (RecruitBar.self != null) display.displayPosition = RecruitBar.self.displayPosition;
			// The unit is assigned last, after the card, callbacks and position are in place.
			show(display);
		}, null);
	}

	void removeCard(GameObject card)
	{
		m_Cards.Remove(card);
		Unity3DTools.DestroyGameObject(card);
		// Uses repositionNow rather than Reposition so the grid lays out again on its next update,
		// after the destroyed card is gone.
		if (m_Grid != null) m_Grid.repositionNow = true;
	}

	void onExitClick(GameObject receivedActive)
	{
		if (m_ExitButton != null) m_ExitButton.onClick = null;
		if (RecruitBar.self != null)
		{
			Unity3DTools.SetGameObjectActive(RecruitBar.self, true);
			// The bar is reactivated before StartWithType so it restarts with the same currency as
			// the recruit that filled this box.
			RecruitBar.self.StartWithType(m_CurrencyType);
		}
		Unity3DTools.DestroyGameObject(gameObject);
	}
}
