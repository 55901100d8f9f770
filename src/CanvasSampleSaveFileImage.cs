using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SFB;

/// <summary>
/// Canvas sample which Saves Image.
/// </summary>
[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileImage : MonoBehaviour, IPointerDownHandler
{
    public Text output;

    private byte[] _textureBytes;

    // Called by Unity
    private void Awake()
    {
        // Create new Texture2D for example
        int texWidth = 100;
        int texHeight = 100;
        Texture2D exampleTex = new Texture2D(texWidth, texHeight, TextureFormat.RGB24, false);
        for (int i = 0; i < texWidth; i++)
        {
            for (int ii = 0; ii < texHeight; ii++)
            {
                exampleTex.SetPixel(i, ii, Color.red);
            }
        }
        exampleTex.Apply();

        // Help the memory
        _textureBytes = exampleTex.EncodeToPNG();
        // Only the encoded bytes are kept, so the texture is destroyed.
        Destroy(exampleTex);
    }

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
        // Suggests "sample" with a png extension. A cancelled dialog gives an empty path, and
        // nothing is written.
        string path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "png");
        if (!string.IsNullOrEmpty(path))
        {
            // An existing file at the chosen path is overwritten.
            File.WriteAllBytes(path, _textureBytes);
        }
    }
}
