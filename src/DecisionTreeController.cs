/*
 * Drives one decision tree view: it hides and reveals the tree's items, pans and zooms the
 * scrolling content to frame what is shown, keeps undo and redo history, and exports the visible
 * tree as a PNG. Revealed state lives in DataManager as arrays of child sibling indices under the
 * tree panel, keyed by DTIndex. Restart, ReloadStep and the undo lists all read and write these
 * arrays, and Restart rebuilds the scene from them. Reveal works out a target layout and either
 * applies it at once or starts TweenCoroutine and RevealCoroutine, and any running tween is
 * stopped before a new move. Step must run before a user change so that Undo can return to the
 * state before it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SFB;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Manages a Decision Tree instance in the scene.
/// </summary>
public class DecisionTreeController : MonoBehaviour, IPointerDownHandler, IScrollHandler
{
	/// <summary>
	/// The index of this specific decision tree instance.
	/// </summary>
	public int DTIndex
	{
		get { return _dtIndex; }
	}

	/// <summary>
	/// The changed status of the decision tree on-scene
	/// if the user has made changed to ert.
	/// When setting, basically calls the dirty check.
	/// </summary>
	public bool Dirty
	{
		get { return _dirty; }
		// Setting any value restarts the 0.25 s countdown in Update. When the countdown runs out
		// while Dirty is true, DirtyCheck rebuilds the tree from saved data.
		set
		{
			_dirty = value;
			_dirtyCheckTime = 0.25f;
		}
	}
	
	/// <summary>
	/// Key passed to every DataManager call that reads or writes this tree's revealed indices.
	/// </summary>
	[SerializeField]
	private int _dtIndex;
    [SerializeField]
    private ScrollRect _scrollRect;
    [SerializeField]
    private Button _undoButton;
    [SerializeField]
    private Button _redoButton;
    [SerializeField]
    private Button _restartButton;
    [SerializeField]
    private Button _revealButton;
	/// <summary>
	/// Items shown when no saved state exists. If this is empty, Restart returns without doing
	/// anything.
	/// </summary>
	[SerializeField]
	private DecisionTreeItem[] _revealOnStart;

	/// <summary>
	/// Zoom limits for the content panel's uniform scale. Reveal recomputes _minScale as the scale
	/// at which all revealed items fit the frame, capped at _maxScale.
	/// </summary>
	private float _maxScale = 1.5f;
	private float _minScale = 0.25f;
    /// <summary>
    /// Union bounds, in tree-panel anchored units, of every item revealed since the last Restart.
    /// They start inverted so that the first comparison replaces them.
    /// </summary>
    private float _minX = float.MaxValue;
    private float _maxX = float.MinValue;
    private float _minY = float.MaxValue;
    private float _maxY = float.MinValue;
    /// <summary>
    /// Per-item delay between staggered reveals, slow or fast.
    /// </summary>
    private const float LONG_WAIT = 0.15f;
    private const float SHORT_WAIT = 0.02f;
    /// <summary>
    /// Zoom step per scroll unit and per button press, as a fraction of the current scale.
    /// </summary>
    private const float SCROLL_ZOOM = 0.05f;
    private const float BUTTON_ZOOM = 0.1f;

    private Coroutine _revealCoroutine;
    private Coroutine _tweenCoroutine;

    private Camera _camera;
    private RectTransform _uiTransform;
	private RectTransform _contentPanel;
	private RectTransform _dtPanel;
	
	/// <summary>
	/// Cached yield instructions that the coroutines reuse instead of creating a new one for each
	/// wait.
	/// </summary>
	private WaitForSeconds _longWait = new WaitForSeconds(LONG_WAIT);
	private WaitForSeconds _shortWait = new WaitForSeconds(SHORT_WAIT);
	private WaitForEndOfFrame _frameWait = new WaitForEndOfFrame();
	
    /// <summary>
    /// Each entry is a snapshot of revealed sibling indices. The last entry is the most recent.
    /// </summary>
    private List<int[]> _undoList = new List<int[]>();
    private List<int[]> _redoList = new List<int[]>();

    private bool _dirty;
    private float _dirtyCheckTime;

    private void Awake()
    {
        _camera = Camera.main;
        _uiTransform = UIManager.Instance.transform as RectTransform;
		_contentPanel = _scrollRect.content;
		// The tree panel is taken as the first child of the scroll content. Its child order
		// defines the indices stored in DataManager.
		_dtPanel = _scrollRect.content.GetChild(0) as RectTransform;
	}

    public void Start()
    {
        // Start clears history and rebuilds with revealSaved set to true, so no undo step is
        // recorded and the layout snaps into place instantly.
        _dirty = false;
        _undoList.Clear();
        _redoList.Clear();

        if (_undoButton)
        {
            _undoButton.interactable = false;
        }

        if (_redoButton)
        {
            _redoButton.interactable = false;
        }

        Restart(true);
	}

    private void OnEnable()
    {
        // Picks up a Dirty flag that was raised while the object was inactive, since Update does
        // not run then.
        DirtyCheck();
    }

    private void Update()
    {
        if (_dirty)
        {
            _dirtyCheckTime -= Time.deltaTime;

            if (_dirtyCheckTime < 0f)
            {
                DirtyCheck();
            }
        }
    }

    private void DirtyCheck()
    {
        if (_dirty)
        {
            // Start resets the scale through Restart, so the user's zoom is saved first and put
            // back afterwards. Position is not kept.
            var scale = _contentPanel.localScale;
            Start();
            _contentPanel.localScale = scale;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A click stops any running tween, so the tween no longer moves the content while the user
        // drags.
        if (_tweenCoroutine != null)
        {
            StopCoroutine(_tweenCoroutine);
        }
    }

    public void OnScroll(PointerEventData eventData)
    {
        // Zooms around the mouse point, converted into the content panel's local space.
        Zoom(eventData.scrollDelta.y * SCROLL_ZOOM, _contentPanel.InverseTransformPoint(Input.mousePosition));
	}

    public void Zoom(float direction)
    {
        // Button zoom centres on the panel's own rect centre. A positive direction zooms in.
        Zoom(direction * BUTTON_ZOOM, _contentPanel.rect.center);
    }

    private void Zoom(float amount, Vector2 mousePosition)
    {
        if (_tweenCoroutine != null)
        {
            StopCoroutine(_tweenCoroutine);
        }

        // The step is proportional to the current scale and then clamped. For example, at scale
        // 1.45 with amount 0.1, delta is 0.145, Clamp(1.595) gives 1.5, and the final delta is
        // 0.05.
        float delta = _contentPanel.localScale.y * amount;
        delta = Mathf.Clamp(_contentPanel.localScale.y + delta, _minScale, _maxScale) - _contentPanel.localScale.y;
        Vector2 panelCenter = _contentPanel.rect.center;
        // Shifting by (centre − point) × delta keeps the point under the cursor roughly in place
        // as the scale changes.
        _contentPanel.anchoredPosition += ((panelCenter - mousePosition) * delta);
        _contentPanel.localScale += new Vector3(delta, delta, 0);
    }

    public void Step()
    {
        // Saves the current revealed indices before a change. Any new change discards the redo
        // history.
        _undoList.Add(DataManager.Instance.GetDTItemsRevealed(_dtIndex));
        _redoList.Clear();
        _redoButton.interactable = false;
        _undoButton.interactable = true;
    }

    public void Undo()
    {
        if (_undoList.Count > 0)
        {
            // Pops the last snapshot and pushes the present state onto redo so that Redo can
            // return to it. ReloadStep then applies the popped snapshot.
            var step = _undoList[_undoList.Count - 1];
            _undoList.RemoveAt(_undoList.Count - 1);
            _redoList.Add(DataManager.Instance.GetDTItemsRevealed(_dtIndex));
            _undoButton.interactable = _undoList.Count > 0;
            _redoButton.interactable = true;
            ReloadStep(step);
        }
    }

    public void Redo()
    {
        if (_redoList.Count > 0)
        {
            var step = _redoList[_redoList.Count - 1];
            _redoList.RemoveAt(_redoList.Count - 1);
            _undoList.Add(DataManager.Instance.GetDTItemsRevealed(_dtIndex));
            _redoButton.interactable = _redoList.Count > 0;
            _undoButton.interactable = true;
            ReloadStep(step);
        }
    }

    private void ReloadStep(int[] step)
    {
        // Every child index missing from the snapshot is marked hidden before the snapshot is
        // marked revealed, so DataManager ends up holding exactly the snapshot. Restart(true) then
        // rebuilds the scene from it.
        var hideItems = new List<int>();

        for (int i = 0; i < _dtPanel.childCount; i++)
        {
            if (!step.Contains(i))
            {
                hideItems.Add(i);
            }
        }
		
        DataManager.Instance.SetDTItemsRevealed(_dtIndex, hideItems.ToArray(), false);
        DataManager.Instance.SetDTItemsRevealed(_dtIndex, step, true);
        Restart(true);
    }

    private void RemoveDuplicateStep()
    {
        // Runs at the end of every Reveal, after the change has been written to DataManager.
        var current = DataManager.Instance.GetDTItemsRevealed(_dtIndex);

        // Drops the last undo entry when it holds the same indices as the current state, so a
        // step that changes nothing leaves no empty undo step.
        if (_undoList.Count > 0 && new HashSet<int>(_undoList[_undoList.Count - 1]).SetEquals(current))
        {
            _undoList.RemoveAt(_undoList.Count - 1);
            _undoButton.interactable = _undoList.Count > 0;
        }
    }

    public void Hide(DecisionTreeItem[] items)
    {
        // Records each item's sibling index as hidden in DataManager and plays its hide animation.
        var hideItems = new List<int>();

        foreach (var item in items)
        {
            hideItems.Add(item.transform.GetSiblingIndex());
            item.Hide();
        }

        DataManager.Instance.SetDTItemsRevealed(_dtIndex, hideItems.ToArray(), false);
    }

    public void Reveal(DecisionTreeItem[] items, bool fast = false, bool instant = false)
    {
        // Null or empty input returns before any layout change or duplicate-step check.
        if (items == null || items.Length == 0)
        {
            return;
        }

        int count = 0;
        var showItems = new List<int>();
        float itemsMinX = float.MaxValue;
        float itemsMaxX = float.MinValue;
        float itemsMinY = float.MaxValue;
        float itemsMaxY = float.MinValue;

        foreach (var item in items)
        {
            // Only items that are not already showing are counted. This count sets both the
            // stagger length and the tween duration.
            if (!item.IsShowing)
            {
                count++;
            }

            showItems.Add(item.transform.GetSiblingIndex());

            // Objects whose names start with "Line", the names DecisionTreeLine gives itself, are
            // skipped so that connectors do not widen the framed bounds.
            if (!item.gameObject.name.StartsWith("Line"))
            {
                var itemPosition = (item.transform as RectTransform).anchoredPosition;
                // Each box is padded by 40 units overall, 20 on each side. For example, a 200×60
                // item at (100, 0) spans x −20..220 and y −50..50.
                var itemSize = (item.transform as RectTransform).rect.size + new Vector2(40, 40);

                if (itemPosition.x - itemSize.x / 2 < itemsMinX)
                {
                    itemsMinX = itemPosition.x - itemSize.x / 2;
                }

                if (itemPosition.x + itemSize.x / 2 > itemsMaxX)
                {
                    itemsMaxX = itemPosition.x + itemSize.x / 2;
                }

                if (itemPosition.y - itemSize.y / 2 < itemsMinY)
                {
                    itemsMinY = itemPosition.y - itemSize.y / 2;
                }

                if (itemPosition.y + itemSize.y / 2 > itemsMaxY)
                {
                    itemsMaxY = itemPosition.y + itemSize.y / 2;
                }
            }
        }

        DataManager.Instance.SetDTItemsRevealed(_dtIndex, showItems.ToArray(), true);

        // The visible area is the content width by the content height minus 85 units.
        var frame          = new Vector2(UIManager.Instance.ContentWidth, UIManager.Instance.ContentHeight - 85);
        // The scale never grows past the current one and shrinks until this batch fits. For
        // example, a 1000×600 frame, a 2000×300 batch and a current scale of 1.5 give min(1.5, 2,
        // 0.5) = 0.5.
        var currentDTScale = Mathf.Min(_contentPanel.localScale.y, Mathf.Min(frame.y / (itemsMaxY - itemsMinY), frame.x / (itemsMaxX - itemsMinX)));

        if (itemsMinX < _minX)
        {
           _minX = itemsMinX;
        }

        if (itemsMaxX > _maxX)
        {
            _maxX = itemsMaxX;
        }

        if (itemsMinY < _minY)
        {
            _minY = itemsMinY;
        }

        if (itemsMaxY > _maxY)
        {
            _maxY = itemsMaxY;
        }

        var allItemsSize = new Vector2(_maxX - _minX, _maxY - _minY);
        // The minimum zoom becomes the scale at which the whole union fits. For example, a
        // 1000×600 frame and a 4000×1200 union give min(1.5, 0.25, 0.5) = 0.25.
        _minScale = Mathf.Min(_maxScale, Mathf.Min(frame.x / allItemsSize.x), frame.y / allItemsSize.y);
        currentDTScale = Mathf.Clamp(currentDTScale, _minScale, _maxScale);
        // dtPosition puts the centre of the union bounds at the content origin. contentPosition
        // then shifts the content, scaled, so that this batch's centre is in the middle of the
        // view.
        var dtPosition = new Vector2((_minX + _maxX) / -2, (_minY + _maxY) / -2);
        var contentPosition = (new Vector2((itemsMinX + itemsMaxX) / -2, (itemsMinY + itemsMaxY) / -2) - dtPosition) * currentDTScale;

        if (_tweenCoroutine != null)
        {
            StopCoroutine(_tweenCoroutine);
        }

        if (instant)
        {
            _dtPanel.anchoredPosition = dtPosition;
            // Content size follows the union bounds so that the scroll rect can reach every
            // revealed item.
            _contentPanel.sizeDelta = allItemsSize;
            _contentPanel.anchoredPosition = contentPosition;

            if (currentDTScale > 0f)
            {
                _contentPanel.localScale = new Vector3(currentDTScale, currentDTScale, 1f);
            }

            foreach (var item in items)
            {
                item.Show(instant);
            }
        }
        else
        {
            // The tween lasts one wait per newly shown item plus one. For example, three hidden
            // items, not fast, give 4 × 0.15 = 0.6 s, in step with the staggered reveal.
            _tweenCoroutine = StartCoroutine(TweenCoroutine(allItemsSize, contentPosition, dtPosition, currentDTScale, (count + 1) * (fast ? SHORT_WAIT : LONG_WAIT)));
            _revealCoroutine = StartCoroutine(RevealCoroutine(items, fast));
        }

        RemoveDuplicateStep();
	}

    private IEnumerator RevealCoroutine(DecisionTreeItem[] items, bool fast = false)
    {
        foreach (var item in items)
        {
            // The delay comes only before items that were hidden, so items already visible are
            // shown without a pause.
            if (!item.IsShowing)
            {
                if (fast)
                {
                    yield return _shortWait;
                }
                else
                {
                    yield return _longWait;
                }
            }

            item.Show();
        }

        _revealCoroutine = null;
    }

    public void Restart(bool revealSaved = false)
    {
        // With no default items configured, the tree is left as it is and no undo step is
        // recorded.
        if (_revealOnStart == null || _revealOnStart.Length == 0)
        {
            return;
        }

        // A user restart records an undo step first. Saved-state rebuilds from Start, ReloadStep
        // and export do not.
        if (!revealSaved)
        {
            Step();
        }

        var revealItems = new List<DecisionTreeItem>(_revealOnStart);

        // Saved indices, when any exist, replace the default items. They are resolved by the tree
        // panel's child order.
        if (revealSaved && DataManager.Instance.AnyDTItemsRevealed(_dtIndex))
        {
            revealItems = new List<DecisionTreeItem>();

            foreach (int child in DataManager.Instance.GetDTItemsRevealed(_dtIndex))
            {
                revealItems.Add(_dtPanel.GetChild(child).GetComponent<DecisionTreeItem>());
            }
        }

        if (_tweenCoroutine != null)
        {
            StopCoroutine(_tweenCoroutine);
        }

        if (_revealCoroutine != null)
        {
            StopCoroutine(_revealCoroutine);
        }

        // Resets the layout to full panel size at maximum zoom and empties the union bounds so
        // that Reveal measures from scratch.
        _contentPanel.sizeDelta = _dtPanel.sizeDelta;
        _contentPanel.anchoredPosition = Vector2.zero;
        _dtPanel.anchoredPosition = Vector3.zero;
        _contentPanel.localScale = new Vector3(_maxScale, _maxScale, 1f);
        _minX = float.MaxValue;
        _maxX = float.MinValue;
        _minY = float.MaxValue;
        _maxY = float.MinValue;
        // Inactive children are included, so every item that is not being revealed gets hidden.
        var hideItems = GetComponentsInChildren<DecisionTreeItem>(true).ToList();
        hideItems.RemoveAll(item => revealItems.Contains(item));

        Hide(hideItems.ToArray());
        // Saved-state rebuilds are applied instantly, while a user restart animates.
        Reveal(revealItems.ToArray(), false, revealSaved);
    }

    public void RevealAll()
    {
        Step();

        var hideItems = new List<DecisionTreeItem>();
        var showItems = new List<DecisionTreeItem>();

        // Items with no DecisionTreeButton under them go into hideItems and are revealed fast.
        // Items that hold one go into showItems and are hidden.
        foreach (var item in _dtPanel.GetComponentsInChildren<DecisionTreeItem>(true))
        {
            if (item.GetComponentInChildren<DecisionTreeButton>(true) == null)
            {
                hideItems.Add(item);
            }
            else
            {
                showItems.Add(item);
            }
        }

        Hide(showItems.ToArray());
        Reveal(hideItems.ToArray(), true);
    }

    private IEnumerator TweenCoroutine(Vector2 contentSize, Vector2 contentPosition, Vector2 dtPosition, float targetScale, float seconds)
    {
        // Start values are read when the coroutine begins, so it continues from wherever a stopped
        // tween left off.
        var contentStartSize = _contentPanel.sizeDelta;
        var contentStartPosition = _contentPanel.anchoredPosition;
        var dtStartPosition = _dtPanel.anchoredPosition;
        var startScale = _contentPanel.localScale.y;
        float time = 0f;

        while (time < 1f)
        {
            yield return _frameWait;

            time += Time.deltaTime / seconds;
            // time is normalised over seconds. SmoothStep clamps it to 0..1, so the last frame
            // lands exactly on the targets even when time passes 1.
            float v = Mathf.SmoothStep(0f, 1f, time);

            _contentPanel.sizeDelta = Vector2.Lerp(contentStartSize, contentSize, v);
            _contentPanel.anchoredPosition = Vector2.Lerp(contentStartPosition, contentPosition, v);
            _dtPanel.anchoredPosition = Vector2.Lerp(dtStartPosition, dtPosition, v);
            var scale = Mathf.Lerp(startScale, targetScale, v);
            _contentPanel.localScale = new Vector3(scale, scale, 1f);
        }

        yield return _frameWait;
        _tweenCoroutine = null;
	}

	public void Export()
    {
        // The dialog opens in the folder of DataManager's current file when one is set, and
        // suggests the tree panel's localised name as the file name.
        string path = "";
        string title = TextManager.GetText(_dtPanel.gameObject.name);

        if (!string.IsNullOrWhiteSpace(DataManager.Instance.CurrentFile))
        {
            FileInfo info = new FileInfo(DataManager.Instance.CurrentFile);
            path = info.DirectoryName;
        }

        SFB.StandaloneFileBrowser.SaveFilePanelAsync(TextManager.GetText("DECISIONTREES_EXPORT"), path, title, "png", (string filePath) =>
        {
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                // Capture runs as a coroutine because it has to wait for rendered frames.
                StartCoroutine(ExportCoroutine(filePath));
            }
        });
    }

	public IEnumerator ExportCoroutine(string filePath)
    {
        // The user's view is saved here and put back after the capture.
        var contentSize = _contentPanel.sizeDelta;
        var contentPosition = _contentPanel.anchoredPosition;
        var dtPosition = _dtPanel.anchoredPosition;
        var contentScale = _contentPanel.localScale.y;

        var resolution = Screen.currentResolution;
        int currentHeight = Screen.height;
        int currentWidth = Screen.width;
        FullScreenMode currentMode = Screen.fullScreenMode;

        // Exclusive fullscreen is switched to a fullscreen window at the display resolution for
        // the capture, and restored afterwards.
        if (currentMode == FullScreenMode.ExclusiveFullScreen)
        {
            Screen.SetResolution(resolution.width, resolution.height, FullScreenMode.FullScreenWindow);
        }

        // Two frames let the mode change settle. After WaitForEndOfFrame, ReadPixels reads the
        // frame that has just been rendered.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Instant rebuild from saved state, which reframes the tree so that it fits.
        Restart(true);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        float minX = float.MaxValue;
        float maxX = float.MinValue;
        float minY = float.MaxValue;
        float maxY = float.MinValue;
        Vector3[] corners = new Vector3[4];

        // GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so corners 0, 1
        // and 3 give the minima, the top and the right edge. These values are used directly as
        // pixel coordinates for ReadPixels.
        foreach (var child in DataManager.Instance.GetDTItemsRevealed(_dtIndex))
        {
            var item = _dtPanel.GetChild(child) as RectTransform;

            if (!item.gameObject.name.StartsWith("Line"))
            {
                item.GetWorldCorners(corners);

                if (corners[0].x < minX)
                {
                    minX = corners[0].x;
                }

                if (corners[3].x > maxX)
                {
                    maxX = corners[3].x;
                }

                if (corners[0].y < minY)
                {
                    minY = corners[0].y;
                }

                if (corners[1].y > maxY)
                {
                    maxY = corners[1].y;
                }
            }
        }

        // The margin in pixels scales with zoom and the canvas scale factor. For example, zoom 0.5
        // and factor 2 give 15 px.
        int margin = (int) (15 * _contentPanel.localScale.y * UIManager.Instance.GetComponent<CanvasScaler>().scaleFactor);
        int startX = (int) minX - margin;
        int startY = (int) minY - margin;
        int width = (int) maxX - (int) minX + margin * 2;
        int height = (int) maxY - (int) minY + margin * 2;
        // The capture rectangle extends a margin's width past the item bounds on every side.
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(startX, startY, width, height), 0, 0);

        // Margin-wide white strips along all four edges cover whatever was drawn around the items.
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < margin; y++)
            {
                tex.SetPixel(x, y, Color.white);
            }

            for (int y = height - margin; y < height; y++)
            {
                tex.SetPixel(x, y, Color.white);
            }
        }

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < margin; x++)
            {
                tex.SetPixel(x, y, Color.white);
            }

            for (int x = width - margin; x < width; x++)
            {
                tex.SetPixel(x, y, Color.white);
            }
        }

        // Apply commits the SetPixel changes before the PNG is encoded.
        tex.Apply();
        byte[] bytes = tex.EncodeToPNG();
        File.WriteAllBytes(filePath, bytes);
        Destroy(tex);

        if (currentMode == FullScreenMode.ExclusiveFullScreen)
        {
            Screen.SetResolution(currentWidth, currentHeight, FullScreenMode.ExclusiveFullScreen);
	}

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Restores the view from before the export once the screen mode has settled.
        _contentPanel.sizeDelta = contentSize;
        _contentPanel.anchoredPosition = contentPosition;
        _dtPanel.anchoredPosition = dtPosition;
        _contentPanel.localScale = new Vector3(contentScale, contentScale, 1f);

        // Opens the saved PNG with the system's default handler.
        Application.OpenURL(filePath);
    }
}
