/*
 * Works out one combat hit from two entities' stats and hands the resulting damage to the
 * defender's ResolveCombat.
 */
using UnityEngine;

public class CombatManager
{
    //constants
    private const float BASE_DAMAGE = 20.0f;
    private const float MIN_DAMAGE_MODIFIER = -10f;


    #region public methods

    //Compares 2 entity stats and deals damage to the defender based on attacker's agression and defender's lover
    public static void DamageStep(EntityStats attacker, EntityStats defender)
    {
        EntityStatItem attackerStats = attacker.GetEntityStats();
        EntityStatItem defenderStats = defender.GetEntityStats();

        float totalDamage = BASE_DAMAGE;

        float bonusOrPenalty = attackerStats.totalAggressiveStat - defenderStats.totalLoverStat;
        // The modifier is floored at -10 but has no upper cap, so total damage never drops below
        // 10.
        if (bonusOrPenalty < MIN_DAMAGE_MODIFIER)
        {
            bonusOrPenalty = MIN_DAMAGE_MODIFIER;
        }
        totalDamage += bonusOrPenalty;

        // Damage is half the total plus or minus up to a quarter of it, so a total of 20 gives 5
        // to 15.
        float randomDamageMod = totalDamage / 2f + totalDamage / 4f * Random.Range(-1f, 1f);
        Debug.Log("Combat damage: " + randomDamageMod);
        defender.ResolveCombat(randomDamageMod);
    }

    #endregion
}
