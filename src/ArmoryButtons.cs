/*
 * Loads the saved weapon choice for each of the three classes and shows it in the armory, then
 * locks the second weapon of each pair until that class's challenge is complete. Start replays
 * each saved index through SetRifle, SetMusketoonGun and SetSniperRifle. Each of those stores the
 * index in a GameModeLoader static and in PlayerPrefs, then swaps the pair's sprites so the chosen
 * button shows pressed. Indexes other than 0 and 1 are still stored but leave the sprites
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmoryButtons : MonoBehaviour {

    public Button singleShotRifleButton;
    public Button semiRifleButton;
    public Button musketoonButton;
    public Button doubleBarrelButton;
    public Button trueShotSniperButton;
    public Button quickShotSniperButton;
    public Sprite singleShotRifle;
    public Sprite singleShotRiflePressed;
    public Sprite semiRifle;
    public Sprite semiRiflePressed;
    public Sprite musketoonGun;
    public Sprite musketoonGunPressed;
    public Sprite doubleBarrel;
    public Sprite doubleBarrelPressed;
    public Sprite trueShotSniper;
    public Sprite trueShotSniperPressed;
    public Sprite quickShotSniper;
    public Sprite quickShotSniperPressed;

	void Start ( ) {
		// Resets
        int weaponSelection = PlayerPrefs.GetInt("RifleManWeapon");
        SetRifle(weaponSelection);
        weaponSelection = PlayerPrefs.GetInt("MusketoonWeapon");
        SetMusketoonGun(weaponSelection);
        weaponSelection = PlayerPrefs.GetInt("SniperWeapon");
        SetSniperRifle(weaponSelection);

        // Challenge detection
        int challengeProgress = PlayerPrefs.GetInt("RifleManChallenge");
        // Only a progress value of exactly 3 unlocks the second weapon; ChallengeButtons shows
        // that value as all three parts finished.
        if (challengeProgress != 3)
        {
            semiRifleButton.interactable = false;
            // Turning off raycastTarget as well stops the image from catching pointer events at
            // all, not only clicks.
            semiRifleButton.image.raycastTarget = false;
        }
        challengeProgress = PlayerPrefs.GetInt("MusketoonChallenge");
        if (challengeProgress != 3)
        {
            doubleBarrelButton.interactable = false;
            doubleBarrelButton.image.raycastTarget = false;
        }
        challengeProgress = PlayerPrefs.GetInt("SniperChallenge");
        if (challengeProgress != 3)
        {
            quickShotSniperButton.interactable = false;
            quickShotSniperButton.image.raycastTarget = false;
        }
	}
	
    public void SetRifle(int index)
    {
        // Writing both the static and PlayerPrefs keeps the choice across scene loads and across
        // restarts.
        GameModeLoader.rifleManWeapon = index;

        PlayerPrefs.SetInt("RifleManWeapon", index);

        // Index 0 means the first weapon of the pair is chosen, so it gets the pressed sprite and
        // the other gets its normal one.
        if (index == 0)
        {
            singleShotRifleButton.image.sprite = singleShotRiflePressed;
            semiRifleButton.image.sprite = semiRifle;
        }
        else if (index == 1)
        {
            singleShotRifleButton.image.sprite = singleShotRifle;
            semiRifleButton.image.sprite = semiRiflePressed;
        }
    }
        
    public void SetMusketoonGun(int index)
    {
        GameModeLoader.musketoonWeapon = index;

        PlayerPrefs.SetInt("MusketoonWeapon", index);

        if (index == 0)
        {
            musketoonButton.image.sprite = musketoonGunPressed;
            doubleBarrelButton.image.sprite = doubleBarrel;
        }
        else if (index == 1)
        {
            musketoonButton.image.sprite = musketoonGun;
            doubleBarrelButton.image.sprite = doubleBarrelPressed;
        }
    }
        
    public void SetSniperRifle(int index)
    {
        GameModeLoader.sniperWeapon = index;

        PlayerPrefs.SetInt("SniperWeapon", index);

        if (index == 0)
        {
            trueShotSniperButton.image.sprite = trueShotSniperPressed;
            quickShotSniperButton.image.sprite = quickShotSniper;
        }
        else if (index == 1)
        {
            trueShotSniperButton.image.sprite = trueShotSniper;
            quickShotSniperButton.image.sprite = quickShotSniperPressed;
        }
    }
}
