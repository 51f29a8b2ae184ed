/*
 * Holds the menu button handlers. Two of them set GameModeLoader fields and then load a scene. The
 * four Display methods each show or hide one panel and hide the other three, so after any call at
 * most one panel is open.
 */
using UnityEngine;

public class MainMenuButtons : MonoBehaviour {

    public GameObject missionBox;
    public GameObject challengeBox;
    public GameObject armory;
    public GameObject credits;


    public void FreeBuildMode(int sceneIndex) {
        GameModeLoader.mission = 0;
        GameModeLoader.loadTemp = false;
		Application.LoadLevel(sceneIndex);
    }

    public void LoadMission(int index) {
        GameModeLoader.mission = index;
        GameModeLoader.loadTemp = false;
        // Mission 99 also resets the wave counter to 1; other missions leave the wave value as it
        // was.
        if (index == 99) {
            GameModeLoader.wave = 1;
        }// End of if
        // The scene is always scene 1 whatever the mission, while FreeBuildMode takes its scene
        // index as a parameter.
        Application.LoadLevel(1);
    }// End of LoadMission()

    public void DisplayMissionBox (bool display){
		missionBox.SetActive(display);
        challengeBox.SetActive(false);
        armory.SetActive(false);
        credits.SetActive(false);
    }

    public void DisplayChallengeBox(bool display)
    {
        challengeBox.SetActive(display);
        armory.SetActive(false);
        missionBox.SetActive(false);
        credits.SetActive(false);
    }

    public void DisplayArmory(bool display)
    {
        armory.SetActive(display);
        challengeBox.SetActive(false);
        missionBox.SetActive(false);
        credits.SetActive(false);
    }

    public void DisplayCredits(bool display)
    {
        credits.SetActive(display);
        challengeBox.SetActive(false);
        missionBox.SetActive(false);
        armory.SetActive(false);
    }

	public void Quit(){
		Application.Quit ();
	}
}
