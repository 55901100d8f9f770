/*
 * Shows one tooltip panel with text near a given position after a short delay and fades it in and
 * out through a CanvasGroup. ShowTooltip and HideTooltip each stop any pending show coroutine
 * before starting their own. The fade-out only deactivates the object if no new show has begun
 * since. The position is clamped so the panel stays inside its parent canvas.
 */
using UnityEngine;
using System.Collections;
using TMPro;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/Bound Tooltip/Bound Tooltip Item")]

    public class BoundTooltipItem : MonoBehaviour
    {
        public TextMeshProUGUI TooltipText;
        public Vector3 ToolTipOffset;
        public bool IsActive { get { return gameObject.activeSelf; } }
        private RectTransform _rect;
        private RectTransform _canvasRect;
        private CanvasGroup _canvasGroup;
        /// <summary>
        /// One cached delay object, reused by every ShowCoroutine run.
        /// </summary>
        private WaitForSeconds _wait = new WaitForSeconds(0.25f);

        /// <summary>
        /// Null when no show is pending; HideCoroutine reads it to decide whether to deactivate.
        /// </summary>
        private Coroutine _showCoroutine;
        private static BoundTooltipItem instance;

        void Awake()
        {
            instance = this;

            if (!TooltipText) TooltipText = GetComponentInChildren<TextMeshProUGUI>();

            _rect = transform as RectTransform;
            // Needs a parent Canvas and a CanvasGroup on this object, or these lines throw.
            _canvasRect = GetComponentInParent<Canvas>().transform as RectTransform;
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;

            gameObject.SetActive(false);
        }
        public void ShowTooltip(string text, Vector3 pos)
        {
            UIManager.Instance.IncreaseFrameRate();

            if (_showCoroutine != null) StopCoroutine(_showCoroutine);
            // The object must be active before StartCoroutine, because Unity won't start
            // coroutines on an inactive object.
            if (!gameObject.activeSelf) gameObject.SetActive(true);
            _showCoroutine = StartCoroutine(ShowCoroutine(text, pos));
        }

        public void HideTooltip()
        {
            UIManager.Instance.IncreaseFrameRate();

            if (_showCoroutine != null)
            {
                StopCoroutine(_showCoroutine);
                _showCoroutine = null;
            }
            if (gameObject.activeSelf) StartCoroutine(HideCoroutine());
        }

        public IEnumerator ShowCoroutine(string text, Vector3 pos)
        {
            yield return _wait;
            if (TooltipText.text != text) TooltipText.text = text;
            // A frame passes between the text change and Clamp, which reads the panel's rect size.
            yield return null;
            transform.position = Clamp(pos + ToolTipOffset);

            float duration = 0.5f;
            float time = 0.0f;
            while (time <= duration)
            {
                yield return null;
                time += Time.deltaTime;
                _canvasGroup.alpha = Mathf.SmoothStep(0, 1, time / duration);
            }
        }

        public IEnumerator HideCoroutine()
        {
            float duration = 0.25f;
            // Starting from the current alpha shortens the fade for a partly visible panel: at
            // alpha 0.6, time starts at 0.1 of 0.25 seconds.
            float time = (1 - _canvasGroup.alpha) * duration;
            while (time <= duration)
            {
                yield return null;
                time += Time.deltaTime;
                _canvasGroup.alpha = Mathf.SmoothStep(1, 0, time / duration);
            }
            // A ShowTooltip call during the fade sets _showCoroutine, which keeps the panel
            // active.
            if (_showCoroutine == null) gameObject.SetActive(false);
        }


        private Vector3 Clamp(Vector3 pos)
        {
            // Clamping works in canvas local space. With canvas xMin -400, xMax 400 and panel
            // width 200, x is kept in [-300, 300].
            Vector3 localPos = _canvasRect.InverseTransformPoint(pos);
            localPos = new Vector3
            (
                Mathf.Clamp(localPos.x, _canvasRect.rect.xMin + _rect.rect.width / 2f, _canvasRect.rect.xMax - _rect.rect.width / 2f),
                Mathf.Clamp(localPos.y, _canvasRect.rect.yMin, _canvasRect.rect.yMax - _rect.rect.height),
                0
            );
            return _canvasRect.TransformPoint(localPos);
        }
        
        public static BoundTooltipItem Instance
        {
            get
            {
                // Falls back to a scene search when no Awake has set the instance.
                if (instance == null) instance = FindObjectOfType<BoundTooltipItem>();
                return instance;
            }
        }
    }
}
