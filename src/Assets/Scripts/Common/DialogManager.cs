/*
 * Turns per-language dialogue text into conversations and serves them to the game. Parse reads a
 * source file into keyed Conversation objects, each an ordered list of Dialog lines, and
 * SaveToBytesFiles writes them as a binary .bytes resource. Load reads that resource back field by
 * field in the same order and caches one table per language. GetConversation looks in the current
 * language first and then in English, and GetSentence flattens a conversation into one string. The
 * static cache is shared by all callers and is emptied after a save, so new files are read on the
 * next lookup.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 대화의 한 마디 (말하는 사람과 내용)
/// </summary>
public class Dialog
{
    /// <summary>
    /// An empty Person means the text is shown with no speaker label.
    /// </summary>
    public string Person;
    public string Text { get; set; }

    public Dialog(string person, string text)
    {
        this.Person = person;
        this.Text = text;
    }
}

/// <summary>
/// 대화 (Dialog 의 목록). 문장(Sentence)은 사람이 없는 한 마디짜리 대화이다.
/// </summary>
public class Conversation : IEnumerable<Dialog>
{
    List<Dialog> _list = new List<Dialog>();
    public string Key;

    public int Count
    {
        get { return this._list.Count; }
    }

    public Dialog this[int index]
    {
        get { return this._list[index]; }
    }

    public void AddDialog(string person, string text)
    {
        this._list.Add(new Dialog(person, text));
    }

    public void RemoveAt(int index)
    {
        this._list.RemoveAt(index);
    }

    /// <summary>
    /// 모든 마디를 "사람: 내용" 줄로 이어 붙인다 (사람이 없으면 내용만)
    /// </summary>
    public string AllString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (Dialog dialog in this._list)
        {
            if (0 < sb.Length)
            {
                sb.Append('\n');
            }
            if (!string.IsNullOrEmpty(dialog.Person))
            {
                sb.Append(dialog.Person).Append(": ");
            }
            sb.Append(dialog.Text);
        }
        return sb.ToString();
    }

    public IEnumerator<Dialog> GetEnumerator()
    {
        return this._list.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this._list.GetEnumerator();
    }
}

/// <summary>
/// 언어별 문장과 대화. 원본은 Assets/Dialogs/&lt;언어&gt;.txt (UTF-8):
///   # 주석
///   [KEY]   문장: 다음 줄들(다음 머리까지)이 한 문장이 된다
///   {KEY}   대화: 한 줄이 한 마디, "사람: 내용" (사람은 비워도 된다), 내용의 \n 은 줄바꿈
/// SaveToBytesFiles 가 Resources/Dialogs/&lt;언어&gt;.bytes 로 바꾸고, GetSentence/GetConversation 이 읽는다.
/// 현재 언어에 없는 키는 영어에서 찾는다.
/// </summary>
public class DialogManager
{
    const string Folder = "Dialogs";
    const string DefaultLanguage = "English";
    static Dictionary<string, Dictionary<string, Conversation>> _cache = new Dictionary<string, Dictionary<string, Conversation>>();

    public static string GetSentence(string key)
    {
        Conversation conversation = GetConversation(key);
        if (null == conversation)
        {
            Debug.Log("NOT FOUND SENTENCE = " + key);
            // Returning the key itself lets a missing entry show up on screen instead of failing.
            return key;
        }
        return conversation.AllString();
    }

    public static Conversation GetConversation(string key)
    {
        Conversation conversation;
        // The English table is only consulted when the current language lacks the key.
        if (Load(PuzzleModel.Language()).TryGetValue(key, out conversation) || Load(DefaultLanguage).TryGetValue(key, out conversation))
        {
            return conversation;
        }
        return null;
    }

    static Dictionary<string, Conversation> Load(string language)
    {
        Dictionary<string, Conversation> table;
        if (_cache.TryGetValue(language, out table))
        {
            return table;
        }

        table = new Dictionary<string, Conversation>();
        // A missing resource still caches an empty table, so that language is not retried until
        // the cache is cleared.
        TextAsset asset = Resources.Load(Folder + "/" + language, typeof(TextAsset)) as TextAsset;
        if (null != asset)
        {
            // The layout must match SaveToBytesFiles: an int count, then for each conversation its
            // key, an int line count and person/text string pairs, with strings length-prefixed by
            // BinaryWriter.
            BinaryReader reader = new BinaryReader(new MemoryStream(asset.bytes), System.Text.Encoding.UTF8);
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                Conversation conversation = new Conversation();
                conversation.Key = reader.ReadString();
                int dialogs = reader.ReadInt32();
                for (int k = 0; k < dialogs; ++k)
                {
                    string person = reader.ReadString();
                    conversation.AddDialog(person, reader.ReadString());
                }
                // A repeated key replaces the earlier conversation.
                table[conversation.Key] = conversation;
            }
        }
        _cache[language] = table;
        return table;
    }

    /// <summary>
    /// 원본 텍스트 파일들을 Resources/Dialogs/&lt;파일 이름&gt;.bytes 로 만든다
    /// </summary>
    public void SaveToBytesFiles(string[] txtFiles)
    {
        string outFolder = Path.Combine(Path.Combine(Application.dataPath, "Resources"), Folder);
        Directory.CreateDirectory(outFolder);

        foreach (string txtFile in txtFiles)
        {
            List<Conversation> list = this.Parse(File.ReadAllLines(txtFile, System.Text.Encoding.UTF8));
            string outFile = Path.Combine(outFolder, Path.GetFileNameWithoutExtension(txtFile) + ".bytes");
            using (BinaryWriter writer = new BinaryWriter(File.Create(outFile), System.Text.Encoding.UTF8))
            {
                writer.Write(list.Count);
                foreach (Conversation conversation in list)
                {
                    writer.Write(conversation.Key);
                    writer.Write(conversation.Count);
                    foreach (Dialog dialog in conversation)
                    {
                        writer.Write(dialog.Person);
                        writer.Write(dialog.Text);
                    }
                }
            }
            Debug.Log("DIALOG " + txtFile + " -> " + outFile + " (" + list.Count + ")");
        }
        // Dropping every cached table makes the next lookup reload the freshly written files.
        _cache.Clear();
    }

    List<Conversation> Parse(string[] lines)
    {
        List<Conversation> list = new List<Conversation>();
        Conversation current = null;
        bool isSentence = false;
        System.Text.StringBuilder sentence = new System.Text.StringBuilder();

        foreach (string raw in lines)
        {
            string line = raw.TrimEnd();
            // Only lines whose first character is '#' are skipped, inside sentences too; only the
            // end of a line is trimmed, so an indented '#' is kept as text.
            if (line.StartsWith("#"))
            {
                continue;
            }
            // A header needs at least one character between its brackets, so "[]" is not a header.
            // Lines before the first header are ignored.
            if (2 < line.Length && ((line[0] == '[' && line.EndsWith("]")) || (line[0] == '{' && line.EndsWith("}"))))
            {
                if (isSentence)
                {
                    // A sentence is only known to be complete when the next header arrives, so the
                    // collected lines are stored then as one speaker-less line.
                    current.AddDialog(string.Empty, sentence.ToString().Trim());
                }
                current = new Conversation();
                current.Key = line.Substring(1, line.Length - 2).Trim();
                list.Add(current);
                isSentence = line[0] == '[';
                sentence.Length = 0;
            }
            else if (null != current && isSentence)
            {
                // Blank lines are kept inside a sentence. The outer whitespace is trimmed once the
                // sentence is stored.
                sentence.Append(line).Append('\n');
            }
            else if (null != current && 0 < line.Trim().Length)
            {
                int colon = line.IndexOf(':');
                string person = colon < 0 ? string.Empty : line.Substring(0, colon).Trim();
                // With no colon, colon is -1, so the whole line becomes the text with no speaker.
                // For example "Ann: Hi\nthere" gives person "Ann" and text "Hi", a line break,
                // "there".
                current.AddDialog(person, line.Substring(colon + 1).Trim().Replace("\\n", "\n"));
            }
        }
        // The last sentence has no following header, so it is stored here.
        if (isSentence)
        {
            current.AddDialog(string.Empty, sentence.ToString().Trim());
        }
        return list;
    }
}
