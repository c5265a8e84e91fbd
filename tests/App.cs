/*
 * Each test runs the built example as its own dotnet process with a fresh HOME, feeds it a whole
 * script of commands on standard input and parses what it prints. Output is split into shows, each
 * begun by a line starting with MainCamera, and get results, the text after " = ". Every other
 * line joins the latest show. Line, Has, X and Coordinate then pick one object's line out of a
 * show and pull words or numbers from it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The built example, run as a user does: commands on standard input, its own process and HOME.</summary>
public sealed class App
{
    public string Out { get; private set; }
    public string Err { get; private set; }
    public List<string[]> Shows { get; } = new List<string[]>();
    public List<string> Gets { get; } = new List<string>();

    public static string NewHome() => Directory.CreateTempSubdirectory("zpa-home").FullName;

    public static App Run(string commands, string lang = "en_US.UTF-8", string home = null)
    {
        var info = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "example.dll"));
        info.Environment["LANG"] = lang;
        info.Environment["HOME"] = home ?? NewHome();
        // With LC_ALL removed, LANG alone picks the system language, which the language tests
        // vary.
        info.Environment.Remove("LC_ALL");
        using var process = Process.Start(info);
        // Both output streams are read asynchronously before any input is written, so the child
        // cannot block on a full pipe while the test is still writing.
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEndAsync();
        process.StandardInput.Write(commands.Replace("\r", "") + "\n");
        process.StandardInput.Close();
        Assert.True(process.WaitForExit(120_000), "the program did not end");
        var app = new App { Out = output.Result, Err = error.Result };
        Assert.DoesNotContain("Exception", app.Err);
        // Lines printed before the first show that are not get results are dropped.
        foreach (var line in app.Out.Split('\n', StringSplitOptions.RemoveEmptyEntries))
        {
            if (line.StartsWith("MainCamera")) app.Shows.Add(new string[0]);
            if (line.Contains(" = ")) app.Gets.Add(line.Substring(line.IndexOf(" = ") + 3));
            else if (app.Shows.Count > 0) app.Shows[^1] = app.Shows[^1].Append(line).ToArray();
        }
        return app;
    }

    /// <summary>The line of the object at PATH in the given show (the last by default), or null when it is not shown.</summary>
    public string Line(string path, int show = -1) =>
        Shows[show < 0 ? Shows.Count + show : show].FirstOrDefault(l => l == path || l.StartsWith(path + " "));

    /// <summary>
    /// The padding spaces make word match only a whole space-separated token. A missing line gives
    /// false.
    /// </summary>
    public bool Has(string path, string word, int show = -1) => (" " + Line(path, show) + " ").Contains(" " + word + " ");

    public float X(string path, int show = -1) => Coordinate(Line(path, show), "pos", 0);

    public static float Coordinate(string text, string label, int index)
    {
        // For "pos=(1.5, 0, 2)" with label pos and index 2 this returns 2. A null label takes the
        // first bracketed pair or triple in the text.
        var match = Regex.Match(text, (label == null ? @"\(" : label + @"=\(") + @"([-0-9.]+), ([-0-9.]+)(?:, ([-0-9.]+))?\)");
        Assert.True(match.Success, $"no {label} in {text}");
        return float.Parse(match.Groups[index + 1].Value, CultureInfo.InvariantCulture);
    }
}
