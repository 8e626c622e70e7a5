/*
 * Loads the strings CSV embedded with Container into a fresh StringsManagerBase and checks it
 * against the string keys found in the C# sources of the folders named in Parts. CodeScan blanks
 * out comments and then collects keys in three ways: quoted T_ literals, members of the known key
 * classes, and first arguments of Strings.Get, Strings.Format and string.Format calls. A small
 * parser splits call arguments and skips over literals. Each test reloads the table through the
 * static Container. The format test steps through each Language value by setting LanguageIndex,
 * and sets it back to 0 before asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SelveVia;
using SelveVia.Interfaces;
using SelveVia.IO;
using SelveVia.Managers;
using SelveVia.Views;
using Xunit;

namespace WaterTicket.Tests
{
    /// <summary>
    /// The string table as the app loads it, checked against the keys that the sources of all four
    /// parts ask for.
    /// </summary>
    public class StringTableTests
    {
        /// <summary>
        /// Sources searches upward from the test's base directory for the first of these folders
        /// and reads all four from that root, so they must be siblings.
        /// </summary>
        static readonly string[] Parts = { "001_SelveVia", "002_SelveVia", "003_WaterTicket", "004_WaterTicket" };

        // Keys whose text is read with Strings.Get and formatted later, with the number of arguments
        // given there: HeightSelector.UpdateMinDepthMessage, DepthPickerView.MinDepthMessage and
        // SealOnOffOpenDisplay.OffValue (through OffValveLabelText).
        static readonly Dictionary<string, int> FormattedLater = new Dictionary<string, int>
        {
            ["T_DepthMustBeGreaterThan0_HeightDepthUi"] = 1,
            ["T_MinBswRequiredValue_HeightDepthUi"] = 1,
            ["T_SealOffWithValue_HeightSealsFlow"] = 1,
            ["T_SealExistingWithValue_HeightSealsFlow"] = 1,
            ["T_SealNumberSign_HeightSealsFlow"] = 1,
        };

        /// <summary>
        /// Registers new file operations and a new manager in the static Container and fills the
        /// manager from the embedded CSV. The tests then set LanguageIndex on the returned manager
        /// and call the static Strings helpers, which must therefore read this same instance.
        /// </summary>
        static StringsManagerBase LoadAsTheAppDoes()
        {
            Container.Set<IFileOperations>(new FileOperations());
            Container.Set<StringsManagerBase>(new StringsManagerBase());
            Container.Get<StringsManagerBase>()
                .AddStringsFromCsv("SelveVia.Resources.embedded.SharedStrings.csv", typeof(Container));
            return Container.Get<StringsManagerBase>();
        }

        /// <summary>
        /// Every Language enum value as an int, so both language loops cover any value added to the
        /// enum.
        /// </summary>
        static int[] Languages => Enum.GetValues(typeof(Language)).Cast<int>().ToArray();

        [Fact]
        public void EveryKeyTheCodeAsksForResolvesInEveryLanguage()
        {
            var manager = LoadAsTheAppDoes();
            var keys = CodeScan.Keys();
            // The floor of 900 keys makes the test fail if the scan finds too few keys, for
            // example because the patterns no longer match, rather than letting it pass on a
            // near-empty set.
            Assert.True(keys.Count > 900, "only " + keys.Count + " keys found in the sources");

            var missing = new List<string>();
            foreach (int language in Languages)
            {
                foreach (string key in keys)
                {
                    string text = manager.GetString(key, language);
                    // A key is missing when its text is blank or starts with "Unknown Key", the
                    // prefix that Strings.Get gives for an unknown key, as the Spanish test
                    // checks.
                    if (string.IsNullOrWhiteSpace(text) || text.StartsWith("Unknown Key"))
                        missing.Add(language + ": " + key);
                }
            }
            Assert.Empty(missing);
        }

        [Fact]
        public void EachFormatKeyHasThePlaceholdersItsCallersPass()
        {
            var manager = LoadAsTheAppDoes();
            var calls = CodeScan.FormatCalls();
            // These keys never appear in a Strings.Format call, and FormatCalls skips Get calls,
            // so they are added here with their argument counts.
            foreach (var later in FormattedLater)
                calls.Add((later.Key, later.Value, "formatted later"));
            Assert.True(calls.Count > 100, "only " + calls.Count + " format calls found");

            var wrong = new List<string>();
            foreach (int language in Languages)
            {
                manager.LanguageIndex = language;
                foreach (var (key, count, where) in calls)
                {
                    // Each argument is a distinct marker such as <arg0>. A text without a {0}
                    // placeholder therefore lacks <arg0> and is reported, even when formatting
                    // itself succeeds.
                    object[] args = Enumerable.Range(0, count).Select(i => (object)("<arg" + i + ">")).ToArray();
                    string text = Strings.Format(key, args);
                    if (text.StartsWith("Error formatting") || text.StartsWith("Unknown Key")
                        || args.Any(arg => !text.Contains((string)arg)))
                        wrong.Add($"{language}: {key} with {count} argument(s) at {where}: {text}");
                }
            }
            // Language 0 is restored before the assert, so a failure does not leave the shared
            // manager in another language.
            manager.LanguageIndex = 0;
            Assert.Empty(wrong);
        }

        [Fact]
        public void TheSpanishColumnIsAnotherLanguageAndTheChoiceSwitchesIt()
        {
            var manager = LoadAsTheAppDoes();

            manager.LanguageIndex = (int)Language.Spanish;
            Assert.Equal("Atrás", Strings.Get("T_Back"));
            Assert.Equal("Hoy a las 2:15 PM", Strings.Format("T_SyncToday_HomePage", "2:15 PM"));
            Assert.Equal("Tanques: ", Strings.Get("T_TanksPrefix_WellSelectionList"));

            manager.LanguageIndex = (int)Language.English;
            Assert.Equal("Back", Strings.Get("T_Back"));
            // An unknown key comes back as text naming the key, not as an exception.
            Assert.Equal("Unknown Key: T_NoSuchKey", Strings.Get("T_NoSuchKey"));
        }

        /// <summary>
        /// Reads the keys and Strings.Format calls out of the C# sources, with comments blanked out.
        /// </summary>
        static class CodeScan
        {
            /// <summary>
            /// These are the class prefixes allowed before .T_ in Member and KeyExpression,
            /// optionally qualified by SelveVia and Managers. The alternatives are tried left to
            /// right, so Strings.KEYS and Strings.T are tried before plain Strings.
            /// </summary>
            const string KeyClass = @"(?:SelveVia\.)?(?:Managers\.)?(?:Strings\.KEYS|Strings\.T|Strings|ResourceKeys|StringIds|Resource)";
            /// <summary>
            /// Any quoted T_ literal counts as a key, wherever it appears in the code.
            /// </summary>
            static readonly Regex Literal = new Regex("\"(T_[A-Za-z0-9_]+)\"");
            /// <summary>
            /// The lookbehind stops a match from starting inside a longer name, such as
            /// MyStrings.T_X or Other.Strings.T_X. SelveVia.Managers.Strings.T_X still matches
            /// through the optional prefixes.
            /// </summary>
            static readonly Regex Member = new Regex(@"(?<![\w.])" + KeyClass + @"\.(T_\w+)");
            /// <summary>
            /// Group 1 is set only for Strings.Get and Strings.Format, while string.Format and
            /// String.Format set group 2 instead; Keys and FormatCalls use this to tell them apart.
            /// The match ends at the call's opening parenthesis.
            /// </summary>
            static readonly Regex Call = new Regex(@"(?<![\w])(?:Strings\s*\.\s*(Get|Format)|[sS]tring\s*\.\s*(Format))\s*\(");
            /// <summary>
            /// Matches a whole first argument, with an optional "key:" label: a plain string
            /// literal, nameof(...) taking its last name, or a key-class member. The key lands in
            /// group k.
            /// </summary>
            static readonly Regex KeyExpression = new Regex(@"^(?:key\s*:\s*)?(?:""(?<k>[^""\\]*)""|nameof\((?:[\w.]*\.)?(?<k>\w+)\)|" + KeyClass + @"\.(?<k>T_\w+))$");
            /// <summary>
            /// For string.Format, the first argument counts only when it is Strings.Get of a T_
            /// literal, as in string.Format(Strings.Get("T_X"), a).
            /// </summary>
            static readonly Regex GetOfLiteral = new Regex(@"^(?:SelveVia\.)?(?:Managers\.)?Strings\.Get\s*\(\s*""(?<k>T_\w+)""\s*\)$");

            static IEnumerable<string> Sources()
            {
                string root = AppContext.BaseDirectory;
                // Walks up through parent directories. GetDirectoryName returns null above the
                // root, which ends the loop and fails the NotNull check.
                while (root != null && !Directory.Exists(Path.Combine(root, Parts[0])))
                    root = Path.GetDirectoryName(root);
                Assert.NotNull(root);
                // The files are read lazily each time the sequence is enumerated, so Keys and
                // FormatCalls each read the sources again.
                return Parts.SelectMany(part => Directory.EnumerateFiles(Path.Combine(root, part), "*.cs", SearchOption.AllDirectories))
                    .Select(file => StripComments(File.ReadAllText(file)));
            }

            public static HashSet<string> Keys()
            {
                var keys = new HashSet<string>(StringComparer.Ordinal);
                foreach (string source in Sources())
                {
                    foreach (Match match in Literal.Matches(source))
                        keys.Add(match.Groups[1].Value);
                    foreach (Match match in Member.Matches(source))
                        keys.Add(match.Groups[1].Value);
                    foreach (Match call in Call.Matches(source))
                    {
                        // call.Index + call.Length - 1 is the position of the call's opening
                        // parenthesis, because the Call pattern ends there.
                        var args = Arguments(source, call.Index + call.Length - 1);
                        var key = args.Count > 0 ? KeyExpression.Match(args[0]) : Match.Empty;
                        // string.Format calls add no key here, since their first argument is
                        // format text.
                        if (call.Groups[1].Success && key.Success)
                            keys.Add(key.Groups["k"].Value);
                    }
                }
                return keys;
            }

            public static List<(string key, int count, string where)> FormatCalls()
            {
                var calls = new List<(string, int, string)>();
                foreach (string source in Sources())
                {
                    foreach (Match call in Call.Matches(source))
                    {
                        if (call.Groups[1].Value == "Get")
                            continue;
                        var args = Arguments(source, call.Index + call.Length - 1);
                        if (args.Count == 0)
                            continue;
                        var key = call.Groups[1].Success ? KeyExpression.Match(args[0]) : GetOfLiteral.Match(args[0]);
                        if (!key.Success)
                            continue;
                        // Every argument after the key counts, except that a single new[] { … } or
                        // new object[] { … } argument is unpacked and its non-empty elements are
                        // counted. Strings.Format(k, new[] { a, b, }) counts 2, because the empty
                        // element left by the trailing comma is dropped.
                        int count = args.Count - 1;
                        var array = Regex.Match(count == 1 ? args[1] : "", @"^new\s*(?:object\s*)?\[\s*\]\s*\{(.*)\}$", RegexOptions.Singleline);
                        if (array.Success)
                            count = Arguments("(" + array.Groups[1].Value + ")", 0).Count(arg => arg.Length > 0);
                        // The location is up to 80 characters of source from the start of the
                        // call, for the failure message.
                        calls.Add((key.Groups["k"].Value, count, source.Substring(call.Index, Math.Min(80, source.Length - call.Index))));
                    }
                }
                return calls;
            }

            /// <summary>
            /// The top-level arguments of the call whose opening parenthesis is at open.
            /// </summary>
            static List<string> Arguments(string source, int open)
            {
                var args = new List<string>();
                int depth = 0, start = open + 1;
                for (int i = open; i < source.Length; i++)
                {
                    char c = source[i];
                    // A literal starts at a quote or an apostrophe, or at @ or $ followed by a
                    // quote, @ or $, which covers the prefixes @", $", $@" and @$". The minus one
                    // offsets the loop's i++.
                    if (c == '"' || c == '\'' || ((c == '@' || c == '$') && i + 1 < source.Length && "\"@$".IndexOf(source[i + 1]) >= 0))
                    {
                        i = SkipLiteral(source, i) - 1;
                    }
                    else if (c == '(' || c == '[' || c == '{')
                    {
                        depth++;
                    }
                    else if (c == ')' || c == ']' || c == '}')
                    {
                        // Depth returns to 0 only at the closer that matches the call's own
                        // parenthesis, and that closer ends the final argument.
                        if (--depth == 0)
                        {
                            string last = source.Substring(start, i - start).Trim();
                            if (last.Length > 0 || args.Count > 0)
                                args.Add(last);
                            return args;
                        }
                    }
                    else if (c == ',' && depth == 1)
                    {
                        args.Add(source.Substring(start, i - start).Trim());
                        start = i + 1;
                    }
                }
                return args;
            }

            /// <summary>
            /// The index just past the string or char literal that starts at i (regular, verbatim
            /// or interpolated, holes included).
            /// </summary>
            static int SkipLiteral(string source, int i)
            {
                if (source[i] == '\'')
                {
                    // In a char literal a backslash also skips the next character, so '\'' ends at
                    // its second apostrophe.
                    for (i++; i < source.Length && source[i] != '\''; i++)
                        if (source[i] == '\\') i++;
                    return i + 1;
                }
                bool verbatim = false, interpolated = false;
                // Collects the @ and $ prefixes, in either order, up to the opening quote.
                for (; source[i] != '"'; i++)
                {
                    verbatim |= source[i] == '@';
                    interpolated |= source[i] == '$';
                }
                // holes counts open braces inside interpolation holes. Within a hole, nested
                // strings are skipped recursively and braces nest, so $"{a}" ends at its final
                // quote.
                int holes = 0;
                for (i++; i < source.Length; i++)
                {
                    char c = source[i];
                    if (holes > 0)
                    {
                        if (c == '"' || ((c == '@' || c == '$') && i + 1 < source.Length && source[i + 1] == '"'))
                            i = SkipLiteral(source, i) - 1;
                        else if (c == '{') holes++;
                        else if (c == '}') holes--;
                    }
                    else if (interpolated && c == '{')
                    {
                        // In interpolated text, {{ is an escaped brace and does not open a hole.
                        if (i + 1 < source.Length && source[i + 1] == '{') i++;
                        else holes++;
                    }
                    else if (!verbatim && c == '\\')
                    {
                        // A backslash escapes the next character only in regular strings, because
                        // verbatim strings have no escapes.
                        i++;
                    }
                    else if (c == '"')
                    {
                        // In a verbatim string "" is an escaped quote. Otherwise the quote closes
                        // the literal, and the index past it is returned.
                        if (verbatim && i + 1 < source.Length && source[i + 1] == '"') i++;
                        else return i + 1;
                    }
                }
                // An unterminated literal runs to the end of the source.
                return i;
            }

            static string StripComments(string source)
            {
                var result = new StringBuilder(source.Length);
                for (int i = 0; i < source.Length;)
                {
                    char c = source[i];
                    if (c == '/' && i + 1 < source.Length && (source[i + 1] == '/' || source[i + 1] == '*'))
                    {
                        int end = source[i + 1] == '/' ? source.IndexOf('\n', i) : source.IndexOf("*/", i + 2);
                        end = end < 0 ? source.Length : source[i + 1] == '/' ? end : end + 2;
                        result.Append(' ');
                        i = end;
                    }
                    else if (c == '"' || c == '\'' || ((c == '@' || c == '$') && i + 1 < source.Length && "\"@$".IndexOf(source[i + 1]) >= 0))
                    {
                        int end = SkipLiteral(source, i);
                        result.Append(source, i, end - i);
                        i = end;
                    }
                    else
                    {
                        result.Append(c);
                        i++;
                    }
                }
                return result.ToString();
            }
        }
    }
}
