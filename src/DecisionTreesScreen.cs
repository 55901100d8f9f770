/*
 * Shows a paged decision-tree screen. Show and GoToPage tell the ContentController which page to
 * display, record it as the current page, then restyle the page buttons and open the side
 * accordion section that holds that page. Page indices follow DT_PAGES, and the index page 0
 * collapses every section and locks them. Show also registers this screen's GraphicRaycaster with
 * UIManager and Hide removes it, so the screen takes input only while shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class DecisionTreesScreen : MonoBehaviour
{
    public enum DT_PAGES { DT_INDEX, DT_ROOT, DT_1_1, DT_1_2, DT_1_3, DT_1_4, DT_1_5, DT_1_6, DT_1_7, DT_2, DT_2_1, DT_2_2, DT_2_3, DT_2_4, DT_2_5, DT_2_6, DT_3, DT_3_1, DT_3_2 }

    [SerializeField] private ContentController _contentController = null;
    [SerializeField] private Button[] _pageButtons = null;
    [SerializeField] private UnityEngine.UI.Extensions.AccordionElement[] _sideAccordionElements = null;

    private int _currentPage = 0;
    private UIAnimator _animator = null;
    private GraphicRaycaster _graphicRaycaster = null;

    private void Awake()
    {

        _animator = GetComponent<UIAnimator>();
        _graphicRaycaster = GetComponent<GraphicRaycaster>();
    }

    public void Show(int page = 0)
    {
        UIManager.Instance.AddRaycaster(_graphicRaycaster);

        // An index past the button array falls back to the index page instead of being ignored as
        // it is in GoToPage.
        if (page >= _pageButtons.Length)
        {
            page = 0;
        }

        _contentController.Show(page);
        _currentPage = page;

        UpdatePageButtons();

        _animator.Show();
    }

    public void Hide()
    {
        UIManager.Instance.RemoveRaycaster(_graphicRaycaster);

        _contentController.Show(-1);
        _animator.Hide();
    }

    public void GoToPage(int pageIndex)
    {
        // Re-selecting the current page does nothing, so content and button styles are not reset.
        if (pageIndex == _currentPage)
        {
            return;
        }

        if (pageIndex >= _pageButtons.Length)
        {
            return;
        }

        _contentController.Show(pageIndex);
        _currentPage = pageIndex;

        UpdatePageButtons();
    }

    public void UpdatePageButtons()
    {
        //Update buttons for pages
        for (int i = 1; i < _pageButtons.Length; i++)
        {
            // Index 0 is skipped, so the index page's button is never restyled, and null slots in
            // the array are passed over.
            if (_pageButtons[i] != null)
            {
                _pageButtons[i].interactable = true;

                TMPro.TextMeshProUGUI text = _pageButtons[i].GetComponentInChildren<TMPro.TextMeshProUGUI>(true);

                if (_pageButtons[i].interactable )
                {
                    text.color = new Color(text.color.r, text.color.g, text.color.b, 1f);

                    // The current page's button is bold and underlined while every other button is
                    // only bold, so on page 3 only button 3 is underlined.
                    if (_currentPage == i)
                    {
                        text.fontStyle = TMPro.FontStyles.Bold | TMPro.FontStyles.Underline;
                    }
                    else
                    {
                        text.fontStyle = TMPro.FontStyles.Bold;
                    }
                }
                else{
                    text.color = new Color(text.color.r, text.color.g, text.color.b, 0.5f);
                    text.fontStyle = TMPro.FontStyles.Bold | TMPro.FontStyles.Italic;
                }
            }
        }

        // Groups follow DT_PAGES: 1 to 8 (DT_ROOT to DT_1_7) open the first section, 9 to 15 (DT_2
        // to DT_2_6) the second, and 16 to 18 (DT_3 to DT_3_2) the third, while pages outside 0 to
        // 18 leave the sections as they were.
        switch(_currentPage)
        {
            case 0:
                _sideAccordionElements[0].isOn = false;
                _sideAccordionElements[1].isOn = false;
                _sideAccordionElements[2].isOn = false;
                break;

            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
                _sideAccordionElements[0].isOn = true;
                _sideAccordionElements[1].isOn = false;
                _sideAccordionElements[2].isOn = false;
                break;

            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
            case 15:
                _sideAccordionElements[0].isOn = false;
                _sideAccordionElements[1].isOn = true;
                _sideAccordionElements[2].isOn = false;
                break;

            case 16:
            case 17:
            case 18:
                _sideAccordionElements[0].isOn = false;
                _sideAccordionElements[1].isOn = false;
                _sideAccordionElements[2].isOn = true;
                break;
        }

        // The user can toggle the sections only when away from the index page.
        _sideAccordionElements[0].interactable = _currentPage != 0;
        _sideAccordionElements[1].interactable = _currentPage != 0;
        _sideAccordionElements[2].interactable = _currentPage != 0;
    }
}
