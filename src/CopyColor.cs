/*
 * Copies the color of a serialized source Graphic onto this object's Graphic every frame, and
 * removes itself when this object has no Graphic.
 */
using UnityEngine;
using UnityEngine.UI;

public class CopyColor : MonoBehaviour
{
    [SerializeField] private Graphic _from = null;
    private Graphic _to;

    private void Awake()
    {
        _to = GetComponent<Graphic>();

        if (_to == null)
            Destroy(this);
    }

    private void Update()
    {
        _to.color = _from.color;
    }
}
