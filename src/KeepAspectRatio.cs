/*
 * Shrinks this UI element uniformly once its width drops below the preferred width read at Start.
 * It scales the preferred height by the same factor so the layout keeps matching space.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(LayoutElement))]
public class KeepAspectRatio : MonoBehaviour
{
    private float _originalWidth;
    private float _originalHeight;
    private LayoutElement _layoutElement;
    private RectTransform _rectTransform;

    private void Start()
    {
        _rectTransform = transform as RectTransform;
        _layoutElement = GetComponent<LayoutElement>();
        // The first preferred size is the full-size reference. Update rewrites preferredHeight
        // later but never these fields.
        _originalWidth = _layoutElement.preferredWidth;	    
        _originalHeight = _layoutElement.preferredHeight;
    }

    private void Update()
    {
        if (_rectTransform.sizeDelta.x < _originalWidth)
        {
            // An original width of 200 and a current width of 150 give mod 0.75, so an original
            // height of 80 becomes 60.
            float mod = _rectTransform.sizeDelta.x / _originalWidth;
            transform.localScale = new Vector3(mod, mod, 1.0f);
            
            if (_layoutElement != null)
            {
                _layoutElement.preferredHeight = _originalHeight * mod;
            }
        }
        else
        {
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            if (_layoutElement != null)
            {
                _layoutElement.preferredHeight = _originalHeight;
            }
        }
    }
}
