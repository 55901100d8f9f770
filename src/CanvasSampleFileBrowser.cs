using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SFB;

/// <summary>
/// Sample which opens and writes a image to Canvas Raw Image on ON_CLICK event from Button.
/// </summary>
[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileImage : MonoBehaviour, IPointerDownHandler
{
    public RawImage output;

    // Called by Unity
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    // Called by Unity
    private void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    // Called by Button
    private void OnClick()
    {
        // Cancelling the dialog gives an empty array, so the image is left unchanged. Only the
        // first path is used.
        string[] paths = StandaloneFileBrowser.OpenFilePanel("Title", "", ".png", false);
        if (paths.Length > 0)
        {
            // WWW takes a URL, so the local path becomes a file URI. AbsoluteUri escapes
            // characters such as spaces.
            StartCoroutine(OutputRoutine(new Uri(paths[0]).AbsoluteUri));
        }
    }

    private IEnumerator OutputRoutine(string url)
    {
        using var loader = new WWW(url);
        // Waits until the load finishes, so the texture is read only once it is complete.
        yield return loader;
        Destroy(output.texture);
        output.texture = loader.texture;
    }
}

/// <summary>
/// Sample which opens and writes text to Canvas Text on ON_CLICK event from Button.
/// </summary>
[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileText : MonoBehaviour, IPointerDownHandler
{
    public Text output;

    // Called by Unity
    public void OnPointerDown(PointerEventData eventData) { }

    // Called by Unity
    private void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    // Called by Button
    private void OnClick()
    {
        string[] paths = StandaloneFileBrowser.OpenFilePanel("Title", "", "txt", false);
        if (paths.Length > 0)
        {
            // The path is turned into a file URI for WWW, as in the image sample.
            StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
        }
    }

    private IEnumerator OutputRoutine(string url)
    {
        using var loader = new WWW(url);
        yield return loader;
        output.text = loader.text;
    }
}

/// <summary>
/// Sample which multiple opens and writes text to Canvas Text on ON_CLICK event from Button.
/// </summary>
[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileTextMultiple : MonoBehaviour, IPointerDownHandler
{
    public Text output;

    // Called by Unity
    public void OnPointerDown(PointerEventData eventData) { }

    // Called by Unity
    private void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    // Called by Button
    private void OnClick()
    {
        // Multiple selection is on. Every chosen path is converted to a URI before loading starts.
        string[] paths = StandaloneFileBrowser.OpenFilePanel("Open File", "", "", true);
        if (paths.Length > 0)
        {
            List<string> temp = new List<string>(paths.Length);
            for (int i = 0; i < paths.Length; i++)
            {
                temp.Add(new Uri(paths[i]).AbsoluteUri);
            }
            StartCoroutine(OutputRoutine(temp.ToArray()));
        }
    }

    /// <summary>
    /// Files load one after another in selection order. Their texts are joined with no separator.
    /// The output is written once, after the last file loads.
    /// </summary>
    private IEnumerator OutputRoutine(string[] urlArr)
    {
        string outputText = "";
        for (int i = 0; i < urlArr.Length; i++)
        {
            using var loader = new WWW(urlArr[i]);
            yield return loader;
            outputText += loader.text;
        }
        output.text = outputText;
    }
}
