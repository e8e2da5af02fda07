// Stand-in for BepInEx's config files: one plugin's settings file, read when it is opened and written
// as [section], each description as a comment, and Key = value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace BepInEx.Configuration
{
    public sealed class ConfigFile
    {
        // The file as it was read, by section and key, so a save keeps what is not bound yet.
        private readonly Dictionary<string, SortedDictionary<string, string>> read = new Dictionary<string, SortedDictionary<string, string>>();
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
            if (!File.Exists(configPath))
                return;

            var section = "";
            foreach (var raw in File.ReadAllLines(configPath))
            {
                var line = raw.Trim();
                var equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2).Trim();
                else if (!line.StartsWith("#") && equals > 0)
                    Keys(read, section)[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
        }

        public string ConfigFilePath { get; }

        /// <summary>True: every new entry and every value set saves the file at once.</summary>
        public bool SaveOnConfigSet { get; set; } = true;

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        /// <summary>The value in the file wins over the default; one that cannot be read leaves the default.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            // Binding the same section and key again adds a second entry in this stub, whereas
            // BepInEx returns the entry already bound for them.
            var entry = new ConfigEntry<T>(this, section, key, configDescription, defaultValue);
            if (read.TryGetValue(section, out var keys) && keys.TryGetValue(key, out var text))
            {
                try
                {
                    entry.Set((T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture));
                }
                catch (FormatException)
                {
                }
            }

            entries.Add(entry);
            if (SaveOnConfigSet)
                Save();
            return entry;
        }

        public void Save()
        {
            var sections = new SortedDictionary<string, SortedDictionary<string, string>>(StringComparer.Ordinal);
            foreach (var section in read)
                foreach (var pair in section.Value)
                    Keys(sections, section.Key)[pair.Key] = $"{pair.Key} = {pair.Value}";

            foreach (var entry in entries)
            {
                var range = entry.Description.AcceptableValues;
                // This stub writes each setting with only its description and range. BepInEx also
                // writes the setting's type and default value as comment lines above the key.
                Keys(sections, entry.Section)[entry.Key] = $"## {entry.Description.Description}\n" +
                    (range == null ? "" : $"# Acceptable value range: {range}\n") +
                    $"{entry.Key} = {ConfigEntryBase.Text(entry.BoxedValue)}";
            }

            var file = new StringBuilder();
            foreach (var section in sections)
            {
                file.Append($"[{section.Key}]\n\n");
                foreach (var lines in section.Value.Values)
                    file.Append(lines).Append("\n\n");
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
            File.WriteAllText(ConfigFilePath, file.ToString());
        }

        private static SortedDictionary<string, string> Keys(IDictionary<string, SortedDictionary<string, string>> sections, string section)
        {
            if (!sections.TryGetValue(section, out var keys))
                sections[section] = keys = new SortedDictionary<string, string>(StringComparer.Ordinal);
            return keys;
        }
    }

    public abstract class ConfigEntryBase
    {
        internal ConfigEntryBase(ConfigFile file, string section, string key, ConfigDescription description)
        {
            File = file;
            Section = section;
            Key = key;
            Description = description;
        }

        internal ConfigFile File { get; }

        internal string Section { get; }

        internal string Key { get; }

        internal ConfigDescription Description { get; }

        internal abstract object BoxedValue { get; }

        internal static string Text(object value) =>
            value is bool flag ? (flag ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        internal ConfigEntry(ConfigFile file, string section, string key, ConfigDescription description, T defaultValue)
            : base(file, section, key, description)
        {
            Set(defaultValue);
        }

        public T Value
        {
            get => value;
            set
            {
                Set(value);
                if (File.SaveOnConfigSet)
                    File.Save();
            }
        }

        internal override object BoxedValue => value;

        // A value outside the acceptable range is brought inside it.
        internal void Set(T newValue)
        {
            value = Description.AcceptableValues == null ? newValue : (T)Description.AcceptableValues.Clamp(newValue);
        }
    }

    public sealed class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }

        public string Description { get; }

        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase
    {
        internal abstract object Clamp(object value);
    }

    public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public AcceptableValueRange(T minValue, T maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; }

        public T MaxValue { get; }

        internal override object Clamp(object value) =>
            MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;

        public override string ToString() => $"From {ConfigEntryBase.Text(MinValue)} to {ConfigEntryBase.Text(MaxValue)}";
    }
}
