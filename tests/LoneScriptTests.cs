/*
 * Attaches scripts to plain objects that carry only the parts each one reads, such as a child
 * Animator, an Animation or a bare transform, then steps the engine and checks the effect. The
 * tests cover steady forward motion, holding an animator idle, replaying a click animation on a
 * key, stepwise bore tilting and showing a selection circle.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 32 to 36: scripts that no scene holds, on plain objects carrying what they need.</summary>
public class LoneScriptTests : EngineTest
{
    [Fact]
    public void RiflemanCrawlMovesItsObjectForwardEveryFrame()
    {
        var crawler = new GameObject("Crawler");
        // Turned 90 degrees about y, its forward is +x, so all motion should show in x and none in
        // z.
        crawler.transform.rotation = Quaternion.Euler(0, 90, 0);
        crawler.AddComponent<RiflemanCrawl>();
        Run(1);
        // 60 frames of 1/60 s at 0.002 per frame give 0.12: a fixed step per frame, not per
        // second.
        Assert.Equal(60 * 0.002f, crawler.transform.position.x, 3);
        Assert.Equal(0f, crawler.transform.position.z, 3);
    }

    [Fact]
    public void RifleManStaticHoldsItsAnimatorAtIdle()
    {
        var soldier = new GameObject("Soldier");
        var body = new GameObject("Body");
        body.transform.parent = soldier.transform;
        var animator = body.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController();
        // The states are named so the check can ask for Idle by name; the parameter starts at 1.
        animator.runtimeAnimatorController.states[0] = "Idle";
        animator.runtimeAnimatorController.states[1] = "Walk";
        animator.SetInteger("AnimParameter", 1);
        soldier.AddComponent<RifleManStatic>();
        Run(0.1f);
        Assert.Equal(0, animator.GetInteger("AnimParameter"));
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
    }

    [Fact]
    public void ClickTestRestartsTheClickAnimationOnB()
    {
        var button = new GameObject("Button");
        var animation = button.AddComponent<Animation>();
        button.AddComponent<ClickTest>();
        Run(0.1f);
        // Nothing plays before B is pressed; each press starts Click again, as the play count of 2
        // shows.
        Assert.Null(animation.playing);
        Input.Press(KeyCode.B);
        Run(1 / 60f);
        Assert.Equal("Click", animation.playing);
        Input.Press(KeyCode.B);
        Run(1 / 60f);
        Assert.Equal(2, animation.plays);
    }

    [Fact]
    public void CannonBoreTurnsStepByStepTowardItsTarget()
    {
        var bore = new GameObject("Bore");
        bore.AddComponent<CannonBore>();
        Engine.Step(0.1f);
        bore.SendMessage("tiltBore", 40f);
        // Each tiltBore call turns the bore 1.5 degrees about z toward the given angle.
        Assert.Equal(1.5f, Quaternion.Angle(Quaternion.identity, bore.transform.rotation), 2);
        Assert.Equal(1.5f, bore.transform.eulerAngles.z, 2);
        for (int i = 0; i < 30; i++) bore.SendMessage("tiltBore", 40f);
        // 31 calls toward 40 would give 46.5 degrees, but it stops at 15; toward 300, that is -60,
        // it stops at 345, that is -15.
        Assert.Equal(15f, bore.transform.eulerAngles.z, 2);
        for (int i = 0; i < 30; i++) bore.SendMessage("tiltBore", 300f);
        Assert.Equal(345f, bore.transform.eulerAngles.z, 2);
    }

    [Fact]
    public void SelectionManagerShowsAndHidesTheCircle()
    {
        var unit = new GameObject("Unit");
        var circle = new GameObject("Circle");
        var manager = unit.AddComponent<SelectionManager>();
        manager.selectionCircle = circle;
        Run(1 / 60f);
        // The circle is hidden after the first frame; DisplaySelectionCircle sets both the
        // circle's active flag and unitSelected.
        Assert.False(circle.activeSelf);
        manager.DisplaySelectionCircle(true);
        Assert.True(circle.activeSelf);
        Assert.True(manager.unitSelected);
        manager.DisplaySelectionCircle(false);
        Assert.False(circle.activeSelf);
        Assert.False(manager.unitSelected);
    }
}
