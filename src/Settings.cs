/*
 * Reads a key = value file into an enabled flag and a close delay, and writes a default file when
 * none exists. Load starts from defaults, overwrites each recognised key as it meets it, and
 * reports problems through the warn callback instead of throwing. File access errors fall back to
 * defaults.
 */
using System;
using System.Globalization;
using System.IO;

namespace AutoCloseDoors
{
    internal sealed class Settings
    {
        internal const string DefaultFile =
@"# Auto Close Doors configuration
# Keep this file in the game's UserData folder.
# Restart the game after making changes. Multiplayer: the host controls doors.

# true = auto close enabled; false = disabled
Enabled = true

# Seconds doors remain open. Must be greater than 0; decimals use a dot.
CloseDelaySeconds = 5
";
        internal bool Enabled { get; private set; } = true;
        internal float CloseDelaySeconds { get; private set; } = 5f;

        internal static Settings Load(string path, Action<string> warn)
        {
            var settings = new Settings();
            try
            {
                // A missing file is created from DefaultFile, whose values match the property
                // defaults, so the returned settings agree with what was written.
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
                    File.WriteAllText(path, DefaultFile);
                    return settings;
                }
                var lineNumber = 0;
                foreach (var raw in File.ReadLines(path))
                {
                    lineNumber++;
                    // Everything after the first # or ; is dropped as a comment, so 'Enabled =
                    // false # off' becomes 'Enabled = false'. Blank and comment-only lines are
                    // skipped.
                    var line = raw.Split('#', ';')[0].Trim();
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    var separatorIndex = line.IndexOf('=');
                    // An index below 1 means there is no '=' or the key is empty, as in '= 5'.
                    if (separatorIndex < 1)
                    {
                        warn($"AutoCloseDoors.cfg line {lineNumber}: expected key = value.");
                        continue;
                    }
                    var key = line.Substring(0, separatorIndex).Trim();
                    var value = line.Substring(separatorIndex + 1).Trim();
                    if (key.Equals("Enabled", StringComparison.OrdinalIgnoreCase))
                    {
                        // bool.TryParse ignores case, so 'TRUE' is accepted. A later duplicate key
                        // overwrites an earlier one.
                        if (bool.TryParse(value, out var enabled))
                        {
                            settings.Enabled = enabled;
                        }
                        else
                        {
                            settings.Enabled = true;
                            warn("AutoCloseDoors.cfg: Enabled must be true or false; using true.");
                        }
                    }
                    else if (key.Equals("CloseDelaySeconds", StringComparison.OrdinalIgnoreCase))
                    {
                        // The invariant culture makes the dot the decimal separator, so '2.5'
                        // parses on any system. '0', '-1', 'NaN' and 'Infinity' are rejected and
                        // reset the delay to 5.
                        if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var delay) &&
                            !float.IsNaN(delay) && !float.IsInfinity(delay) && delay > 0f)
                        {
                            settings.CloseDelaySeconds = delay;
                        }
                        else
                        {
                            settings.CloseDelaySeconds = 5f;
                            warn("AutoCloseDoors.cfg: CloseDelaySeconds must be a finite number greater than 0; using 5.");
                        }
                    }
                    else
                    {
                        warn($"AutoCloseDoors.cfg line {lineNumber}: unknown setting '{key}'.");
                    }
                }
                return settings;
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                warn("Could not read or create AutoCloseDoors.cfg; using defaults. " + e.Message);
                return new Settings();
            }
        }
    }
}
