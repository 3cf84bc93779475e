using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Modal tutorial overlay opened by the "OpenTutorialInfo" message; it pauses play by setting
/// Time.timeScale to 0 and adds the TUTORIAL input context until closed.
/// </summary>
public class UITutorial : UICore
{
	//----------------------------------------
    // Public Variables
    //----------------------------------------
    public GameObject holder;

    public GameObject itemHolder1;                                              // The window that hold the controls and information
    public GameObject itemHolder2;                                              // The window that hold the controls and information

    // TutorialInfoItem child fields
    public Text titleText1;                                                // The title of the desired tutorial information
    public Text descriptionText1;                                          // The description of the desired tutorial information
    public Image tutorialImage1;                                           // The image of the desired tutorial information 
    public Text titleText2;                                                // The title of the desired tutorial information
    public Text descriptionText2;                                          // The description of the desired tutorial information
    public Image tutorialImage2;                                           // The image of the desired tutorial information 

    public Image progressImage;                                            // The image that allows the user to see current window and total number of windows

    public GameObject dimmer;                                                // The window that dims the screen behind the tutorial

    public GameObject backButton;                                          // Controls for backing window up
	public GameObject nextButton;                                          // Controls for moving the window on	

    public GameObject windowTitle;                                        // Title of the current window

    public List<TutorialInfoItem> newGameTutorialItems = new List<TutorialInfoItem>();  // List of the TutorialInfoItems for the intro part of the tutorial (In Order)

    //----------------------------------------
   	// Private Variables
   	//----------------------------------------
    List<TutorialInfoItem> m_currentListItems;      // Current list of items to be shown in this tutorial info
    int m_currentListPos;                           // Index of the current tutorial info item being shown in the list
    Animator m_animator;                            // Animates menu in and out

    bool m_open = false;
    
    //----------------------------------------
   	// UNITY FUNCTIONS
   	//---------------------------------------- 
   	void OnEnable(){
        // Listeners are added on enable and removed on disable so a disabled overlay never reacts
        // to messages.
        Messenger<TUT_INFO_STATE>.AddListener( "OpenTutorialInfo", OpenTutorialInfo);
        Messenger.AddListener("LocaleChanged", LoadMenuText );
        m_animator = GetComponent<Animator>();
    }

    void OnDisable(){
        Messenger<TUT_INFO_STATE>.RemoveListener( "OpenTutorialInfo", OpenTutorialInfo);
        Messenger.RemoveListener("LocaleChanged", LoadMenuText );
    }

    //----------------------------------------
   	// PUBLIC FUNCTIONS
   	//----------------------------------------
    public bool IsOpen() { return m_open; }

    //----------------------------------------
   	// PRIVATE FUNCTIONS
   	//----------------------------------------
    // Open the tutorial window for the given state, pausing the game
    private void OpenTutorialInfo( TUT_INFO_STATE state ){
        // If we're currently open, close first
        if( m_open )
        {
            // Closing first undoes the pause, input context and dimmer, so the steps below are
            // applied once and not stacked.
            CloseTutorialInfo();
        }

        // Zero freezes scaled time while the cards are shown; CloseTutorialInfo restores it to 1,
        // not to any earlier value.
        Time.timeScale = 0;

        InputManager.AddInputContext(InputContext.TUTORIAL);                 // Add TUTORIAL context

        dimmer.SetActive( true );               // Apply dimming window

        // Get array of items for given state
        m_currentListItems = TutorialStateToItems( state );

        // This runs before the list position is reset, so it may fill the cards from a stale
        // m_currentListPos; the first card is overwritten just below.
        LoadMenuText();

        // On a null or empty list there is nothing to show, so the pause, input context and
        // dimmer are undone at once.
        if( m_currentListItems != null && m_currentListItems.Count > 0 )
        {
            SetTutorialItemInfo( m_currentListItems[ 0 ], 1, 0 );
            m_currentListPos = 0;

            // Fill is (position + 1) / count; with 4 items the first card shows 0.25.
            progressImage.fillAmount = ( 1f / m_currentListItems.Count ) * ( m_currentListPos + 1 );

            holder.SetActive( true );
            m_open = true;

            backButton.SetActive( false );
        }
        else
        {
            CloseTutorialInfo();
        }
    }

    private void CloseTutorialInfo(){
        holder.SetActive( false );

        m_currentListPos = 0;
        m_currentListItems = null;

        m_open = false;
        Time.timeScale = 1;

        InputManager.RemoveInputContext(InputContext.TUTORIAL);              // Remove TUTORIAL context

        dimmer.SetActive( false );
    } 


    public void NextButtonClicked()
    {
        // On the last item Next closes the overlay instead of advancing.
        if( m_currentListPos < m_currentListItems.Count - 1 )
        {

            // Backup button appear until no previous items
            backButton.SetActive( true );


            m_currentListPos++;

            // Holder 1 gets the outgoing item and holder 2 the incoming one, so the
            // "TutorialInfoItemNext" animation slides from old to new.
            SetTutorialItemInfo( m_currentListItems[ m_currentListPos - 1 ], 1, m_currentListPos - 1 );
            SetTutorialItemInfo( m_currentListItems[ m_currentListPos ], 2, m_currentListPos );
            StartCoroutine( PlayUIAnimation( m_animator, "TutorialInfoItemNext" ) );

            progressImage.fillAmount = ( 1f / m_currentListItems.Count ) * ( m_currentListPos + 1 );
        }
        else
        {
            CloseTutorialInfo();
        }
    }

    public void BackButtonClicked()
    {
        if( m_currentListPos > 0 )
        {
            m_currentListPos--;

            // Mirrors Next: holder 1 gets the item moved back to and holder 2 the one being left,
            // for the "TutorialInfoItemBack" animation.
            SetTutorialItemInfo( m_currentListItems[ m_currentListPos ], 1, m_currentListPos );
            SetTutorialItemInfo( m_currentListItems[ m_currentListPos + 1 ], 2, m_currentListPos + 1 );
            StartCoroutine( PlayUIAnimation( m_animator, "TutorialInfoItemBack" ) );

            progressImage.fillAmount = ( 1f / m_currentListItems.Count ) * ( m_currentListPos + 1 );

            // Backup button appear until no previous items
            if( m_currentListPos == 0 )
            {
                backButton.SetActive( false );
            }
        }
    }

    private void SetTutorialItemInfo( TutorialInfoItem info, int holderNum, int listPos )
    {
        // The localized title and text come from the list position alone, not from info; info only
        // supplies the sprite.
        KeyValuePair<string, string> localizedInformation = L10n.GetTutorial( listPos );

        // If ItemInfo is holder 1
        if( holderNum == 1 )
        {
            titleText1.text = localizedInformation.Key;
            descriptionText1.text = localizedInformation.Value;
            tutorialImage1.sprite = info.sprite;
        }
        else
        {
            titleText2.text = localizedInformation.Key;
            descriptionText2.text = localizedInformation.Value;
            tutorialImage2.sprite = info.sprite;
        }
    }

    // Convert given tutorial info state to the corresponding TutorialInfoItem list
    private List<TutorialInfoItem> TutorialStateToItems( TUT_INFO_STATE state )
    {
        // Only NEW_GAME is mapped; any other state logs an error and yields null.
        switch( state )
        {
            case TUT_INFO_STATE.NEW_GAME:
                return newGameTutorialItems;
        }

        Debug.LogError( "Error trying to get tutorial state for UI");
        return null;
    }




    //----------------------------------------
   	// UI FUNCTIONS
   	//---------------------------------------- 

	private void LoadMenuText()
	{
        // If we're in enabled state
        if( m_currentListItems != null &&
            m_currentListPos < m_currentListItems.Count )
        {
            // Both holders show the current item so a locale change refreshes whichever one is
            // visible.
            SetTutorialItemInfo( m_currentListItems[ m_currentListPos ], 1, m_currentListPos );
            SetTutorialItemInfo( m_currentListItems[ m_currentListPos ], 2, m_currentListPos );

            windowTitle.GetComponent<Text>().text = L10n.Get(L10n.LocaleSection.Hud, "TutorialTitle");           // Tutorial Title
            // Takes the first Text under each button, inactive ones included, so the button needs
            // at least one Text child.
            backButton.GetComponentsInChildren<Text>(true)[0].text = L10n.Get(L10n.LocaleSection.Hud, "BackButton");// Back 
			nextButton.GetComponentsInChildren<Text>(true)[0].text = L10n.Get(L10n.LocaleSection.Hud, "NextButton");// Next
		}
	}
}
