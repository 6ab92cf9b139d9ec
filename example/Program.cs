// The start: does the engine's part through the stand-in in stubs/. It builds the sky-dive scene,
// takes a line at a time from standard input, runs frames and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Generic;
using SkyDiver;
using UnityEngine;
using UnityEngine.UI;
using Diver = SkyDiver.SkyDiver;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Length of every simulated frame: 1/60 of a second, so one second of game time is 60 calls to
    /// Engine.RunFrame.
    /// </summary>
    public const float Frame = 1f / 60;
    /// <summary>
    /// One shared sprite that a "popup" command hands to ShowPopUp when its sixth field is "image";
    /// otherwise the pop-up gets no image.
    /// </summary>
    static readonly Sprite placeholder = new Sprite();

    /// <summary>
    /// The prefs file sits beside the executable, so the keys printed by Status carry over from one
    /// run to the next; input ends when ReadLine returns null, and each line gives one status line.
    /// </summary>
    static void Main()
    {
        Open(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"));
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine(Do(line));
        }
    }

    // A fresh start: the PlayerPrefs file (null keeps them in memory), then the SkyDive scene.
    public static void Open(string prefsFile)
    {
        // Invariant culture makes float.Parse in Do and the F1/F2 formats in Status use a dot on
        // any machine, so "wait 1.5" reads as one and a half seconds.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        Engine.scenes = new[] { "MainMenu", "SkyDive", "Gameplay" };
        // Only SkyDive is built here; loading MainMenu or Gameplay (as "menu" or a landing under
        // the parachute may do) leaves an empty scene and prints a note.
        Engine.sceneLoaded = scene =>
        {
            if (scene == "SkyDive") Build();
            else Console.WriteLine(scene + "'s scripts are not in this code");
        };
        Application.identifier = "com.example.skydive";
        // Prefs are opened before the scene loads, so they are in place before any script's Awake
        // runs.
        PlayerPrefs.Open(prefsFile);
        // Build index 1 is "SkyDive" in the array above, so this load calls Build through
        // sceneLoaded.
        Engine.Load(1);
    }

    // The SkyDive scene as the engine loads it; the diver first, as the others register with him.
    public static void Build()
    {
        var diver = new GameObject("Diver").AddComponent<Diver>();
        // The camera sits behind and above the origin; SkyDiver.Update turns it to look at the
        // diver while he falls.
        diver.mainCamera = Place("Main Camera", null, new Vector3(0, 5, -30));

        var heli = new GameObject("Helicopter").AddComponent<SkyDiverHelicopter>();
        heli.targetPostion = Place("Target", null, new Vector3(30, 20, 40));
        heli.targetPostion.rotation = Quaternion.Euler(0, 90, 0);
        // SkyDiver.HoldAt parents the diver to the holding point on Start and to the ladder in
        // ReadyForJump, so both must be children of the helicopter.
        heli.playerHoldingPoint = Place("PlayerHoldingPoint", heli.transform, new Vector3(0, 1, 0));
        heli.ladder = Place("Ladder", heli.transform, new Vector3(1.5f, -1, 0));
        // Status reads wings[0] and doors[0], so the main rotor and the right door must stay first
        // in these lists.
        heli.wings = new List<SkyDiverHelicopter.Wings>
        {
            new SkyDiverHelicopter.Wings { wingTransform = Place("MainRotor", heli.transform, new Vector3(0, 2, 0)), rotation = new Vector3(0, 300, 0) },
            new SkyDiverHelicopter.Wings { wingTransform = Place("TailRotor", heli.transform, new Vector3(0, 1, -6)), rotation = new Vector3(600, 0, 0) }
        };
        heli.doors = new List<SkyDiverHelicopter.Door>
        {
            new SkyDiverHelicopter.Door { doorTransform = Place("RightDoor", heli.transform, new Vector3(1, 0, 0)), openAngle = new Vector3(0, 90, 0) },
            new SkyDiverHelicopter.Door { doorTransform = Place("LeftDoor", heli.transform, new Vector3(-1, 0, 0)), openAngle = new Vector3(0, -90, 0) }
        };
        heli.doorOpenCloseSpeed = 10;
        heli.doorAnimator = heli.gameObject.AddComponent<Animator>();

        var ui = new GameObject("Canvas").AddComponent<SkyDiverUI>();
        // The jump and parachute buttons and the slider start hidden; Status lists each of them
        // only while it is active.
        ui.uiElements = new SkyDiverUI.UIElements
        {
            updownSlider = Hidden("UpDownSlider", ui.transform),
            jumpButton = Hidden("JumpButton", ui.transform),
            parachuteButton = Hidden("ParachuteButton", ui.transform)
        };
        // The Slider keeps the default range 0 to 1, so a "slider" value outside it is clamped,
        // e.g. 3 becomes 1.
        ui.gravitySlider = ui.uiElements.updownSlider.AddComponent<Slider>();
        ui.PopUp = Hidden("PopUp", ui.transform);
        ui.gameover = Hidden("GameOver", ui.transform);
        ui.skipBtn = Place("SkipButton", ui.transform).gameObject;
        ui.inputControls = new[] { "Joystick", "Tilt", "Touch" }.Select(name => Place(name, ui.transform).gameObject).ToList();

        var fader = new GameObject("ScreenFader").AddComponent<ScreenFader>();
        // The fade image starts fully clear; Status prints its alpha, which ScreenFader.Fade sets
        // to 1 and lowers back to 0.
        fader.fadeImage = Place("FadeImage", fader.transform).gameObject.AddComponent<Image>();
        fader.fadeImage.color = Color.clear;

        var ads = new GameObject("AdsManager").AddComponent<AdsManager>();
        ads.loadingScreen = Hidden("LoadingScreen", ads.transform);
        // As a prefab, the dialog box and its children stay out of the running scene: the frame
        // loop and FindObjectsOfType skip them, and only the copies that ShowPopUp instantiates
        // appear in Status.
        ads.dialogBox = Engine.Prefab(new GameObject("DialogBox", typeof(RectTransform))).AddComponent<DialogBox>();
        ads.dialogBox.headingText = Ui<Text>("Heading", ads.dialogBox, new Vector2(100, 120));
        ads.dialogBox.instructionText = Ui<Text>("Instruction", ads.dialogBox, new Vector2(100, 40));
        ads.dialogBox.displayImage = Ui<Image>("Image", ads.dialogBox, new Vector2(-150, 60));
        ads.dialogBox.positiveButton = Ui<Button>("PositiveButton", ads.dialogBox, new Vector2(-80, -100));
        ads.dialogBox.negativeButton = Ui<Button>("NegativeButton", ads.dialogBox, new Vector2(80, -100));
        // Each button gets a child Text named "Label"; Status finds it with
        // GetComponentInChildren<Text> to print the button's caption.
        Ui<Text>("Label", ads.dialogBox.positiveButton, default);
        Ui<Text>("Label", ads.dialogBox.negativeButton, default);

        new GameObject("GameController").AddComponent<GameController>();
    }

    /// <summary>
    /// SetParent keeps the world position, so the local position is set only after parenting; with
    /// a null parent it is the world position.
    /// </summary>
    static Transform Place(string name, Transform parent, Vector3 localPosition = default)
    {
        var placed = new GameObject(name).transform;
        placed.SetParent(parent);
        placed.localPosition = localPosition;
        return placed;
    }

    /// <summary>
    /// Components added later to an object hidden here get no Awake until it is shown, because
    /// Engine.Wake skips inactive objects.
    /// </summary>
    static GameObject Hidden(string name, Transform parent)
    {
        GameObject hidden = Place(name, parent).gameObject;
        hidden.SetActive(false);
        return hidden;
    }

    static T Ui<T>(string name, Component parent, Vector2 anchoredPosition) where T : Component, new()
    {
        var element = new GameObject(name, typeof(RectTransform));
        element.transform.SetParent(parent.transform);
        ((RectTransform)element.transform).anchoredPosition = anchoredPosition;
        return element.AddComponent<T>();
    }

    // One line of input: a wait, or a tap and one frame.
    public static string Do(string line)
    {
        // The added space makes Split always give two parts: "wait 2" gives "wait" and "2", and
        // "jump" gives "jump" and an empty argument.
        string[] words = (line.Trim() + " ").Split(' ', 2);
        string argument = words[1].Trim();
        // There is no UI when no diver is alive, e.g. after a landing has loaded Gameplay.
        SkyDiverUI ui = Diver.Instance ? Diver.Instance.uiController : null;
        int frames = 1;
        try
        {
            // With no UI, only "wait" is matched; any other command falls to default, which prints
            // a note and runs no frame.
            switch (ui || words[0] == "wait" ? words[0] : "")
            {
                // Seconds become whole frames: "wait 0.5" gives 0.5 × 60 = 30 frames; a zero or
                // negative wait runs none.
                case "wait": frames = (int)Math.Round(float.Parse(argument) / Frame); break;
                case "jump": ui.OnJumpButtonClick(); break;
                case "parachute": ui.OnParachuteButtonClick(); break;
                case "handle": ui.OnSliderHandleClick(); break;
                case "skip": ui.Skiped(); break;
                case "menu": ui.LoadMainMainMenu(); break;
                case "replay": ui.Replay(); break;
                case "slider":
                    ui.gravitySlider.value = float.Parse(argument);
                    ui.OnSliderValueChange();
                    break;
                case "input": ui.ChangeInputControls(int.Parse(argument)); break;
                case "popup":
                    // Five extra bars guarantee six fields: "popup Rate|Like it?|Yes" gives Rate,
                    // Like it?, Yes and three empty fields, so ShowPopUp makes the one-button,
                    // heading-only pop-up.
                    string[] fields = (argument + "|||||").Split('|');
                    AdsManager.Instance.ShowPopUp(fields[0], fields[1], fields[2], fields[3], fields[4], fields[5] == "image" ? placeholder : null);
                    break;
                case "yes": Object.FindObjectsOfType<DialogBox>().Last().positiveButton.onClick.Invoke(); break;
                case "no": Object.FindObjectsOfType<DialogBox>().Last().negativeButton.onClick.Invoke(); break;
                default:
                    Console.WriteLine("nothing here takes: " + line);
                    frames = 0;
                    break;
            }
        }
        catch (Exception error)
        {
            // The engine logs a script's exception and goes on.
            Console.WriteLine("error: " + error.Message);
        }

        // After a caught error, frames keeps the value set before it: "wait x" fails to parse and
        // still runs one frame.
        for (int i = 0; i < frames; i++)
        {
            Engine.RunFrame(Frame);
        }

        return Status();
    }

    public static string Status()
    {
        // loadedLevel is the build index that Engine.Load last set, so it indexes the same scene
        // array.
        string status = $"t={Time.time:F2} scene={Engine.scenes[Application.loadedLevel]}";
        Diver diver = Diver.Instance;
        // The implicit bool is false for a destroyed diver, so after a scene change only the time
        // and scene are printed.
        if (diver)
        {
            SkyDiverHelicopter heli = diver.heliController;
            SkyDiverUI ui = diver.uiController;
            // Every listed object is checked, and only the names of the active ones are joined
            // into the "shown" list.
            var shown = new[] { ui.uiElements.jumpButton, ui.uiElements.parachuteButton, ui.uiElements.updownSlider, ui.PopUp, ui.gameover, ui.skipBtn, AdsManager.Instance.loadingScreen }
                .Concat(ui.inputControls).Where(element => element.activeSelf).Select(element => element.name);
            status += $" | diver {diver.currentState} height {diver.transform.position.y:F1} | heli {heli.currentState} at {heli.transform.position}"
                + $" rotor {heli.wings[0].wingTransform.localEulerAngles.y:F0} door {heli.doors[0].doorTransform.localEulerAngles.y:F0} | shown: {string.Join(",", shown)}"
                + $" | fade {ScreenFader.Instance.fadeImage.color.a:F2} | kits: health {GameController.instance.healthKits} armour {GameController.instance.armourKits}";
        }

        // Only live, active pop-up copies are found; the prefab itself is never listed.
        foreach (DialogBox box in Object.FindObjectsOfType<DialogBox>())
        {
            status += $" | pop-up {box.gameObject.name}: \"{box.headingText.text}\"" + (box.instructionText.gameObject.activeSelf ? $" \"{box.instructionText.text}\"" : "")
                + (box.displayImage.gameObject.activeSelf ? " [image]" : "")
                + string.Concat(new[] { box.positiveButton, box.negativeButton }.Where(button => button.gameObject.activeSelf).Select(button => $" [{button.GetComponentInChildren<Text>().text}]"));
        }

        // A key that was never set prints as empty, because GetString falls back to an empty
        // string.
        return status + $" | timeScale {Time.timeScale} |" + string.Concat(new[] { "AlreadyPlayed", "RateUsClicked", "RemoveAds" }.Select(key => $" {key}={PlayerPrefs.GetString(key)}"));
    }
}
