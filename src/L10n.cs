/*
 * Keeps localized strings for a fixed list of locale codes, read as text assets under Locale/ in
 * Resources, and serves them by section and key. Init registers the codes, reads each locale's
 * Config of name=value lines, then calls SetLocale. SetLocale reloads every section pack of the
 * chosen locale into s_strings and broadcasts LocaleChanged. Lookups read only s_strings, so Init
 * must run first. Notification, tutorial and task packs are stored under section names prefixed
 * with Notification_, Tutorial_ or Task_ to keep them apart from the plain sections.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

public class L10n
{
    /// <summary>
    /// The order must match s_fileSections, because Get uses the enum's integer value as an index
    /// into that array.
    /// </summary>
    public enum LocaleSection
    {
        MainMenu,
        Options,
        GlobalMessages,
        AmbientSplash,
        Hud,
        CatActions,
        Loading
    }

    /// <summary>
    /// Indexed by LocaleSection, so it keeps that enum's order and count.
    /// </summary>
    private static string[] s_fileSections =
    {
        "MainMenu",
        "Options",
        "GlobalMessages",
        "AmbientSplash",
        "Hud",
        "CatActions",
        "Loading"
    };

    /// <summary>
    /// Indexed by the integer value of NormalNotificationEnum in GetNotification, so its order
    /// follows that enum.
    /// </summary>
    private static string[] s_normalNotificationFileSections =
    {
        "MatingFailed",
        "MatingSuccessful",
        "CatEnterCity",
        "EnemyCat",
        "EnemyJoins",
        "LoseFight",
        "LoseFightRat",
        "NewSegment",
        "RatEnter",
        "WinFight",
        "WinFightRat",
        "DoesNotWantMate",
        "CatLeft"
    };

    /// <summary>
    /// Used only to load packs; GetTask takes the name directly.
    /// </summary>
    private static string[] s_taskFileSections =
    {
        "Task3rdSegment",
        "TaskCatNumber",
        "TaskClickCat",
        "TaskFeed",
        "TaskFight",
        "TaskMapCamera",
        "TaskMate",
        "TaskMoveCamera",
        "TaskOpenStatMenu",
        "TaskRotateCamera",
        "TaskSleep"
    };

    /// <summary>
    /// Indexed by the tutorialIndex passed to GetTutorial.
    /// </summary>
    private static string[] s_tutorialFileSections =
    {
        "OptionsInfo",
        "CatMenuInfo",
        "TasksInfo",
        "UnlockSegment",
        "AutoSaveInfo"
    };

    /// <summary>
    /// Keys are the supported locale codes. Each value holds that locale's Config pairs, or null
    /// when it has no Config asset.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> s_validLocales;
    private static string s_locale;
    /// <summary>
    /// Position of s_locale in the enumeration order of s_validLocales; OffsetLocale steps through
    /// the codes by this index.
    /// </summary>
    private static int s_localeIndex;
    /// <summary>
    /// Section name, then key, then the localized text with {n} placeholders.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> s_strings;

    public static void Init(string locale = "en")
    {
        s_strings = new Dictionary<string, Dictionary<string, string>>();

        s_validLocales = new Dictionary<string, Dictionary<string, string>>();
        s_validLocales.Add("en", null);
        s_validLocales.Add("zh", null);
        s_validLocales.Add("bg", null);

        // Configs are read before SetLocale so GetLocale can return the Name entry.
        ParseLocaleConfigs();

        // Unknown codes fall back to English.
        if (!IsLocaleValid(locale))
            locale = "en";

        SetLocale(locale);
    }

    public static string Get(LocaleSection localeSection, string key, params string[] templateValues)
    {

        // A LocaleSection value outside the array's range throws here.
        var fileSection = s_fileSections[(int)localeSection];

        // A missing section or key gives an empty string instead of throwing.
        if (s_strings.ContainsKey(fileSection) && s_strings[fileSection].ContainsKey(key))
        {

            if (templateValues != null && templateValues.Length > 0)
            {
                // For example, a stored "{0} joined" formatted with "X" gives "X joined".
                return string.Format(s_strings[fileSection][key], templateValues);
            }

            return s_strings[fileSection][key];
        }

        return string.Empty;
    }

    public static KeyValuePair<string, string> GetNotification(NormalNotificationEnum notificationType,
        params string[] templateValues)
    {
        var fileSection = "Notification_" + s_normalNotificationFileSections[(int)notificationType];
        // Both Title and Description must be present; otherwise the default pair is returned, with
        // a null key and a null value.
        if (s_strings.ContainsKey(fileSection) && s_strings[fileSection].ContainsKey("Title") &&
            s_strings[fileSection].ContainsKey("Description"))
        {
            // The same template values fill both the title and the description.
            if (templateValues != null && templateValues.Length > 0)
                return new KeyValuePair<string, string>(string.Format(s_strings[fileSection]["Title"], templateValues),
                    string.Format(s_strings[fileSection]["Description"], templateValues));
            return new KeyValuePair<string, string>(s_strings[fileSection]["Title"],
                s_strings[fileSection]["Description"]);
        }

        return new KeyValuePair<string, string>();
    }

    private static KeyValuePair<string, string> GetTitleAndDescription(string key, string keySuffix)
    {
        var fileSection = key + keySuffix;
        // Only the section is checked. A section lacking Title or DescriptionMobile throws
        // KeyNotFoundException, and DescriptionMobile is read instead of Description.
        if (s_strings.ContainsKey(fileSection))
        {
            return new KeyValuePair<string, string>(s_strings[fileSection]["Title"],
                s_strings[fileSection]["DescriptionMobile"]);
        }
        return new KeyValuePair<string, string>();
    }

    public static KeyValuePair<string, string> GetTutorial(int tutorialIndex)
    {
        // An index outside s_tutorialFileSections throws.
        return GetTitleAndDescription("Tutorial_", s_tutorialFileSections[tutorialIndex]);
    }

    public static KeyValuePair<string, string> GetTask(string taskName)
    {
        // Takes the bare name: "TaskFeed" reads section "Task_TaskFeed".
        return GetTitleAndDescription("Task_", taskName);
    }

    public static bool SetLocale(string locale)
    {
        // Asking for the current code returns true without reloading or broadcasting.
        if (locale == s_locale)
            return true;

        if (IsLocaleValid(locale))
        {
            s_locale = locale;
            s_localeIndex = GetLocaleIndex(locale);
            LoadLocale();
            // The broadcast comes after loading, so listeners already read the new strings.
            Messenger.Broadcast("LocaleChanged", MessengerMode.DONT_REQUIRE_LISTENER);
            return true;
        }

        return false;
    }

    public static void OffsetLocale(int offset)
    {
        if (offset == 0)
            return;
        var codeCount = s_validLocales.Keys.Count;
        var codeNames = new string[codeCount];
        s_validLocales.Keys.CopyTo(codeNames, 0);

        // The index wraps at both ends. With three codes, index 0 and offset -1 give 0+3-1 = 2,
        // and index 2 and offset +1 give 2-3+1 = 0.
        if (s_localeIndex + offset < 0)
            s_localeIndex += codeCount + offset;
        else if (s_localeIndex + offset >= codeCount)
        {
            s_localeIndex -= codeCount;
            s_localeIndex += offset;
        }
        else
        {
            s_localeIndex += offset;
        }

        // The modulo also covers larger forward steps: index 2 with offset 5 gives 4, and 4 % 3 =
        // 1.
        var newCode = codeNames[s_localeIndex%codeCount];
        SetLocale(newCode);
    }

    public static string GetLocale()
    {
        // A locale whose Config asset was missing has a null entry here.
        return s_validLocales[s_locale]["Name"];
    }

    public static string GetLocaleCode()
    {
        return s_locale;
    }

    private static void ParseLocaleConfigs()
    {
        // The keys are copied first because assigning s_validLocales[localeCode] while enumerating
        // its Keys would invalidate the enumerator.
        var localeCodes = new string[s_validLocales.Keys.Count];
        s_validLocales.Keys.CopyTo(localeCodes, 0);

        foreach (var localeCode in localeCodes)
        {
            var localeFile = string.Format("Locale/{0}/Config", localeCode);
            var configFile = Resources.Load(localeFile) as TextAsset;

            if (configFile != null)
            {
                // Lines must end in CRLF, and empty lines are dropped.
                var items = configFile.text.Split(new string[] {"\r\n"}, System.StringSplitOptions.RemoveEmptyEntries);

                s_validLocales[localeCode] = new Dictionary<string, string>();
                foreach (var item in items)
                {
                    // Only the first two pieces are kept, so a value containing '=' is cut there.
                    // A line without '=' throws at values[1], and a repeated name throws from Add.
                    var values = item.Split('=');
                    s_validLocales[localeCode].Add(values[0], values[1]);
                }
            }
        }
    }

    private static bool IsLocaleValid(string locale)
    {
        foreach (var locales in s_validLocales)
        {
            if (locale == locales.Key)
                return true;
        }

        return false;
    }

    private static int GetLocaleIndex(string locale)
    {
        var i = 0;
        foreach (var locales in s_validLocales)
        {
            if (locale == locales.Key)
                return i;
            i++;
        }

        // An unknown code maps to index 0.
        return 0;
    }

    private static void LoadLocale()
    {
        // Clearing stops a section that is missing in the new locale from keeping the old locale's
        // text.
        s_strings.Clear();

        foreach (var fileSection in s_fileSections)
        {
            var resourceName = string.Format("Locale/{0}/{1}", s_locale, fileSection);
            ParseLanguagePack(resourceName, fileSection);
        }

        foreach (var fileSection in s_normalNotificationFileSections)
        {
            var resourceName = string.Format("Locale/{0}/Notifications/{1}", s_locale, fileSection);
            ParseLanguagePack(resourceName, "Notification_" + fileSection);
        }

        foreach (var fileSection in s_tutorialFileSections)
        {
            var resourceName = string.Format("Locale/{0}/Tutorial/{1}", s_locale, fileSection);
            ParseLanguagePack(resourceName, "Tutorial_" + fileSection);
        }

        foreach (var fileSection in s_taskFileSections)
        {
            var resourceName = string.Format("Locale/{0}/Tasks/{1}", s_locale, fileSection);
            ParseLanguagePack(resourceName, "Task_" + fileSection);
        }
    }

    private static void ParseLanguagePack(string resourceName, string fileSection)
    {
        var localeFile = Resources.Load(resourceName) as TextAsset;

        if (localeFile != null)
        {
            var values = new List<string>(localeFile.text.Split('['));
            values.RemoveAt(0); //The first is a empty entry, because of the split

            foreach (string text in values)
            {
                List<string> variableNames = null;
                var lines = text.Split('\n');
                // Greedy match from the first '(' to the last ')' of the key line.
                string keyVariablePattern = "\\(.+\\)";
                string key = lines[0];
                // Each block needs a line after its key, or this index throws. A CRLF pack leaves
                // '\r' on the line, which is trimmed as on the key.
                string value = lines[1].TrimEnd('\r');

                var i = 0;
                // Strips the closing bracket and a trailing CR from the key.
                key = key.Trim('\r', ']');
                //Find any variables on the key
                var match = Regex.Match(key, keyVariablePattern);
                if (match.Success)
                {
                    // Drops the parentheses and splits the list on commas, giving "name" and "
                    // city" before trimming.
                    variableNames = new List<string>(key.Substring(match.Index + 1, match.Length - 2).Split(','));
                    //Transform the key to not contain the variable names
                    key = key.Substring(0, match.Index);

                    for (i = 0; i < variableNames.Count; i++)
                    {
                        variableNames[i] = variableNames[i].Trim(' ');
                    }
                }

                //Check for empty values
                if (value.Length > 0)
                {
                    //If this is a key with variables replace the @variable with {i}
                    if (variableNames != null)
                    {

                        i = 0;

                        foreach (var variable in variableNames)
                        {
                            // Each @name is replaced by its position in the list, which matches
                            // the argument order of string.Format.
                            value = value.Replace('@' + variable, '{' + i.ToString() + '}');
                            i++;
                        }
                    }                    

                    if (!s_strings.ContainsKey(fileSection))
                    {
                        s_strings.Add(fileSection, new Dictionary<string, string>());
                    }

                    // The indexer is used, so a repeated key keeps its last value.
                    s_strings[fileSection][key] = value;
                }
            }
        }
    }
}
