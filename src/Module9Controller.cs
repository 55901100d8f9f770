/*
 * Presents a three-page module in which an Animator integer selects the visible page. Page buttons
 * open up as DataManager progress grows, and each page's clip autoplays until the played counter
 * moves past it. All navigation runs through GoToPage, which stops sound, drives the animator,
 * raises progress, restyles the buttons and then checks automatic audio. OnEnable resumes at the
 * furthest page, capped at MAX_PROGRESS. The go button takes page 0 to 1 (or to the end when
 * progress is full) and page 1 to 2. From page 2 it completes this module and changes to the
 * module numbered one higher.
 */
using UnityEngine;
using TMPro;

public class Module9Controller : MonoBehaviour 
{
    private readonly int MODULE = 9;
    /// <summary>
    /// Page index ceiling for saved progress; three pages, 0 to 2.
    /// </summary>
    private readonly int MAX_PROGRESS = 2;

    [SerializeField] private Animator _contentAnimator;

    [SerializeField] private UnityEngine.UI.Button _goButton;
    [SerializeField] private UnityEngine.UI.Button _audioButton;
    [SerializeField] private UnityEngine.UI.Button[] _pageButtons;
    [SerializeField] private AudioClip[] _pageAudios;
    /// <summary>
    /// Saved-progress requirement per page button, indexed in step with _pageButtons and needing at
    /// least as many entries.
    /// </summary>
    [SerializeField] private int[] _pageUnlocks;

    private readonly int PAGE = Animator.StringToHash("Page");

    private int _currentPage;    
    private bool _audioEnabled;

    /// <summary>
    /// Because OnEnable precedes the first Start, the opening GoToPage skips autoplay while
    /// _audioEnabled is false; re-enabling later does play.
    /// </summary>
    public void Start()
    {
        _audioEnabled = true;

        _currentPage = Mathf.Min(Singleton<DataManager>.Instance.GetModuleProgress(MODULE), MAX_PROGRESS);
    }

    public void OnEnable()
    {
        // Min keeps the page in range: stored progress 3 gives page 2.
        _currentPage = Mathf.Min(Singleton<DataManager>.Instance.GetModuleProgress(MODULE), MAX_PROGRESS);
        GoToPage(_currentPage);
    }

    // Action To Go To Page.
    public void GoToPage(int pageIndex)
    {
        Singleton<AudioManager>.Instance.Stop();
        _contentAnimator.SetInteger(PAGE, pageIndex);
        _currentPage = pageIndex;

        // Stores the page only if it is within range and beyond current progress. Going from
        // progress 1 to page 2 saves 2, and going back to page 0 saves nothing.
        if (pageIndex <= MAX_PROGRESS && pageIndex > Singleton<DataManager>.Instance.GetModuleProgress(MODULE))
        {
            Singleton<DataManager>.Instance.SetModuleProgress(MODULE, pageIndex);
        }

        // Placed after the progress update so that the newly reached page's button reads as
        // unlocked.
        UpdatePageButtons();

        if (_audioEnabled)
        {
            PlayAutomaticAudio();
        }
    }

    // Play Automatic Audio
    public void PlayAutomaticAudio()
    {
        _audioEnabled = true;
        // The counter stores one past the highest heard page, so with counter 3 no page from 0 to
        // 2 autoplays.
        if (IsAudioAvailable() && Singleton<DataManager>.Instance.GetModuleAudiosPlayed(MODULE) <= _currentPage)
        {
            PlayAudio();
        }
    }

    // Action To Play Audio If Allowed.
    public void PlayAudio()
    {
        Singleton<AudioManager>.Instance.Play(_pageAudios[_currentPage]);
        Singleton<DataManager>.Instance.SetModuleAudiosPlayed(MODULE, _currentPage + 1);
    }


    // Check If Audio Available.
    private bool IsAudioAvailable()
    {
        // The length test runs first, so the array is not indexed past its end.
        return _pageAudios.Length > _currentPage && _pageAudios[_currentPage] != null;
    }


    // Update Pannel Buttons State.
    public void UpdatePageButtons()
    {
        int lastUnlocked = Singleton<DataManager>.Instance.GetModuleProgress(MODULE);

        for (int i = 0; i < _pageButtons.Length; i++)
        {
            if (_pageButtons[i] != null)
            {
                // Compares the progress read once above with the button's threshold; progress 2
                // opens thresholds 0, 1 and 2.
                _pageButtons[i].interactable = lastUnlocked >= _pageUnlocks[i];
                TextMeshProUGUI buttonText = _pageButtons[i].GetComponentInChildren<TextMeshProUGUI>();

                if (_pageButtons[i].interactable)
                {
                    buttonText.color = new Color(buttonText.color.r, buttonText.color.g, buttonText.color.b, 1.0f);

                    if (_currentPage == i)
                    {
                        // Only the current page's unlocked button is bold; other unlocked ones are
                        // underlined.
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

        string goButtonText = "";
        switch (_currentPage)
        {
            case 1:
                _goButton.interactable = true;
                goButtonText = TextManager.GetText("MODULES_PLACEHOLDER");
                break;
            case 2:
                _goButton.interactable = true;
                goButtonText = TextManager.GetText("MODULES_BUTTON_GO");
                break;
            default:
                _goButton.interactable = true;
                // Any page other than 1 or 2 ends here. Once progress reaches MAX_PROGRESS the
                // label switches from placeholder to review text.
                goButtonText = (lastUnlocked < MAX_PROGRESS) ? TextManager.GetText("MODULES_PLACEHOLDER") : TextManager.GetText("MODULES_REVIEW");
                break;
        }
        _goButton.GetComponentInChildren<TextMeshProUGUI>(true).text = goButtonText;

        _audioButton.gameObject.SetActive(IsAudioAvailable());
    }

    public void OnGoButtonPressed()
    {
        switch (_currentPage)
        {
            case 1:
                GoToPage(2);
                break;
            case 2:
                Singleton<UIManager>.Instance.SetModuleCompleted(MODULE);
                Singleton<UIManager>.Instance.ChangeModule(MODULE + 1);
                break;
            // For page 0, an unfinished module continues to page 1 while a finished one jumps to
            // the last page.
            default:
                if (Singleton<DataManager>.Instance.GetModuleProgress(MODULE) < MAX_PROGRESS)
                {
                    GoToPage(1);
                }
                else
                {
                    GoToPage(MAX_PROGRESS);
                }

                break;
        }
    }
}
