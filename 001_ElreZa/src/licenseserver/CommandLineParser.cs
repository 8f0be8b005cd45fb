/*
 * Parses command-line arguments into boolean flags and a list of options that carry values. An
 * argument is treated as an option only if it starts with one of two prefixes; the prefix is
 * stripped and the rest is matched in lower case against resource strings. Value-taking options
 * hand the shared index to AddOption, which consumes the following arguments, so the main loop
 * resumes after them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class CommandLineParser
{
    public static string Usage =>
        ResourceStrings.GetString(4097);

    public bool ShowHelp { get; private set; } = false;
    public bool Quiet { get; private set; } = false;
    public bool Verbose { get; private set; } = false;
    public bool Overwrite { get; private set; } = false;
    public bool Strict { get; private set; } = false;
    public bool DryRun { get; private set; } = false;
    public List<OptionEntry> Options { get; } = [];

    public bool ShouldSuppressOutput =>
        Quiet || Verbose;

    public CommandLineParser(string[] args)
    {
        int index = 0;

        while (index < args.Length)
        {
            string arg = args[index++];
            string name = "";

            // The first prefix is tested before the second, and an argument that matches neither,
            // or is only a prefix, leaves the name empty and is skipped silently.
            if (arg.StartsWith(ResourceStrings.GetString(6036)))
                name = arg.Substring(1);
            else if (arg.StartsWith(ResourceStrings.GetString(5727)))
                name = arg.Substring(2);

            if (string.IsNullOrEmpty(name))
                continue;

            // Matching ignores case, but AddOption receives the original-case name, so the stored
            // Name keeps the user's casing.
            string option = name.ToLower();

            if (option == ResourceStrings.GetString(5630) ||
                option == ResourceStrings.GetString(5722))
                ShowHelp = true;
            else if (option == ResourceStrings.GetString(5612))
                Quiet = true;
            else if (option == ResourceStrings.GetString(5697) ||
                     option == ResourceStrings.GetString(5586) ||
                     option == ResourceStrings.GetString(5574) ||
                     option == ResourceStrings.GetString(5583))
                Verbose = true;
            else if (option == ResourceStrings.GetString(5376) ||
                     option == ResourceStrings.GetString(5553) ||
                     option == ResourceStrings.GetString(5505))
                Overwrite = true;
            else if (option == ResourceStrings.GetString(5592))
                Strict = true;
            else if (option == ResourceStrings.GetString(5389))
                DryRun = true;
            else if (option == ResourceStrings.GetString(5541) ||
                     option == ResourceStrings.GetString(5215))
                AddOption(OptionKind.Switch, name, args, ref index);
            else if (option == ResourceStrings.GetString(5545) ||
                     option == ResourceStrings.GetString(5169))
                AddOption(OptionKind.Value, name, args, ref index);
            else if (option == ResourceStrings.GetString(5533) ||
                     option == ResourceStrings.GetString(5124))
                AddOption(OptionKind.List, name, args, ref index);
            else if (option == ResourceStrings.GetString(5247) ||
                     option == ResourceStrings.GetString(5196))
                AddOption(OptionKind.Pair, name, args, ref index);
            else
                Console.WriteLine(ResourceStrings.GetString(5345) + arg);
        }
    }

    /// <summary>
    /// Every kind collects values the same way, taking arguments until the end or until one starts
    /// with either of two resource-string prefixes; an option followed directly by another option
    /// gets an empty Values list.
    /// </summary>
    private void AddOption(OptionKind kind, string name, string[] args, ref int index)
    {
        OptionEntry entry = new()
        {
            Kind = kind,
            Name = name.Replace(ResourceStrings.GetString(5048), ""),
        };

        while (index < args.Length)
        {
            if (args[index].StartsWith(ResourceStrings.GetString(5008)))
                break;
            else if (args[index].StartsWith(ResourceStrings.GetString(5006)))
                break;

            // The index is advanced by reference, so the constructor's loop continues at the
            // argument that stopped collection.
            entry.Values.Add(args[index++]);
        }

        Options.Add(entry);
    }

    public class OptionEntry
    {
        public OptionKind Kind { get; set; }
        public string Name { get; set; }
        public List<string> Values { get; } = [];

        /// <summary>
        /// Splits each value on '=' and keeps only those with exactly two parts and a non-empty
        /// key: "a=b" gives (a, b), "a=" gives (a, ""), while "=b" and "a=b=c" are dropped.
        /// </summary>
        public List<KeyValuePair<string, string>> ToPairs() =>
            //key-valueのSplit格納
            Values
                .Select(value => value.Split('='))
                .Where(parts => parts.Length == 2 && !string.IsNullOrEmpty(parts[0]))
                .Select(parts => new KeyValuePair<string, string>(parts[0], parts[1]))
                .ToList();

        /// <summary>
        /// The same separator goes between the name and the values and between the values, so an
        /// option with no values ends with a trailing separator.
        /// </summary>
        public override string ToString() =>
            Name + ResourceStrings.GetString(5712) + string.Join(ResourceStrings.GetString(5712), Values);
    }

    /// <summary>
    /// No member is zero, so default(OptionKind) matches no named kind.
    /// </summary>
    public enum OptionKind
    {
        Switch = 1,
        Value = 2,
        List = 3,
        Pair = 4,
    }
}
