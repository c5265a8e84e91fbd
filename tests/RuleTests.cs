/*
 * Pins down the rules the jobs rest on: hand-off gaps per mode, how long zones and large packages
 * queue, what deleting and sleeping do to zone speeds, which stored language wins, and how the XML
 * reader maps files. Most tests run the example as JobTests do. The last ones build Simulation,
 * LanguageManager and OrbitCinemachine in this process, setting private members by reflection.
 * They change the process's HOME and static language state, which the assembly setting in App
 * keeps from running alongside other tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Cinemachine.Addon;
using SVG.Plugins.LanguageManager;
using SVG.Plugins.LanguageManager.Data;
using SVG.Plugins.LanguageManager.Data.XML;
using TelvaVo.WelvoNia.G20;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on.</summary>
public class RuleTests
{
    const string Dispenser = "Simulation/Dispenser/";
    /// <summary>
    /// A format string for reading zone n's CurrentSpeed: string.Format(Zone, 2) gives the get for
    /// Zone2.
    /// </summary>
    const string Zone = "get Simulation/SingleZones/Zone{0} Zone.CurrentSpeed\n";

    /// <summary>
    /// Measures the spacing of the first two Medium packages under the given mode. Release is
    /// pressed first and AutoSpawn M feeds the belt. After 4 s the x of Medium(Clone)#2 is
    /// subtracted from that of Medium(Clone).
    /// </summary>
    static float Gap(string mode)
    {
        var app = App.Run($"click Gui/ControlModule/ModeToggle\nclick Gui/ControlModule/ModeMenu/Mode(Clone)#{mode}\n" +
            "click Test/Releaser/Release\nclick Test/AutoSpawn/M\nwait 4\nshow");
        return app.X(Dispenser + "Medium(Clone)") - app.X(Dispenser + "Medium(Clone)#2");
    }

    [Fact]
    public void ZoneHandOff_StandardWaitsForSensorExit_EnhancedAndLongZoneTakeTheNextPackageEarlier()
    {
        // Standard mode leaves about 1.6 between packages, while modes 2 and 3 close the gap to
        // about 1.0.
        Assert.InRange(Gap("1"), 1.5f, 1.7f);
        Assert.InRange(Gap("2"), 0.95f, 1.05f);
        Assert.InRange(Gap("3"), 0.95f, 1.05f);
    }

    [Fact]
    public void LongZone_StopsAllItsPackagesWhereTheyAre()
    {
        var app = App.Run("click Gui/ControlModule/ModeToggle\nclick Gui/ControlModule/ModeMenu/Mode(Clone)#3\nclick Test/AutoSpawn/S\nwait 20\nshow");
        // Small packages with x between 1.15 and 4 count as in the long zone. Exactly three must
        // be there, one of them near 2.85.
        var inLongZone = app.Shows[0].Where(l => l.Contains("Small(Clone)") && l.Contains("pos")).Select(l => App.Coordinate(l, "pos", 0))
            .Where(x => x > 1.15f && x < 4).ToList();
        Assert.Equal(3, inLongZone.Count);
        Assert.Contains(inLongZone, x => Math.Abs(x - 2.85f) < 0.02f);
    }

    [Fact]
    public void LargePackage_SpansTwoZonesAndKeepsTheZoneBehindItTaken()
    {
        // Large is added 3 s ahead of Medium and both settle for 15 s. Large stops near 3.3 and
        // Medium near 1.65, a zone further back than the 2.65 it reaches behind a Small package in
        // JobTests.
        var app = App.Run("click Gui/PackageMenu/Large\nwait 3\nclick Gui/PackageMenu/Medium\nwait 15\nshow");
        Assert.InRange(app.X(Dispenser + "Large(Clone)"), 3.29f, 3.32f);
        Assert.InRange(app.X(Dispenser + "Medium(Clone)"), 1.64f, 1.67f);
    }

    [Fact]
    public void Despawn_ReleasesTheZoneAndCancelsTheReservationOnTheNextOne()
    {
        // Zone2 runs at 0.5 3.1 s after adding. Deleting the package and waiting 2.5 s must leave
        // both Zone1 and Zone2 at 0, with the Small button enabled.
        var app = App.Run("click Gui/PackageMenu/Medium\nwait 3.1\n" + string.Format(Zone, 2) +
            $"click {Dispenser}Medium(Clone)/Delete\nwait 2.5\n" + string.Format(Zone, 1) + string.Format(Zone, 2) + "show");
        Assert.Equal(new[] { "0.5", "0", "0" }, app.Gets);
        Assert.Equal("Gui/PackageMenu/Small", app.Line("Gui/PackageMenu/Small"));
    }

    [Fact]
    public void SleepCountdown_StopsAnEmptyZoneTwoSecondsAfterItsLastPackageLeft()
    {
        // Zone1 still runs at 0.5 after 5.8 s and must stand at 0 half a second later.
        var app = App.Run("click Gui/PackageMenu/Medium\nwait 5.8\n" + string.Format(Zone, 1) + "wait 0.5\n" + string.Format(Zone, 1));
        Assert.Equal(new[] { "0.5", "0" }, app.Gets);
    }

    [Fact]
    public void Dispenser_DespawningTheSelectedPackageClearsTheSelectionAndResumes()
    {
        var app = App.Run($"click Gui/PackageMenu/Medium\nwait 3\nclick Gui/PackageMenu/Small\nclick {Dispenser}Medium(Clone)\n" +
            $"get Simulation Simulation.PlaybackState\nclick {Dispenser}Medium(Clone)/Delete\nget Simulation Simulation.PlaybackState\n" +
            $"click {Dispenser}Small(Clone)\nget Simulation Simulation.PlaybackState");
        // The gets follow each step: selecting Medium pauses, its Delete resumes, and selecting
        // Small pauses again.
        Assert.Equal(new[] { "Paused", "Playing", "Paused" }, app.Gets);
    }

    /// <summary>A new HOME whose player prefs hold the stored language.</summary>
    static string HomeWithLanguage(string stored)
    {
        var home = App.NewHome();
        Directory.CreateDirectory(Path.Combine(home, ".config", "unity3d"));
        // The single line UserLanguage=<stored> is all the prefs file holds.
        File.WriteAllText(Path.Combine(home, ".config", "unity3d", "prefs"), "UserLanguage=" + stored + "\n");
        return home;
    }

    [Fact]
    public void LanguageManager_RestoresTheStoredLanguage_UnknownFallsBackToTheSystem_GarbageShowsKeys()
    {
        // Each call starts a run with its own stored language and LANG. Unknown defers to LANG, so
        // de_DE gives German. Klingon, which SystemLanguage lacks, leaves the headline showing the
        // raw key mode_prefix.
        string Headline(string stored, string lang) => App.Run("show", lang, HomeWithLanguage(stored)).Line("Gui/Headline/Text");
        Assert.Contains("Modus 1", Headline("German", "en_US.UTF-8"));
        Assert.Contains("Mode 1", Headline("Unknown", "en_US.UTF-8"));
        Assert.Contains("Modus 1", Headline("Unknown", "de_DE.UTF-8"));
        Assert.Contains("mode_prefix 1", Headline("Klingon", "en_US.UTF-8"));
    }

    [Fact]
    public void VideoPanel_RaisesTheEndAfterItsDelay_AndPausedControlsDoNotTimeOut()
    {
        var app = App.Run("click Gui/MainMenu/Open\nclick Gui/MainMenu/Panel/Video\nwait 10.5\nshow\nwait 0.6\nshow\n" +
            "click Gui/MainMenu/Open\nclick Gui/MainMenu/Panel/Video\nclick Gui/Video/Controls/Play\nwait 5\nshow");
        Assert.True(app.Has("Gui/Video", "anim=[show]", 0));
        Assert.Contains("frame=300", app.Line("Gui/Video", 0));
        Assert.False(app.Has("Gui/Video", "anim=[show]", 1));
        Assert.True(app.Has("Gui/Video/Controls", "anim=[show]", 2));
    }

    /// <summary>
    /// Builds an XML text asset with one text element per entry. A null key writes the element
    /// without a key attribute.
    /// </summary>
    static TextAsset Xml(params (string key, string text)[] entries) => new TextAsset(
        "<textResources>" + string.Concat(entries.Select(e => e.key == null ? $"<text>{e.text}</text>" : $"<text key=\"{e.key}\">{e.text}</text>")) + "</textResources>");

    /// <summary>
    /// Wraps language and file pairs into a new XmlLocalization's FileMappings.
    /// </summary>
    static XmlLocalization Mappings(params (SystemLanguage language, TextAsset file)[] files)
    {
        var settings = ScriptableObject.CreateInstance<XmlLocalization>();
        settings.FileMappings = files.Select(f => new LanguageTextAsset { language = f.language, languageFile = f.file }).ToList();
        return settings;
    }

    [Fact]
    public void XmlFileReader_FallsBackToDefaultThenEnglishThenFirst_UnmappedGivesNothing_KeylessNodeThrows()
    {
        var english = Xml(("title", "Title"));
        var german = Xml(("title", "Titel"));
        var both = Mappings((SystemLanguage.German, german), (SystemLanguage.English, english));
        Assert.Equal("Titel", new XmlFileReader(both, SystemLanguage.German).RetrieveTranslations(SystemLanguage.German)["title"]);
        // With Unknown as default and both files mapped, English still resolves to its own file,
        // while asking for Unknown gives an empty table.
        var englishFallback = new XmlFileReader(both, SystemLanguage.Unknown);
        Assert.Equal("Title", englishFallback.RetrieveTranslations(SystemLanguage.English)["title"]);
        Assert.Empty(englishFallback.RetrieveTranslations(SystemLanguage.Unknown));
        var first = new XmlFileReader(Mappings((SystemLanguage.German, german)), SystemLanguage.Unknown);
        Assert.Equal("Titel", first.RetrieveTranslations(SystemLanguage.German)["title"]);
        // With no mappings at all, asking for German gives an empty table.
        Assert.Empty(new XmlFileReader(Mappings(), SystemLanguage.German).RetrieveTranslations(SystemLanguage.German));
        // A text element without a key makes the constructor itself throw, so the files are parsed
        // when the reader is built.
        Assert.Throws<NullReferenceException>(() => new XmlFileReader(Mappings((SystemLanguage.English, Xml((null, "x")))), SystemLanguage.English));
    }

    [Fact]
    public void LanguageManager_InitializeSetsTheLanguageItLoads()
    {
        // Running in the test process, this sets HOME for the process and resets CurrentLanguage
        // to English by reflection before Initialize.
        Environment.SetEnvironmentVariable("HOME", HomeWithLanguage("German"));
        typeof(LanguageManager).GetProperty("CurrentLanguage").SetValue(null, SystemLanguage.English);
        LanguageManager.Initialize(new XmlFileReader(Mappings((SystemLanguage.German, Xml(("title", "Titel"))), (SystemLanguage.English, Xml(("title", "Title")))), SystemLanguage.English));
        // Initialize is given English as its default, yet the stored German wins and its text is
        // the one loaded.
        Assert.Equal((SystemLanguage.German, "Titel"), (LanguageManager.CurrentLanguage, LanguageManager.GetText("title")));
    }

    [Fact]
    public void Simulation_StartsInTheInspectorsMode_AndADestroyedInstanceIsReplaced()
    {
        var holder = new GameObject("simulation");
        // The object stays inactive while the private initialMode is set, so the value is in place
        // before the component is activated.
        holder.SetActive(false);
        var simulation = holder.AddComponent<Simulation>();
        typeof(Simulation).GetField("initialMode", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(simulation, OperatingMode.EnhancedZpa);
        holder.SetActive(true);
        Assert.Equal(OperatingMode.EnhancedZpa, simulation.InitialMode);
        UnityEngine.Object.Destroy(holder);
        // After the holder is destroyed, a run with no commands and discarded output must still
        // leave a Simulation.Instance.
        Player.Run(new StringReader(""), TextWriter.Null);
        Assert.NotNull(Simulation.Instance);
    }

    [Fact]
    public void Orbit_KeepsAnglesInsideItsBoundaries_IgnoresSmallChanges_AndClampsTheDistance()
    {
        var orbit = new GameObject("orbit").AddComponent<OrbitCinemachine>();
        (orbit.enableBoundaries, orbit.minMaxEulerX, orbit.minMaxEulerY, orbit.minMaxDistance) =
            (true, new Vector2(-90, 90), new Vector2(0, 60), new Vector2(2, 10));
        var angle = typeof(OrbitCinemachine).GetField("currentAngle", BindingFlags.Instance | BindingFlags.NonPublic);
        // A delta of (100, -30) followed by zero must leave the private currentAngle at (90, 0),
        // the edges of the X range of -90 to 90 and the Y range of 0 to 60.
        orbit.m_DeltaUpRight = new Vector2(100, -30);
        orbit.m_DeltaUpRight = new Vector2(0, 0);
        Assert.Equal((90f, 0f), ((Vector2)angle.GetValue(orbit)).Deconstruct());
        // A delta of 0.03 on both axes must read back as zero.
        orbit.m_DeltaUpRight = new Vector2(0.03f, 0.03f);
        Assert.Equal(Vector2.zero.Deconstruct(), orbit.m_DeltaUpRight.Deconstruct());
        // Distance deltas read back as the clamped distance: -20 gives the maximum of 10, 0 keeps
        // 10, and 20 gives the minimum of 2.
        orbit.m_DistanceDelta = -20;
        Assert.Equal(10f, orbit.m_DistanceDelta);
        orbit.m_DistanceDelta = 0;
        Assert.Equal(10f, orbit.m_DistanceDelta);
        orbit.m_DistanceDelta = 20;
        Assert.Equal(2f, orbit.m_DistanceDelta);
    }
}

static class VectorValues
{
    /// <summary>
    /// Turns a Vector2 into a float pair so Assert.Equal compares the two components.
    /// </summary>
    public static (float, float) Deconstruct(this Vector2 v) => (v.x, v.y);
}
