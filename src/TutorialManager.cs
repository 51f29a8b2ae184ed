/*
 * Runs a step-by-step tutorial chosen by GameModeLoader.mission. Start disables the placement and
 * play buttons and shows the text for the starting phase. Each Next call hides the current text,
 * advances the phase, and re-enables the buttons that phase allows. Mission -1 starts at phase 0,
 * -2 at phase 5 after calling Buttons.setStance(true), and -3 at phase 6. Other missions leave the
 * buttons and texts untouched.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class TutorialManager : MonoBehaviour {

    public Button playButton;
    public Button defenseButton;
    public Button riflemanButton;
    public Button cannonButton;
    public Button sniperButton;
    public Button musketoonButton;
    public Button medicButton;
    public Button longBlockButton;
    public Button halfBlockButton;
    public Button quarterBlockButton;

    /// <summary>
    /// Indexed directly by tutorialPhase, so every phase that gets shown needs an entry. A phase
    /// past the end of the array throws when Next shows it.
    /// </summary>
    public GameObject[] tutorialText;
    int tutorialPhase;

    /// <summary>
    /// Shown only while the defence button is open, from phase 2 until phase 4 closes it.
    /// </summary>
    public GameObject buttonHightLight;

    Buttons buttonScript;

    public GameObject tutorialBlock;

    GameObject clone;

    // Use this for initialization
    void Start () {
        // Buttons must be on the same object, because mission -2 and phase 4 call its setStance.
        buttonScript = gameObject.GetComponent<Buttons>();

        if (GameModeLoader.mission == -1)
        {
            DissableAllButtons();
            tutorialPhase = 0;
            tutorialText[tutorialPhase].SetActive(true);
        }
        else
        {
            if (GameModeLoader.mission == -2)
            {
                DissableAllButtons();
                buttonScript.setStance(true);
                tutorialPhase = 5;
                tutorialText[tutorialPhase].SetActive(true);
            }
            else
            {
                if (GameModeLoader.mission == -3)
                {
                    DissableAllButtons();
                    tutorialPhase = 6;
                    tutorialText[tutorialPhase].SetActive(true);
                }
            }
        }
    }

    // Update is called once per frame
    void Update () {
        
    }

    /// <summary>
    /// Both interactable and raycastTarget are cleared, so each button neither reacts nor blocks
    /// pointer raycasts. Next restores both together, button by button.
    /// </summary>
    private void DissableAllButtons()
    {
        playButton.interactable = false;
        playButton.image.raycastTarget = false;

        defenseButton.interactable = false;
        defenseButton.image.raycastTarget = false;
        
        riflemanButton.interactable = false;
        riflemanButton.image.raycastTarget = false;
        
        cannonButton.interactable = false;
        cannonButton.image.raycastTarget = false;
        
        sniperButton.interactable = false;
        sniperButton.image.raycastTarget = false;
        
        musketoonButton.interactable = false;
        musketoonButton.image.raycastTarget = false;
        
        medicButton.interactable = false;
        medicButton.image.raycastTarget = false;
        
        longBlockButton.interactable = false;
        longBlockButton.image.raycastTarget = false;
        
        halfBlockButton.interactable = false;
        halfBlockButton.image.raycastTarget = false;

        quarterBlockButton.interactable = false;
        quarterBlockButton.image.raycastTarget = false;

    }

    /// <summary>
    /// Phases 5 and 6 are excluded from showing text; their texts appear only through Start for
    /// missions -2 and -3. For example, at phase 4, Next hides text 4, moves to 5, shows no text,
    /// and unlocks the rifleman and play buttons.
    /// </summary>
    public void Next ()
    {
        tutorialText[tutorialPhase].SetActive(false);
        tutorialPhase++;

        if(tutorialPhase != 5)
        {
            if(tutorialPhase != 6)
                tutorialText[tutorialPhase].SetActive(true);
        }
        


        // Only phases 2, 4, 5, 6 and 10 change buttons; every other phase just swaps the text.
        // Buttons opened at 5, 6 or 10 stay open, because no later phase in this method closes
        // them.
        if (tutorialPhase == 2)
        {
            buttonHightLight.SetActive(true);
            defenseButton.interactable = true;
            defenseButton.image.raycastTarget = true;
        }
        else
            if(tutorialPhase == 4)
            {
                // Phase 4 calls setStance(false) and closes the defence button again, along with
                // its highlight.
                buttonScript.setStance(false);
                buttonHightLight.SetActive(false);
                defenseButton.interactable = false;
                defenseButton.image.raycastTarget = false;
            }
        else
            if (tutorialPhase == 5)
            {
                riflemanButton.interactable = true;
                riflemanButton.image.raycastTarget = true;
                playButton.interactable = true;
                playButton.image.raycastTarget = true;
            }
        else
            if (tutorialPhase == 6)
            {
                riflemanButton.interactable = true;
                riflemanButton.image.raycastTarget = true;
                playButton.interactable = true;
                playButton.image.raycastTarget = true;
            }
        else
            if(tutorialPhase == 10)
            {
                longBlockButton.interactable = true;
                longBlockButton.image.raycastTarget = true;
                halfBlockButton.interactable = true;
                halfBlockButton.image.raycastTarget = true;

                // The tutorial block is spawned at (0, 0, -10) with no rotation, and its reference
                // is kept in clone.
                clone = Instantiate(tutorialBlock, new Vector3(0, 0, -10), Quaternion.identity);
            }
    }

}
