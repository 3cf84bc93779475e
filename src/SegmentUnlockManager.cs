using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the candidate segments and marks those that touch an unlocked segment as unlockable while
/// unlock tokens remain.
/// </summary>
public class SegmentUnlockManager : MonoBehaviour {

    private static SegmentUnlockManager m_instance;

    /// <summary>
    /// Counts unlock tokens still to be spent; each removed item uses one.
    /// </summary>
    private int m_segmentsToUnlock = 0;

    //cached info
    public List<UISegmentUnlockItem> m_segmentUnlockUIItems = new List<UISegmentUnlockItem>();

   private void OnEnable()
    {
        // The last enabled instance becomes the one returned by Get.
        m_instance = this;
    }

    /// <summary>
    /// Gets the amount of segments that can be unlocked
    /// </summary>
    /// <returns>The segments to unlock.</returns>
    public int GetSegmentsToUnlock()
    {
        return m_segmentsToUnlock;
    }

    /// <summary>
    /// Sets the number of new segments to unlock 
    /// </summary>
    /// <param name="segmentsToUnlock">The total amount of segments to unlock</param>
    public void SetSegmentsToUnlock(int segmentsToUnlock)
    {
        m_segmentsToUnlock = segmentsToUnlock;
        // Passing 0 re-scans the candidates without adding tokens.
        UnlockNewSegment(0);
    }

    /// <summary>
    /// Gets the current instance.
    /// </summary>
    /// <returns>The instance.</returns>
    public static SegmentUnlockManager Get()
    {
        return m_instance;
    }

    /// <summary>
    /// Main register function. register a new unlock item
    /// </summary>
    /// <returns>The unlock item.</returns>
    /// <param name="segmentUnlockItem">Segment unlock item.</param>
    public SegmentUnlockManager RegisterUnlockItem(UISegmentUnlockItem segmentUnlockItem)
    {
        m_segmentUnlockUIItems.Add(segmentUnlockItem);
        return this;
    }

    /// <summary>
    /// Removes the unlock item.
    /// </summary>
    /// <param name="segmentUnlockItem">Segment unlock item.</param>
    public void RemoveUnlockItem(UISegmentUnlockItem segmentUnlockItem)
    {
        //remove it from the list and decrease the unlock amount
        m_segmentUnlockUIItems.Remove(segmentUnlockItem);
        // Every removal spends one token, whether or not the item was the one the player unlocked.
        m_segmentsToUnlock--;

        //when the unlock amount hits 0. all the current unlockable segments are locked again
        if (m_segmentsToUnlock == 0)
        {
            // Once the tokens run out, all remaining candidates return to the locked state.
            foreach(UISegmentUnlockItem item in m_segmentUnlockUIItems)
            {
                item.SetLockState();
            }
        }
        else
        {
            //call unlock again to check if there are more unlocks to go
            UnlockNewSegment(0);
        }
    }


    /// <summary>
    /// Unlocks a new segment
    /// </summary>
    /// <param name="segmentsToUnlock">Number of segments to unlock</param>
    public void UnlockNewSegment(int segmentsToUnlock = 1)
    {
        //add the number of unlock to total
        m_segmentsToUnlock += segmentsToUnlock;

        //get tiers unlocked
        int currentTiersUnlocked = SaveFile.Instance.tiersUnlocked + 1;


        //with no unlocks to go nothing is offered, as in SegmentActivated
        if (m_segmentsToUnlock <= 0)
            return;

        //loop through segments, & check whether they can be unlocked
        foreach (UISegmentUnlockItem item in m_segmentUnlockUIItems)
        {
            // Only segments up to one tier past the saved unlocked tier are offered; for example,
            // saved tier 2 allows tiers up to 3.
            if (item.tier <= currentTiersUnlocked)
            {
                //checks whether the segment neighbours another unlock segment
                if (CheckSegmentUnlockEligibility(item))
                    item.SetUnlockState();
            }
        }
    }

    /// <summary>
    /// Segments the activated. Used when a new segment gets activated by the player (used to refresh new unlockable segments)
    /// </summary>
    /// <param name="item">Item.</param>
    public void SegmentActivated(UISegmentUnlockItem item)
    {
        //only register a check if there are any unlocks to go
        if (m_segmentsToUnlock > 0)
        {
            //tier must be in range
            if (item.tier <= (SaveFile.Instance.tiersUnlocked + 1))
            {
                //checks whether the segment neighbours another unlock segment
                if(CheckSegmentUnlockEligibility(item))
                    item.SetUnlockState();
            }
        }
    }


    /// <summary>
    /// Checks whether the UI item can be unlocked
    /// </summary>
    /// <param name="item">Item.</param>
    private bool CheckSegmentUnlockEligibility(UISegmentUnlockItem item)
    {
        SaveFile saveFile = SaveFile.Instance;

        // Only the four edge neighbours count; diagonal contact does not make a segment eligible.
        if (saveFile.IsSegmentUnlocked(item.segmentXCord, item.segmentZCord + 1) || saveFile.IsSegmentUnlocked(item.segmentXCord, item.segmentZCord - 1) ||
            saveFile.IsSegmentUnlocked(item.segmentXCord + 1, item.segmentZCord) || saveFile.IsSegmentUnlocked(item.segmentXCord - 1, item.segmentZCord))
            return true;

        return false;
    }
}
