/*
 * Shows a small menu panel at the mouse position whose save, save-as, open and report buttons are
 * enabled or greyed out depending on whether any data is loaded and whether it has unsaved
 * changes. Show registers this object's GraphicRaycaster with UIManager before animating in, and
 * Hide removes it again, so the two calls are meant to be paired. Awake takes the UIAnimator and
 * GraphicRaycaster from this same GameObject, so both components must sit beside this script.
 */
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MenuPanel : MonoBehaviour {
    [SerializeField]
    private RectTransform _panel;
    [SerializeField]
    private Button _saveButton;
    [SerializeField]
    private TextMeshProUGUI _saveButtonText;
    [SerializeField]
    private TextMeshProUGUI _saveButtonShortcut;
    [SerializeField]
    private Button _saveAsButton;
    [SerializeField]
    private TextMeshProUGUI _saveAsButtonText;
    [SerializeField]
    private TextMeshProUGUI _saveAsButtonShortcut;
    [SerializeField]
    private Button _openButton;
    [SerializeField]
    private TextMeshProUGUI _openButtonText;
    [SerializeField]
    private TextMeshProUGUI _openButtonShortcut;
    [SerializeField]
    private Button _reportButton;
    [SerializeField]
    private TextMeshProUGUI _reportButtonText;
    [SerializeField]
    private TextMeshProUGUI _reportButtonShortcut;

    private UIAnimator _animator;
    private GraphicRaycaster _graphicRaycaster;

    private void Awake() {
        _animator = GetComponent<UIAnimator>();
        _graphicRaycaster = GetComponent<GraphicRaycaster>();
    }

    public void Show() {
        Singleton<UIManager>.Instance.AddRaycaster(_graphicRaycaster);
        // With nothing loaded, every action is disabled. With data loaded, only Save depends on
        // unsaved changes, and Save As, Open and Report are enabled.
        if (DataManager.IsAnyDataLoaded()) {
            if (Singleton<DataManager>.Instance.AreUnsavedChanges()) {
                _saveButton.interactable = true;
                _saveButtonText.fontStyle = FontStyles.Normal;
                _saveButtonShortcut.fontStyle = FontStyles.Normal;
                _saveButtonText.alpha = 1.0f;
                _saveButtonShortcut.alpha = 1.0f;
            } else {
                // A disabled entry is not interactable and shows italic text at alpha 0.5. An
                // enabled entry shows Normal text at alpha 1.
                _saveButton.interactable = false;
                _saveButtonText.fontStyle = FontStyles.Italic;
                _saveButtonShortcut.fontStyle = FontStyles.Italic;
                _saveButtonText.alpha = 0.5f;
                _saveButtonShortcut.alpha = 0.5f;
            }
            _saveAsButton.interactable = true;
            _saveAsButtonText.fontStyle = FontStyles.Normal;
            _saveAsButtonShortcut.fontStyle = FontStyles.Normal;
            _saveAsButtonText.alpha = 1.0f;
            _saveAsButtonShortcut.alpha = 1.0f;
            _openButton.interactable = true;
            _openButtonText.fontStyle = FontStyles.Normal;
            _openButtonShortcut.fontStyle = FontStyles.Normal;
            _openButtonText.alpha = 1.0f;
            _openButtonShortcut.alpha = 1.0f;
            _reportButton.interactable = true;
            _reportButtonText.fontStyle = FontStyles.Normal;
            _reportButtonShortcut.fontStyle = FontStyles.Normal;
            _reportButtonText.alpha = 1.0f;
            _reportButtonShortcut.alpha = 1.0f;
        } else {
            _saveButton.interactable = false;
            _saveButtonText.fontStyle = FontStyles.Italic;
            _saveButtonShortcut.fontStyle = FontStyles.Italic;
            _saveButtonText.alpha = 0.5f;
            _saveButtonShortcut.alpha = 0.5f;
            _saveAsButton.interactable = false;
            _saveAsButtonText.fontStyle = FontStyles.Italic;
            _saveAsButtonShortcut.fontStyle = FontStyles.Italic;
            _saveAsButtonText.alpha = 0.5f;
            _saveAsButtonShortcut.alpha = 0.5f;
            _openButton.interactable = false;
            _openButtonText.fontStyle = FontStyles.Italic;
            _openButtonShortcut.fontStyle = FontStyles.Italic;
            _openButtonText.alpha = 0.5f;
            _openButtonShortcut.alpha = 0.5f;
            _reportButton.interactable = false;
            _reportButtonText.fontStyle = FontStyles.Italic;
            _reportButtonShortcut.fontStyle = FontStyles.Italic;
            _reportButtonText.alpha = 0.5f;
            _reportButtonShortcut.alpha = 0.5f;
        }
        // Converts the mouse position into this RectTransform's local space. A null camera is the
        // form Unity expects for a Screen Space - Overlay canvas. The result goes straight into
        // anchoredPosition, so the panel lands on the cursor when its anchor sits at this
        // RectTransform's pivot.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, Input.mousePosition, null, out Vector2 position);
        _panel.anchoredPosition = position;
        _animator.Show();
    }

    public void Hide() {
        // Undoes Show: the raycaster added there is removed before the hide animation starts.
        Singleton<UIManager>.Instance.RemoveRaycaster(_graphicRaycaster);
        _animator.Hide();
    }
}
