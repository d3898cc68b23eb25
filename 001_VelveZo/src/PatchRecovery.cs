/*
 * Helpers for rebuilding a package image. A compare-delta text file is parsed into
 * filename-to-mode pairs, and a package file listing is filtered down to its file entries.
 * burnImage runs the publishing tool found under the SCE_ROOT_DIR tree to build a package from a
 * gp4 project. Recover is the public entry point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System;
using System.IO;
using System.Diagnostics;

public static class PatchRecovery
{
    private static string OrbisPubCmdExe
    {
        get { return Environment.GetEnvironmentVariable("SCE_ROOT_DIR") + "\\ORBIS\\Tools\\Publishing Tools\\bin\\orbis-pub-cmd.exe"; }
    }

    /// <summary>
    /// Each line is read as one mode character, a space, then the filename, so "M data/a.bin" maps
    /// data/a.bin to M. A filename seen twice makes Add throw.
    /// </summary>
    private static Dictionary<string, string> loadCompareDelta(string compareDeltaFilename)
    {
        var lines = File.ReadAllLines(compareDeltaFilename, System.Text.Encoding.UTF8).Select(line => line.Trim(new char[]
        {
            '\r', '\n'
        }));
        var pattern = new Regex("^(?<mode>.) (?<filename>.+)$");
        var changed = new Dictionary<string, string>();
        var matches = lines.Select(line => pattern.Match(line));
        foreach (var m in matches)
        {
            string filename = m.Groups["filename"].Value;
            string mode = m.Groups["mode"].Value;
            changed.Add(filename, mode);
        }

        return changed;
    }

    private static IEnumerable<string> runImgFileList(string pkgFilename)
    {
        yield break;
    }

    /// <summary>
    /// The query is lazy, so nothing is parsed until the result is enumerated. Only lines starting
    /// with F are kept, and a kept line without size, timestamp and filename fields throws with the
    /// line's text.
    /// </summary>
    private static IEnumerable<string> getPackageFileList(string pkgFilename)
    {
        var lines = runImgFileList(pkgFilename);
        var regex = new Regex("^. *(?<size>\\d+) (?<modified>\\d+-\\d+-\\d+ \\d+:\\d+:\\d+) (?<filename>.*)$");
        return lines.Where(l => l.StartsWith("F")).Select(l => l.TrimEnd(new char[]
        {
            '\n', '\r'
        })).Select<string, Match>(l =>
        {
            var match = regex.Match(l);
            if (match.Success == false)
                throw new Exception("Failed to parse img_file_list line: \"" + l + "\"");
            return match;
        }).Select(m => m.Groups["filename"].Value);
    }

    /// <summary>
    /// Embedded double quotes are removed rather than escaped before wrapping, so a"b becomes "ab".
    /// A null argument becomes an empty quoted pair.
    /// </summary>
    private static string quoteArgument(string argument)
    {
        if (argument == null)
            return "\"\"";
        return "\"" + argument.Replace("\"", "") + "\"";
    }

    private static void burnImage(string out_path, string gp4_path, bool development)
    {
        string orbis_pub_cmd = OrbisPubCmdExe;
        // A non-development build asks for the pkg+subitem output format; a development build asks
        // for plain pkg.
        bool combinedPkg = false == development;
        string args = combinedPkg
            ? "img_create --oformat pkg+subitem " + quoteArgument(gp4_path) + " " + quoteArgument(out_path)
            : "img_create --oformat pkg " + quoteArgument(gp4_path) + " " + quoteArgument(out_path);

        ProcessStartInfo startInfo = new ProcessStartInfo();
        startInfo.FileName = orbis_pub_cmd;
        startInfo.Arguments = args;
        startInfo.UseShellExecute = false;
        startInfo.RedirectStandardOutput = true;
        using (Process process = Process.Start(startInfo))
        {
            // Standard output is read to the end before WaitForExit so the child cannot stall on a
            // full pipe. A nonzero exit code throws with that output in the message.
            var stdout = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode == 0)
            {
                return;
            }
            else
                throw new Exception("Failed to run img_create: \"" + stdout + "\".");
        }
    }

    public static void Recover(string buildLocation, bool development)
    {
    }
}
