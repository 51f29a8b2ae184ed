/*
 * Drives the battle scene through host commands the way a player builds two armies, then reads
 * positions, money labels, materials and the saved mission file. Each test begins in free build
 * through the constructor, so the field is empty and both budgets are fresh. Placing goes through
 * the shared Place helper: pick a button, point with MouseAt, click, then press the same button
 * again to end carrying. Money is read either from GameManager's Buttons arrays, where index 0 is
 * red, or from the labels, which show the side currently chosen.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 8 to 13: building the two armies in the battle scene.</summary>
public class BuildTests : HostTest
{
    /// <summary>
    /// Mission 0 means free build: both halves are empty and each budget starts at 1000, as the 900
    /// left after one 100-cost piece shows.
    /// </summary>
    public BuildTests()
    {
        Start(0);
    }

    /// <summary>
    /// GameManager's Buttons component holds the per-side money arrays read below.
    /// </summary>
    private static Buttons Game => Named("GameManager").GetComponent<Buttons>();

    [Fact]
    public void PlacedPiecesStandOnTheGroundSnappedAndPaidFor()
    {
        // Rifleman (button 0) is pointed at the off-grid spot x 1.13, z -10.07; the cannon (1) and
        // long block (100) follow on the red half.
        Place(0, 1.13f, -10.07f);
        Place(1, -6, -12);
        Place(100, 6, -12);
        var rifleman = Pieces("RifleManRed").Single().transform.position;
        // Snapping moves 1.13 to 1.2 and -10.07 to -10; each piece type has its own resting
        // height: 1.2, 0.925 and 0.8.
        Assert.Equal((1.2f, 1.2f, -10f), (rifleman.x, rifleman.y, rifleman.z));
        Assert.Equal(0.925f, Pieces("CannonRed").Single().transform.position.y, 3);
        Assert.Equal(0.8f, Pieces("LongBlockRed").Single().transform.position.y, 3);
        // 1000 unit money less 100 for the rifleman and 500 for the cannon leaves 400; the block's
        // 100 leaves 900.
        Assert.Equal(("400", "900"), (Text("UnitMoney"), Text("BlockMoney")));
        // A placed piece has its collider switched on; a carried or refused one keeps it off,
        // which later tests use to tell them apart.
        Assert.True(Pieces("RifleManRed").Single().GetComponent<Collider>().enabled);
    }

    [Fact]
    public void PlacingIsRefusedOnTheEnemyHalfAboveTenOrWithoutMoney()
    {
        // Red may not build on the positive-z half, so no rifleman here ends up with its collider
        // on.
        Place(0, 0, 10);
        Assert.DoesNotContain(Pieces("RifleManRed"), p => p.GetComponent<Collider>().enabled);
        // Three cannons at 500 each from 1000: the first two are paid for and the third is refused
        // for lack of money, leaving exactly 0.
        Place(1, -5, -10);
        Place(1, 0, -10);
        Place(1, 5, -10);
        Assert.Equal(2, Pieces("CannonRed").Length);
        Assert.Equal(0, Game.unitMoney[0]);

        // Z stands the long block upright before the click, so it is placed resting on its end.
        Do("send GameManager placeUnitButton 100", MouseAt(0, -20), "wait 0.05", "key Z", "wait 0.05", "click", "wait 0.05");
        // Pressing the button again ends carrying, as Place does, so only the placed block
        // remains.
        Do("send GameManager placeUnitButton 100", "wait 0.02");
        var standing = Pieces("LongBlockRed").Single();
        // Standing upright its center sits at 3.2, so its top is at 6.4, the height the next
        // pointer aims at.
        Assert.Equal(3.2f, standing.transform.position.y, 2);
        Do("send GameManager placeUnitButton 100", MouseAt(0, -20, 6.4f), "wait 0.05");
        // Thirty raise steps push well past the limit, so the height settles at the cap.
        for (int i = 0; i < 30; i++) Do("key LeftShift", "wait 0.02");
        // Top of the standing block 6.4, plus 0.8 for the flat block's own resting height, plus
        // the most LeftShift can add, 5, gives 12.2.
        Assert.Equal(6.4f + 0.8f + 5, Pieces("LongBlockRed").Last().transform.position.y, 2);
        // 12.2 is above ten, so this click is refused: the carried block keeps its collider off
        // and block money stays at 900.
        Do("click", "wait 0.05");
        Assert.Single(Pieces("LongBlockRed"), b => b.GetComponent<Collider>().enabled);
        Assert.Equal(900, Game.blockMoney[0]);
    }

    [Fact]
    public void KeysTurnRaiseAndToggleTheRuler()
    {
        // A half block (button 101) is carried at (2, -10); the HalfRuler shows and follows it in
        // position and rotation.
        Do("send GameManager placeUnitButton 101", MouseAt(2, -10), "wait 0.05");
        var block = Pieces("HalfBlockRed").Single();
        var ruler = Named("HalfRuler");
        Assert.True(ruler.activeSelf);
        Assert.Equal(block.transform.position, ruler.transform.position);
        var flat = block.transform.rotation;
        // Each Q press turns the carried block by 15 degrees.
        Do("key Q", "wait 0.02");
        Assert.Equal(15f, Quaternion.Angle(flat, block.transform.rotation), 1);
        Assert.Equal(block.transform.rotation, ruler.transform.rotation);
        // After E and Z the block stands on its end: its right axis is vertical and its center is
        // at 1.6.
        Do("key E", "wait 0.02", "key Z", "wait 0.05");
        Assert.Equal(1.6f, block.transform.position.y, 2);
        Assert.Equal(1f, Mathf.Abs(block.transform.right.y), 3);
        // Two raises and one lower leave one step up, 1.6 to 1.8, so each step is 0.2.
        Do("key LeftShift", "wait 0.02", "key LeftShift", "wait 0.02", "key LeftControl", "wait 0.02");
        Assert.Equal(1.8f, block.transform.position.y, 2);
        // Three lowers from 1.8 would reach 1.2, yet the block stops at 1.6, its resting height.
        for (int i = 0; i < 3; i++) Do("key LeftControl", "wait 0.02");
        Assert.Equal(1.6f, block.transform.position.y, 2);
        // G hides the ruler and a second G shows it again.
        Do("key G", "wait 0.02");
        Assert.False(ruler.activeSelf);
        Do("key G", "wait 0.02");
        Assert.True(ruler.activeSelf);
        // Pressing the carried piece's own button again drops it and hides the ruler with it.
        Do("send GameManager placeUnitButton 101", "wait 0.02");
        Assert.Empty(Pieces("HalfBlockRed"));
        Assert.False(ruler.activeSelf);
    }

    [Fact]
    public void RulerPiecesLightUpOverOwnBlocksOnEitherSide()
    {
        // A block of button 102 is placed at (0, -10) and a long block is carried 1.6 to the side
        // of it.
        Place(102, 0, -10);
        Do("send GameManager placeUnitButton 100", MouseAt(1.6f, -10), "wait 0.05");
        // The rulers array holds the LongRuler's segments; the same array is read again after the
        // side change.
        var pieces = Named("LongRuler").GetComponent<RulerControl>().rulers;
        // The segment over the placed block gets the RulerHighlight material and is widened to 1.1
        // in x, while its neighbour stays plain.
        Assert.Equal("RulerHighlight", pieces[2].GetComponent<Renderer>().material.name);
        Assert.Equal(1.1f, pieces[2].transform.localScale.x, 3);
        Assert.Equal("Ruler", pieces[3].GetComponent<Renderer>().material.name);

        // Escape drops the carried block before the side changes; blue then builds on positive z.
        Do("key Escape", "wait 0.02", "send GameManager changeSide", "wait 0.02");
        Place(102, 0, 10);
        // On the blue side the offset is -1.6 and segment 6 lights up over blue's own block.
        Do("send GameManager placeUnitButton 100", MouseAt(-1.6f, 10), "wait 0.05");
        Assert.Equal("RulerHighlight", pieces[6].GetComponent<Renderer>().material.name);
    }

    [Fact]
    public void OwnPiecesMoveForNothingAndSellForTheirCost()
    {
        Place(0, 0, -10);
        Place(101, 5, -10);
        Do("send GameManager changeSide", "wait 0.02");
        Place(0, 0, 10);
        Do("send GameManager changeSide", "wait 0.02");
        Assert.Equal(900, Game.unitMoney[0]);

        // Red clicking the blue rifleman does nothing: it stays where blue put it.
        Do(MouseAt(0, 10, 1.2f), "wait 0.02", "click", "wait 0.05");
        Assert.Equal(new Vector3(0, 1.2f, 10), Pieces("RifleManBlue").Single().transform.position);

        // Clicking an own piece picks it up and the next click sets it down at (-3, -14); unit
        // money stays 900, so moving is free.
        Do(MouseAt(0, -10, 1.2f), "wait 0.02", "click", "wait 0.02", MouseAt(-3, -14), "wait 0.05", "click", "wait 0.05");
        var rifleman = Pieces("RifleManRed").Single();
        Assert.Equal((-3f, -14f), (rifleman.transform.position.x, rifleman.transform.position.z));
        Assert.Equal(900, Game.unitMoney[0]);

        // Select and Delete sells the rifleman back for its 100; the half block's 50 likewise
        // brings block money back to 1000.
        Do(MouseAt(-3, -14, 1.2f), "wait 0.02", "click", "wait 0.02", "key Delete", "wait 0.05");
        Assert.Empty(Pieces("RifleManRed"));
        Assert.Equal("1000", Text("UnitMoney"));
        Do(MouseAt(5, -10, 1.6f), "wait 0.02", "click", "wait 0.02", "key Delete", "wait 0.05");
        Assert.Equal("1000", Text("BlockMoney"));

        // Escape drops a carried musketoon (button 3) without placing it.
        Do("send GameManager placeUnitButton 3", MouseAt(0, -10), "wait 0.05", "key Escape", "wait 0.05");
        Assert.Empty(Pieces("MusketoonRed"));
    }

    [Fact]
    public void SideAndStanceGoToTheNextPlacedUnit()
    {
        Place(0, 0, -10);
        Do("send GameManager changeSide", "wait 0.02");
        // The side and stance buttons change their sprites at once and apply to the next piece
        // placed.
        Assert.Equal("BlueSide", Sprite("SideSwitch"));
        Do("send GameManager stanceToggle");
        Assert.Equal("DefenseOn", Sprite("DefenseToggle"));
        // The blue sniper costs 50, so blue's label reads 950; it takes defence stance and faces
        // 180 degrees.
        Place(2, 0, 12);
        Assert.Equal("950", Text("UnitMoney"));
        var sniper = Pieces("SniperBlue").Single();
        Assert.True(sniper.GetComponent<Sniper>().defenceStance);
        Assert.Equal(180f, sniper.transform.eulerAngles.y, 2);
        // Stance off and back to red: the label shows red's 900 again, and the red medic is placed
        // without defence stance.
        Do("send GameManager setStance false", "send GameManager changeSide", "wait 0.02");
        Assert.Equal("900", Text("UnitMoney"));
        Place(4, 0, -12);
        Assert.False(Pieces("MedicRed").Single().GetComponent<Medic>().defenceStance);

        // A carried piece that the side or stance button drops is refunded, and the next one is paid for.
        Do(MouseAt(0, -12, 1.2f), "wait 0.02", "click", "wait 0.02", "send GameManager changeSide", "wait 0.02", "send GameManager changeSide", "wait 0.02");
        Assert.Empty(Pieces("MedicRed"));
        Assert.Equal("900", Text("UnitMoney"));
        // The stance button also drops the picked-up rifleman, refunding its 100; placing it again
        // charges 100 once.
        Do(MouseAt(0, -10, 1.2f), "wait 0.02", "click", "wait 0.02", "send GameManager stanceToggle", "wait 0.02");
        Assert.Equal(("1000", 0), (Text("UnitMoney"), Pieces("RifleManRed").Length));
        Place(0, 0, -10);
        Assert.Equal("900", Text("UnitMoney"));
    }

    [Fact]
    public void ACarriedBlockTouchingAnotherTurnsRedAndIsRefusedUntilClear()
    {
        // A half block sits at (0, -10); another carried at (2, -10) overlaps it.
        Place(101, 0, -10);
        Do("send GameManager placeUnitButton 101", MouseAt(2, -10), "wait 0.1");
        // The carried one is the half block whose collider is still off.
        var carried = Pieces("HalfBlockRed").Single(b => !b.GetComponent<Collider>().enabled);
        Assert.Equal("Touching", carried.GetComponent<Renderer>().material.name);
        // The touching block's click is refused: block money stays at 950, only the first block's
        // 50 paid.
        Do("click", "wait 0.05");
        Assert.Equal(950, Game.blockMoney[0]);
        // Moved clear to (6, -10) it regains the BlockRed material, and the click places it for
        // another 50.
        Do(MouseAt(6, -10), "wait 0.1");
        Assert.Equal("BlockRed", carried.GetComponent<Renderer>().material.name);
        Do("click", "wait 0.05");
        Assert.Equal(900, Game.blockMoney[0]);
    }

    [Fact]
    public void PlayBattleSavesActivatesListsAndSlidesTheButtonsAway()
    {
        Place(0, 0, -10);
        Place(101, 4, -10);
        Do("send GameManager changeSide", "wait 0.02");
        Place(0, 0, 30);
        // A fourth rifleman is still being carried on the blue side when PlayBattle runs.
        Do("send GameManager placeUnitButton 0", MouseAt(0, 20), "wait 0.05", "send GameManager PlayBattle", "wait 0.05");
        // PlayBattle writes the field to Missions/temp.txt under the data path; three lines carry
        // a '#', the count of placed pieces, without the carried one.
        var saved = File.ReadAllLines(Path.Combine(Application.dataPath, "Missions", "temp.txt"));
        Assert.Equal(3, saved.Count(l => l.Contains('#')));
        // It also sets loadTemp, discards the carried rifleman, leaves the half block with a
        // single collider and disables SaveAndLoad.
        Assert.True(GameModeLoader.loadTemp);
        Assert.Single(Pieces("RifleManBlue"));
        Assert.Single(Pieces("HalfBlockRed").Single().GetComponents<Collider>());
        Assert.False(Named("GameManager").GetComponent<SaveAndLoad>().enabled);
        // A second later the three button groups are hidden and the blue rifleman has left z 30.
        Do("wait 1");
        Assert.False(Shown("TopGroup") || Shown("LeftGroup") || Shown("RightGroup"));
        Assert.NotEqual(30f, Pieces("RifleManBlue").Single().transform.position.z);
    }
}
