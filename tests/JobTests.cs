/*
 * Each test runs the example once or twice with a script of clicks, waits, gets, sets and shows.
 * It then checks object lines and get results in the order they were printed. Show indices count
 * the script's show commands from zero. Gets holds every printed line that contains " = ". Objects
 * are found by exact path, so a second clone of a prefab has its own name, such as
 * Medium(Clone)#2, and the plain name means the first.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>One short test a job, through the built example as a user runs it.</summary>
public class JobTests
{
    const string Dispenser = "Simulation/Dispenser/";
    const string Menu = "Gui/PackageMenu/";
    /// <summary>
    /// Opens the mode menu and stops at the entry's path prefix, so the caller appends an entry
    /// such as Mode(Clone)#2 to pick the mode whose headline reads Mode 2.
    /// </summary>
    const string OpenModes = "click Gui/ControlModule/ModeToggle\nclick Gui/ControlModule/ModeMenu/";

    [Fact]
    public void Start_ShowsMainViewWithHeadlineHintButtonsAndVersion()
    {
        var app = App.Run("show");
        Assert.Equal("Gui/Headline/Text text=\"S3, Mode 1: Standard ZPA\"", app.Line("Gui/Headline/Text"));
        Assert.Contains("text=\"Add packages to start the conveyor\"", app.Line("Gui/Headline/Subline"));
        // A size button whose line carries no state words is an enabled one. Later tests compare
        // against this bare form.
        foreach (var size in new[] { "Small", "Medium", "Large" }) Assert.Equal(Menu + size, app.Line(Menu + size));
        Assert.Equal("Gui/Header/Version text=\"v1.0.0\"", app.Line("Gui/Header/Version"));
    }

    [Fact]
    public void Packages_RunAlongTheBeltAndQueueOneZoneApartBeforeTheEndZone()
    {
        // Packages are added 2.5 s apart and given 20 s to settle, so the last show sees the queue
        // at rest: Small in front near x 3.75, Medium about 1.1 behind it and Large a further 1.35
        // back.
        var app = App.Run($"click {Menu}Small\nshow\nwait 2.5\nclick {Menu}Medium\nwait 2.5\nclick {Menu}Large\nwait 20\nshow");
        // Show 0 comes right after the Small click and must already list Medium as disabled.
        Assert.True(app.Has(Menu + "Medium", "disabled", 0));
        Assert.InRange(app.X(Dispenser + "Small(Clone)"), 3.74f, 3.77f);
        Assert.InRange(app.X(Dispenser + "Medium(Clone)"), 2.64f, 2.67f);
        Assert.InRange(app.X(Dispenser + "Large(Clone)"), 1.29f, 1.32f);
        // The final show also expects Small to be disabled while the full queue stands.
        Assert.True(app.Has(Menu + "Small", "disabled"));
    }

    [Fact]
    public void Release_LetsTheQueueOutAndThePackagesDespawn()
    {
        var app = App.Run($"click {Menu}Medium\nwait 2.5\nclick {Menu}Medium\nwait 10\nshow\nclick {Menu}Release\nwait 12\nshow");
        // Show 0, after both Medium packages have had 10 s, must have the plain Medium(Clone) at
        // the front position, 3.64 to 3.67.
        Assert.InRange(app.X(Dispenser + "Medium(Clone)", 0), 3.64f, 3.67f);
        // Show 1 comes 12 s after Release. It must hold no clone line with a position, and the
        // subline and Medium button must read as they did at the start.
        Assert.DoesNotContain(app.Shows[1], l => l.Contains("(Clone) pos"));
        Assert.Contains("Add packages", app.Line("Gui/Headline/Subline"));
        Assert.Equal(Menu + "Medium", app.Line(Menu + "Medium"));
    }

    [Fact]
    public void Pause_StopsPackagesAndRollsAndHidesRelease()
    {
        const string roll = "get Simulation/SingleZones/Zone1/Rolls/Roll Transform.localEulerAngles";
        var app = App.Run($"click {Menu}Medium\nwait 2\nclick {Menu}Pause\nshow\n{roll}\nwait 1\nshow\n{roll}\nclick {Menu}Pause\nwait 1\nshow\n{roll}");
        // Show 0, taken while paused, must not contain "show" on the Release line, yet shows 0 and
        // 2 together contain anim=[show]. So Release is shown again in show 2, after resuming.
        Assert.Contains("anim=[show]", app.Line(Menu + "Release", 0) + app.Line(Menu + "Release", 2));
        Assert.DoesNotContain("show", app.Line(Menu + "Release", 0));
        // Shows 0 and 1, and gets 0 and 1, lie 1 s apart during the pause, so neither the
        // package's x nor the roll angle may change.
        Assert.Equal(app.X(Dispenser + "Medium(Clone)", 0), app.X(Dispenser + "Medium(Clone)", 1));
        Assert.Equal(app.Gets[0], app.Gets[1]);
        // After 1 s of resumed play the package must be more than 0.4 further on and the roll
        // angle must differ.
        Assert.True(app.X(Dispenser + "Medium(Clone)", 2) > app.X(Dispenser + "Medium(Clone)", 1) + 0.4f);
        Assert.NotEqual(app.Gets[1], app.Gets[2]);
    }

    [Fact]
    public void Click_SelectsAPackageAndPauses_MovesTheSelection_AndDoesNothingWhilePaused()
    {
        // Medium is added, and Small 3 s later, so both are on the belt when the Medium package is
        // clicked.
        var app = App.Run($"click {Menu}Medium\nwait 3\nclick {Menu}Small\nwait 1\nclick {Dispenser}Medium(Clone)\nwait 1\nshow\n" +
            $"click {Dispenser}Small(Clone)\nwait 1\nshow\nclick {Dispenser}Small(Clone)\nclick {Menu}Pause\nclick {Dispenser}Small(Clone)\nshow");
        Assert.Contains("select", app.Line(Dispenser + "Medium(Clone)", 0));
        // Small's x is equal in shows 0 and 1 although 1 s passes between them. So clicking
        // another package moves the selection while the pause stays.
        Assert.Equal(app.X(Dispenser + "Small(Clone)", 0), app.X(Dispenser + "Small(Clone)", 1));
        Assert.DoesNotContain("select", app.Line(Dispenser + "Medium(Clone)", 1));
        Assert.Contains("select", app.Line(Dispenser + "Small(Clone)", 1));
        // The last click on Small comes after the Pause button, and show 2 must show no selection
        // on it.
        Assert.DoesNotContain("select", app.Line(Dispenser + "Small(Clone)", 2));
    }

    [Fact]
    public void DeleteButton_DespawnsThePackageAndThoseBehindMoveUp()
    {
        // Two Medium packages queue for 10 s, then the front one is deleted.
        var app = App.Run($"click {Menu}Medium\nwait 2.5\nclick {Menu}Medium\nwait 10\nclick {Dispenser}Medium(Clone)/Delete\nwait 4\nshow");
        Assert.Single(app.Shows[0], l => l.Contains("Medium(Clone) pos"));
        // After 4 s the single remaining clone, now listed under the plain name, must have moved
        // up to the same front position, 3.64 to 3.67, that the Release test reads.
        Assert.InRange(app.X(Dispenser + "Medium(Clone)"), 3.64f, 3.67f);
    }

    [Fact]
    public void OperatingModes_SwitchBeltHeadlineAndIndicator_AndClearPackages()
    {
        const string needle = "get Gui/ControlModule/ModeMenu/Indicator/Needle RectTransform.eulerAngles";
        // Mode 2 is picked 1 s after a Medium package is added. Show 0, taken 3.5 s later, must
        // hold no package with a position.
        var app = App.Run($"click {Menu}Medium\nwait 1\n{OpenModes}Mode(Clone)#2\nwait 3.5\nshow\n{needle}\n" +
            $"{OpenModes}Mode(Clone)#3\nshow\n{needle}\n{OpenModes}Mode(Clone)#4\nshow\n{needle}");
        Assert.Contains("Mode 2: Enhanced ZPA", app.Line("Gui/Headline/Text", 0));
        Assert.DoesNotContain(app.Shows[0], l => l.Contains("(Clone) pos"));
        Assert.Contains("Mode 3: Long zone", app.Line("Gui/Headline/Text", 1));
        // Mode 3 swaps the single zones for a long zone: show 1 has a LongZone line and no
        // SingleZones line.
        Assert.NotNull(app.Line("Simulation/LongZones/LongZone", 1));
        Assert.Null(app.Line("Simulation/SingleZones", 1));
        // In mode 4 the package menu line carries no state words, the subline asks for an
        // implemented mode and the mode menu's Close is not shown.
        Assert.Equal(Menu.TrimEnd('/'), app.Line(Menu.TrimEnd('/'), 2));
        Assert.Contains("Select an implemented operating mode", app.Line("Gui/Headline/Subline", 2));
        Assert.Null(app.Line("Gui/ControlModule/ModeMenu/Close", 2));
        // Each get prints the needle's euler angles. With a null label, Coordinate reads the first
        // bracketed triple, and its third value, the z angle, must be 60, 90 and 120 for modes 2,
        // 3 and 4.
        Assert.Equal(new[] { 60f, 90f, 120f }, app.Gets.Select(g => App.Coordinate(g, null, 2)));
    }

    [Fact]
    public void Info_ModuleToggleAndMainMenuButtonOpenTheirPanels_AndClosingResumes()
    {
        // Show 0 follows the module's InfoToggle. The main menu's Info entry is opened after a
        // Medium package is added, so the play state can be read with the panel open and after its
        // Close.
        var app = App.Run($"click Gui/ControlModule/InfoToggle\nshow\nclick {Menu}Medium\nclick Gui/MainMenu/Open\nclick Gui/MainMenu/Panel/Info\n" +
            "show\nget Simulation Simulation.PlaybackState\nclick Gui/InfoPanel/Close\nshow\nget Simulation Simulation.PlaybackState");
        Assert.Contains("text=\"Control module\"", app.Line("Gui/ControlModule/Info/Title", 0));
        Assert.Contains("neighbouring zones", app.Line("Gui/ControlModule/Info/Description", 0));
        Assert.Contains("text=\"G20-C1\"", app.Line("Gui/ControlModule/Info/Identifier", 0));
        Assert.True(app.Has("Gui/InfoPanel", "anim=[show]", 1));
        Assert.Contains("text=\"About\"", app.Line("Gui/InfoPanel/Title", 1));
        // The simulation must read Paused while the About panel is open and Playing once it is
        // closed.
        Assert.Equal(new[] { "Paused", "Playing" }, app.Gets);
        Assert.Equal("Gui/InfoPanel", app.Line("Gui/InfoPanel", 2));
        Assert.True(app.Has("Gui/Headline", "anim=[show]", 2));
    }

    [Fact]
    public void MainMenu_ResetAsksConfirmResetsCancelOnlyCloses_AndExitEnds()
    {
        const string reset = "click Gui/MainMenu/Open\nclick Gui/MainMenu/Panel/Reset";
        // Mode 2, a Small package and the Pause button give a state that differs from the start in
        // its mode, its pause and the spawning package.
        var app = App.Run($"{OpenModes}Mode(Clone)#2\nclick {Menu}Small\nclick {Menu}Pause\n{reset}\nshow\nclick Gui/ResetDialog/Close\nshow\n" +
            $"{reset}\nclick Gui/ResetDialog/Confirm\nshow\nclick Gui/MainMenu/Panel/Exit\nshow");
        // The script asks for four shows but only three appear, so the Exit click ends the program
        // before the last show runs.
        Assert.Equal(3, app.Shows.Count);
        Assert.True(app.Has("Gui/ResetDialog", "anim=[show]", 0));
        // Cancelling with Close must hide the dialog and leave mode 2, the pressed Pause and the
        // spawning Small package as they were.
        Assert.Equal("Gui/ResetDialog", app.Line("Gui/ResetDialog", 1));
        Assert.Contains("Mode 2", app.Line("Gui/Headline/Text", 1));
        Assert.True(app.Has(Menu + "Pause", "on", 1));
        Assert.Contains("spawn", app.Line(Dispenser + "Small(Clone)", 1));
        // Confirm must bring back mode 1, release Pause and drop spawn from the Small package's
        // line.
        Assert.Contains("Mode 1", app.Line("Gui/Headline/Text", 2));
        Assert.True(app.Has(Menu + "Pause", "off", 2));
        Assert.DoesNotContain("spawn", app.Line(Dispenser + "Small(Clone)", 2));
    }

    [Fact]
    public void IntroVideo_PlaysPausesScrubsSkips_EndsIntoTheMainView_AndControlsTimeOut()
    {
        const string video = "click Gui/MainMenu/Open\nclick Gui/MainMenu/Panel/Video";
        var app = App.Run($"{video}\nwait 1\nclick Gui/Video/Background\nshow\nwait 3\nshow\nclick Gui/Video/Controls/Play\n" +
            "set Gui/Video/Controls/Scrub Slider.value 0.5\nwait 1\nshow\nclick Gui/Video/Controls/Play\nwait 7\nshow\n" +
            $"{video}\nclick Gui/Video/Controls/Skip\nshow");
        // Show 0, 1 s into playback and after a background click, must have the video playing and
        // the controls shown. By show 1, 3 s later, the controls line has lost its state words.
        Assert.Contains("playing", app.Line("Gui/Video", 0));
        Assert.False(app.Has("Gui/Headline", "anim=[show]", 0));
        Assert.True(app.Has("Gui/Video/Controls", "anim=[show]", 0));
        Assert.Equal("Gui/Video/Controls", app.Line("Gui/Video/Controls", 1));
        // Play then pauses the video and the scrub slider is set to 0.5. Show 2 must read
        // frame=150, half of the frame=300 that RuleTests reads at the video's end, and must not
        // be playing.
        Assert.Contains("frame=150", app.Line("Gui/Video", 2));
        Assert.DoesNotContain("playing", app.Line("Gui/Video", 2));
        // Pressing Play again and waiting 7 s runs the video out, so show 3 finds the video hidden
        // and the headline back. Skipping a new playback, in show 4, likewise leads to the package
        // menu.
        Assert.False(app.Has("Gui/Video", "anim=[show]", 3));
        Assert.True(app.Has("Gui/Headline", "anim=[show]", 3));
        Assert.False(app.Has("Gui/Video", "anim=[show]", 4));
        Assert.True(app.Has("Gui/PackageMenu", "anim=[show]", 4));
        // Play pressed at the end, before the delayed end event, restarts the video: after autoplay and after background presses.
        const string replay = "wait 10.2\nclick Gui/Video/Controls/Play\nwait 1.5\nshow";
        // The first command sets togglePlayOnBackgroundPress on the video panel before any
        // playback. The second playback then gets two background presses before the replay steps.
        var again = App.Run($"set Gui/Video VideoPanel.togglePlayOnBackgroundPress true\n{video}\n{replay}\nclick Gui/Video/Controls/Skip\n" +
            $"{video}\nclick Gui/Video/Background\nclick Gui/Video/Background\n{replay}");
        Assert.True(again.Has("Gui/Video", "playing", 0));
        Assert.True(again.Has("Gui/Video", "playing", 1));
    }

    [Fact]
    public void DetailView_HidesPanelsHandsOverToTheDetailOrbitAndBack()
    {
        const string priority = "get Cameras/DetailOrbit OrbitCinemachine.Priority";
        var app = App.Run($"click Gui/ControlModule/Detail\n{priority}\nwait 0.3\n{priority}\nwait 1\nshow\n" +
            $"click Gui/DetailView/Close\n{priority}\nshow\nwait 1\nshow");
        // The detail orbit's priority reads 0 at once, 2 after 0.3 s and 0 straight after Close.
        // So the camera hand-over lags the click but not the close.
        Assert.Equal(new[] { "0", "2", "0" }, app.Gets);
        Assert.True(app.Has("Gui/DetailView", "anim=[show]", 0));
        // Show 1 follows Close without a wait and show 2 comes a second later. The three panels
        // stay hidden through show 1 and are shown in show 2.
        foreach (var panel in new[] { "Gui/PackageMenu", "Gui/ControlModule", "Gui/Headline" })
        {
            Assert.False(app.Has(panel, "anim=[show]", 0));
            Assert.False(app.Has(panel, "anim=[show]", 1));
            Assert.True(app.Has(panel, "anim=[show]", 2));
        }
        Assert.Equal("Gui/DetailView", app.Line("Gui/DetailView", 1));
    }

    [Fact]
    public void Camera_DragTurnsTheOrbit_ScrollAndPinchZoomWithinRange_NotOnUI()
    {
        // Distance(n) scrolls by 1 n times for positive n, or pinches by 400 |n| times for
        // negative n, then shows. So each call adds exactly one show.
        string Distance(int n) => string.Concat(Enumerable.Repeat(n > 0 ? "scroll 1\n" : "pinch 400\n", Math.Abs(n))) + "show\n";
        // Show 1 follows a drag that starts on a package menu button and must equal show 0. Show 2
        // follows a free drag and must have a new x.
        var app = App.Run("show\ndrag 200 0 Gui/PackageMenu/Small\nshow\ndrag 200 0\nwait 2\nshow\n" + Distance(1) + Distance(20) + Distance(-1) + Distance(-10));
        const string orbit = "Cameras/DefaultOrbit";
        float DistanceAt(int show) => Distance3(app.Line(orbit, show));
        Assert.Equal(app.Line(orbit, 0), app.Line(orbit, 1));
        Assert.NotEqual(app.X(orbit, 1), app.X(orbit, 2));
        // The distance is 6 before zooming and 5.5 after one scroll. After 20 more scrolls it is
        // 2, where 20 steps of 0.5 would pass the lower limit. One pinch from 2 goes past 3, and
        // ten pinches reach the upper limit of 10.
        Assert.Equal(6f, DistanceAt(2), 2);
        Assert.Equal(5.5f, DistanceAt(3), 2);
        Assert.Equal(2f, DistanceAt(4), 2);
        Assert.True(DistanceAt(5) > 3);
        Assert.Equal(10f, DistanceAt(6), 2);
    }

    /// <summary>
    /// The distance of the orbit camera's pos from the point (2.5, 0, 0).
    /// </summary>
    static float Distance3(string line) =>
        (float)Math.Sqrt(Math.Pow(App.Coordinate(line, "pos", 0) - 2.5, 2) + Math.Pow(App.Coordinate(line, "pos", 1), 2) + Math.Pow(App.Coordinate(line, "pos", 2), 2));

    [Fact]
    public void Languages_GermanToggleSwitchesEveryLabelAndTheVideo_AndIsRestored()
    {
        var home = App.NewHome();
        var app = App.Run("show\nclick Gui/Header/Languages/German\nshow", home: home);
        var english = app.Shows[0].Where(l => l.Contains("text=\"") && !l.Contains("text=\"\"")).ToList();
        var german = app.Shows[1].Where(l => l.Contains("text=\"") && !l.Contains("text=\"\"")).ToList();
        // Lines with non-empty text from the English and German shows are paired in order. Every
        // pair must differ, except the Id, Identifier and Version lines, which are left out.
        foreach (var (before, after) in english.Zip(german).Where(p => !p.First.Contains("/Id ") && !p.First.Contains("/Identifier ") && !p.First.Contains("Version")))
            Assert.NotEqual(before, after);
        Assert.Contains("text=\"S3, Modus 1: Standard-ZPA\"", app.Line("Gui/Headline/Text"));
        Assert.Contains("video=intro_de.mp4", app.Line("Gui/Video"));
        // A second run with the same HOME must show the same texts as the German show, with the
        // German toggle on, so the choice outlives the process.
        var next = App.Run("show", home: home);
        Assert.Equal(app.Shows[1].Where(l => l.Contains("text=")), next.Shows[0].Where(l => l.Contains("text=")));
        Assert.True(next.Has("Gui/Header/Languages/German", "on"));
    }

    [Fact]
    public void LanguageManagerInspectorActions_SwitchDumpLogAndReset()
    {
        const string manager = "Localization LanguageManagerBehaviour.";
        var home = App.NewHome();
        // The inspector fields are set in order: event logging on, German chosen, then
        // ForceLanguageSwitch applies the choice.
        var app = App.Run($"set {manager}LogEvents true\nset {manager}CurrentLanguage German\nset {manager}ForceLanguageSwitch true\n" +
            $"show\nget {manager}CurrentTranslationDump\nget {manager}ForceLanguageSwitch\nset {manager}ForceReset true", home: home);
        Assert.Contains("text=\"ZPA-Fördertechnik-Simulation\"", app.Line("Gui/Header/Title"));
        // The translation dump prints lines such as [mode_prefix] = 'Modus', which also land in
        // Gets because they hold " = ". The last get is therefore ForceLanguageSwitch, which must
        // read False after the switch.
        Assert.Contains("[mode_prefix] = 'Modus'", app.Out);
        Assert.Equal("False", app.Gets.Last());
        Assert.Contains("OnLanguageChanged: German", app.Err);
        // ForceReset runs last, and a fresh run with the same HOME must show English again.
        Assert.Contains("text=\"ZPA conveyor simulation\"", App.Run("show", home: home).Line("Gui/Header/Title"));
    }

    [Fact]
    public void TestHelpers_AutoSpawnFeedsTheBelt_ReleaserReleases_DummyAddsMediumWhileTheBeltAccepts()
    {
        var app = App.Run("click Test/AutoSpawn/S\nwait 20\nshow\nclick Test/Releaser/Release\nwait 2\nshow");
        // After 20 s of auto spawning, four Small lines carry the word spawn and no other size has
        // a position. After Release and 2 s, a Small package without spawn must be found.
        Assert.Equal(4, app.Shows[0].Count(l => l.Contains("Small(Clone)") && l.Contains("spawn")));
        Assert.DoesNotContain(app.Shows[0], l => l.Contains("(Clone) pos") && !l.Contains("Small"));
        Assert.Contains(app.Shows[1], l => l.Contains("Small(Clone) pos") && !l.Contains("spawn"));
        var dummy = App.Run("click Test/Dummy/Add\nshow\nwait 3\nshow");
        Assert.NotNull(dummy.Line(Dispenser + "Medium(Clone)", 0));
        // The Add button must be disabled right after adding and enabled again 3 s later.
        Assert.True(dummy.Has("Test/Dummy/Add", "disabled", 0));
        Assert.False(dummy.Has("Test/Dummy/Add", "disabled", 1));
    }
}
