// Stand-in for UnityEngine.UI.Selectable, Button, Toggle and ToggleGroup (Unity UI package): interaction state, clicks and toggle groups.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color selectedColor;
        public Color disabledColor;

        /// <summary>
        /// Unity's ColorBlock also carries colorMultiplier and fadeDuration; this stub keeps only
        /// the five colors.
        /// </summary>
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color32(255, 255, 255, 255),
            highlightedColor = new Color32(245, 245, 245, 255),
            pressedColor = new Color32(200, 200, 200, 255),
            selectedColor = new Color32(245, 245, 245, 255),
            disabledColor = new Color32(200, 200, 200, 128)
        };
    }

    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        [SerializeField] private bool _interactable = true;
        [SerializeField] private ColorBlock _colors = ColorBlock.defaultColorBlock;

        public bool interactable { get { return _interactable; } set { _interactable = value; } }
        public ColorBlock colors { get { return _colors; } set { _colors = value; } }

        // False when not interactable or under an enabled CanvasGroup that is not interactable.
        public virtual bool IsInteractable()
        {
            if (!_interactable)
                return false;
            // Unlike Unity, a group with ignoreParentGroups set does not end this climb.
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                        return false;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null && !EventSystem.current.alreadySelecting)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // With no navigation settings here, a left press selects any interactable selectable;
            // Unity also skips navigation mode None and updates the pressed state.
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return _onClick; } set { _onClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                _onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private ToggleGroup _group;
        [SerializeField] private bool _isOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get { return _isOn; } set { Set(value); } }
        public ToggleGroup group { get { return _group; } set { SetToggleGroup(value); } }

        public void SetIsOnWithoutNotify(bool value)
        {
            Set(value, false);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                isOn = !isOn;
        }

        private void SetToggleGroup(ToggleGroup newGroup)
        {
            _group = newGroup;
            if (newGroup != null && _isOn && IsActive())
                newGroup.NotifyToggleOn(this);
        }

        // As in Unity: a grouped toggle that may not switch off is kept on, and the event still fires.
        private void Set(bool value, bool sendCallback = true)
        {
            if (_isOn == value)
                return;
            _isOn = value;
            if (_group != null && _group.isActiveAndEnabled && IsActive())
            {
                if (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff))
                {
                    _isOn = true;
                    _group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback)
                onValueChanged.Invoke(_isOn);
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool _allowSwitchOff;

        public bool allowSwitchOff { get { return _allowSwitchOff; } set { _allowSwitchOff = value; } }

        // The registered toggles: the active and enabled ones that name this group.
        private List<Toggle> Toggles()
        {
            // Unity keeps a list toggles join and leave; this stub rescans all Toggles each call.
            return FindObjectsOfType<Toggle>().Where(t => t.group == this && t.IsActive()).ToList();
        }

        /// <summary>
        /// Unity first checks that the toggle is in this group and throws if not; this stub does no
        /// check.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle other in Toggles())
            {
                if (other == toggle)
                    continue;
                if (sendCallback)
                    other.isOn = false;
                else
                    other.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn()
        {
            return Toggles().Exists(t => t.isOn);
        }
    }
}
