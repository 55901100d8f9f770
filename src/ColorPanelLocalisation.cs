/*
 * Looks up localised text by ID, reads an optional leading tag such as [YES] or [NO] to tint the
 * Image on this object, strips the tag and pushes the rest to whichever Text, TextMesh or
 * TextMeshProUGUI sits on this object or its children. Start refreshes at runtime with
 * missing-text debugging on, and OnValidate refreshes in the editor with it off. The properties
 * look up and cache each component lazily, and Refresh writes through the cached fields those
 * properties fill.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ColorPanelLocalisation : MonoBehaviour
{
    [SerializeField] private string _localisedTextID = string.Empty;
    [SerializeField] private Color _yesColor = Color.green;
    [SerializeField] private Color _noColor = Color.red;
    [SerializeField] private Color _dependsColor = Color.cyan;
    [SerializeField] private Color _resistanceColor = Color.blue;


    private Image _image = null;
    private Text _text = null;
    private TextMesh _textMesh = null;
    private TextMeshProUGUI _textMeshPro = null;

    public Image Image
    {
        get
        {
            // Unity's overloaded bool test treats a destroyed component as missing, so the lookup
            // is retried rather than returning a dead reference.
            if (!_image)
            {
                _image = GetComponent<Image>();
            }
            return _image;
        }
    }

    public Text Text
    {
        get
        {
            if (!_text)
            {
                _text = GetComponentInChildren<Text>();
            }
            return _text;
        }
    }

    public TextMesh TextMesh
    {
        get
        {
            if (!_textMesh)
            {
                _textMesh = GetComponentInChildren<TextMesh>();
            }
            return _textMesh;
        }
    }

    public TextMeshProUGUI TextMeshPro
    {
        get
        {
            if (!_textMeshPro)
            {
                _textMeshPro = GetComponentInChildren<TextMeshProUGUI>();
            }
            return _textMeshPro;
        }
    }

    //
    //	MonoBehaviour Methods

    public void Awake()
    {

    }

    public void OnDestroy()
    {

    }

    public void Start()
    {
        if (!enabled)
        {
            // Nothing to do here.
            return;
        }

        Refresh(true);
    }

    public void Refresh(bool debugMissing = true)
    {
        string text = TextManager.GetText(_localisedTextID, true, GetComponent<CustomHighlight>()?.Style, debugMissing);

        // Tags are only parsed when an Image exists, so without one the tag stays in the displayed
        // text. For example, "[YES] Allowed" sets _yesColor and yields
        // "<style=c4>Allowed</style>", while untagged text keeps its wording and gets _noColor.
        if (Image != null)
        {
            if (text.StartsWith("[YES]"))
            {
                _image.color = _yesColor;
                text = "<style=c4>" + text.Remove(0, "[YES]".Length).TrimStart() + "</style>";
            }
            else if (text.StartsWith("[DEPENDS]"))
            {
                _image.color = _dependsColor;
                text = text.Remove(0, "[DEPENDS]".Length).TrimStart();
            }
            else if (text.StartsWith("[RESISTANCE]"))
            {
                _image.color = _resistanceColor;
                text = "<style=c4>" + text.Remove(0, "[RESISTANCE]".Length).TrimStart() + "</style>";
            }
            else if (text.StartsWith("[NO]"))
            {
                _image.color = _noColor;
                text = text.Remove(0, "[NO]".Length).TrimStart();
            }else{
                _image.color = _noColor;
            }
        }

        if (Text != null)
        {
            _text.text = text;
        }

        if (TextMesh != null)
        {
            _textMesh.text = text;
        }

        if (TextMeshPro != null)
        {
            _textMeshPro.text = text;
        }
    }

    public void OnValidate()
    {
        if (!enabled)
        {
            return;
        }
        // This is an editor-only preview, since Start handles the refresh at runtime, and an empty
        // ID is skipped so nothing is looked up.
        if (Application.isPlaying)
        {
            return;
        }
        if (string.IsNullOrWhiteSpace(_localisedTextID))
        {
            // Nothing to do here.
            return;
        }
        Refresh(false);
    }
}
