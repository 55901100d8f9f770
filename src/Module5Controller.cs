/*
 * Steps through module pages 0 to 2, showing each by setting the Animator's "Page" integer, and
 * keeps the furthest page reached in DataManager as this module's progress, capped at
 * MAX_PROGRESS. OnEnable restores the saved page through GoToPage, which records progress,
 * refreshes the navigation and go buttons, and may auto-play the page's audio clip. Page buttons
 * unlock by comparing progress with the parallel _pageUnlocks array. The go button advances from
 * page to page and, from page 2, marks the module completed and switches to the next module.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Module5Controller : MonoBehaviour
{
	//----------------------------------------
	[SerializeField] private Animator _contentAnimator;
	[SerializeField] private Button _goButton;
	[SerializeField] private Button _audioButton;
	[SerializeField] private Button[] _pageButtons;
	[SerializeField] private AudioClip[] _pageAudios;
	/// <summary>
	/// Unlock threshold for each entry of _pageButtons; it must be at least as long, since index i
	/// is read for every non-null button.
	/// </summary>
	[SerializeField] private int[] _pageUnlocks;

	private readonly int MODULE = 5;
	private readonly int MAX_PROGRESS = 2;

	private int _currentPage;
	private bool _audioEnabled;

	/// <summary>
	/// The hash is computed once, so the animator parameter is not looked up by name on each page
	/// change.
	/// </summary>
	private readonly int PAGE = Animator.StringToHash("Page");

	//----------------------------------------
	public void Start()
	{
		_audioEnabled = true;
		_currentPage = Mathf.Min(Singleton<DataManager>.Instance.GetModuleProgress(MODULE), MAX_PROGRESS);
	}

	//----------------------------------------
	public void OnEnable()
	{
		_currentPage = Mathf.Min(Singleton<DataManager>.Instance.GetModuleProgress(MODULE), MAX_PROGRESS);
		// Unity calls OnEnable before Start on first activation, so _audioEnabled is still false
		// then and this first GoToPage plays no audio.
		GoToPage(_currentPage);
	}

	//----------------------------------------
	public void GoToPage(int pageIndex)
	{
		Singleton<AudioManager>.Instance.Stop();
		_contentAnimator.SetInteger(PAGE, pageIndex);
		_currentPage = pageIndex;

		// Progress only rises and never past MAX_PROGRESS; revisiting an earlier page leaves it
		// unchanged.
		if (pageIndex <= MAX_PROGRESS && pageIndex > Singleton<DataManager>.Instance.GetModuleProgress(MODULE))
			Singleton<DataManager>.Instance.SetModuleProgress(MODULE, pageIndex);

		UpdatePageButtons();

		if (_audioEnabled)
			PlayAutomaticAudio();
	}

	//----------------------------------------
	public void PlayAutomaticAudio()
	{
		_audioEnabled = true;
		// The played count stores the page after the last auto-played clip. Example: with count 1,
		// page 0 is skipped, while page 2 plays and sets the count to 3, so page 1 never
		// auto-plays afterwards.
		if (IsAudioAvailable() && Singleton<DataManager>.Instance.GetModuleAudiosPlayed(MODULE) <= _currentPage)
			PlayAudio();
	}

	//----------------------------------------
	public void PlayAudio()
	{
		Singleton<AudioManager>.Instance.Play(_pageAudios[_currentPage]);
		Singleton<DataManager>.Instance.SetModuleAudiosPlayed(MODULE, _currentPage + 1);
	}

	//----------------------------------------
	private bool IsAudioAvailable()
	{
		return _pageAudios.Length > _currentPage && _pageAudios[_currentPage] != null;
	}

	//----------------------------------------
	public void UpdatePageButtons()
	{
		int moduleProgress = Singleton<DataManager>.Instance.GetModuleProgress(MODULE);

		// Update page navigation buttons
		for (int i = 0; i < _pageButtons.Length; i++)
		{
			if (_pageButtons[i] != null)
			{
				// check if the button for this page is interactable
				_pageButtons[i].interactable = moduleProgress >= _pageUnlocks[i];

				// check if this is the current page to underline it
				TextMeshProUGUI text = _pageButtons[i].GetComponentInChildren<TextMeshProUGUI>();
				if (_pageButtons[i].interactable)
				{
					text.color = new Color(text.color.r, text.color.g, text.color.b, 1f);
					if (_currentPage == i)
						text.fontStyle = FontStyles.Underline | FontStyles.Bold;
					else
						text.fontStyle = FontStyles.Bold;
				}
				else
				{
					text.color = new Color(text.color.r, text.color.g, text.color.b, 0.5f);
					text.fontStyle = FontStyles.Bold | FontStyles.Italic;
				}
			}
		}

		string goNextText = "";
		switch (_currentPage)
		{
			case 1:
				_goButton.interactable = true;
				goNextText = TextManager.GetText("MODULES_PLACEHOLDER");
				break;
			case 2:
				_goButton.interactable = true;
				goNextText = TextManager.GetText("MODULES_BUTTON_GO");
				break;
			default:
				_goButton.interactable = true;
				// On page 0 the label depends on whether progress has already reached the final
				// page, matching the jump OnGoButtonPressed makes.
				if (moduleProgress < MAX_PROGRESS)
					goNextText = TextManager.GetText("MODULES_PLACEHOLDER");
				else
					goNextText = TextManager.GetText("MODULES_REVIEW");
				break;
		}
		_goButton.GetComponentInChildren<TextMeshProUGUI>(true).text = goNextText;

		_audioButton.gameObject.SetActive(IsAudioAvailable());
	}

	//----------------------------------------
	// Go to next module or exit if this is the last one
	public void OnGoButtonPressed()
	{
		switch (_currentPage)
		{
			case 1:
				GoToPage(2);
				break;
			case 2:
				Singleton<UIManager>.Instance.SetModuleCompleted(MODULE);
				Singleton<UIManager>.Instance.ChangeModule(MODULE + 1, false);
				break;
			default:
				// From page 0, a module whose progress is already at MAX_PROGRESS goes straight to
				// page 2.
				if (Singleton<DataManager>.Instance.GetModuleProgress(MODULE) < MAX_PROGRESS)
					GoToPage(1);
				else
					GoToPage(MAX_PROGRESS);
				break;
		}
	}
}
