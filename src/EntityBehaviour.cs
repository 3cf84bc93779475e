using UnityEngine;
using System.Collections.Generic;

public class EntityBehaviour : MonoBehaviour
{
    public ENTITY_STATE currentEntityAction;

    public List<ENTITY_STATE> entityStatActions = new List<ENTITY_STATE>();

    private AIController m_AIController;

    // Use this for initialization
    void Start()
    {
        m_AIController = GetComponent<AIController>();
    }

    void Update()
    {

    }

    /// <summary>
    /// What the actor does if they have reached 0 health.
    /// </summary>
    public void EntityDead()
    {
        Debug.Log("ENTITY HAS DIED: SEND OFF MAP");
        currentEntityAction = ENTITY_STATE.DEAD;
        // Retagged as Cat when dead; the AI picks up the DEAD state through stateChange.
        gameObject.tag = "Cat";
        Messenger.Broadcast("CloseRadialMenu");
        if (GameManager.s_UICatWindow.Open)
        {
            GameManager.s_UICatWindow.CloseCatWindow();
        }
        m_AIController.stateChange = true;
    }

    /// <summary>
    /// What the actor does if they stop because they enjoyed their task but ran out of the other requirements
    /// </summary>
    public void CatYield()
    {
        Debug.Log("CAT HAS YIELDED");
        currentEntityAction = ENTITY_STATE.YIELDED;
    }

    /// <summary>
    /// Assumes the finished action is at index 0; the next queued action is taken before the
    /// finished one is removed, and then becomes current.
    /// </summary>
    public void CatReachedMaxNeedValue(ENTITY_STATE catAction)
    {
        //Can move onto next path.
        if (entityStatActions.Count > 1)
        {
            ENTITY_STATE nextAction = entityStatActions[1];
            entityStatActions.Remove(catAction);
            SetAIToCatAction(nextAction);
        }
        //Cat has no more tasks and should wander now.
        else
        {
            currentEntityAction = ENTITY_STATE.WANDER;
            entityStatActions.Remove(catAction);
            m_AIController.stateChange = true;
        }
    }

    /// <summary>
    /// Removes first, then takes the new head; with an empty queue the current action is left
    /// unchanged.
    /// </summary>
    public void CatReachedNeedCapValue(ENTITY_STATE catAction)
    {
        entityStatActions.Remove(catAction);
        if (entityStatActions.Count > 0)
        {
            SetAIToCatAction(entityStatActions[0]);
        }
    }

    /// <summary>
    /// Manual action ordering the cat to do something.
    /// </summary>
    /// <param name="catAction">Cat action.</param>
    public void CatUserAction(ENTITY_STATE catAction)
    {
        SetAIToCatAction(catAction);
        currentEntityAction = catAction;
    }

    /// <summary>
    /// Replaces the whole queue with the urgent need unless combat or mating has started.
    /// </summary>
    public void CatNeedAutoFire(ENTITY_STATE catAction)
    {
        if (!m_AIController.CombatOrMatingStarted())
        {
            entityStatActions.Clear();
            entityStatActions.Add(catAction);

            SetAIToCatAction(catAction);
        }
    }

    /// <summary>
    /// The AI is flagged only on a real change, and m_AIController is fetched lazily in case this
    /// runs before Start.
    /// </summary>
    void SetAIToCatAction(ENTITY_STATE catAction)
    {
        if (catAction != currentEntityAction)
        {
            if(m_AIController == null)
            {
                m_AIController = GetComponent<AIController>();
            }
            m_AIController.stateChange = true;
        }

        currentEntityAction = catAction;
    }
}
