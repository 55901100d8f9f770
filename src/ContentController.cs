/*
 * Treats each direct child that has a UIAnimator as one page, in child order. Show hides the
 * previous page and removes its raycaster from UIManager, then registers and shows the requested
 * page. An index of -1 hides the previous page without showing another.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContentController : MonoBehaviour
{
    private UIAnimator[] _pageAnimators;
    private GraphicRaycaster[] _pageRaycasters;
    /// <summary>
    /// Starts at 0, so the first Show with a different index hides page 0.
    /// </summary>
    private int _currentPage;
    
    private void Awake()
    {
        List<UIAnimator> animators = new List<UIAnimator>();
        for (int i = 0; i < this.transform.childCount; i++)
        {
            var animator = transform.GetChild(i).GetComponent<UIAnimator>();
            if (animator != null)
            {
                animators.Add(animator);
            }
        }
        _pageAnimators = animators.ToArray();

        // Raycasters are read from the same children, so index i means the same page in both
        // arrays.
        _pageRaycasters = new GraphicRaycaster[_pageAnimators.Length];
        for (int i = 0; i < _pageAnimators.Length; i++)
        {
            _pageRaycasters[i] = _pageAnimators[i].GetComponent<GraphicRaycaster>();
        }
    }

    public void Show(int pageIndex)
    {
        if (_currentPage >= 0 && _currentPage != pageIndex)
        {
            Singleton<UIManager>.Instance.RemoveRaycaster(_pageRaycasters[_currentPage]);
            _pageAnimators[_currentPage].Hide();
        }

        if (pageIndex >= 0)
        {
            Singleton<UIManager>.Instance.AddRaycaster(_pageRaycasters[pageIndex]);
            _pageAnimators[pageIndex].Show();
        }

        _currentPage = pageIndex;
    }
}
