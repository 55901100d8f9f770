/*
 * Clicks this button when its key is pressed with exactly the configured modifiers held. The check
 * runs each frame while the button is interactable, or always when _alwaysActive is set.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class KeyboardClick : MonoBehaviour
{
    [SerializeField] private bool _alwaysActive = false;
    [SerializeField] private bool _control = false;
    [SerializeField] private bool _shift = false;
    [SerializeField] private bool _alt = false;
    [SerializeField] private bool _altGr = false;
    [SerializeField] private bool _win = false;
    [SerializeField] private KeyCode _key;

    private Button _button;
    
    public void Start()
    {
        _button = GetComponent<Button>();
    }

    public void Update()
    {
        if (_alwaysActive || _button.IsInteractable())
        {
            // Frames with no new key press skip all further checks.
            if (Input.anyKeyDown)
            {
                // Every modifier must match exactly, so a false flag needs that modifier released.
                // With only _key S set, Ctrl+S does not click.
                if (_control == (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
                {
                    if (_shift == (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)))
                    {
                        if (_alt == (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)))
                        {
                            if (_win == (Input.GetKey(KeyCode.LeftWindows) || Input.GetKey(KeyCode.RightWindows)))
                            {
                                if (_altGr == Input.GetKey(KeyCode.AltGr))
                                {
                                    if (Input.GetKeyDown(_key))
                                    {
                                        // Runs the button's onClick listeners as a pointer click
                                        // would.
                                        _button.onClick?.Invoke();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
