/*
 * Switches the mouse cursor to UIManager's pointer texture while the pointer is over an
 * interactable Selectable on this GameObject, and restores the default cursor on exit. The hotspot
 * (6, 0) sits six pixels right of the texture's top-left corner.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PointerOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    private Texture2D _pointerTexture;
    private Selectable _selectable;

    void Start() {
        _selectable = GetComponent<Selectable>();
        _pointerTexture = Singleton<UIManager>.Instance.PointerTexture;
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (_selectable.IsInteractable()) {
            Cursor.SetCursor(_pointerTexture, new Vector2(6, 0), CursorMode.Auto);
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }
}
