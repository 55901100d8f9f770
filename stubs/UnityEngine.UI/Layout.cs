// Stand-in for UnityEngine.UI raycaster, scaler, scroll rect and layout components (Unity UI package): layouts do nothing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
        // Reports the object the pointer rests on when it is visible, takes raycasts and lies under this raycaster.
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            GameObject target = Input.PointerTarget;
            if (target == null || !UIHost.IsVisible(target))
                return;
            bool below = false;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    // Unity stops this climb at a group with ignoreParentGroups set; here every
                    // enabled non-blocking group on the way up drops the hit, even one above the
                    // raycaster.
                    if (group.enabled && !group.blocksRaycasts)
                        return;
                }
                below |= t == transform;
            }
            if (below)
                resultAppendList.Add(new RaycastResult { gameObject = target });
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private float _scaleFactor = 1;
        [SerializeField] private float _matchWidthOrHeight;

        public float scaleFactor { get { return _scaleFactor; } set { _scaleFactor = value; } }
        public float matchWidthOrHeight { get { return _matchWidthOrHeight; } set { _matchWidthOrHeight = value; } }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform _content;

        public RectTransform content { get { return _content; } set { _content = value; } }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private float _minWidth = -1;
        [SerializeField] private float _minHeight = -1;
        [SerializeField] private float _preferredWidth = -1;
        [SerializeField] private float _preferredHeight = -1;

        public float minWidth { get { return _minWidth; } set { _minWidth = value; } }
        public float minHeight { get { return _minHeight; } set { _minHeight = value; } }
        public float preferredWidth { get { return _preferredWidth; } set { _preferredWidth = value; } }
        public float preferredHeight { get { return _preferredHeight; } set { _preferredHeight = value; } }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
    }

    public class ContentSizeFitter : UIBehaviour
    {
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty in this stub, so nothing is resized or moved; Unity recalculates the layout under
        /// the root at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }

    public static class UIHost
    {
        // Active in the hierarchy, under no enabled CanvasGroup at alpha 0 and in no folded accordion element.
        public static bool IsVisible(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
                return false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (Hides(t))
                    return false;
            }
            return true;
        }

        // The object itself hides what is under it: an enabled CanvasGroup at alpha 0, or a folded accordion element's content.
        public static bool Hides(Transform t)
        {
            foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
            {
                if (group.enabled && group.alpha <= 0)
                    return true;
            }
            return t.parent != null && t.parent.GetComponent<Extensions.AccordionElement>()?.Folds(t) == true;
        }
    }
}
