/*
 * A clickable grid-segment tile that can be shown locked or unlocked and buys its segment when
 * clicked. Init stores the tier and coordinates and keeps the manager reference returned by
 * registration, so it must run before Activate or a confirmed purchase. ButtonClick checks in
 * order: lite version, affordability, then the unlocked flag, and only if all pass does it ask for
 * confirmation.
 */
using UnityEngine;

public class UISegmentUnlockItem : UICore
{
	public GameObject lockedImage;

	public GameObject unlockedImage;

	public int tier;

	public int segmentXCord;

	public int segmentZCord;

	private SegmentUnlockManager m_segmentUnlockManager;

	public void Init(int tier, int x, int z)
	{
		this.tier = tier;
		segmentXCord = x;
		segmentZCord = z;
		// Activate and the confirm handler both use this reference, so calling either before Init
		// has no manager to call.
		m_segmentUnlockManager = SegmentUnlockManager.Get().RegisterUnlockItem(this);
	}

	public void Activate()
	{
		gameObject.SetActive(true);
		// Shows the tile and then reports it to the manager.
		m_segmentUnlockManager.SegmentActivated(this);
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}

	public void SetUnlockState()
	{
		lockedImage.SetActive(false);
		unlockedImage.SetActive(true);
	}

	public void SetLockState()
	{
		lockedImage.SetActive(true);
		unlockedImage.SetActive(false);
	}

	/// <summary>
	/// Any value other than 1 gets the locked-segment message, but only after the affordability
	/// check, so an unaffordable locked tile shows the score message instead.
	/// </summary>
	public void ButtonClick(int unlocked)
	{
		if (GameManager.Version.IsLiteVersion())
		{
			GlobalMessageManager.Get().SendInGameGlobalMessage(
				L10n.Get(L10n.LocaleSection.GlobalMessages, "RestrictionTitle", new string[0]),
				L10n.Get(L10n.LocaleSection.GlobalMessages, "RestrictionExpandMessage", new string[0]),
				L10n.Get(L10n.LocaleSection.GlobalMessages, "ThanksButton", new string[0]),
				L10n.Get(L10n.LocaleSection.GlobalMessages, "BackButton", new string[0]),
				null, null);
			return;
		}

		if (!ScoreManager.CanAffordNextSegment())
		{
			// Cost first, then spendable score, filling the message arguments in that order.
			string[] costArgs = new string[]
			{
				SaveFile.Instance.NextSegmentCost.ToString(),
				ScoreManager.GetSpendableScore().ToString()
			};
			GlobalMessageManager.Get().SendInGameGlobalMessage(
				L10n.Get(L10n.LocaleSection.GlobalMessages, "InsufficientSpendingScoreTitle", new string[0]),
				L10n.Get(L10n.LocaleSection.GlobalMessages, "InsufficientSpendingScoreMessage", costArgs),
				L10n.Get(L10n.LocaleSection.GlobalMessages, "ThanksButton", new string[0]),
				string.Empty,
				null, null);
			return;
		}

		if (unlocked != 1)
		{
			GlobalMessageManager.Get().SendInGameGlobalMessage(
				L10n.Get(L10n.LocaleSection.GlobalMessages, "CityBlocksTitle", new string[0]),
				L10n.Get(L10n.LocaleSection.GlobalMessages, "LockedSegmentMessage", new string[0]),
				L10n.Get(L10n.LocaleSection.GlobalMessages, "OkButton", new string[0]),
				string.Empty,
				null, null);
			return;
		}

		GlobalMessageManager.Get().SendInGameGlobalMessage(
			L10n.Get(L10n.LocaleSection.GlobalMessages, "AreYouSureTitle", new string[0]),
			L10n.Get(L10n.LocaleSection.GlobalMessages, "AreYouSureUnlockMessage", new string[0]),
			L10n.Get(L10n.LocaleSection.GlobalMessages, "YesButton", new string[0]),
			L10n.Get(L10n.LocaleSection.GlobalMessages, "NoButton", new string[0]),
			delegate
			{
				SaveFile.Instance.UnlockSegment(segmentXCord, segmentZCord, true);
				m_segmentUnlockManager.RemoveUnlockItem(this);
				Object.Destroy(gameObject);
				// Spends the cost read before the next line raises it; swapping them would charge
				// the raised price.
				ScoreManager.SpendScore(SaveFile.Instance.NextSegmentCost);
				SaveFile.Instance.IncreaseSegmentUnlockCost();
			},
			null);
	}
}
