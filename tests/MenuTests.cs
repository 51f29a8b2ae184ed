/*
 * Loads the menu scene and sends MainMenu commands through the host, then checks panels, scene
 * loads, unlocks, sprites, preferences, tooltips and audio. PlayerPrefs are set before Load so the
 * menu reads them when it starts, and the short waits give it frames to apply them. Locked means a
 * button is not interactable, and Sprite names the image it shows.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 1 to 7: the menu scene.</summary>
public class MenuTests : HostTest
{

    [Fact]
    public void EachPanelShowsAloneAndHidesTheOthers()
    {
        Load(0);
        // Showing one panel hides the others; the last of several sends wins, and false hides the
        // one shown.
        Do("wait 0.1", "send MainMenu DisplayMissionBox true");
        Assert.True(Shown("MissionBox"));
        Do("send MainMenu DisplayArmory true");
        Assert.True(Shown("Armory"));
        Assert.False(Shown("MissionBox"));
        Do("send MainMenu DisplayChallengeBox true", "send MainMenu DisplayCredits true");
        Assert.True(Shown("Credits"));
        Assert.False(Shown("ChallengeBox") || Shown("Armory") || Shown("MissionBox"));
        Do("send MainMenu DisplayCredits false");
        Assert.False(Shown("Credits"));
    }

    [Fact]
    public void ModesLoadTheBattleSceneWithTheirMission()
    {
        Load(0);
        // Free build loads scene 1 with mission 0 and no blue pieces.
        Do("send MainMenu FreeBuildMode 1", "wait 0.1");
        Assert.Equal((1, 0), (Engine.Scene, GameModeLoader.mission));
        Assert.Empty(GameObject.FindGameObjectsWithTag("BlueTeam"));

        Engine.LoadScene(0);
        // Mission 3 loads scene 1 with three blue pieces already on the field.
        Do("send MainMenu LoadMission 3", "wait 0.1");
        Assert.Equal((1, 3), (Engine.Scene, GameModeLoader.mission));
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("BlueTeam").Length);

        Engine.LoadScene(0);
        // Mission 99 starts at wave 1, shows the WavesBox and sets the budgets to 4500 for units
        // and 600 for blocks.
        Do("send MainMenu LoadMission 99", "wait 0.1");
        Assert.Equal((99, 1), (GameModeLoader.mission, GameModeLoader.wave));
        Assert.True(Shown("WavesBox"));
        Assert.Equal("4500", Text("UnitMoney"));
        Assert.Equal("600", Text("BlockMoney"));

        Engine.LoadScene(0);
        // Quit is seen through the engine's QuitRequested flag.
        Do("send MainMenu Quit");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void MissionButtonsOpenUpToTheLastMissionWon()
    {
        // With MissionComplete 3, missions 1 to 4 and 10 are open and 5 to 9 stay locked; with 9
        // every button is open.
        PlayerPrefs.SetInt("MissionComplete", 3);
        Load(0);
        Do("wait 0.1");
        Assert.Equal(new[] { false, false, false, false, true, true, true, true, true, false },
            Enumerable.Range(1, 10).Select(i => Locked("Mission" + i)));

        PlayerPrefs.SetInt("MissionComplete", 9);
        Load(0);
        Do("wait 0.1");
        Assert.All(Enumerable.Range(1, 10), i => Assert.False(Locked("Mission" + i)));
    }

    [Fact]
    public void ChallengeButtonsFollowEachWeaponsProgress()
    {
        // RifleManChallenge 1 marks rifle challenge 1 finished and opens 2 but not 3; musketoon,
        // with no entry, has only challenge 1 open and unfinished; SniperChallenge 3 marks all
        // three finished and leaves the third open.
        PlayerPrefs.SetInt("RifleManChallenge", 1);
        PlayerPrefs.SetInt("SniperChallenge", 3);
        Load(0);
        Do("wait 0.1");
        Assert.Equal(("rifleChallenge1Finished", false, true), (Sprite("rifleChallenge1"), Locked("rifleChallenge2"), Locked("rifleChallenge3")));
        Assert.Equal(("musketoonChallenge1", true, true), (Sprite("musketoonChallenge1"), Locked("musketoonChallenge2"), Locked("musketoonChallenge3")));
        Assert.Equal(new[] { "sniperChallenge1Finished", "sniperChallenge2Finished", "sniperChallenge3Finished" },
            new[] { 1, 2, 3 }.Select(i => Sprite("sniperChallenge" + i)));
        Assert.False(Locked("sniperChallenge3"));
    }

    [Fact]
    public void ArmoryRestoresSavesAndHandsTheWeaponToPlacedUnits()
    {
        // A saved MusketoonWeapon 1 shows the double barrel pressed and sets
        // GameModeLoader.musketoonWeapon before anything is clicked.
        PlayerPrefs.SetInt("MusketoonWeapon", 1);
        PlayerPrefs.SetInt("RifleManChallenge", 3);
        Load(0);
        Do("wait 0.1");
        Assert.Equal(("musketoonGun", "doubleBarrelPressed"), (Sprite("MusketoonButton"), Sprite("DoubleBarrelButton")));
        Assert.Equal(1, GameModeLoader.musketoonWeapon);
        // The double barrel stays locked even while chosen; RifleManChallenge 3 opens the semi
        // rifle.
        Assert.True(Locked("DoubleBarrelButton") && Locked("QuickShotSniperButton"));
        Assert.False(Locked("SemiRifleButton"));

        // SetRifle 1 moves the pressed look to the semi rifle and saves the choice as
        // RifleManWeapon.
        Do("send MainMenu SetRifle 1");
        Assert.Equal(("singleShotRifle", "semiRiflePressed"), (Sprite("SingleShotRifleButton"), Sprite("SemiRifleButton")));
        Assert.Equal(1, PlayerPrefs.GetInt("RifleManWeapon"));

        // In free build a placed rifleman gets weaponIndex 1 and the matching rifle clone under
        // its weaponLocation.
        Do("send MainMenu FreeBuildMode 1", "wait 0.1");
        Place(0, 0, -10);
        var rifleman = Pieces("RifleManRed").Single().GetComponent<Rifleman>();
        Assert.Equal(1, rifleman.weaponIndex);
        Assert.NotNull(rifleman.weaponLocation.transform.Find("RifleManRifle1(Clone)"));
    }

    [Fact]
    public void WeaponTooltipShowsAfterHoverFollowsTheMouseAndCloses()
    {
        Load(0);
        // The tip for button 2 is still hidden at 0.4 s and shown by 0.6 s, 15 right of and 15
        // below the mouse at (100, 200).
        Do("mouse 100 200", "send MainMenu ButtonEntered 2", "wait 0.4");
        Assert.False(Shown("SemiAutoTip"));
        Do("wait 0.2");
        Assert.True(Shown("SemiAutoTip"));
        Assert.Equal(new Vector3(115, 185, 0), Named("SemiAutoTip").transform.position);
        // 3.5 s later it has closed on its own.
        Do("wait 3.5");
        Assert.False(Shown("SemiAutoTip"));

        Do("send MainMenu ButtonEntered 0", "wait 1");
        Assert.True(Shown("QuickShotTip"));
        // CloseAllToolTips hides an open tip at once.
        Do("send MainMenu CloseAllToolTips", "wait 0.1");
        Assert.False(Shown("QuickShotTip"));
    }

    [Fact]
    public void MusicPlaysUnlessTurnedOffAndButtonsClick()
    {
        Load(0);
        var button = Named("FreeBuildButton");
        // A menu button click plays the Click one-shot on the button's own AudioSource.
        button.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Click", button.GetComponent<AudioSource>().lastOneShot.name);
        Do("wait 0.1");
        var music = Named("Music").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.StartsWith("Song", music.clip.name);

        // PlayMusic set to 1 keeps the music from playing after a reload; left unset, a Song clip
        // plays.
        PlayerPrefs.SetInt("PlayMusic", 1);
        Load(0);
        Do("wait 0.1");
        Assert.False(Named("Music").GetComponent<AudioSource>().isPlaying);
    }
}
