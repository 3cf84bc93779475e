/**
 * CatLifeEventItem
 *    Defines a cats life events and how it effects the cats
 * 
**/

[System.Serializable]
public class CatLifeEventItem
{
	/// <summary>
	/// One entry per life event. The mods below adjust the matching trait and need-threshold
	/// values.
	/// </summary>
	public CAT_LIFE_EVENTS catLifeEvent;

    // Mods
    public float  aggressiveStatMod;
    public float  loverStatMod;
    public float  greedyStatMod;
    public float  lazyStatMod;
    public float  fullnessMinPercentMod;
    public float  fullnessMaxPercentMod;
    /// <summary>
    /// The tiredness mods are paired with the alertness thresholds.
    /// </summary>
    public float  tirednessMinPercentMod;
    public float  tirenessMaxPercentMod;
}
