using System.Collections.Generic;

namespace ZalleTo
{
    /// <summary>
    /// One keyboard layout of keyboard/&lt;subject&gt;.json: rows of keys, MaxCols the widest row in
    /// columns.
    /// </summary>
    public class Keyboard
    {
        public KeyboardType Type { get; set; }
        public int MaxCols { get; set; }
        public List<List<Key>> Rows { get; set; }
    }

    /// <summary>
    /// A key: Primary is what it types, Secondary the alternative shown small (swap and popup).
    /// Span is the number of columns it takes (empty or null: 1).
    /// </summary>
    public class Key
    {
        public string Span { get; set; }
        public string Style { get; set; }
        public bool Suppresspopup { get; set; }
        public KeyState Primary { get; set; }
        public KeyState Secondary { get; set; }
    }

    /// <summary>
    /// What a key shows and sends: Character (or Uni) as its label, Id and Keycode to the editor;
    /// Shift is the state used while shifted.
    /// </summary>
    public class KeyState
    {
        public string Id { get; set; }
        public string Character { get; set; }
        public string Uni { get; set; }
        public int Keycode { get; set; }
        public string Voiceover { get; set; }
        public KeyState Shift { get; set; }
    }

    /// <summary>
    /// A key press as published to the editor page.
    /// </summary>
    public class EditorKey
    {
        public string id { get; set; }
        public int code { get; set; }
        public string character { get; set; }
    }
}
