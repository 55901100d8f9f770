/*
 * Tracks the main camera's pixel size and refreshes the CanvasScaler whenever it changes. Screens
 * narrower than 16:9 lean on width, and others match height. Each refresh asks UIManager to
 * rebuild layouts.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class MatchAspectRatio : MonoBehaviour
{
    private Camera _camera;
    private CanvasScaler _scaler;
    private int _width;
    private int _height;

    public void Start()
    {
        _camera = Camera.main;
        _scaler = GetComponent<CanvasScaler>();
        _width = _camera.pixelWidth;
        // The cached size lets Update refresh only when the size changes.
        _height = _camera.pixelHeight;
        Refresh();
    }

    public void Update()
    {
        if (_camera.pixelWidth != _width || _camera.pixelHeight != _height)
        {
            _width = _camera.pixelWidth;
            _height = _camera.pixelHeight;
            Refresh();
        }
    }
    
    private void Refresh()
    {
        // A 4:3 screen gives 1.33, which is below 1.78, so 0.25 leans toward width. A 21:9 screen
        // gets 1.0 and matches height fully.
        if (_camera.aspect < (float)16 / 9)
        {
            _scaler.matchWidthOrHeight = 0.25f;
        }
        else
        {
            _scaler.matchWidthOrHeight = 1.0f;
        }
        Singleton<UIManager>.Instance.RebuildLayouts();
    }
}
