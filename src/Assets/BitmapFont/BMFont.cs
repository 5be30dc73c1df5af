/*
 * Loads a binary bitmap font from Resources and draws text with it in Unity's immediate-mode GUI,
 * one glyph quad at a time, and can reveal characters gradually like typing. The constructor picks
 * a resolution folder and parses the file into _letters, a map from character code to glyph.
 * SplitSentence uses the same width and wrap rules as drawing to cut text into pages that fit a
 * rectangle. The Draw methods lay text out in GUI-resolution pixels and scale each glyph to the
 * screen. Typing state is shared by every draw on one instance: ResetTypingCount restarts it, and
 * TypingIsCompleted reports on the latest draw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class BMFont {
    /// <summary>
    /// Seconds per revealed character: one more character shows for each 0.1 s of accumulated frame
    /// time.
    /// </summary>
    private static readonly float _typeGapTime = 0.1f;
    
    private BMInfo _info = new BMInfo();
    private BMCommon _common = new BMCommon();
    private BMPages _pages = new BMPages();
    private BMChar[] _chars;
    private BMKerningPair[] _kerningPairs;
    
    /// <summary>
    /// Maps a character code (as uint) to its BMChar; when ids repeat, the first glyph is kept.
    /// </summary>
    private Hashtable _letters = new Hashtable();
    /// <summary>
    /// Caches page textures by name so each one is loaded only once.
    /// </summary>
    private Hashtable _textures = new Hashtable();
    /// <summary>
    /// Scratch list, reused to hold one word's glyphs between measuring the word and placing it.
    /// </summary>
    private List<BMChar> _wordChars = new List<BMChar>();

    private GameObject _parent;
    private AudioSource _typingAudioSource;
    /// <summary>
    /// Number of characters the last DrawStringOnGUI call walked through, whether drawn or held
    /// back by typing.
    /// </summary>
    private int _typingAll;
    /// <summary>
    /// How many characters may show this frame, derived from elapsed time.
    /// </summary>
    private int _typingToPosition;
    /// <summary>
    /// The reveal limit from the previous draw. After a reset it is -1, so the first frame counts
    /// as progress for the typing sound.
    /// </summary>
    private int _typingToLastPosition = -1;
    /// <summary>
    /// Number of glyphs drawn so far in the current draw; drawing stops once it reaches
    /// _typingToPosition.
    /// </summary>
    private int _typingCurrentPosition;
    private float _typingDeltaTime;
    /// <summary>
    /// Vertical nudge in GUI pixels added to every glyph for Chinese and Japanese.
    /// </summary>
    private float _languageOffset;
    
    public bool IsTyping;
    public bool WordWrap = true;
    public int Leading;
    public int Spacing;
    public AudioClip TypingAudioClip;
    
    private bool _isPlayTypingAudio = true;
    
    public BMFont(GameObject parent, string language, string gui) {
        _parent = parent;
        _typingAudioSource = _parent.audio;
        WordWrap = PuzzleModel.WordWrap();
        
        const string sizeSmall = "320x480";
        const string sizeNormal = "480x800";
        const string sizeLarge = "640x960";
        const string sizeLarger = "768x1024";
        
        string size;
        // Picks the font folder from the GUI width: 320, 640 and 768 have their own sets, and any
        // other width uses 480x800.
        switch ((int)PuzzleModel.GUIResolution.x) {
            case 320: size = sizeSmall; break;
            case 640: size = sizeLarge; break;
            case 768: size = sizeLarger; break;
            default: size = sizeNormal; break;
        }
        
        LoadCharsFromFile("GUI2/" + size + "/" + language);
        
        if (PuzzleModel.Language().Equals("Chinese") || PuzzleModel.Language().Equals("Japanese")) {
            _languageOffset = -2.5f;
        } else {
            _languageOffset = 0;
        }
    }

    public int FontSize {
        get { return _info.fontSize; }
    }

    /// <summary>
    /// After the four-byte header, each block is an id byte and a 32-bit size, followed by that
    /// block's fields in file order. The pages block sizes its array from the page count in the
    /// common block, so the common block must come first. Returns false and leaves _letters empty
    /// when the asset is missing.
    /// </summary>
    private bool LoadCharsFromFile(string filePath) {
        TextAsset asset = Resources.Load(filePath, typeof(TextAsset)) as TextAsset;
        if (null == asset) {
            Debug.Log("NOT FOUND BITMAP FONT = " + filePath);
            return false;
        }
        Stream stream = new MemoryStream(asset.bytes);
        BinaryReader reader = new BinaryReader(stream);
        
        reader.ReadBytes(4);
        
        while (stream.Position < stream.Length) {
            uint size, count;
            byte byteValue;
            byte[] bytes = new byte[255];
            int offset;
    
            byte blockId = reader.ReadByte();
            switch (blockId) {
                 case 1: // info
                    size = reader.ReadUInt32();
                    #region
                    _info.fontSize = reader.ReadInt16();
                    _info.bitField = reader.ReadByte();
                    _info.charSet = reader.ReadByte();
                    _info.stretchH = reader.ReadUInt16();
                    _info.aa = reader.ReadByte();       // Smoothing (1 = enabled)
                    _info.paddingUp = reader.ReadByte();
                    _info.paddingRight = reader.ReadByte();
                    _info.paddingDown = reader.ReadByte();
                    _info.paddingLeft = reader.ReadByte();
                    _info.spacingHoriz = reader.ReadByte();
                    _info.spacingVert = reader.ReadByte();
                    _info.outline = reader.ReadByte();  // Add this many pixels outside each glyph (1 = outline enabled)
                    // Name of the TTF font file.
                    offset = 0;
                    // Reads the name up to its terminating zero byte; the zero is consumed but not
                    // kept.
                    while ((byteValue = reader.ReadByte()) != 0) {
                        bytes[offset++] = byteValue;
                    }
                    bytes[offset] = 0;
                    _info.fontName = System.Text.Encoding.ASCII.GetString(bytes, 0, offset);
                     #endregion
                    break;
                 case 2: // common
                    size = reader.ReadUInt32();
                    #region
                    _common.lineHeight = reader.ReadUInt16();   // This is the same as specified in the info block
                    _common.baseLine = reader.ReadUInt16();     // The number of pixels from the absolute top of the line to the base of the characters
                    _common.scaleW = reader.ReadUInt16();       // The width of the texture, normally used to scale the x pos of the character image
                    _common.scaleH = reader.ReadUInt16();       // The height of the texture, normally used to scale the y pos of the character image
                    _common.pages = reader.ReadUInt16();        // The number of texture pages included in the font
                    _common.bitField = reader.ReadByte();       // Bits 0-6: Reserved (0), 7: packed (1)
                    _common.alphaChnl = reader.ReadByte();      // Set to 0 if the channel holds the glyph data, 1 if it holds the outline, 2 if it is set to the grey component
                    _common.redChnl = reader.ReadByte();        // Set to 0 if the channel holds the glyph data, 1 if it holds the outline, 2 if it is set to the grey component
                    _common.greenChnl = reader.ReadByte();      // Set to 0 if the channel holds the glyph data, 1 if it holds the outline, 2 if it is set to the grey component
                    _common.blueChnl = reader.ReadByte();       // Set to 0 if the channel holds the glyph data, 1 if it holds the outline, 2 if it is set to the grey component
                     #endregion
                    break;
                 case 3: // pages
                    size = reader.ReadUInt32();
                    #region
                    _pages.pageNames = new string[_common.pages];
                    for (int i = 0; i < _common.pages; i++) {
                        offset = 0;
                        while ((byteValue = reader.ReadByte()) != 0) {
                            bytes[offset++] = byteValue;
                        }
                        bytes[offset] = 0;
                        // Stores page names without .png; DrawCharOnGUI passes these names to
                        // BaseMenu.LoadTexture.
                        _pages.pageNames[i] = System.Text.Encoding.ASCII.GetString(bytes, 0, offset).Replace(".png", string.Empty);
                    }
                     #endregion
                    break;
                 case 4: // chars
                    size = reader.ReadUInt32();
                    #region
                    // Each glyph record is 20 bytes, so the count is the block size over 20. For
                    // example, 1900 bytes hold 95 glyphs.
                    const int charSize = 20;
                    count = size / charSize;
                    _chars = new BMChar[count];
    
                    for (int i = 0; i < count; i++) {
                        _chars[i] = new BMChar();
    
                        _chars[i].id = reader.ReadUInt32();
                        _chars[i].x = reader.ReadUInt16();
                        _chars[i].y = reader.ReadUInt16();
                        _chars[i].width = reader.ReadUInt16();
                        _chars[i].height = reader.ReadUInt16();
                        _chars[i].xoffset = reader.ReadInt16();
                        _chars[i].yoffset = reader.ReadInt16();
                        _chars[i].xadvance = reader.ReadInt16();
                        _chars[i].page = reader.ReadByte();
                        _chars[i].chnl = reader.ReadByte();
                    }
                    #endregion
                    break;
                 case 5: // kerningpairs
                    size = reader.ReadUInt32();
                    #region
                    // Each kerning record is 10 bytes: two 32-bit ids and a 16-bit amount.
                    const int pairSize = 10;
                    count = size / pairSize;
                    _kerningPairs = new BMKerningPair[count];
    
                    for (int i = 0; i < count; i++) {
                        _kerningPairs[i] = new BMKerningPair();
    
                        _kerningPairs[i].first = reader.ReadUInt32();
                        _kerningPairs[i].second = reader.ReadUInt32();
                        _kerningPairs[i].amount = reader.ReadInt16();
                    }
                    #endregion
                    break;
                 default:
                    Debug.Log("Unkonw BMFont block = " + blockId + ", " + filePath);
                    break;
            }
        }
        // Builds the lookup table and gives each glyph the name of its page texture.
        foreach (BMChar bmc in _chars) {
            if (!_letters.ContainsKey(bmc.id)) {
                bmc.textureName = _pages.pageNames[bmc.page];
                _letters.Add(bmc.id, bmc);
            }
        }
        
        return true;
    }

    /// <summary>
    /// Positions are in GUI-resolution pixels and are scaled by GUIScaleX/Y to the screen. While
    /// typing, a glyph past the reveal limit is skipped. The counter does not advance when a glyph
    /// is skipped, so every later glyph in the same draw is skipped too.
    /// </summary>
    public void DrawCharOnGUI(Vector2 position, BMChar bmc) {
        if (IsTyping && _typingToPosition <= _typingCurrentPosition) {
            return;
        }
        
        Texture tex;
        if (_textures.ContainsKey(bmc.textureName)) {
            tex = _textures[bmc.textureName] as Texture;
        } else {
            tex = BaseMenu.LoadTexture(bmc.textureName);
            _textures.Add(bmc.textureName, tex);
        }
        
        // Texture coordinates start at the bottom-left, while glyph y counts from the top, so v is
        // one minus the glyph's bottom edge. Example: y 10 and height 20 on a 256-pixel page give
        // v = 1 - 30/256 and a height of 20/256.
        float w = (float)bmc.width / tex.width;
        float h = (float)bmc.height / tex.height;
        GUI.DrawTextureWithTexCoords(
            new Rect((position.x + bmc.xoffset) * PuzzleModel.GUIScaleX, (position.y + bmc.yoffset + _languageOffset) * PuzzleModel.GUIScaleY, 
                bmc.width * PuzzleModel.GUIScaleX, bmc.height * PuzzleModel.GUIScaleY),
            tex, new Rect((float)bmc.x / tex.width, 1.0f - (float)(bmc.y + bmc.height) / tex.height, w, h), true
        );
        _typingCurrentPosition++;
        
        // Plays the click once per frame that revealed new text, on the glyph that reaches the
        // limit, and never for a space (code 32). It needs a TypingAudioClip and an AudioSource on
        // the parent.
        if (_isPlayTypingAudio && null != _typingAudioSource && null != TypingAudioClip && _typingToLastPosition < _typingToPosition && _typingToPosition == _typingCurrentPosition && 32u != bmc.id) {
            _typingAudioSource.clip = TypingAudioClip;
            _typingAudioSource.loop = false;
            _typingAudioSource.volume = 1.0f;
            _typingAudioSource.Play();
        }
    }
    
    /// <summary>
    /// Returns null and draws nothing when the font has no glyph for the character.
    /// </summary>
    public BMChar DrawCharOnGUI(Vector2 position, char ch) {
        BMChar bmc = _letters[(uint)ch] as BMChar;
        
        if (null != bmc) {
            DrawCharOnGUI(position, bmc);
            return bmc;
        }
        
        Debug.Log("NO CHAR = " + ch);
        return null;
    }
    
    /// <summary>
    /// Draws on one line with no wrapping; a character without a glyph leaves a gap of fontSize
    /// pixels.
    /// </summary>
    public void DrawWordOnGUI(float xoffset, float yoffset, string word) {
        foreach (char c in word) {
            BMChar bmc = _letters[(uint)c] as BMChar;
            if (null != bmc) {
                DrawCharOnGUI(new Vector2(xoffset, yoffset), bmc);
                xoffset += bmc.xadvance + Spacing;
            } else {
                xoffset += _info.fontSize;
            }
        }
    }
    
   /**********
   * Sentence
   **********/
    public Conversation SplitSentence(float left, float top, float width, float height, Conversation conversation) {
        Conversation newConversation = new Conversation();
        newConversation.Key = conversation.Key;
        foreach (Dialog dialog in conversation) {
            string[] sentences = SplitSentence(new Rect(left * PuzzleModel.GUIResolution.x, top * PuzzleModel.GUIResolution.y, width * PuzzleModel.GUIResolution.x, height * PuzzleModel.GUIResolution.y), dialog.Text);
            for (int k = 0; k < sentences.Length; k++) {
                newConversation.AddDialog(dialog.Person, sentences[k]);
            }
        }
        
        // Walks backwards so RemoveAt does not shift entries not yet checked, and drops pages that
        // hold only whitespace.
        int last = newConversation.Count - 1;
        for (int i = last; 0 <= i; i--) {
            if (newConversation[i].Text.Trim().Equals(string.Empty) || newConversation[i].Text.Trim().Equals('\n')) {
                newConversation.RemoveAt(i);
            }
        }
        
        return newConversation;
    }
    
    /// <summary>
    /// Same pagination, for a rectangle already given in GUI-resolution pixels.
    /// </summary>
    public Conversation SplitSentence(Rect rect, Conversation conversation) {
        Conversation newConversation = new Conversation();
        newConversation.Key = conversation.Key;
        foreach (Dialog dialog in conversation) {
            string[] sentences = SplitSentence(rect, dialog.Text);
            for (int k = 0; k < sentences.Length; k++) {
                newConversation.AddDialog(dialog.Person, sentences[k]);
            }
        }
        
        int last = newConversation.Count - 1;
        for (int i = last; 0 <= i; i--) {
            if (newConversation[i].Text.Trim().Equals(string.Empty) || newConversation[i].Text.Trim().Equals('\n')) {
                newConversation.RemoveAt(i);
            }
        }
        
        return newConversation;
    }
    
    /// <summary>
    /// A wrap or an explicit line break adds '\n' and moves down by lineHeight plus Leading. When
    /// two more lines would pass the height, the page is closed instead. Example: height 100 and a
    /// line step of 32 put breaks at y 32 and 64; the next break gives 64 + 64 = 128 &gt; 100, so
    /// it starts a new page and each page holds three lines.
    /// </summary>
    private string[] SplitSentence(Rect rect, string text) {
        float xoffset = 0;
        float yoffset = 0;
        List<string> result = new List<string>();
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        string[] split = text.Split('\n');
        
        foreach (string sentence in split) {
            if (WordWrap) {
                // Words are rejoined with single spaces, so tabs become spaces in the pages.
                string[] words = sentence.Split(new char[] {' ', '\t'});
                for (int i = 0; i < words.Length; i++) {
                    string word = words[i];
                    int wordWidth = 0;
                    _wordChars.Clear();
                    foreach (char c in word) {
                        BMChar bmc = _letters[(uint)c] as BMChar;
                        if (null == bmc) {
                            // A character with no glyph is measured as '?', which matches how it
                            // is drawn.
                            bmc = _letters[(uint)'?'] as BMChar;
                        }
                        if (0 < _wordChars.Count) {
                            wordWidth += Spacing;
                        }
                        wordWidth += bmc.xadvance;
                        _wordChars.Add(bmc);
                    }
                    
                    // Wraps before a word that would overrun the width, unless it is first on its
                    // line, so an overlong word stays whole and overflows.
                    if (0 < xoffset && rect.width < (xoffset + Spacing + wordWidth)) {
                        xoffset = 0;
                        if (0 < yoffset && rect.height < (yoffset + (_common.lineHeight + Leading) * 2)) {
                            yoffset = 0;
                            result.Add(sb.ToString());
                            sb.Length = 0;
                        } else {
                            yoffset += _common.lineHeight + Leading;
                            sb.Append('\n');
                        }
                    }
                    
                    foreach (BMChar bmc in _wordChars) {
                        xoffset += bmc.xadvance + Spacing;
                    }
                    
                    sb.Append(word);
                    if (i < (words.Length - 1)) {
                        BMChar space = _letters[(uint)' '] as BMChar;
                        if (null != space) {
                            xoffset += space.xadvance + Spacing;
                        }
                        sb.Append(' ');
                    }
                }
            } else {
                // Without word wrap, each character is tested against its own glyph width, and
                // characters with no glyph are left out of the page text.
                foreach (char c in sentence) {
                    BMChar bmc = _letters[(uint)c] as BMChar;
                    if (null != bmc) {
                        if (0 < xoffset && rect.width < (xoffset + Spacing + bmc.width)) {
                            xoffset = 0;
                            if (0 < yoffset && rect.height < (yoffset + (_common.lineHeight + Leading) * 2)) {
                                yoffset = 0;
                                result.Add(sb.ToString());
                                sb.Length = 0;
                            } else {
                                yoffset += _common.lineHeight + Leading;
                                sb.Append('\n');
                            }
                        }
                        
                        sb.Append(c);
                        // A space at the start of a line takes no width.
                        if (' ' != c || 0 != xoffset) {
                            xoffset += bmc.xadvance + Spacing;
                        }
                    }
                }
            }
            // Every source line ends with a break, and that break can itself close the page.
            xoffset = 0;
            if (0 < yoffset && rect.height < (yoffset + (_common.lineHeight + Leading) * 2)) {
                yoffset = 0;
                result.Add(sb.ToString());
                sb.Length = 0;
            } else {
                yoffset += _common.lineHeight + Leading;
                sb.Append('\n');
            }
        }
        
        // Keeps the final partial page; when the last break closed a page, nothing is left to add.
        if (0 < sb.Length) {
            result.Add(sb.ToString());
        }
        
        return result.ToArray();
    }
    
    /// <summary>
    /// Lays text out from the top-left of rect in GUI-resolution pixels; rect.height is never
    /// enforced. Each call adds this frame's Time.deltaTime to the typing clock, so drawing more
    /// than once per frame with one instance speeds up the reveal. With isAutoReturn false, only
    /// '\n' starts a new line.
    /// </summary>
    private void DrawStringOnGUI(Rect rect, string sentence, int offsetTypingToPosition, bool isAutoReturn = true) {
        if (_letters.Count == 0) {
            return;
        }
        
        _typingAll = 0;
        _typingCurrentPosition = 0;
        _typingDeltaTime += Time.deltaTime;
        // Example: after 1.25 s with offset 0 the limit is 12 characters; a positive offset shows
        // that many characters early.
        _typingToPosition = (int)(_typingDeltaTime / _typeGapTime) + offsetTypingToPosition;
        
        float xoffset = 0;
        float yoffset = 0;
        string[] split = sentence.Split('\n');
        foreach (string line in split) {
            if (WordWrap) {
                string[] words = line.Split(new char[] {' ', '\t'});
                for (int i = 0; i < words.Length; i++) {
                    string word = words[i];
                    int wordWidth = 0;
                    _wordChars.Clear();
                    foreach (char c in word) {
                        BMChar bmc = _letters[(uint)c] as BMChar;
                        if (null == bmc) {
                            bmc = _letters[(uint)'?'] as BMChar;
                        }
                        if (0 < _wordChars.Count) {
                            wordWidth += Spacing;
                        }
                        wordWidth += bmc.xadvance;
                        _wordChars.Add(bmc);
                    }
                    
                    if (isAutoReturn && 0 < xoffset && rect.width < (xoffset + Spacing + wordWidth)) {
                        xoffset = 0;
                        yoffset += _common.lineHeight + Leading;
                    }
                    
                    foreach (BMChar bmc in _wordChars) {
                        DrawCharOnGUI(new Vector2(rect.xMin + xoffset, rect.yMin + yoffset), bmc);
                        // Every glyph counts toward _typingAll, drawn or not, so TypingIsCompleted
                        // can compare it with the limit.
                        _typingAll++;
                        xoffset += bmc.xadvance + Spacing;
                    }
                    
                    if (i < (words.Length - 1)) {
                        // Spaces between words are drawn as glyphs, so each takes a typing step.
                        BMChar space = DrawCharOnGUI(new Vector2(rect.xMin + xoffset, rect.yMin + yoffset), ' ');
                        _typingAll++;
                        if (null != space) {
                            xoffset += space.xadvance + Spacing;
                        }
                    }
                }
            } else {
                foreach (char c in line) {
                    BMChar bmc = _letters[(uint)c] as BMChar;
                    if (null == bmc) {
                        bmc = _letters[(uint)'?'] as BMChar;
                    }
                    if (isAutoReturn && 0 < xoffset && rect.width < (xoffset + Spacing + bmc.width)) {
                        xoffset = 0;
                        yoffset += _common.lineHeight + Leading;
                    }
                    
                    // A space at the start of a line is neither drawn nor counted.
                    if (' ' != c || 0 != xoffset) {
                        DrawCharOnGUI(new Vector2(rect.xMin + xoffset, rect.yMin + yoffset), bmc);
                        _typingAll++;
                        xoffset += bmc.xadvance + Spacing;
                    }
                }
            }
            xoffset = 0;
            yoffset += _common.lineHeight + Leading;
        }
        
        // Saved for TypingIsCompleted and for the typing-sound test on the next frame.
        _typingToLastPosition = _typingToPosition;
    }

    /// <summary>
    /// Fractions of the GUI resolution. For example, 0.065 of a 480-wide layout puts the left edge
    /// at 31.2.
    /// </summary>
    public void DrawStringOnGUIAtRatioPosition(float left, float top, float width, float height, string sentence, int offsetTypingToPosition = 0, bool isAutoReturn = true) {
        DrawStringOnGUI(new Rect(left * PuzzleModel.GUIResolution.x, top * PuzzleModel.GUIResolution.y, width * PuzzleModel.GUIResolution.x, height * PuzzleModel.GUIResolution.y), sentence, offsetTypingToPosition, isAutoReturn);
    }

    /// <summary>
    /// Measures the text as one line: glyph advances plus Spacing between glyphs, with '?' for
    /// missing ones. It then centers the line on a point given as fractions of the GUI resolution.
    /// Example: x 0.5 at width 480 and a 100-pixel line start at 190. The top is raised by
    /// lineHeight/1.6, and the extra 4 pixels give the wrap test slack.
    /// </summary>
    public void DrawCenterStringOnGUI(float x, float y, string sentence, int offsetTypingToPosition = 0, bool isAutoReturn = true) {
        float width = 0;
        for (int i = 0; i < sentence.Length; i++) {
            char c = sentence[i];
            BMChar bmc = _letters[(uint)c] as BMChar;
            if (null == bmc) {
                bmc = _letters[(uint)'?'] as BMChar;
            }
            if (0 == i) {
                width += bmc.xadvance;
            } else {
                width += Spacing + bmc.xadvance;
            }
        }
        
        Vector2 guiResolution = PuzzleModel.GUIResolution;
        DrawStringOnGUI(new Rect(guiResolution.x * x - (width / 2), guiResolution.y * y - (_common.lineHeight / 1.6f), width + 4, _common.lineHeight), sentence, offsetTypingToPosition, isAutoReturn);
    }

    /// <summary>
    /// Same as the overload above, but the point is already in GUI-resolution pixels.
    /// </summary>
    public void DrawCenterStringOnGUI(Vector2 position, string sentence, int offsetTypingToPosition = 0, bool isAutoReturn = true) {
        float width = 0;
        for (int i = 0; i < sentence.Length; i++) {
            char c = sentence[i];
            BMChar bmc = _letters[(uint)c] as BMChar;
            if (null == bmc) {
                bmc = _letters[(uint)'?'] as BMChar;
            }
            if (0 == i) {
                width += bmc.xadvance;
            } else {
                width += Spacing + bmc.xadvance;
            }
        }
        
        DrawStringOnGUI(new Rect(position.x - (width / 2), position.y - (_common.lineHeight / 1.6f), width + 4, _common.lineHeight), sentence, offsetTypingToPosition, isAutoReturn);
    }
    
    /// <summary>
    /// The right edge of the measured line sits at the fractional point.
    /// </summary>
    public void DrawRightStringOnGUI(float x, float y, string sentence, int offsetTypingToPosition = 0, bool isAutoReturn = true) {
        float width = 0;
        for (int i = 0; i < sentence.Length; i++) {
            char c = sentence[i];
            BMChar bmc = _letters[(uint)c] as BMChar;
            if (null == bmc) {
                bmc = _letters[(uint)'?'] as BMChar;
            }
            if (0 == i) {
                width += bmc.xadvance;
            } else {
                width += Spacing + bmc.xadvance;
            }
        }
        
        Vector2 guiResolution = PuzzleModel.GUIResolution;
        DrawStringOnGUI(new Rect(guiResolution.x * x - width, guiResolution.y * y - (_common.lineHeight / 1.6f), width + 4, _common.lineHeight), sentence, offsetTypingToPosition, isAutoReturn);
    }

    /// <summary>
    /// Pixel-point version; the top is raised by half the line height rather than lineHeight/1.6.
    /// </summary>
    public void DrawRightStringOnGUI(Vector2 position, string sentence, int offsetTypingToPosition = 0, bool isAutoReturn = true) {
        float width = 0;
        for (int i = 0; i < sentence.Length; i++) {
            char c = sentence[i];
            BMChar bmc = _letters[(uint)c] as BMChar;
            if (null == bmc) {
                bmc = _letters[(uint)'?'] as BMChar;
            }
            if (0 == i) {
                width += bmc.xadvance;
            } else {
                width += Spacing + bmc.xadvance;
            }
        }
        
        DrawStringOnGUI(new Rect(position.x - width, position.y - (_common.lineHeight / 2f), width + 4, _common.lineHeight), sentence, offsetTypingToPosition, isAutoReturn);
    }
    
    /// <summary>
    /// The line starts at the fractional point. The width slack is 6 pixels times the ratio of
    /// screen width to GUI width.
    /// </summary>
    public void DrawLeftStringOnGUI(float x, float y, string sentence, int offsetTypingToPosition = 0, bool isAutoReturn = true) {
        float width = 0;
        for (int i = 0; i < sentence.Length; i++) {
            char c = sentence[i];
            BMChar bmc = _letters[(uint)c] as BMChar;
            if (null == bmc) {
                bmc = _letters[(uint)'?'] as BMChar;
            }
            if (0 == i) {
                width += bmc.xadvance;
            } else {
                width += Spacing + bmc.xadvance;
            }
        }
        
        Vector2 guiResolution = PuzzleModel.GUIResolution;
        DrawStringOnGUI(new Rect(guiResolution.x * x, guiResolution.y * y - (_common.lineHeight / 1.6f), width + 6f * Screen.width / PuzzleModel.GUIResolution.x, _common.lineHeight), sentence, offsetTypingToPosition, isAutoReturn);
    }

    /// <summary>
    /// Pixel-point version, with the top raised by half the line height.
    /// </summary>
    public void DrawLeftStringOnGUI(Vector2 position, string sentence, int offsetTypingToPosition = 0, bool isAutoReturn = true) {
        float width = 0;
        for (int i = 0; i < sentence.Length; i++) {
            char c = sentence[i];
            BMChar bmc = _letters[(uint)c] as BMChar;
            if (null == bmc) {
                bmc = _letters[(uint)'?'] as BMChar;
            }
            if (0 == i) {
                width += bmc.xadvance;
            } else {
                width += Spacing + bmc.xadvance;
            }
        }
        
        DrawStringOnGUI(new Rect(position.x, position.y - (_common.lineHeight / 2f), width + 4, _common.lineHeight), sentence, offsetTypingToPosition, isAutoReturn);
    }
    
    /// <summary>
    /// Restarts the reveal from the first character.
    /// </summary>
    public void ResetTypingCount() {
        _typingDeltaTime = 0;
        _typingToPosition = 0;
        _typingToLastPosition = -1;
    }
    
    /// <summary>
    /// True once the last draw's reveal limit is at least offsetTypingToPosition ticks past the
    /// text length, so finished text stays on screen for that many 0.1-second steps.
    /// </summary>
    public bool TypingIsCompleted(int offsetTypingToPosition = 0) {
        return _typingAll <= (_typingToLastPosition - offsetTypingToPosition);
    }
}
