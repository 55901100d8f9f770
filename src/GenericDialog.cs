/*
 * Runs one shared modal dialog with a title, a message and up to three buttons. Callers get the
 * instance from GetGenericDialog, which resets texts and actions to their defaults. They then
 * chain SetText and SetButton calls to store pending values and call Show. The stored values reach
 * the UI only when the show coroutine runs. Show and Hide add or remove the dialog's raycaster
 * with UIManager and lock or unlock the menu. Each button click hides the dialog before running
 * its action, and Hide deactivates the object after the fade unless a new Show has started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(CanvasGroup))]
public class GenericDialog : MonoBehaviour
{
    [SerializeField] private CanvasGroup _canvasGroup = null;
    [SerializeField] private RectTransform _panelRect = null;
    [SerializeField] private CanvasGroup _panelCanvasGroup = null;

    [SerializeField] private TextMeshProUGUI _titleText = null;
    [SerializeField] private TextMeshProUGUI _messageText = null;
    [SerializeField] private TextMeshProUGUI _button1Text = null;
    [SerializeField] private TextMeshProUGUI _button2Text = null;
    [SerializeField] private TextMeshProUGUI _button3Text = null;

    [SerializeField] private Button _button1 = null;
    [SerializeField] private Button _button2 = null;
    [SerializeField] private Button _button3 = null;
    
    /// <summary>
    /// True between a show and the next hide. A show that starts while it is set waits _wait first.
    /// </summary>
    private bool _isShowing = false;

    private string _textForTitle = "";
    private string _textForMessage = "";
    private string _textForButton1 = "";
    private string _textForButton2 = "";
    private string _textForButton3 = "";

    private UnityAction _actionForButton1;
    private UnityAction _actionForButton3;
    private UnityAction _actionForButton2;

    private Coroutine _showCoroutine;
    /// <summary>
    /// Cached once and reused for every wait.
    /// </summary>
    private WaitForSeconds _wait = new WaitForSeconds(0.25f);
    private GraphicRaycaster _graphicRaycaster;

    /// <summary>
    /// Set in Awake. GetGenericDialog searches the scene, inactive objects included, when it is
    /// missing.
    /// </summary>
    private static GenericDialog _instance;

    private void Awake()
    {
        _graphicRaycaster = GetComponent<GraphicRaycaster>();
        _instance = this;
        // Starts invisible and passes clicks through, then deactivates until Show turns it back
        // on.
        _canvasGroup.alpha = 0.0f;
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Stores values only and returns the same dialog so calls can be chained before Show.
    /// </summary>
    public GenericDialog SetText(string title, string message)
    {
        _textForTitle = title;
        _textForMessage = message;
        return this;
    }

    public GenericDialog SetButton1(string text, UnityAction action)
    {
        _textForButton1 = text;
        _actionForButton1 = action;
        return this;
    }

    public GenericDialog SetButton2(string text, UnityAction action)
    {
        _textForButton2 = text;
        _actionForButton2 = action;
        return this;
    }

    public GenericDialog SetButton3(string text, UnityAction action)
    {
        _textForButton3 = text;
        _actionForButton3 = action;
        return this;
    }

    public void Show()
    {
        Singleton<UIManager>.Instance.IncreaseFrameRate();
        Singleton<UIManager>.Instance.AddRaycaster(_graphicRaycaster);
        UIManager.MenuLocked = true;

        // Stops an unfinished show or hide animation so two never run at once.
        StopAllCoroutines();

        // Awake left the object inactive, and a coroutine can only be started on an active object.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        _showCoroutine = StartCoroutine(ShowCoroutine());
    }

    public void Hide()
    {
        Singleton<UIManager>.Instance.RemoveRaycaster(_graphicRaycaster);
        UIManager.MenuLocked = false;

        // Clearing this lets HideCoroutine deactivate the object when its fade ends.
        if (_showCoroutine != null)
        {
            StopCoroutine(_showCoroutine);
            _showCoroutine = null;
        }

        if (gameObject.activeSelf)
        {
            StartCoroutine(HideCoroutine());
        }
    }

    public IEnumerator ShowCoroutine()
    {
        // If the last show was never hidden, waits 0.25 s before repopulating.
        if (_isShowing)
        {
            yield return _wait;
        }
        _isShowing = true;

        PopulateDialog();

        _panelRect.anchoredPosition = Vector2.zero;
        // Vector3.forward is (0,0,1), so the panel starts with zero width and height and grows
        // with y.
        _panelRect.localScale = Vector3.forward;
        
        _canvasGroup.interactable = true;
        _canvasGroup.blocksRaycasts = true;

        float duration = 0.5f;
        float time = 0.0f;
        // The last step can go past duration, and SmoothStep clamps its t, so y ends at exactly 1.
        while (time <= duration)
        {
            yield return null;
            time += Time.deltaTime;
            float y = Mathf.SmoothStep(0.0f, 1.0f, time / duration);
            _canvasGroup.alpha = y;
            _panelRect.localScale = new Vector3(y, y, 1);
            // (y - 0.5) * 2 stays at or below zero until y reaches 0.5, so the panel contents fade
            // in only in the second half. At y = 0.75 their alpha is 0.5.
            _panelCanvasGroup.alpha = (y - 0.5f) * 2;
        }
    }

    public IEnumerator HideCoroutine()
    {
        _isShowing = false;
        
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;

        float duration = 0.25f;
        float time = 0.0f;
        while (time <= duration)
        {
            yield return null;
            time += Time.deltaTime;
            float y = Mathf.SmoothStep(1.0f, 0.0f, time / duration);
            _canvasGroup.alpha = y;
            // Slides the panel down by up to 20 units as it fades. At y = 0.5 it sits at -10.
            _panelRect.anchoredPosition = new Vector2(0, -20f * (1.0f - y));
            _panelCanvasGroup.alpha = (y - 0.5f) * 2;
        }

        // Deactivates only if no show coroutine is pending.
        if (_showCoroutine == null)
        {
            gameObject.SetActive(false);
        }
    }

    private void PopulateDialog()
    {
        _titleText.text = _textForTitle;
        _messageText.text = _textForMessage;

        _button1Text.text = _textForButton1;
        // Clearing first keeps handlers from piling up over repeated shows.
        _button1.onClick.RemoveAllListeners();
        // Added before the action, so an action that shows a new message is not hidden with it.
        _button1.onClick.AddListener(() => { this.Hide(); });
        _button1.onClick.AddListener(_actionForButton1);

        // Buttons 2 and 3 appear only when their text is not blank, while button 1 is always
        // shown.
        if (string.IsNullOrWhiteSpace(_textForButton2))
        {
            _button2.gameObject.SetActive(false);
        }
        else
        {
            _button2.gameObject.SetActive(true);
            _button2Text.text = _textForButton2;
            _button2.onClick.RemoveAllListeners();
            _button2.onClick.AddListener(() => { this.Hide(); });
            _button2.onClick.AddListener(_actionForButton2);
        }

        if (string.IsNullOrWhiteSpace(_textForButton3))
        {
            _button3.gameObject.SetActive(false);
        }
        else
        {
            _button3.gameObject.SetActive(true);
            _button3Text.text = _textForButton3;
            _button3.onClick.RemoveAllListeners();
            _button3.onClick.AddListener(() => { this.Hide(); });
            _button3.onClick.AddListener(_actionForButton3);
        }
    }

    private void ResetDialog()
    {
        _textForTitle = "";
        _textForMessage = "";
        // Without a SetButton1 call, button 1 reads OK and only closes the dialog.
        _textForButton1 = "OK";
        _textForButton2 = "";
        _textForButton3 = "";
        // Empty default actions, so a button whose action was never set only hides the dialog.
        _actionForButton1 = () => { return; };
        _actionForButton2 = () => { return; };
        _actionForButton3 = () => { return; };
    }

    public static GenericDialog GetGenericDialog()
    {
        // The Unity null check also treats a destroyed instance as missing and searches again.
        if (!_instance)
        {
            _instance = GameObject.FindObjectOfType(typeof(GenericDialog), true) as GenericDialog;
            if (!_instance)
            {
                Debug.Log("There need to be at least one active GenericDialog on the scene");
            }
        }
        _instance.ResetDialog();
        return _instance;
    }
}
