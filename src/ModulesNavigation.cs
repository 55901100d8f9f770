/*
 * Drives a module navigation overlay through Animator Show/Hide triggers and greys out module
 * buttons that are not yet unlocked. Show refreshes the button states before firing its trigger.
 * Pressing a module button hides the overlay and asks UIManager to switch module unless that
 * module is already current.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ModulesNavigation : MonoBehaviour {
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private Button[] _moduleButtons;
    [SerializeField]
    private TextMeshProUGUI[] _moduleTitles;
    [SerializeField]
    private Image[] _moduleLines;

    /// <summary>
    /// The trigger hashes are computed once. Each call sets one trigger and resets the opposite
    /// one, so a pending earlier trigger cannot also fire.
    /// </summary>
    private readonly int SHOW = Animator.StringToHash("Show");
    private readonly int HIDE = Animator.StringToHash("Hide");

    public void Show() {
        UpdateButtons();
        _animator.SetTrigger(SHOW);
        _animator.ResetTrigger(HIDE);
    }

    public void Hide() {
        _animator.SetTrigger(HIDE);
        _animator.ResetTrigger(SHOW);
    }

    public void ModuleButtonPressed(int module) {
        Hide();
        if (module != Singleton<UIManager>.Instance.CurrentModule) {
            Singleton<UIManager>.Instance.ChangeModule(module, false);
        }
    }

    private void UpdateButtons() {
        for (int i = 0; i < _moduleButtons.Length; i++) {
            // Module 0 is always enabled, and module i is enabled when DataManager reports module
            // i as completed. The three arrays are indexed in parallel, so titles and lines need
            // at least as many entries as there are buttons; a null line entry is skipped.
            _moduleButtons[i].interactable = i == 0 || Singleton<DataManager>.Instance.IsModuleCompleted(i);
            if (_moduleButtons[i].interactable) {
                _moduleTitles[i].color = _moduleButtons[i].colors.normalColor;
                if (_moduleLines[i] != null) {
                    _moduleLines[i].color = _moduleButtons[i].colors.normalColor;
                }
            } else {
                _moduleTitles[i].color = _moduleButtons[i].colors.disabledColor;
                if (_moduleLines[i] != null) {
                    // Disabled lines use the button's disabled color with its alpha scaled by
                    // 0.66, e.g. a disabled alpha of 0.5 becomes 0.33.
                    _moduleLines[i].color = _moduleButtons[i].colors.disabledColor * new Color(1.0f, 1.0f, 1.0f, 0.66f);
                }
            }
        }
    }
}
