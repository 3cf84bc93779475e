/*
 * Shows one cat's stats, action text and trait highlights. Init stores the EntityStats, renders
 * once, and caches the CatComponentCallback from the same GameObject. Update then re-polls the
 * stats every updateTickTime seconds. A "LocaleChanged" message re-renders so the localized action
 * text follows the new language. The trait buttons forward to the cat callback without refreshing;
 * the next tick shows the result.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStatMenu : UICore
{
    public Text catname;
    public Text catAction;
    public Text aggressiveText;
    public Image aggressiveFilledImage;
    public Text loverText;
    public Image loverFilledImage;
    public Text greedyText;
    public Image greedyFilledImage;
    public Text lazyText;
    public Image lazyFilledImage;
    public Text hungerText;
    public Image hungerFilledImage;
    public Text tirednessText;
    public Image tirednessFilledImage;

    public Slider happinessSlider;


    public GameObject actionHighlight;
    public GameObject aggressiveHighlight;
    public GameObject romanticHighlight;
    public GameObject greedyHighlight;
    public GameObject lazyHighlight;

    /// <summary>
    /// Seconds between refreshes; 0 or less refreshes on every frame where Time.time has moved past
    /// the last tick.
    /// </summary>
    public float updateTickTime;
    /// <summary>
    /// Starts at 0, so the first Update after the cat is set refreshes at once.
    /// </summary>
    private float m_nextTick;

    /// <summary>
    /// Update and LoadMenuText dereference this, so Init must run before the menu is enabled and
    /// updating.
    /// </summary>
    private EntityStats m_entityStats;
    private CatComponentCallback m_catComponent;

    void OnEnable()
    {
        Messenger.AddListener("LocaleChanged", LoadMenuText);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("LocaleChanged", LoadMenuText);
    }

    void Update()
    {
        if (Time.time > m_nextTick)
        {
            UpdateCatStats(m_entityStats.GetEntityStats());
            m_nextTick = Time.time + updateTickTime;
        }
    }

    public void UpdateCatStats(EntityStatItem catStatItem)
    {
        catname.text = catStatItem.name;

        // Get the state of this cat and display its state on the UI
        switch (catStatItem.action)
        {
            case ENTITY_STATE.ANGRY:
                catAction.text = L10n.Get(L10n.LocaleSection.CatActions, "AggressiveAction");
                actionHighlight.SetActive(false);
                aggressiveHighlight.SetActive(true);
                romanticHighlight.SetActive(false);
                greedyHighlight.SetActive(false);
                lazyHighlight.SetActive(false);
                break;
            case ENTITY_STATE.EATING:
                catAction.text = L10n.Get(L10n.LocaleSection.CatActions, "EatingAction");
                actionHighlight.SetActive(false);
                aggressiveHighlight.SetActive(false);
                romanticHighlight.SetActive(false);
                greedyHighlight.SetActive(true);
                lazyHighlight.SetActive(false);
                break;
            case ENTITY_STATE.FIGHTING:
                catAction.text = L10n.Get(L10n.LocaleSection.CatActions, "FightingAction");
                actionHighlight.SetActive(false);
                aggressiveHighlight.SetActive(true);
                romanticHighlight.SetActive(false);
                greedyHighlight.SetActive(false);
                lazyHighlight.SetActive(false);
                break;
            case ENTITY_STATE.HUNGRY:
                catAction.text = L10n.Get(L10n.LocaleSection.CatActions, "HungryAction");
                actionHighlight.SetActive(false);
                aggressiveHighlight.SetActive(false);
                romanticHighlight.SetActive(false);
                greedyHighlight.SetActive(true);
                lazyHighlight.SetActive(false);
                break;
            case ENTITY_STATE.LOVE:
                catAction.text = L10n.Get(L10n.LocaleSection.CatActions, "LoveAction");
                actionHighlight.SetActive(false);
                aggressiveHighlight.SetActive(false);
                romanticHighlight.SetActive(true);
                greedyHighlight.SetActive(false);
                lazyHighlight.SetActive(false);
                break;
            case ENTITY_STATE.MATING:
                catAction.text = L10n.Get(L10n.LocaleSection.CatActions, "MatingAction");
                actionHighlight.SetActive(false);
                aggressiveHighlight.SetActive(false);
                romanticHighlight.SetActive(true);
                greedyHighlight.SetActive(false);
                lazyHighlight.SetActive(false);
                break;
            case ENTITY_STATE.SLEEPING:
                catAction.text = L10n.Get(L10n.LocaleSection.CatActions, "SleepingAction");
                actionHighlight.SetActive(false);
                aggressiveHighlight.SetActive(false);
                romanticHighlight.SetActive(false);
                greedyHighlight.SetActive(false);
                lazyHighlight.SetActive(true);
                break;
            case ENTITY_STATE.SLEEPY:
                catAction.text = L10n.Get(L10n.LocaleSection.CatActions, "SleepyAction");
                actionHighlight.SetActive(false);
                aggressiveHighlight.SetActive(false);
                romanticHighlight.SetActive(false);
                greedyHighlight.SetActive(false);
                lazyHighlight.SetActive(true);
                break;
            case ENTITY_STATE.WANDER:
                catAction.text = L10n.Get(L10n.LocaleSection.CatActions, "WanderingAction");
                actionHighlight.SetActive(true);
                aggressiveHighlight.SetActive(false);
                romanticHighlight.SetActive(false);
                greedyHighlight.SetActive(false);
                lazyHighlight.SetActive(false);
                break;
            default:
                break;
        }

        // The "##" format prints no digits for 0 and rounds fractions, so 0 shows as empty and
        // 42.6 shows as "43". Each stat is divided by 100 for the bar, so 50 fills half; Unity
        // clamps fillAmount to the range 0 to 1.
        aggressiveText.text = catStatItem.totalAggressiveStat.ToString("##");
        aggressiveFilledImage.fillAmount = catStatItem.totalAggressiveStat / 100f;
        loverText.text = catStatItem.totalLoverStat.ToString("##");
        loverFilledImage.fillAmount = catStatItem.totalLoverStat / 100f;
        greedyText.text = catStatItem.totalGreedyStat.ToString("##");
        greedyFilledImage.fillAmount = catStatItem.totalGreedyStat / 100f;
        lazyText.text = catStatItem.totalLazyStat.ToString("##");
        lazyFilledImage.fillAmount = catStatItem.totalLazyStat / 100f;
        // The hunger bar shows fullness and the tiredness bar shows alertness, so fuller or more
        // alert cats show longer bars.
        hungerText.text = catStatItem.fullness.ToString("##");
        hungerFilledImage.fillAmount = catStatItem.fullness / 100f;
        tirednessText.text = catStatItem.alertness.ToString("##");
        tirednessFilledImage.fillAmount = catStatItem.alertness / 100f;

        // Happiness is read from EntityStats, not from the passed item, and is divided by 100 the
        // same way as the bars.
        float happiness = m_entityStats.GetHappiness();
        happinessSlider.value = (happiness / 100f);
    }

    public void Init(EntityStats catStat)
    {
        m_entityStats = catStat;
        UpdateCatStats(catStat.GetEntityStats());
        // The cat callback is looked up only after the first render, so the buttons work only once
        // Init has finished.
        m_catComponent = m_entityStats.gameObject.GetComponent<CatComponentCallback>();
    }

    public void AggressiveButton()
    {
        m_catComponent.SetAngry();
    }

    public void RomanticButton()
    {
        m_catComponent.SetLove();
    }

    public void GreedyButton()
    {
        m_catComponent.SetHungry();
    }

    public void LazyButton()
    {
        m_catComponent.SetSleepy();
    }

    private void LoadMenuText()
    {
        // Re-renders everything, since the action text is the only localized content here.
        UpdateCatStats(m_entityStats.GetEntityStats());
    }
}
