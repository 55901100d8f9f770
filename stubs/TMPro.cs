// Stand-in for TextMesh Pro (TMPro package): texts with parsed link tags, a simple one-line-per-row character layout, and input fields.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0x0, Bold = 0x1, Italic = 0x2, Underline = 0x4, LowerCase = 0x8, UpperCase = 0x10,
        SmallCaps = 0x20, Strikethrough = 0x40, Superscript = 0x80, Subscript = 0x100, Highlight = 0x200
    }

    [Flags]
    public enum TMP_VertexDataUpdateFlags
    {
        None = 0x0, Vertices = 0x1, Uv0 = 0x2, Uv2 = 0x4, Uv4 = 0x8, Colors32 = 0x10, All = 0xFF
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public Color32 color;
        public bool isVisible;
        public int materialReferenceIndex;
        public int vertexIndex;
        public Vector3 bottomLeft;
        public Vector3 topRight;
        public float ascender;
        public float descender;
    }

    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        public int linkIdFirstCharacterIndex;
        public int linkIdLength;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;

        public string GetLinkID()
        {
            return textComponent == null ? string.Empty : textComponent.text.Substring(linkIdFirstCharacterIndex, linkIdLength);
        }

        public string GetLinkText()
        {
            char[] chars = new char[linkTextLength];
            for (int i = 0; i < linkTextLength; i++)
                chars[i] = textComponent.textInfo.characterInfo[linkTextfirstCharacterIndex + i].character;
            return new string(chars);
        }
    }

    public struct TMP_MeshInfo
    {
        public Color32[] colors32;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int linkCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { colors32 = new Color32[32] } };
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private const float CharWidth = 10;
        private const float LineHeight = 20;
        private static readonly Regex _tagRegex = new Regex("\\G<(/?)([a-zA-Z]+)(?:=(\"?)([^\">]*)\\3)?[^<>]*>");

        [SerializeField] private string _text = "";
        [SerializeField] private FontStyles _fontStyle;
        [SerializeField] private bool _richText = true;
        [SerializeField] private bool _overrideColorTags;
        [NonSerialized] private TMP_TextInfo _textInfo;

        public virtual string text
        {
            get { return _text; }
            set
            {
                // Setting the text rebuilds textInfo at once, whereas TMP only marks the text
                // dirty and lays it out on the next update or ForceMeshUpdate.
                if (_text == value)
                    return;
                _text = value;
                ForceMeshUpdate();
            }
        }

        public override Color color
        {
            get { return base.color; }
            set
            {
                base.color = value;
                ForceMeshUpdate();
            }
        }

        public float alpha
        {
            get { return color.a; }
            set { Color c = color; c.a = value; color = c; }
        }

        /// <summary>
        /// The style is stored but never read by the layout here, whereas TMP re-renders the text
        /// in the new style.
        /// </summary>
        public FontStyles fontStyle { get { return _fontStyle; } set { _fontStyle = value; } }
        public bool richText { get { return _richText; } set { _richText = value; ForceMeshUpdate(); } }
        /// <summary>
        /// Stored only: colour tags are stripped and every character takes the component colour
        /// either way, unlike TMP, which applies colour tags unless this is on.
        /// </summary>
        public bool overrideColorTags { get { return _overrideColorTags; } set { _overrideColorTags = value; } }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (_textInfo == null || _textInfo.textComponent != this)
                    ForceMeshUpdate();
                return _textInfo;
            }
        }

        /// <summary>
        /// Does nothing, so edits to textInfo colours or vertices go nowhere, whereas TMP pushes
        /// them to the mesh.
        /// </summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
        }

        // Parses the text into characters (tags removed) and links, one row per line, CharWidth units per character.
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            string raw = _text ?? "";
            var chars = new List<TMP_CharacterInfo>();
            var links = new List<TMP_LinkInfo>();
            Rect rect = ((RectTransform)transform).rect;
            Color32 color32 = color;
            int openLink = -1, line = 0, column = 0, visible = 0;
            for (int i = 0; i < raw.Length; i++)
            {
                // Any well-formed tag made of letters is removed, even one TMP does not know,
                // whereas TMP shows unknown tags as text.
                Match tag = _richText && raw[i] == '<' ? _tagRegex.Match(raw, i) : Match.Empty;
                if (tag.Success)
                {
                    if (tag.Groups[2].Value.ToLowerInvariant() == "link")
                    {
                        if (tag.Groups[1].Value == "" && openLink < 0)
                        {
                            openLink = links.Count;
                            links.Add(new TMP_LinkInfo
                            {
                                textComponent = this,
                                linkIdFirstCharacterIndex = tag.Groups[4].Index,
                                linkIdLength = tag.Groups[4].Length,
                                linkTextfirstCharacterIndex = chars.Count
                            });
                        }
                        else if (tag.Groups[1].Value == "/" && openLink >= 0)
                        {
                            TMP_LinkInfo link = links[openLink];
                            link.linkTextLength = chars.Count - link.linkTextfirstCharacterIndex;
                            links[openLink] = link;
                            openLink = -1;
                        }
                    }
                    i += tag.Length - 1;
                    continue;
                }
                char c = raw[i];
                float top = rect.yMax - line * LineHeight;
                float left = rect.xMin + column * CharWidth;
                var charInfo = new TMP_CharacterInfo
                {
                    character = c,
                    color = color32,
                    isVisible = !char.IsWhiteSpace(c),
                    vertexIndex = visible * 4,
                    bottomLeft = new Vector3(left, top - LineHeight, 0),
                    topRight = new Vector3(left + CharWidth, top, 0),
                    ascender = top,
                    descender = top - LineHeight
                };
                chars.Add(charInfo);
                if (charInfo.isVisible)
                    visible++;
                if (c == '\n')
                {
                    line++;
                    column = 0;
                }
                else
                    column++;
            }
            if (openLink >= 0)
            {
                TMP_LinkInfo link = links[openLink];
                link.linkTextLength = chars.Count - link.linkTextfirstCharacterIndex;
                links[openLink] = link;
            }
            // Arrays only grow, as in TMP, so indices kept from an earlier text stay in range.
            TMP_TextInfo info = _textInfo != null && _textInfo.textComponent == this ? _textInfo : new TMP_TextInfo { textComponent = this };
            int size = info.characterInfo.Length;
            while (size <= chars.Count)
                size *= 2;
            Array.Resize(ref info.characterInfo, size);
            chars.CopyTo(info.characterInfo);
            if (links.Count > info.linkInfo.Length)
                Array.Resize(ref info.linkInfo, links.Count);
            links.CopyTo(info.linkInfo);
            info.characterCount = chars.Count;
            info.linkCount = links.Count;
            Color32[] colors = new Color32[size * 4];
            for (int i = 0; i < colors.Length; i++)
                colors[i] = color32;
            info.meshInfo[0].colors32 = colors;
            _textInfo = info;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public static class TMP_TextUtilities
    {
        // The index of the link the pointer rests on (Input.PointerLinkId) when it rests on this text, else -1.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            // Position and camera are ignored, whereas TMP tests the point against each link's
            // character boxes.
            if (text == null || Input.PointerTarget != text.gameObject || Input.PointerLinkId == null)
                return -1;
            TMP_TextInfo info = text.textInfo;
            for (int i = 0; i < info.linkCount; i++)
            {
                if (info.linkInfo[i].GetLinkID() == Input.PointerLinkId)
                    return i;
            }
            return -1;
        }
    }

    public class TMP_InputField : Selectable, ISelectHandler, IDeselectHandler
    {
        [Serializable]
        public class SelectionEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private TMP_Text _textComponent;
        [SerializeField] private string _text = "";
        [SerializeField] private SelectionEvent _onSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent _onDeselect = new SelectionEvent();
        [SerializeField] private OnChangeEvent _onValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent _onEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent _onSubmit = new SubmitEvent();
        [NonSerialized] private bool _editing;

        public TMP_Text textComponent { get { return _textComponent; } set { _textComponent = value; } }
        public SelectionEvent onSelect { get { return _onSelect; } set { _onSelect = value; } }
        public SelectionEvent onDeselect { get { return _onDeselect; } set { _onDeselect = value; } }
        public OnChangeEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return _onEndEdit; } set { _onEndEdit = value; } }
        public SubmitEvent onSubmit { get { return _onSubmit; } set { _onSubmit = value; } }

        public string text
        {
            get { return _text; }
            set { SetText(value, true); }
        }

        public void SetTextWithoutNotify(string value)
        {
            SetText(value, false);
        }

        private void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (_text == value)
                return;
            _text = value;
            if (_textComponent != null)
                _textComponent.text = value;
            if (sendCallback)
                _onValueChanged.Invoke(value);
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            _onSelect.Invoke(_text);
            // No typing, caret or text selection is handled here, unlike TMP; the text changes
            // only through text or SetTextWithoutNotify.
            _editing = IsActive() && IsInteractable();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            _onDeselect.Invoke(_text);
        }

        // Ends the edit: onEndEdit fires when the field was being edited.
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!_editing)
                return;
            _editing = false;
            _onEndEdit.Invoke(_text);
        }
    }
}
