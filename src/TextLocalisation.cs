/*
 * Fills whichever Text, TextMesh or TextMeshProUGUI component shares this game object with the
 * localised string for a serialized ID, styled by a CustomHighlight on the same object if one
 * exists. Start does this at runtime, and OnValidate previews it in the editor with missing-text
 * debugging off.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextLocalisation : MonoBehaviour
{
    [SerializeField] private string _localisedTextID = string.Empty;

    private Text _text = null;
    private TextMesh _textMesh = null;
    private TextMeshProUGUI _textMeshPro = null;

    //
    //	Public Properties

    public Text Text
    {
        get
        {
            // Unity's null test also treats a destroyed component as missing, so the lookup is
            // repeated.
            if (!_text)
            {
                _text = GetComponent<Text>();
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
                _textMesh = GetComponent<TextMesh>();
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
                _textMeshPro = GetComponent<TextMeshProUGUI>();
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
        // Each component that is present gets its own lookup, so an object carrying more than one
        // is filled with the same string by separate calls.
        if (Text != null)
        {
            _text.text = TextManager.GetText(_localisedTextID, true, GetComponent<CustomHighlight>()?.Style, debugMissing);
        }

        if (TextMesh != null)
        {
            _textMesh.text = TextManager.GetText(_localisedTextID, true, GetComponent<CustomHighlight>()?.Style, debugMissing);
        }

        if (TextMeshPro)
        {            
            _textMeshPro.text = TextManager.GetText(_localisedTextID, true, GetComponent<CustomHighlight>()?.Style, debugMissing);
        }
    }

    public void OnValidate()
    {
        if (!enabled)
        {
            return;
        }
        if (Application.isPlaying)
        {
            return;
        }
        // Editor previews skip an empty or whitespace ID and never run during play mode, where
        // Start refreshes instead.
        if (string.IsNullOrWhiteSpace(_localisedTextID))
        {
            // Nothing to do here.
            return;
        }
        Refresh(false);
    }
}
