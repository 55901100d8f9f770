/*
 * Shows a modal content screen made of numbered pages. Show registers its raycaster with
 * UIManager, locks the menu and clamps a page index that is too high to 0. It then has
 * ContentController show that page, restyles the page buttons and animates in. GoToPage switches
 * pages while the screen is open. Hide removes the raycaster, passes -1 so ContentController hides
 * its current page, and unlocks the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AdditionalContentScreen : MonoBehaviour
{
    /// <summary>
    /// Names the page indices in order, from CONTENT at 0 to DATASET_DETAILS at 14.
    /// </summary>
    public enum AC_PAGES { CONTENT, TABLE1, TABLE2, TABLE3, TABLE4, TABLE5, TABLE6, TABLE7, TABLE8, TABLE9, TABLE10, ANNEX2, ANNEX3, FIGURE2, DATASET_DETAILS }

    [SerializeField] private ContentController _contentController = null;
    /// <summary>
    /// Button i belongs to page i, and the array length is the upper bound for page indices in Show
    /// and GoToPage.
    /// </summary>
    [SerializeField] private Button[] _pageButtons = null;
    
    private int _currentPage;

    private UIAnimator _animator;
    private GraphicRaycaster _graphicRaycaster;

    private void Awake()
    {
        _animator = GetComponent<UIAnimator>();
        _graphicRaycaster = GetComponent<GraphicRaycaster>();
    }

    public void Show(int page)
    {
        Singleton<UIManager>.Instance.AddRaycaster(_graphicRaycaster);
        UIManager.MenuLocked = true;

        // Only the upper bound is checked. With 15 buttons, a request for page 20 shows page 0.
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
        Singleton<UIManager>.Instance.RemoveRaycaster(_graphicRaycaster);
        _contentController.Show(-1);
        UIManager.MenuLocked = false;
        
        _animator.Hide();
    }

    public void GoToPage(int pageIndex)
    {
        // Returning here keeps the current page's animator from being shown again.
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
        // Starts at 1, so button 0 is never restyled.
        for (int i = 1; i < _pageButtons.Length; i++ )
        {
            if (_pageButtons[i] == null)
                continue;

            _pageButtons[i].interactable = true;
            var tmpro = _pageButtons[i].GetComponentInChildren<TextMeshProUGUI>(true);

            if (_pageButtons[i].interactable)
            {
                tmpro.color = new Color(tmpro.color.r, tmpro.color.g, tmpro.color.b, 1.0f);
                // Only the current page's label is underlined as well as bold. On page 3, button 3
                // is bold and underlined and the other buttons are bold only.
                if (_currentPage == i)
                {
                    tmpro.fontStyle = FontStyles.Bold | FontStyles.Underline;
                }
                else
                {
                    tmpro.fontStyle = FontStyles.Bold;
                }
            }
            else
            {
                tmpro.color = new Color(tmpro.color.r, tmpro.color.g, tmpro.color.b, 0.5f);
                tmpro.fontStyle = FontStyles.Bold | FontStyles.Italic;
            }
        }        
    }
}
