/*
 * Radial action menu for one selected cat. InitRadialMenu must be called before any button or
 * close, to supply the HUD and the cat's callback. Each button forwards one action to the cat and
 * closes the menu. Update also closes it when the camera loses its target or a touch ends outside
 * the bounds reported through PointerInBounds.
 */
using UnityEngine;

public class UIRadialMenu : UICore
{
    private UIHud m_Hud;
    private CatComponentCallback m_CatComponent;
    private bool m_InBounds = false;

    void Start()
    {
    }

    public CatComponentCallback GetCatComponent()
    {
        return m_CatComponent;
    }

    // Update is called once per frame
    void Update()
    {
        // if no cat is selected, remove the radial menu
        if (GameManager.s_CameraManager.Target == null)
        {
            CloseMenu();
        }


        if (Input.touchCount > 0)
        {
            // Only the first touch is checked, so a mouse click outside does not close the menu
            // here.
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                if (!m_InBounds)
                {
                    CloseMenu();
                }
            }
        }
    }

    public void PointerInBounds(bool value)
    {
        m_InBounds = value;
    }

    public void InitRadialMenu(UIHud hudComponent, CatComponentCallback catComponent)
    {
        m_Hud = hudComponent;
        m_CatComponent = catComponent;
    }

    public void StatButton()
    {
        m_CatComponent.OpenStatWindow();
        CloseMenu();
    }

    public void AngryButton()
    {
        m_CatComponent.SetAngry();
        CloseMenu();
    }

    public void LoveButton()
    {
        m_CatComponent.SetLove();
        CloseMenu();
    }

    public void HungerButton()
    {
        m_CatComponent.SetHungry();
        CloseMenu();
    }

    public void SleepButton()
    {
        m_CatComponent.SetSleepy();
        CloseMenu();
    }

    private void CloseMenu()
    {
        // The camera target is kept while the stat window is open, so the camera stays on the cat
        // being shown.
        if (!GameManager.s_UICatWindow.StatOpen)
        {
            GameManager.s_CameraManager.SetCameraTarget(null, false);
        }

        m_Hud.CloseRadialMenu();
    }
}
