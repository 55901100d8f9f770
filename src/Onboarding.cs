/*
 * Plays onboarding video clips in a panel, choosing the Portuguese or French clip set by language
 * code and falling back to the default set. Show picks the clip and labels the go button: skip for
 * an intro not yet seen, close otherwise. Update keeps the play/pause icon in sync and switches
 * the label to continue near the end of an unseen intro. Hide marks the intro as shown and starts
 * an asynchronous stop, and the _stopping flag makes Update, PlayPause and Stop ignore calls while
 * StopCoroutine runs.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class Onboarding : MonoBehaviour {
    public enum ONBOARDING_VIDEOS { INTRO, STEP_1, STEP_2, STEP_3, STEP_4 }

    [SerializeField]
    private VideoPlayer _videoPlayer;
    [SerializeField]
    private Sprite _playSprite;
    [SerializeField]
    private Sprite _pauseSprite;
    [SerializeField]
    private Image _playPauseButtonImage;
    [SerializeField]
    private TextMeshProUGUI _goButtonText;
    /// <summary>
    /// All three arrays are indexed by the clipIndex passed to Show. A localized array may be
    /// shorter, and for indices past its end the default _clips entry is used.
    /// </summary>
    [SerializeField]
    private VideoClip[] _clips;
    [SerializeField]
    private VideoClip[] _clipsPT;
    [SerializeField]
    private VideoClip[] _clipsFR;

    private UIAnimator _animator;    
    private GraphicRaycaster _graphicRaycaster;
    /// <summary>
    /// Clip index 0 is treated as the intro: it decides the skip/continue label and whether Hide
    /// calls SetIntroShown.
    /// </summary>
    private int _currentClip;
    private bool _stopping;

    private void Awake() {
        _animator = GetComponent<UIAnimator>();
        _graphicRaycaster = GetComponent<GraphicRaycaster>();
    }

    public void Update() {
        if (_stopping) {
            return;
        }
        if (_videoPlayer.isPlaying) {
            // Called on every frame while the video plays.
            Singleton<UIManager>.Instance.IncreaseFrameRate();
            if (_playPauseButtonImage.sprite != _pauseSprite) {
                _playPauseButtonImage.sprite = _pauseSprite;
            }
        } else if (!_videoPlayer.isPlaying && _playPauseButtonImage.sprite != _playSprite) {
            _playPauseButtonImage.sprite = _playSprite;
        }
        // On a first viewing of the intro, the label changes once playback is within 0.1 s of the
        // end, e.g. past 29.9 s for a 30 s clip.
        if (_currentClip == 0 && _videoPlayer.time > _videoPlayer.length - 0.1 && !Singleton<DataManager>.Instance.IsIntroShown()) {
            _goButtonText.text = TextManager.GetText("ONBOARDING_CONTINUE", true, null, true);
        }
    }

    public void Show(int clipIndex) {
        Singleton<UIManager>.Instance.AddRaycaster(_graphicRaycaster);
        // Stays locked until Hide clears it.
        UIManager.MenuLocked = true;
        _currentClip = clipIndex;
        if (PreHelpers.GetLanguageCode() == "pt" && _clipsPT != null && clipIndex < _clipsPT.Length) {
            _videoPlayer.clip = _clipsPT[clipIndex];
        } else if (PreHelpers.GetLanguageCode() == "fr" && _clipsFR != null && clipIndex < _clipsFR.Length) {
            _videoPlayer.clip = _clipsFR[clipIndex];
        } else {
            _videoPlayer.clip = _clips[clipIndex];
        }
        if (_currentClip > 0 || Singleton<DataManager>.Instance.IsIntroShown()) {
            _goButtonText.text = TextManager.GetText("ONBOARDING_CLOSE", true, null, true);
        } else {
            _goButtonText.text = TextManager.GetText("ONBOARDING_SKIP", true, null, true);
        }
        // The GameObject must be active so that Update runs and the player can play.
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        // Resets the flag so that Update and PlayPause respond again.
        _stopping = false;
        _videoPlayer.Play();
        _animator.Show();
    }

    public void Hide() {
        Singleton<UIManager>.Instance.RemoveRaycaster(_graphicRaycaster);
        UIManager.MenuLocked = false;
        // Only the intro records itself as shown, and it does so even when it was skipped early.
        if (_currentClip == 0) {
            Singleton<DataManager>.Instance.SetIntroShown();
        }
        Stop(true);
        _animator.Hide();
    }

    public void PlayPause() {
        if (_stopping) {
            return;
        }
        if (_videoPlayer.isPlaying) {
            _videoPlayer.Pause();
        } else {
            _videoPlayer.Play();
        }
    }

    public void Stop(bool release) {
        if (_stopping) {
            return;
        }
        StartCoroutine(StopCoroutine(release));
    }

    /// <summary>
    /// Rewinds to time and frame 0, plays across one end-of-frame wait and then eight more, and
    /// then stops. With release set, it then frees the target RenderTexture's hardware resources.
    /// _stopping stays true the whole time, so repeated Stop calls are ignored until the coroutine
    /// finishes.
    /// </summary>
    private IEnumerator StopCoroutine(bool release) {
        _stopping = true;
        _videoPlayer.time = 0.0;
        _videoPlayer.frame = 0;
        yield return new WaitForEndOfFrame();
        _videoPlayer.Play();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        _videoPlayer.Stop();
        if (release) {
            _videoPlayer.targetTexture.Release();
        }
        _stopping = false;
    }
}
