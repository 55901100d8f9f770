/*
 * Shows and hides a GameObject by fading its CanvasGroup alpha over 0.25 seconds. Interactable and
 * blocksRaycasts switch at once, at the start, so an element that is fading out takes no clicks.
 * Show activates the object before fading in; Hide fades out and then deactivates it. Each call
 * stops any running fade, and the new fade starts from the current alpha.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class UIAnimator : MonoBehaviour
{
    private const float FADE_DURATION = 0.25f;

    private CanvasGroup _canvasGroup;
    private Coroutine _fadeCoroutine;

    private CanvasGroup Group
    {
        get
        {
            if (!_canvasGroup)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
            }
            return _canvasGroup;
        }
    }

    public void Show()
    {
        StopFade();
        gameObject.SetActive(true);
        Group.interactable = true;
        Group.blocksRaycasts = true;

        // A parent may still be inactive, and a coroutine cannot be started then, so the alpha is
        // set directly.
        if (!gameObject.activeInHierarchy)
        {
            Group.alpha = 1f;
            return;
        }

        _fadeCoroutine = StartCoroutine(FadeCoroutine(1f, false));
    }

    public void ShowInstant()
    {
        StopFade();
        gameObject.SetActive(true);
        Group.alpha = 1f;
        Group.interactable = true;
        Group.blocksRaycasts = true;
    }

    public void Hide()
    {
        StopFade();
        Group.interactable = false;
        Group.blocksRaycasts = false;

        if (!gameObject.activeInHierarchy)
        {
            Group.alpha = 0f;
            gameObject.SetActive(false);
            return;
        }

        _fadeCoroutine = StartCoroutine(FadeCoroutine(0f, true));
    }

    private void StopFade()
    {
        if (_fadeCoroutine != null)
        {
            StopCoroutine(_fadeCoroutine);
            _fadeCoroutine = null;
        }
    }

    private IEnumerator FadeCoroutine(float target, bool deactivate)
    {
        float start = Group.alpha;
        float time = 0f;
        while (time < FADE_DURATION)
        {
            yield return null;
            time += Time.deltaTime;
            // Lerp clamps, so the last frame, whose time may pass 0.25, lands exactly on the
            // target.
            Group.alpha = Mathf.Lerp(start, target, time / FADE_DURATION);
        }

        _fadeCoroutine = null;
        if (deactivate)
        {
            gameObject.SetActive(false);
        }
    }
}
