using System.Collections.Generic;

/**
 * EntityStatItem
 *    Contains the details of an entity
 * 
**/
[System.Serializable]
public class EntityStatItem
{
	// Cat traits
	public float aggressiveStat;                  // Represents how aggressive a cat is
	/// <summary>
	/// These base trait values sit alongside the total fields below. Both sets are saved
	/// separately.
	/// </summary>
	public float loverStat;                       // Represents how loving a cat is
	public float greedyStat;                      // Represents how greedy a cat is
	public float lazyStat;                        // Represents how lazy a cat is

	// Cat traits totals
	public float totalAggressiveStat;
	public float totalLoverStat;
	public float totalGreedyStat;
	public float totalLazyStat;

	/// <summary>
	/// Texture and image are stored as ints, cast from the CAT_TEXTURE and CAT_PORTRAIT enums in
	/// the constructor, so the saved data holds only the plain numbers.
	/// </summary>
	public PERSONALITY personality;  			 // Predefined personality	
	public int texture;                          // Current texture for the cat
	public int image;                            // Current image for the cat
	public string name;                          // Current name for the cat
	public ENTITY_STATE action;                  // Current action for the cat
	public float fullness;                       // How full the cat is feeling
	public float alertness;                      // How alert the cat is feeling
	public float happiness;                      // How happy the cat is feeling
	public List<CAT_LIFE_EVENTS> lifeEvents;     // What dramatic life events has the cat gone through

	public float totalMinFullnessActionPercent;  // The current chance that the cat will do an needed action to restore fullness
	public float totalMaxFullnessDonePercent;    // When should the cat believe he is full 
	public float totalMinAlertnessActionPercent; // The current chance that the cat will do an needed action to restore alertness
	public float totalMaxAlertnessDonePercent;   // When should the cat believe he is fully awake
	/// <summary>
	/// Remaining time until a kitten becomes an adult, saved so growth resumes after a load.
	/// </summary>
	public float kittenGrowthTimer;				 // How long before a kitten grows into an adult

	public EntityStatItem ()
	{
	}

	/// <summary>
	/// The parameters come in alertness-then-fullness order but are assigned to the matching fields
	/// by name. Callers must pass the min and max values in this order: alertness min, alertness
	/// max, fullness min, fullness max.
	/// </summary>
	public EntityStatItem(float _aggressiveStat, float _loverStat, float _greedyStat, float _lazyStat, 
	                      float _totalAggressiveStat, float _totalLoverStat, float _totalGreedyStat, float _totalLazyStat,
	                      PERSONALITY _personality, CAT_TEXTURE _texture, CAT_PORTRAIT _image, string _name, 
	                      ENTITY_STATE _action, float _fullness, float _alertness, float _happiness, List<CAT_LIFE_EVENTS> _lifeEvents,
	                      float _minAlertness, float _maxAlertness, float _minFullness, float _maxFullness, float _kittenGrowthTimer)
	{
		aggressiveStat   = _aggressiveStat;
		loverStat        = _loverStat;
		greedyStat       = _greedyStat;
		lazyStat         = _lazyStat;

		totalAggressiveStat   = _totalAggressiveStat;
		totalLoverStat        = _totalLoverStat;
		totalGreedyStat       = _totalGreedyStat;
		totalLazyStat         = _totalLazyStat;

		personality      = _personality;
		texture          = (int) _texture;
		image            = (int) _image;
		name             = _name;
		action           = _action;
		fullness         = _fullness;
		alertness        = _alertness;
		happiness        = _happiness;
		// The list is stored by reference, not copied, so later changes to the caller's list show
		// up here.
		lifeEvents       = _lifeEvents;

		totalMinAlertnessActionPercent = _minAlertness;
		totalMaxAlertnessDonePercent   = _maxAlertness;
		totalMinFullnessActionPercent  = _minFullness;
		totalMaxFullnessDonePercent    = _maxFullness;
		kittenGrowthTimer = _kittenGrowthTimer;
	}
}
