/*
 * Drives the game through Program one text line at a time, then checks the status line it returns
 * and the live scene objects: the helicopter's flight, the diver's jump, parachute and landing,
 * the pop-ups, ads and purchases, and the game-over buttons. The constructor resets the static
 * fakes of billing, ads and analytics and opens a new start, so each test begins from the same
 * scene. Run feeds lines and keeps only the last status, and Until steps frames until a condition
 * holds. The diver, heli and ui shortcuts are read afresh on each use, so they follow the objects
 * of a reloaded scene.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Generic;
using SkyDiver;
using UnityEngine;
using Xunit;
using Diver = SkyDiver.SkyDiver;
using Object = UnityEngine.Object;

// Each job through the scene and the lines of the start; one class, so one test at a time.
public class Tests
{
    public Tests()
    {
        Billing.Store.paid = false;
        Ads.Advertisement.nextResult = Ads.ShowResult.Finished;
        Ads.Advertisement.shown.Clear();
        Analytics.Events.sent.Clear();
        Program.Open(null);
    }

    static Diver diver => Diver.Instance;
    static SkyDiverHelicopter heli => diver.heliController;
    static SkyDiverUI ui => diver.uiController;

    // Runs the lines; returns the start's last status line.
    static string Run(params string[] lines) => lines.Aggregate("", (_, line) => Program.Do(line));

    /// <summary>
    /// The condition is checked before each frame, so a condition that already holds runs no frame.
    /// After 3600 frames without it the test fails rather than hanging. The status returned is that
    /// of the first frame at which the condition held.
    /// </summary>
    static string Until(Func<bool> condition)
    {
        for (int frame = 0; !condition(); frame++)
        {
            Assert.True(frame < 3600);
            Engine.RunFrame(Program.Frame);
        }

        return Program.Status();
    }

    static void ToHang() => Until(() => diver.currentState == Diver.States.Hang);

    /// <summary>
    /// Passes within 2 units. It is also used on Euler angles in degrees and on unit directions,
    /// where 2 is a loose bound.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.InRange(Vector3.Distance(expected, actual), 0, 2);

    static DialogBox[] PopUps() => Object.FindObjectsOfType<DialogBox>();

    /// <summary>
    /// Reads a private instance field of the current AdsManager by name through reflection. The
    /// tests expect null after a purchase or video has been handled.
    /// </summary>
    static object Handlers(string name) => typeof(AdsManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AdsManager.Instance);

    [Fact]
    public void TheHelicopterWaitsClimbsAndFliesToTheTargetWhereTheDiverHangs()
    {
        Assert.Contains("heli Idle at (0.0, 0.0, 0.0)", Run("wait 2.4"));
        // After 2.4 s the helicopter still stands at the origin; half a second later it flies with
        // a height whose first digit is 1 to 9, so it has risen.
        Assert.Matches(@"heli Fly at \(0\.0, [1-9][.0-9]*, 0\.0\)", Run("wait 0.5"));
        Until(() => heli.currentState == SkyDiverHelicopter.States.Target);
        Near(new Vector3(0, 10, 0), heli.transform.position);
        Run("wait 2");
        // Two seconds into the Target state the yaw must lie between 5 and 40 degrees, so the
        // helicopter is partway through turning.
        Assert.InRange(heli.transform.rotation.eulerAngles.y, 5, 40);
        // The camera looks at the helicopter: the unit direction from camera to helicopter should
        // match the camera's forward, its rotation applied to (0, 0, 1).
        Near((heli.transform.position - diver.mainCamera.position).normalized, diver.mainCamera.rotation * new Vector3(0, 0, 1));
        Assert.Matches(@"diver Hang .* heli Jump at \(30\.0, 20\.0, 40\.0\) .* shown: JumpButton,PopUp \| fade 1\.00", Until(() => heli.currentState == SkyDiverHelicopter.States.Jump));
        // Vector3 equality in the stub allows a distance under 1e-5, so the helicopter's final
        // rotation must match the target's almost exactly.
        Assert.Equal(heli.targetPostion.rotation.eulerAngles, heli.transform.rotation.eulerAngles);
        Assert.Equal(heli.ladder.position, diver.transform.position);
    }

    [Fact]
    public void EachRotorTurnsAtItsOwnRateWhileFlyingAndStopsOnArrival()
    {
        Run("wait 1");
        var before = heli.wings.Select(wing => wing.wingTransform.localRotation).ToArray();
        Run("wait 0.2");
        for (int i = 0; i < before.Length; i++)
        {
            // Expected rotation is the start rotation times Euler(rate × 0.2 s) for the same wing.
            // For example, a rate of (0, 500, 0) adds 100 degrees of yaw.
            Near((before[i] * Quaternion.Euler(heli.wings[i].rotation * 0.2f)).eulerAngles, heli.wings[i].wingTransform.localEulerAngles);
        }

        Until(() => heli.currentState == SkyDiverHelicopter.States.Jump);
        Run("wait 0.1");
        before = heli.wings.Select(wing => wing.wingTransform.localRotation).ToArray();
        Run("wait 1");
        // One second after reaching Jump, and 0.1 s into it, no rotor has moved.
        Assert.Equal(before.Select(rotation => rotation.eulerAngles), heli.wings.Select(wing => wing.wingTransform.localEulerAngles));
    }

    [Fact]
    public void TheJumpFallsAndTheParachuteLandsTheMissionInGameplay()
    {
        Assert.Contains("diver OnHeli", Run("jump"));
        ToHang();
        Assert.Contains("diver Hang", Run("parachute"));
        Assert.Matches("diver FreeFall .* shown: JumpButton,ParachuteButton,PopUp \\|", Run("jump"));
        Assert.Matches("diver ParachuteControl .* shown: JumpButton,ParachuteButton,UpDownSlider,PopUp,Joystick \\|", Run("parachute"));
        Assert.Matches("scene=Gameplay .* AlreadyPlayed=true", Until(() => diver.currentState == Diver.States.Land));
        Assert.False(ui.uiElements.jumpButton.activeSelf || ui.uiElements.parachuteButton.activeSelf || ui.uiElements.updownSlider.activeSelf);
        Assert.Equal(1, ScreenFader.Instance.fadeImage.color.a);
    }

    [Fact]
    public void WithoutTheParachuteTheGroundEndsTheGame()
    {
        ToHang();
        Run("jump");
        Assert.Matches("scene=SkyDive \\| diver Land .* shown: PopUp,GameOver \\|", Until(() => diver.currentState == Diver.States.Land));
    }

    [Fact]
    public void TheSliderSetsHowFastTheParachuteSinks()
    {
        Run("wait 0.1");
        // Once a frame has run, the gravity slider takes its range and value from the diver's
        // vertical speed settings.
        Assert.Equal((diver.verticalSpeedMin, diver.verticalSpeedMax, diver.verticalSpeed), (ui.gravitySlider.minValue, ui.gravitySlider.maxValue, ui.gravitySlider.value));
        ToHang();
        Run("jump", "parachute", "slider 2");
        float height = diver.transform.position.y;
        Run("wait 1");
        // Slider value 2 makes the open parachute sink 2 units in one second, to within 0.1.
        Assert.Equal(height - 2, diver.transform.position.y, 0.1);

        // Console output is captured so the text printed by the handle line can be checked.
        var output = new StringWriter();
        Console.SetOut(output);
        Run("handle");
        Assert.Contains("i am here", output.ToString());
    }

    [Fact]
    public void TheChosenInputControlShowsAloneAndWithTheParachute()
    {
        Assert.Contains("shown: PopUp |", Run("wait 0.1"));
        Assert.Contains("shown: PopUp,Tilt |", Run("input 1"));
        ToHang();
        Assert.Contains("PopUp,Tilt |", Run("jump", "parachute"));
    }

    [Fact]
    public void ASecondStartRemembersThePlayerAndShowsTheSkipButton()
    {
        string file = Path.GetTempFileName();
        Program.Open(file);
        Assert.Matches("shown: PopUp \\|.* AlreadyPlayed=false", Run("wait 0.1"));
        PlayerPrefs.SetString("AlreadyPlayed", "true");

        Program.Open(file);
        Assert.Contains("shown: PopUp,SkipButton |", Run("wait 0.1"));
        Assert.Contains("scene=Gameplay", Run("skip"));
        Assert.True(ScreenFader.Instance.fadeImage.color.a > 0.9f);
        File.Delete(file);
    }

    [Fact]
    public void EachPopUpVariantShowsItsTextsAndButtons()
    {
        Run("popup A|H|Y|N|I|image", "popup B|H|Y||I", "popup C|H|Y|||");
        // Fields are name|heading|positive|negative|instruction|image, and an empty field leaves
        // that part out of the status. Only the part before " | timeScale" is compared.
        Assert.EndsWith("| pop-up A: \"H\" \"I\" [image] [Y] [N] | pop-up B: \"H\" \"I\" [Y] | pop-up C: \"H\" [Y]", Program.Status().Split(" | timeScale")[0]);
        // The heading moves to x = 100 only in pop-up A, the one with an image; B and C keep it at
        // 0.
        Assert.Equal(new[] { 100f, 0, 0 }, PopUps().Select(box => box.headingText.rectTransform.anchoredPosition.x));
        // With a negative button, as in A, the positive one sits at x = -80. When it is alone, as
        // in B and C, it is centred at 0.
        Assert.Equal(new[] { -80f, 0, 0 }, PopUps().Select(box => box.positiveButton.GetComponent<RectTransform>().anchoredPosition.x));
    }

    [Fact]
    public void RateUsOpensTheStorePageAndResumesTheGame()
    {
        Run("popup RateUsPopUp|H|Y|N|I");
        // Time is paused by hand so the test can check that yes sets it back to 1.
        Time.timeScale = 0;
        Run("yes");
        Assert.Equal("https://play.google.com/store/apps/details?id=" + Application.identifier, Application.openedURLs.Single());
        Assert.Equal("true", PlayerPrefs.GetString("RateUsClicked"));
        Assert.Equal(1, Time.timeScale);
        Assert.Empty(PopUps());
    }

    [Fact]
    public void RemoveAdsIsStoredOnlyOncePaid()
    {
        Run("popup RemoveAdsPopUp|H|Y|N|I", "yes");
        Assert.False(PlayerPrefs.HasKey("RemoveAds"));

        // Only a paid purchase stores RemoveAds.
        Billing.Store.paid = true;
        Run("popup RemoveAdsPopUp|H|Y|N|I", "yes");
        Assert.Equal("true", PlayerPrefs.GetString("RemoveAds"));
        Assert.Null(Handlers("OnItemPurchased"));
    }

    [Fact]
    public void AFinishedVideoGivesTheKitsAndASkippedOneNothing()
    {
        Run("popup MediPack|H|Y|N|I", "yes");
        Assert.Equal("You have earned two Health kit ", PopUps().Single().instructionText.text);
        // The first yes closes the earned-kits message. The Armor video then gives two armour
        // kits, and the last yes closes its message.
        Run("yes", "popup Armor|H|Y|N|I", "yes", "yes");
        // A skipped video shows no message and adds no kit, leaving the totals at two of each.
        Ads.Advertisement.nextResult = Ads.ShowResult.Skipped;
        Run("popup MediPack|H|Y|N|I", "yes");
        Assert.Empty(PopUps());
        Assert.Equal((2, 2), (GameController.instance.healthKits, GameController.instance.armourKits));
        Assert.Null(Handlers("OnRewardedVideoCallBack"));
    }

    [Fact]
    public void PopUpsCloseOnTheirButtonsOrByThemselves()
    {
        foreach (string tap in new[] { "popup Armor|H|Y|N|I", "no", "popup Congrats|H|Y||I", "yes" })
        {
            // Each tap starts from a paused game, so the final check shows that no and yes both
            // resume time.
            Time.timeScale = 0;
            Run(tap);
        }

        Assert.Equal(1, Time.timeScale);
        Assert.Empty(PopUps());
        // With autoDestroy set, a pop-up is still there at 1.9 s and gone by 2.1 s.
        AdsManager.Instance.dialogBox.autoDestroy = true;
        Run("popup Congrats|H|Y||I", "wait 1.9");
        Assert.Single(PopUps());
        Run("wait 0.2");
        Assert.Empty(PopUps());
    }

    [Fact]
    public void TheGameOverButtonsLoadTheMenuOrTheMissionAgain()
    {
        GameObject loading = AdsManager.Instance.loadingScreen;
        Run("menu");
        Assert.True(loading.activeSelf);
        // The menu button shows the loading screen, loads level 0 and sends exactly one event.
        Assert.Equal((0, "SkyDrive_Mission_failed"), (Application.loadedLevel, Analytics.Events.sent.Single()));

        Program.Open(null);
        Diver first = diver;
        Run("replay");
        Assert.Equal(("interstitial", "SkyDrive_Mission_Replay"), (Ads.Advertisement.shown.Single(), Analytics.Events.sent.Last()));
        // Unity's bool conversion on diver checks that a live diver exists, and that it is a new
        // instance from a reloaded scene.
        Assert.True(diver && diver != first);

        // Without an AdsManager, replay still reloads the scene but shows no second ad.
        Object.Destroy(AdsManager.Instance.gameObject);
        Run("wait 0.1");
        first = diver;
        Run("replay");
        Assert.True(diver && diver != first);
        Assert.Single(Ads.Advertisement.shown);
    }

    [Fact]
    public void BothDoorsSwingOpenAndShutInStepAtTheirOwnSpeed()
    {
        ToHang();
        // Each tuple holds lines joined by '|', then the expected right and left door yaw. The
        // doors move 45 degrees a second in opposite directions, 315 being -45: open after 2 s,
        // then shut again 2 s after the jump.
        foreach (var (lines, right, left) in new[] { ("wait 1", 45, 315), ("wait 1.1", 90, 270), ("jump|wait 1", 45, 315), ("wait 1.1", 0, 0) })
        {
            Run(lines.Split('|'));
            Near(new Vector3(0, right, 0), heli.doors[0].doorTransform.localEulerAngles);
            Near(new Vector3(0, left, 0), heli.doors[1].doorTransform.localEulerAngles);
        }
    }

    [Fact]
    public void TheDoorLoopEndsAtANegativeAngleOrTheAnimatorFollows()
    {
        // With the right door removed, the one left is the left door, which stops at 270.
        heli.doors.RemoveAt(0);
        ToHang();
        Run("wait 2.1");
        Transform door = heli.doors[0].doorTransform;
        Near(new Vector3(0, 270, 0), door.localEulerAngles);
        // The door is set back to zero by hand, and it stays there, so the opening loop has
        // already ended.
        door.localEulerAngles = Vector3.zero;
        Run("wait 0.1");
        Near(Vector3.zero, door.localEulerAngles);

        Program.Open(null);
        // With the animator option the IsOpen flag follows hang and jump, and the door transforms
        // stay at zero.
        heli.isDoorAnimator = true;
        ToHang();
        Assert.True(heli.doorAnimator.GetBool("IsOpen"));
        Run("jump");
        Assert.False(heli.doorAnimator.GetBool("IsOpen"));
        Assert.All(heli.doors, door => Assert.Equal(Vector3.zero, door.doorTransform.localEulerAngles));
    }

    [Fact]
    public void TheStartPrintsAStatusAfterEveryLineAndGoesOnPastOthers()
    {
        // An unknown line still returns a status, starting at time 0.00 in the SkyDive scene.
        Assert.StartsWith("t=0.00 scene=SkyDive | diver Idle", Program.Do("dance"));
        Assert.Contains("| timeScale 1 | AlreadyPlayed=false", Program.Do("wait 1"));
        Run("menu");
        // Back in the main menu, jump changes nothing. The status has no diver part, and prefs
        // that were never set print empty after '='.
        Assert.Equal("t=1.02 scene=MainMenu | timeScale 1 | AlreadyPlayed=false RateUsClicked= RemoveAds=", Program.Do("jump"));
    }
}
