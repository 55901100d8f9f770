/*
 * Base for module screens that show pages through a ContentController, unlock page buttons from
 * DataManager progress and autoplay each page's clip until it is recorded as played. Subclasses
 * supply MODULE and MAX_PROGRESS, refresh page content, provide the next and back labels with
 * their handlers, and can add custom unlocks. Show registers the raycaster, shows the UIAnimator
 * and opens a page, while Hide unregisters the raycaster, resets the content and hides the screen.
 * GoToPage stops audio, shows the content, records the previous and new page, and raises progress.
 * It then refreshes the content, the buttons and the automatic audio, in that order. Pages can be
 * reached by index or by link ID through _pageLinks.
 */
using UnityEngine;
using TMPro;

public abstract class ModuleController : MonoBehaviour 
{
    /// <summary>
    /// Key for saved progress and played audio, also compared with UIManager.CurrentModule when
    /// highlighting the current page.
    /// </summary>
    protected abstract int MODULE { get; }
    protected abstract int MAX_PROGRESS { get; }

    [Header("Common")]
    [SerializeField] protected ContentController _contentController;

    [SerializeField] protected UnityEngine.UI.Button _backButton;
    [SerializeField] protected UnityEngine.UI.Button _nextButton;
    [SerializeField] protected UnityEngine.UI.Button _audioButton;
    [SerializeField] protected UnityEngine.UI.Button[] _pageButtons;
    /// <summary>
    /// Link IDs by page index. CurrentPage, LastPage and GetPageIndex read it, so it needs an entry
    /// for every page shown.
    /// </summary>
    [SerializeField] protected string[] _pageLinks;
    [SerializeField] protected AudioClip[] _pageAudios;
    [SerializeField] protected int[] _pageUnlocks;

    protected UIAnimator _animator;
    protected UnityEngine.UI.GraphicRaycaster _graphicRaycaster;
    protected bool _audioEnabled;
    protected int _currentPage;
    /// <summary>
    /// Page that was current before the latest GoToPage; after RefreshPage it equals _currentPage.
    /// </summary>
    protected int _lastPage;

    protected string CurrentPage { get { return _pageLinks[_currentPage];} }
    protected string LastPage { get { return _pageLinks[_lastPage];} }

    private void Awake()
    {
        _animator = GetComponent<UIAnimator>();
        _graphicRaycaster = GetComponent<UnityEngine.UI.GraphicRaycaster>();
    }

    public void Start()
    {
        // Without loaded data the screen deactivates itself and skips setup; OnDisable repeats
        // this check before touching buttons.
        if (!DataManager.IsAnyDataLoaded())
        {
            gameObject.SetActive(false);
            return;
        }

        _audioEnabled = true;

        // Caps saved progress at the last page: progress 7 with MAX_PROGRESS 3 starts on page 3.
        _currentPage = Mathf.Min(Singleton<DataManager>.Instance.GetModuleProgress(MODULE), MAX_PROGRESS);
    }

    private void OnDisable() 
    {
        // The application may be quit before the Awake function is called.
        if (DataManager.IsAnyDataLoaded())
        {
            // Restyling on disable makes the bold highlight follow whichever module UIManager
            // reports as current at that moment.
            UpdatePageButtons();
        }
    }

    public void Show(bool skipPageInitialisation = false)
    {
        Singleton<UIManager>.Instance.AddRaycaster(_graphicRaycaster);
        _animator.Show();

        // Passing true keeps the page already held in _currentPage instead of resetting to the
        // progress page.
        if (!skipPageInitialisation)
        {
            _currentPage = Mathf.Min(Singleton<DataManager>.Instance.GetModuleProgress(MODULE), MAX_PROGRESS);
        }

        GoToPage(_currentPage);
    }

    public void Hide()
    {
        Singleton<UIManager>.Instance.RemoveRaycaster(_graphicRaycaster);
        _contentController.Show(-1);
        _animator.Hide();
    }

    public void RefreshPage()
    {
        // Runs the full GoToPage path again, so audio stops, progress is checked and automatic
        // audio is tried again.
        GoToPage(_currentPage);
    }

    // Action To Go To Page.
    public void GoToPage(int pageIndex)
    {
        Singleton<AudioManager>.Instance.Stop();
        _contentController.Show(pageIndex);

        // Stored before _currentPage is overwritten so that LastPage can name the page being left.
        _lastPage = _currentPage;
        _currentPage = pageIndex;

        // Progress never drops: from progress 2, visiting page 1 changes nothing, and visiting
        // page 3 stores 3 when MAX_PROGRESS allows it.
        if (pageIndex <= MAX_PROGRESS && pageIndex > Singleton<DataManager>.Instance.GetModuleProgress(MODULE))
        {
            Singleton<DataManager>.Instance.SetModuleProgress(MODULE, pageIndex);
        }

        // Content is refreshed after the page indices change and before the buttons, which read
        // the newly saved progress.
        RefreshPageContent();
        UpdatePageButtons();

        if (_audioEnabled)
        {
            PlayAutomaticAudio();
        }
    }

    // Action To Go To Page.
    public void GoToPage(string linkID)
    {
        GoToPage(GetPageIndex(linkID));
    }

    protected int GetPageIndex(string linkID)
    {
        // Returns the first match, so a duplicate link ID resolves to its lower index.
        for (int i = 0; i < _pageLinks.Length; i++)
        {
            if (_pageLinks[i] == linkID)
            {
                return i;
            }
        }

        // An unknown link ID falls back to page 0.
        return 0;
    }

    protected abstract void RefreshPageContent();

    // Play Automatic Audio
    public void PlayAutomaticAudio()
    {
        _audioEnabled = true;
        // The played counter holds one past the last heard page. With counter 2, page 1 stays
        // silent and page 2 plays.
        if (IsAudioAvailable() && Singleton<DataManager>.Instance.GetModuleAudiosPlayed(MODULE) <= _currentPage)
        {
            PlayAudio();
        }
    }

    // Action To Play Audio If Allowed.
    public void PlayAudio()
    {
        Singleton<AudioManager>.Instance.Play(_pageAudios[_currentPage]);
        // Marks this page and every lower index as heard by storing the page plus one.
        Singleton<DataManager>.Instance.SetModuleAudiosPlayed(MODULE, _currentPage + 1);
    }


    // Check If Audio Available.
    private bool IsAudioAvailable()
    {
        return _pageAudios.Length > _currentPage && _pageAudios[_currentPage] != null;
    }


    // Update Pannel Buttons State.
    protected virtual void UpdatePageButtons()
    {
        Singleton<UIManager>.Instance.UpdateSidePanel();

        for (int i = 0; i < _pageButtons.Length; i++)
        {
            if (_pageButtons[i] != null)
            {
                // A page opens when progress meets its threshold, or when a subclass override of
                // GetCustomUnlock returns true for its index.
                _pageButtons[i].interactable = Singleton<DataManager>.Instance.GetModuleProgress(MODULE) >= _pageUnlocks[i] || GetCustomUnlock(i);
                TextMeshProUGUI buttonText = _pageButtons[i].GetComponentInChildren<TextMeshProUGUI>();

                if (_pageButtons[i].interactable)
                {
                    buttonText.color = new Color(buttonText.color.r, buttonText.color.g, buttonText.color.b, 1.0f);

                    // Bold goes only to the current page, and only while UIManager is showing this
                    // module.
                    if (_currentPage == i && Singleton<UIManager>.Instance.CurrentModule == MODULE)
                    {
                        buttonText.fontStyle = FontStyles.Bold | FontStyles.Underline;
                    }
                    else
                    {
                        buttonText.fontStyle = FontStyles.Underline;
                    }

                }
                else
                {
                    buttonText.color = new Color(buttonText.color.r, buttonText.color.g, buttonText.color.b, 0.50f);
                    buttonText.fontStyle = FontStyles.Italic | FontStyles.Underline;
                }
            }
        }

        string nextButtonText = "";
        string backButtonText = "";
        // The subclass fills both labels; an empty back label selects the simpler layout below.
        GetNextBackButtons(ref nextButtonText, ref backButtonText);

        if (!string.IsNullOrEmpty(backButtonText))
        {
            _backButton.gameObject.SetActive(true);
            // Each label is inserted into a localized template. For example, a back label "Intro"
            // fills the placeholder of the MODULES_BUTTON_BACK text.
            _backButton.GetComponentInChildren<TextMeshProUGUI>(true).text = string.Format(TextManager.GetText("MODULES_BUTTON_BACK"), backButtonText);
            _nextButton.GetComponentInChildren<TextMeshProUGUI>(true).text = string.Format(TextManager.GetText("MODULES_BUTTON_NEXT"), nextButtonText);
        }
        else
        {
            // Without a back label, page 0 still shows the back button with the video text, while
            // later pages hide it. The next label is then used as is, without a template.
            if (_currentPage == 0)
            {
                _backButton.gameObject.SetActive(true);
                _backButton.GetComponentInChildren<TextMeshProUGUI>(true).text = TextManager.GetText("MODULES_VIDEO");
            }
            else
            {
                _backButton.gameObject.SetActive(false);
            }
            _nextButton.GetComponentInChildren<TextMeshProUGUI>(true).text = nextButtonText;
        }

        _audioButton.gameObject.SetActive(IsAudioAvailable());

        // Rebuilds layouts after the label text and button visibility have changed.
        Singleton<UIManager>.Instance.RebuildLayouts(transform);
    }

    protected abstract void GetNextBackButtons(ref string nextButtonText, ref string backButtonText);
    public abstract void OnNextButtonPressed();
    public abstract void OnBackButtonPressed();

    /// <summary>
    /// By default no page opens through this route, so only the progress threshold applies.
    /// </summary>
    protected virtual bool GetCustomUnlock(int pageIndex)
    {
        return false;
    }
}
