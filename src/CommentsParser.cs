/*
 * Loads the current level's per-object text tables from Resources and answers queries for display
 * names, action strings, commented text and static UI text. Awake copies the serialized level
 * number into a shared static and then builds four tables: actions (no language suffix), text and
 * dialogue (suffixed with the selected language code), and generic interactions. Table rows are
 * semicolon-separated, and a row keyed "name" holds column headers. FindIndex picks a column by
 * its header and Lookup reads that column from an object's row. Static text is loaded lazily and
 * falls back to English for missing keys, and every table is static, so all instances share them
 * until OnDestroy clears them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommentsParser : MonoBehaviour
{
    private const string NAME = "name";
    private const string NONE = "none";
    private const string LEVEL = "level";
    private const string TEXT = "text";
    private const string ACTIONS = "actions";
    private const string GENERIC = "generic";
    private const string SEPERATOR = "_";

    private const string DIALOGUE = "dialogue";
    private const string DISPLAY_NAME = "display_name";

    private const string STATIC = "static";

    [SerializeField]
    private string levelNumber;

    /// <summary>
    /// Keyed by the first column of each row, with the remaining columns as the value, so the
    /// header row "name" and each object row line up column by column.
    /// </summary>
    private static Dictionary<string, List<string>> actionList;
    private static Dictionary<string, List<string>> textList;
    /// <summary>
    /// Each key maps to all rows that share it, joined with newlines; see the string-valued Parse.
    /// </summary>
    private static Dictionary<string, string> dialogueList;
    private static Dictionary<string, string> staticTextList;
    private static List<string> genericInteractionList;

    private static string level = string.Empty;
    /// <summary>
    /// Shared by all instances and used to pick a random generic interaction line.
    /// </summary>
    private static System.Random rnd = new System.Random();

    /// <summary>
    /// Index of the '#'-separated variant last chosen by GetText, already reduced modulo the
    /// variant count.
    /// </summary>
    private int commentTextId;

    private int lastTextLength;

    /// <summary>
    /// Set only by dialogue and monologue entries, and kept unchanged by later calls that resolve
    /// plain text.
    /// </summary>
    private string dialogMonologName = string.Empty;
    

    public int GetTextId()
    {
        return commentTextId;
    }

    public void SetTextId(int newID)
    {
        commentTextId = newID;
    }

    public int GetLastTextLength()
    {
        return lastTextLength;
    }

    public string GetDialogOrMonologName()
    {
        return dialogMonologName;
    }

    public string GetLevelNumber()
    {
        return levelNumber;
    }

    public string GetDisplayName(string objName)
    {
        // The "name" row's "display_name" column holds each object's shown name; when that header
        // is missing the index is -1 and the result is an empty string.
        int idx = FindIndex(NAME, DISPLAY_NAME, textList);
        return Lookup(objName, idx, textList);
    }

    public bool HasAction(string objName, string inventoryName)
    {
        // An object has an action with an item when the cell under that item's column is
        // non-empty.
        return GetAction(objName, inventoryName) != string.Empty;
    }

    public string GetAction(string objName, string inventoryName)
    {
        int idx = FindIndex(NAME, inventoryName, actionList);
        return Lookup(objName, idx, actionList);
    }

    public string GetText(string objName, string inventoryName = NONE, int textIdx = 0)
    {
        // The column is chosen by inventory item, so using an item on an object reads a different
        // cell than the "none" column used for a plain look.
        int idx = FindIndex(NAME, inventoryName, textList);

        string szSource = Lookup(objName, idx, textList);

        // Split always yields at least one element, so the modulo below never divides by zero, and
        // an empty cell gives a single empty variant. Example: "Hi#Hello#Hey" with textIdx 4 gives
        // 3 variants and picks index 1, "Hello".
        string[] arrSource = szSource.Trim().Split('#');

        lastTextLength = arrSource.Length;
        SetTextId(textIdx % lastTextLength);


        DialogController.CheckDialogAchievementHack(objName, commentTextId);
        string commentText = arrSource[commentTextId];

        // if the text ID starts with "%", it is replaced by a random generic interaction text
        if (szSource.StartsWith("£"))
        {
            // This test looks at the whole cell, not the chosen variant, so a leading "£" empties
            // every variant.
            commentText = string.Empty;
        }
        else if (commentText.StartsWith("%"))
        {
            // With no item there is no generic reply to give, so a "%" variant yields empty text.
            if (inventoryName == NONE)
            {
                commentText = string.Empty;
            }
            else
            {
                commentText = genericInteractionList[rnd.Next(genericInteractionList.Count)];
            }
        }
        else if (commentText.StartsWith("[dialogue_"))
        {
            // this ID starts with dialogue_, it's a Dialog

            dialogMonologName = commentText.Substring(1, commentText.IndexOf("]") - 1);
            // For "[dialogue_intro]" the closing bracket is at index 15, so Substring(1, 14) gives
            // "dialogue_intro", the key into dialogueList. On a miss TryGetValue leaves
            // commentText null and the result is only the "[dialogue]" prefix.
            if (dialogueList.TryGetValue(dialogMonologName , out commentText) == false)
            {
                Debug.LogError("Dialog key \"" + dialogMonologName + "\" not found. (CommentsParser)");
            }

            commentText = "[dialogue]" + commentText;
        }
        else if (commentText.StartsWith("[monologue_"))
        {
            // this ID starts with monologue_, it's a Monolog
            dialogMonologName = commentText.Substring(1, commentText.IndexOf("]") - 1);

            // Monologues share the dialogue table and are keyed by the full "monologue_..." name.
            if (dialogueList.TryGetValue(dialogMonologName, out commentText) == false)
            {
                Debug.LogError("Monolog key \"" + dialogMonologName + "\" not found. (CommentsParser)");
            }

            commentText = "[monologue]" + commentText;
        }


        return commentText;
    }

    public static string GetStaticText(string key)
    {
        // Loaded on first use; Reset sets it back to null so the next call reloads it for the
        // currently selected language.
        if (staticTextList == null)
        {
            // Assigned before loading, so when the asset is missing later calls do not retry and
            // every key then takes the not-found path.
            staticTextList = new Dictionary<string, string>();

            TextAsset textAsset = GetTextAsset("text_static", true);
            if (textAsset != null)
            {
                Parse(textAsset, out staticTextList);
            }
            else
            {
                Debug.LogError("Unable to locate the \"text_static\" file. (CommentsParser)");
                if (Game.DEBUG_BUILD) { return "KEY: \"" + key + "\" NOT FOUND!!!"; } else { return string.Empty; }
            }
        }

        string result = string.Empty;
        if (staticTextList.TryGetValue(key, out result) == false)
        {
            if (Game.GetSelectedLanguageInfo().code != "en")
            {
                Debug.LogError("(CommentsParser) - Error: Unable to find key \"" + key + "\" in " + Game.GetSelectedLanguageInfo().name + ". Will fallback on English.");

                // attempt to fall back to english
                Dictionary<string, string> englishStaticTextList = new Dictionary<string, string>();

                // The English table is parsed again on each missed key and is not cached.
                TextAsset textAsset = GetTextAsset("text_static", "en");
                if (textAsset != null)
                {
                    Parse(textAsset, out englishStaticTextList);
                }
                else
                {
                    Debug.LogError("Unable to locate the \"text_static\" file. (CommentsParser)");
                    if (Game.DEBUG_BUILD) { return "KEY: \"" + key + "\" NOT FOUND!!!"; } else { return string.Empty; }
                }


                if (englishStaticTextList.TryGetValue(key, out result) == false)
                {
                    Debug.LogError("(CommentsParser) - Error: Unable to find key \"" + key + "\". Will return an empty string.");
                    return string.Empty;
                }
                else
                {
                    // In static text '#' marks a line break, unlike GetText where it separates
                    // variants.
                    return result.Trim().Replace("#", "\n");
                }
            }
            else
            {
                Debug.LogError("(CommentsParser) - Error: Unable to find key \"" + key + "\". Will return an empty string.");
                return string.Empty;
            }
        }

        return result.Trim().Replace("#", "\n");
    }

    public static void Reset()
    {
        staticTextList = null;
    }
    
    /// <summary>
    /// Clearing the shared statics makes the next Awake load its own level's tables, while
    /// GetStaticText reloads on demand.
    /// </summary>
    void OnDestroy()
    {
        actionList = null;
        textList = null;
        dialogueList = null;
        staticTextList = null;
        genericInteractionList = null;

        level = string.Empty;
    }

    private void Awake()
    {
        level = levelNumber;
        // InitLists builds its file names from level, so level must be set first.
        InitLists();
        DialogController.CheckSavedMessage();
    }

    private void InitLists()
    {
        TextAsset textAsset = null;

        // Load and parse the actions
        actionList = new Dictionary<string, List<string>>();
        // Only the action table is loaded without a language suffix.
        textAsset = GetTextAsset("actions_level" + level, false);
        if (textAsset != null)
        {
            Parse(textAsset, out actionList);
        }

        // Load and parse the replies
        textList = new Dictionary<string, List<string>>();
        textAsset = GetTextAsset("text_level" + level, true);
        if (textAsset != null)
        {
            Parse(textAsset, out textList);
        }

        // Load and parse the dialogues
        dialogueList = new Dictionary<string, string>();
        textAsset = GetTextAsset("dialogue_level" + level, true);
        if (textAsset != null)
        {
            Parse(textAsset, out dialogueList);
        }

        // Load and parse the generic interactions
        genericInteractionList = new List<string>();
        textAsset = GetTextAsset("text_generic", true);
        if (textAsset != null)
        {
            Parse(textAsset, out genericInteractionList);
        }
    }

    private static TextAsset GetTextAsset(string fileName, bool addLanguageCode)
    {
        if (addLanguageCode)
        {
            fileName = fileName + SEPERATOR + Game.GetSelectedLanguageInfo().code;
        }
        return GetTextAsset(fileName);
    }

    private static TextAsset GetTextAsset(string fileName, string languageCode)
    {
        fileName = fileName + SEPERATOR + languageCode;
        return GetTextAsset(fileName);
    }

    private static TextAsset GetTextAsset(string fileName)
    {

        return Resources.Load(fileName) as TextAsset;
    }

    /// <summary>
    /// Keeps every non-blank line, trimmed and in file order; used for the generic interaction
    /// lines.
    /// </summary>
    private void Parse(TextAsset textAsset, out List<string> list)
    {
        list = new List<string>();
		
		if (textAsset == null)
		{
			return;
		}

        foreach (string line in textAsset.text.Split('\n'))
        {
            if (line.Trim() != string.Empty)
            {
                list.Add(line.Trim());
            }
        }
    }

    /* Fill the given dictionary with the content of the file.
     * 
     * In settings file, each line starts with a unique key; this key is used to select specific text
     * that has to be printed.
     */
    private void Parse(TextAsset textAsset, out Dictionary<string, List<string>> dic)
    {
        dic = new Dictionary<string, List<string>>();
		
		if (textAsset == null)
		{
			return;
		}

        foreach (string line in textAsset.text.Split('\n'))
        {
            // A line "door;Open;Locked" becomes key "door" with the list ["Open", "Locked"]. Blank
            // lines and lines starting with ';' have an empty key and are skipped.
            string[] slices = line.Trim().Split(';');
            string key = slices[0].Trim();

            if (key == string.Empty)
            {
                // if line is a comment, line is ignored
                continue;
            }

            List<string> value = new List<string>();
            for (int i = 1; i < slices.Length; i++)
            {
                value.Add(slices[i].Trim());
            }

            // For a duplicate key the error is logged and the first row is kept.
            if (dic.ContainsKey(key))
            {
                Debug.LogError("Dictionary contains multiple values for: " + key + " in file " + textAsset.name);
            }
            else
            {
                dic.Add(key, value);
            }
        }
    }

    /// <summary>
    /// Unlike the list form, repeated keys accumulate: each row's columns are rejoined with ';' and
    /// followed by a newline, so rows "k;a;b" and "k;c" give "a;b\nc\n".
    /// </summary>
    private static void Parse(TextAsset textAsset, out Dictionary<string, string> dic)
    {
        dic = new Dictionary<string, string>();

        if (textAsset == null)
        {
            return;
        }

        foreach (string line in textAsset.text.Split('\n'))
        {
            string[] slices = line.Trim().Split(';');
            string key = slices[0].Trim();

            if (key == string.Empty)
            {
                // if line is a comment, line is ignored
                continue;
            }

            if (dic.ContainsKey(key) == false)
            {
                dic.Add(key, string.Empty);
            }

            string content = dic[key];

            string slice = string.Empty;
            for (int i = 1; i < slices.Length; i++)
            {
                slice = slices[i].Trim();

                if (i < slices.Length-1)
                {
                    slice += ";";
                }

                content += slice;
            }

            dic[key] = content + "\n";
        }
    }

    /// <summary>
    /// Returns the column of target in the row named by key, or -1 when the table, that row or the
    /// target is missing.
    /// </summary>
    private int FindIndex(string key, string target, Dictionary<string, List<string>> source)
    {
        if (source == null)
        {
            return -1;
        }

        List<string> list;
        if (source.TryGetValue(key, out list))
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == target)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// An index of -1 or a missing object row both give an empty string; found cells are trimmed.
    /// </summary>
    private string Lookup(string key, int idx, Dictionary<string, List<string>> source)
    {
        if (idx == -1)
        {
            return string.Empty;
        }

        List<string> list;
        if (source.TryGetValue(key, out list))
        {
            return list[idx].Trim();
        }
        return string.Empty;
    }
}
