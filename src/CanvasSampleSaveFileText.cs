using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SFB;

/// <summary>
/// Canvas sample which Saves Text.
/// </summary>
[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileText : MonoBehaviour, IPointerDownHandler
{
    public Text output;

    private string _data = "Example text created by StandaloneFileBrowser";

    // Called by Unity
    public void OnPointerDown(PointerEventData eventData) { }

    // Called by Unity
    private void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    // Called by Button
    public void OnClick()
    {
        // A cancelled dialog gives an empty path, and no file is written.
        string path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "txt");
        if (!string.IsNullOrEmpty(path))
        {
            // Overwrites any existing file with the same fixed text each time.
            File.WriteAllText(path, _data);
        }
    }
}
