/*
 * Reads each class's challenge progress from PlayerPrefs and shows it on that class's three part
 * buttons. Parts already finished get their finished sprite, and parts beyond the next one are
 * disabled. The same four-case ladder repeats for the rifle, musketoon and sniper keys. A missing
 * key reads as 0. Values outside 0 to 3 match no case and leave every button as it was set in the
 * scene. The code only ever disables buttons, so higher progress relies on the buttons starting
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeButtons : MonoBehaviour {

    public Button rifleChallenge1;
    public Button rifleChallenge2;
    public Button rifleChallenge3;
    public Button musketoonChallenge1;
    public Button musketoonChallenge2;
    public Button musketoonChallenge3;
    public Button sniperChallenge1;
    public Button sniperChallenge2;
    public Button sniperChallenge3;
    public Sprite rifleChallenge1Finished;
    public Sprite rifleChallenge2Finished;
    public Sprite rifleChallenge3Finished;
    public Sprite musketoonChallenge1Finished;
    public Sprite musketoonChallenge2Finished;
    public Sprite musketoonChallenge3Finished;
    public Sprite sniperChallenge1Finished;
    public Sprite sniperChallenge2Finished;
    public Sprite sniperChallenge3Finished;

	// Checks how many challenge parts have been complete
	// Disables buttons and updates sprites accordingly
	void  Start (  ){
        int challengeProgress = PlayerPrefs.GetInt("RifleManChallenge");

        // With progress 0 only part 1 can be pressed; parts 2 and 3 are locked.
        if (challengeProgress == 0)
        {
            rifleChallenge2.interactable = false;
            rifleChallenge2.image.raycastTarget = false;
            rifleChallenge3.interactable = false;
            rifleChallenge3.image.raycastTarget = false;
        }
        else if (challengeProgress == 1)
        {
            // Progress 1 marks part 1 finished and opens part 2 by leaving it enabled, while part
            // 3 stays locked.
            rifleChallenge1.image.sprite = rifleChallenge1Finished;
            rifleChallenge3.interactable = false;
            rifleChallenge3.image.raycastTarget = false;
        }
        else if (challengeProgress == 2)
        {
            // Progress 2 leaves all three enabled, with part 3 as the next one to play.
            rifleChallenge1.image.sprite = rifleChallenge1Finished;
            rifleChallenge2.image.sprite = rifleChallenge2Finished;
        }
        else if (challengeProgress == 3)
        {
            // Progress 3 marks all parts finished; this is the value ArmoryButtons checks before
            // unlocking the second weapon.
            rifleChallenge1.image.sprite = rifleChallenge1Finished;
            rifleChallenge2.image.sprite = rifleChallenge2Finished;
            rifleChallenge3.image.sprite = rifleChallenge3Finished;
        }
        // The same mapping applies to the musketoon buttons.
        challengeProgress = PlayerPrefs.GetInt("MusketoonChallenge");
        if (challengeProgress == 0)
        {
            musketoonChallenge2.interactable = false;
            musketoonChallenge2.image.raycastTarget = false;
            musketoonChallenge3.interactable = false;
            musketoonChallenge3.image.raycastTarget = false;
        }
        else if (challengeProgress == 1)
        {
            musketoonChallenge1.image.sprite = musketoonChallenge1Finished;
            musketoonChallenge3.interactable = false;
            musketoonChallenge3.image.raycastTarget = false;
        }
        else if (challengeProgress == 2)
        {
            musketoonChallenge1.image.sprite = musketoonChallenge1Finished;
            musketoonChallenge2.image.sprite = musketoonChallenge2Finished;
        }
        else if (challengeProgress == 3)
        {
            musketoonChallenge1.image.sprite = musketoonChallenge1Finished;
            musketoonChallenge2.image.sprite = musketoonChallenge2Finished;
            musketoonChallenge3.image.sprite = musketoonChallenge3Finished;
        }

        // The same mapping applies again to the sniper buttons.
        challengeProgress = PlayerPrefs.GetInt("SniperChallenge");
        if (challengeProgress == 0)
        {
            sniperChallenge2.interactable = false;
            sniperChallenge2.image.raycastTarget = false;
            sniperChallenge3.interactable = false;
            sniperChallenge3.image.raycastTarget = false;
        }
        else if (challengeProgress == 1)
        {
            sniperChallenge1.image.sprite = sniperChallenge1Finished;
            sniperChallenge3.interactable = false;
            sniperChallenge3.image.raycastTarget = false;
        }
        else if (challengeProgress == 2)
        {
            sniperChallenge1.image.sprite = sniperChallenge1Finished;
            sniperChallenge2.image.sprite = sniperChallenge2Finished;
        }
        else if (challengeProgress == 3)
        {
            sniperChallenge1.image.sprite = sniperChallenge1Finished;
            sniperChallenge2.image.sprite = sniperChallenge2Finished;
            sniperChallenge3.image.sprite = sniperChallenge3Finished;
        }
	}
}
