/*
 * Handles a click on a cat. Callback broadcasts a request to open the radial menu unless the
 * AIController reports combat or mating has started. The menu's handlers then pass the choice to
 * the cat's EntityBehaviour or broadcast its EntityStats. All three components are fetched in
 * OnEnable, so they must be on the same GameObject before any handler runs.
 */
using UnityEngine;
using System;

public class CatComponentCallback : IComponentCallback
{
	EntityBehaviour m_entityBehaviour = null;
	EntityStats m_entityStats = null;
	AIController m_aiController = null;
	
	void OnEnable()
	{
		m_entityBehaviour = GetComponent<EntityBehaviour>();
		m_entityStats = GetComponent<EntityStats>();
		m_aiController = GetComponent<AIController>();
	}
	
	public override bool Callback()
	{
		// Returning false while combat or mating is under way opens no menu.
		if (! m_aiController.CombatOrMatingStarted())
		{
			Messenger<CatComponentCallback>.Broadcast("OpenRadialMenu", this);
			return true;
		}
		
		return false;
	}
	
	public void OpenStatWindow()
	{
		Messenger<EntityStats>.Broadcast("OpenStatMenu", m_entityStats);
	}
	
	public void SetHungry()
	{
		Debug.Log("Setting 'cat' to hungry");
		m_entityBehaviour.CatUserAction(ENTITY_STATE.HUNGRY);
	}
	
	public void SetSleepy()
	{
		Debug.Log("Setting 'cat' to sleepy");
		m_entityBehaviour.CatUserAction(ENTITY_STATE.SLEEPY);
	}
	
	public void SetAngry()
	{
		Debug.Log("Setting 'cat' to angry");
		m_entityBehaviour.CatUserAction(ENTITY_STATE.ANGRY);
	}
	
	public void SetLove()
	{
		// In the lite version, love is refused once six or more cats exist. A localized message
		// built with the current score is shown instead.
		if (GameManager.Version.IsLiteVersion() && EntityController.Get().totalCats >= 6)
		{
			GlobalMessageManager.Get().SendInGameGlobalMessage(
				L10n.Get(L10n.LocaleSection.GlobalMessages, "RestrictionTitle"),
				L10n.Get(L10n.LocaleSection.GlobalMessages, "RestrictionCatsMessage", new string[]{ScoreManager.GetScore().ToString()}),
				L10n.Get(L10n.LocaleSection.GlobalMessages, "ThanksButton"),
				L10n.Get(L10n.LocaleSection.GlobalMessages, "ExitButton"));
		}
		else {
			Debug.Log("Setting 'cat' to randy");
			m_entityBehaviour.CatUserAction(ENTITY_STATE.LOVE);
		}
	}
}
