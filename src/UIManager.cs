/*
 * Coordinates the whole UI from one scene object. Awake starts the localisation download, hooks
 * the quit request and caches raycasters and decision tree controllers, and Start restores the
 * loaded file's name and module. Each Update lowers the frame rate after idle time. When the mouse
 * moves, Update raycasts through the registered raycasters to highlight TextMeshPro links, show
 * tooltip links and track hovered selectables. Clicks run the same kind of raycast and pass the
 * link ID to GoToLink, which opens module pages, content screens, videos, the PDF or a URL. File
 * commands check MenuLocked and go through CheckUnsavedChanges.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Also receives pointer clicks on its own GameObject and routes clicked TextMeshPro links to
/// GoToLink.
/// </summary>
public class UIManager : Singleton<UIManager>, IPointerClickHandler
{
    /// <summary>
    /// Vertex colour written onto every visible character of the hovered link.
    /// </summary>
    [SerializeField]
    private Color _linkHoverColor = Color.black;

    [SerializeField]
    private UIAnimator _splashFade;

    [SerializeField]
    private RectTransform _contentPanel;

    [SerializeField]
    private OpenScreen _openScreen;

    [SerializeField]
    private Onboarding _onboarding;

    [SerializeField]
    private DecisionTreesScreen _decisionTrees;

    [SerializeField]
    private AdditionalContentScreen _additionalContent;

    [SerializeField]
    private TextMeshProUGUI _filenameText;

    /// <summary>
    /// Indexed by module number minus one. The accordion, button, toggle image, title and line
    /// arrays below use the same index, up to DataManager.MODULES_COUNT.
    /// </summary>
    [SerializeField]
    private ModuleController[] _moduleControllers;

    [SerializeField]
    private UnityEngine.UI.Extensions.AccordionElement[] _moduleAccordionElements;

    [SerializeField]
    private Button[] _moduleButtons;

    [SerializeField]
    private Image[] _moduleToggleImages;

    [SerializeField]
    private TextMeshProUGUI[] _moduleTitles;

    [SerializeField]
    private Color _moduleEnabledColor = Color.black;

    [SerializeField]
    private Color _moduleDisabledColor = Color.black;

    /// <summary>
    /// Entries may be null, and UpdateSidePanel skips those.
    /// </summary>
    [SerializeField]
    private UnityEngine.UI.Extensions.UILineRenderer[] _moduleLines;

    [SerializeField]
    private Texture2D _pointerTexture;

    [SerializeField]
    private UIAnimator _locDebug;

    [SerializeField]
    private TextMeshProUGUI _locDebugText;

    /// <summary>
    /// Zero-based, while CurrentModule and ChangeModule use one-based numbers, so module 3 is index
    /// 2.
    /// </summary>
    private int _currentModuleIndex;
    /// <summary>
    /// Entry 0 is this object's raycaster, added in Awake, and AddRaycaster appends more. Hover
    /// checks the list from last to first, while clicks only use the last entry.
    /// </summary>
    private List<GraphicRaycaster> _graphicRaycasters = new List<GraphicRaycaster>();
    /// <summary>
    /// Shared result buffer, cleared before each raycast pass and reused to avoid per-frame
    /// allocation.
    /// </summary>
    private List<RaycastResult> _raycastResults = new List<RaycastResult>();
    /// <summary>
    /// -1 means no link is highlighted; SetLinkColor and ResetLinkColor keep this in step with
    /// _lastHoveredText.
    /// </summary>
    private int _lastHoveredLinkIndex = -1;
    /// <summary>
    /// Colour that ResetLinkColor writes back. SetLinkColor overwrites it for each character, so it
    /// ends up holding the last character's colour.
    /// </summary>
    private Color _lastHoveredColor = Color.black;
    /// <summary>
    /// Set only after the unsaved-changes dialog completes, so the second quit request is allowed
    /// through.
    /// </summary>
    private static bool Quitting = false;
    public Texture2D PointerTexture => _pointerTexture;
    public int CurrentModule => _currentModuleIndex + 1;
    /// <summary>
    /// Falls back to 1500 while the panel has no positive width, for example before layout has run;
    /// ContentHeight does the same with 700.
    /// </summary>
    public float ContentWidth { get { return (_contentPanel.rect.width > 0) ? _contentPanel.rect.width : 1500; } }
    public float ContentHeight { get { return (_contentPanel.rect.height > 0) ? _contentPanel.rect.height : 700; } }
    /// <summary>
    /// When true, New, Save, SaveAs, Open, Report and ShowDecisionTrees do nothing.
    /// </summary>
    public static bool MenuLocked = false;

    /// <summary>
    /// Seconds left until DecreaseFrameRate runs. It starts at 5, and IncreaseFrameRate resets it
    /// to 2.
    /// </summary>
    private float _frameOptimizerTimer = 5f;
    /// <summary>
    /// Cached in Awake and marked Dirty when RebuildLayouts covers the whole UI.
    /// </summary>
    private DecisionTreeController[] _dtControllers;

    /// <summary>
    /// Reused for every hover raycast; only its position is updated each time the mouse moves.
    /// </summary>
    private PointerEventData _pointerEventData;
    /// <summary>
    /// Position from the previous frame, used to skip all hover work while the mouse is still.
    /// </summary>
    private Vector3 _lastMousePosition = Vector2.zero;

    private TextMeshProUGUI _lastHoveredText;

    /// <summary>
    /// Tracks whether the tooltip is open, so HideTooltip is only called when something is showing.
    /// </summary>
    private bool _tooltipShowing;

    /// <summary>
    /// True while the reduced 15 fps mode is active.
    /// </summary>
    private bool _optimizingFrameRate;

    private Selectable _lastHoveredSelectable;

    /// <summary>
    /// Cleared whenever the raycast finds no interactable selectable; once cleared,
    /// _lastHoveredSelectable is released.
    /// </summary>
    private bool _overSelectable;
    /// <summary>
    /// Cycles 0, 1, 2 through NextTextFallbackMode.
    /// </summary>
    public static int TextFallbackMode;

    /// <summary>
    /// Unity Awake Function
    /// </summary>
    public void Awake()
    {
        // Live Update Localisations
        LiveUpdateManager.DownloadLocalisations();

        // Setup event handlers
        Application.wantsToQuit += OnApplicationWantsToQuit;

        // Register main UI graphic raycaster
        _graphicRaycasters.Add(GetComponent<GraphicRaycaster>());
        // Needs an EventSystem in the scene at Awake, because the event data is bound to
        // EventSystem.current.
        _pointerEventData = new PointerEventData(EventSystem.current);

        // Cache decision tree controllers
        _dtControllers = _decisionTrees.GetComponentsInChildren<DecisionTreeController>(true);

        // Setup target frame rate and background processing switch
        Application.targetFrameRate = 30;
        // These 30 fps and background values are the active state, and IncreaseFrameRate restores
        // the same pair.
        Application.runInBackground = true;
    }

    /// <summary>
    /// Unity Start Function
    /// </summary>
    public void Start()
    {
        // With no data loaded, the module panels and onboarding are left alone and only the
        // filename is blanked.
        if (DataManager.IsAnyDataLoaded())
        {
            // Update main UI elements
            Singleton<DataManager>.Instance.SetM4Currency(Singleton<DataManager>.Instance.GetM4Currency());
            // An unsaved new file shows the localised placeholder name instead of a path.
            _filenameText.text = !string.IsNullOrWhiteSpace(Singleton<DataManager>.Instance.CurrentFile) ? Singleton<DataManager>.Instance.CurrentFile : TextManager.GetText("POPUP_UNSAVED_NEW");
            // Resumes at the module after the last completed one. If the last completed module is
            // 2, ChangeModule(3) hides index 0 and shows index 2.
            ChangeModule(Singleton<DataManager>.Instance.GetLastModuleCompleted() + 1);

            // Show onboarding on first load
            if (!Singleton<DataManager>.Instance.IsIntroShown())
                _onboarding.Show((int)Onboarding.ONBOARDING_VIDEOS.INTRO);
        }
        else
            _filenameText.text = "";

        // Hide splash screen
        _splashFade.Hide();
    }

    /// <summary>
    /// Runs every frame. It counts down to the low frame rate, restores the rate on input, and
    /// redoes hover detection only when the mouse has moved.
    /// </summary>
    public void Update()
    {
        // Reduce target frame rate after noninteraction
        if (_frameOptimizerTimer > 0)
            _frameOptimizerTimer -= Time.deltaTime;
        else if (!_optimizingFrameRate)
            DecreaseFrameRate();

        // Restore target frame rate after user input
        if (Input.anyKey || Input.mouseScrollDelta.y != 0)
            IncreaseFrameRate();

        // Mouse moved
        if ((Input.mousePosition - _lastMousePosition).magnitude > Mathf.Epsilon)
        {
            // Becomes true only when a link is found under the pointer; it decides whether the
            // previous highlight and tooltip are cleared below.
            bool hoveredLink = false;
            // Raycast appends to the list, so it is cleared once per pass. The loop below stops at
            // the first raycaster that reports any hit.
            _raycastResults.Clear();
            _pointerEventData.position = Input.mousePosition;

            // Iterate through the graphic raycasters in reverse order
            // The last raycast will most likely be the common one
            for (int i = _graphicRaycasters.Count - 1; i >= 0; i--)
            {
                // Raycasters added later, such as overlays, are tried first; the first one with a
                // hit decides the result.
                _graphicRaycasters[i].Raycast(_pointerEventData, _raycastResults);

                // Check to see if we hit a UI element
                if (_raycastResults.Count > 0)
                {
                    // Check for text link hovering (TMP only)
                    TextMeshProUGUI tmp = _raycastResults[0].gameObject.GetComponent<TextMeshProUGUI>();
                    // Text elements are only checked for links; a hit on plain text without a link
                    // leaves the selectable state untouched.
                    if (tmp != null)
                    {
                        // A null camera matches a Screen Space Overlay canvas; -1 means the point
                        // is outside every link.
                        int index = TMP_TextUtilities.FindIntersectingLink(tmp, Input.mousePosition, null);
                        if (index != -1)
                        {
                            hoveredLink = true;

                            // Hover new link
                            if (_lastHoveredText != tmp || _lastHoveredLinkIndex != index)
                            {
                                // Optimize target frame rate on change
                                IncreaseFrameRate();

                                // Reset last link if needed
                                if (_lastHoveredText != null && _lastHoveredLinkIndex != -1)
                                    ResetLinkColor(_lastHoveredText, _lastHoveredLinkIndex);

                                // Highlight new link
                                SetLinkColor(tmp, index);

                                // Show tooltip for tooltip links
                                TMP_LinkInfo linkInfo = tmp.textInfo.linkInfo[index];
                                // The ID after the prefix is a text key: "TOOLTIP:ABC" looks up
                                // "ABC" and shows it at the centre of the link. Tooltip links do
                                // not change the cursor.
                                if (linkInfo.GetLinkID().StartsWith("TOOLTIP:"))
                                    ShowTooltip(TextManager.GetText(linkInfo.GetLinkID().Replace("TOOLTIP:", ""), true, tmp.GetComponent<CustomHighlight>()?.Style, false), CalcLinkCenterPosition(tmp, linkInfo));
                                else
                                {
                                    // Change cursor
                                    Cursor.SetCursor(_pointerTexture, new Vector2(6, 0), CursorMode.Auto);

                                    // Hide tooltip if links does not use tooltip links
                                    if (_tooltipShowing)
                                        HideTooltip();
                                }
                            }
                            // A hit link ends the raycaster loop, so the lower raycasters are not
                            // checked.
                            break;
                        }
                    }
                    else
                    {
                        // Check for hovering selectable elements
                        Selectable selectable = _raycastResults[0].gameObject.GetComponentInParent<Selectable>();
                        // Disabled or non-selectable hits count as not being over a selectable.
                        if (selectable != null && selectable.interactable)
                        {
                            // Optimize target frame rate on new element selection
                            if (selectable != _lastHoveredSelectable)
                            {
                                // Only a newly hovered selectable raises the frame rate; moving
                                // within the same one does nothing here.
                                _overSelectable = true;
                                IncreaseFrameRate();
                                _lastHoveredSelectable = selectable;
                            }
                        }
                        else
                            _overSelectable = false;
                    }
                    // The first raycaster with any hit ends the loop, even when that hit is
                    // neither a link nor a selectable.
                    break;
                }
                else
                    _overSelectable = false;
            }

            // Release last hovered selectable
            if (!_overSelectable)
            {
                // Releasing the reference lets re-entering the same selectable count as a new
                // hover.
                if (_lastHoveredSelectable != null)
                    _lastHoveredSelectable = null;
            }

            // Reset last hovered link when not hovering over any link/clickable
            if (!hoveredLink)
            {
                // The cursor is reset and the highlight removed only when a link had been
                // highlighted, which leaves the -1 sentinel for the next pass.
                if (_lastHoveredText != null && _lastHoveredLinkIndex != -1)
                {
                    Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                    ResetLinkColor(_lastHoveredText, _lastHoveredLinkIndex);
                }

                // Hide tooltip if showing
                if (_tooltipShowing)
                    HideTooltip();
            }
        }
        // Stored every frame, so the movement test compares against the previous frame only.
        _lastMousePosition = Input.mousePosition;
    }

    /// <summary>
    /// Returns the world-space centre of the link's middle character, used as the tooltip anchor. A
    /// 10-character link starting at index 20 uses character 25.
    /// </summary>
    private Vector2 CalcLinkCenterPosition(TextMeshProUGUI tmp, TMP_LinkInfo linkInfo)
    {
        Vector3 LinkBottomLeft = new Vector3();
        // The infinities make the Max and Min below simply take that one character's ascender and
        // descender.
        float LinkTop = float.NegativeInfinity;
        float LinkBottom = float.PositiveInfinity;

        TMP_CharacterInfo CharInfo = tmp.textInfo.characterInfo[linkInfo.linkTextfirstCharacterIndex + linkInfo.linkTextLength / 2];

        LinkTop = Mathf.Max(LinkTop, CharInfo.ascender);
        LinkBottom = Mathf.Min(LinkBottom, CharInfo.descender);

        LinkBottomLeft = new Vector3(CharInfo.bottomLeft.x, CharInfo.descender, 0);
        // Converts the text's local coordinates to world space through the text transform, so
        // scaled or moved canvases still give screen-correct positions.
        LinkBottomLeft = tmp.transform.TransformPoint(new Vector3(LinkBottomLeft.x, LinkBottom, 0));
        Vector3 LinkTopRight = tmp.transform.TransformPoint(new Vector3(CharInfo.topRight.x, LinkTop, 0));

        float width = LinkTopRight.x - LinkBottomLeft.x;
        float height = LinkTopRight.y - LinkBottomLeft.y;

        // Centre equals bottom-left plus half the width and height; z is dropped when converting
        // to Vector2.
        Vector2 position = LinkBottomLeft;
        position.x += width / 2;
        position.y += height / 2;
        return position;
    }

    /// <summary>
    /// Recolours the link's glyphs directly in the mesh buffers, so the text is not re-parsed, and
    /// records the link as the hovered one.
    /// </summary>
    private void SetLinkColor(TextMeshProUGUI tmp, int linkIndex)
    {
        TMP_LinkInfo linkInfo = tmp.textInfo.linkInfo[linkIndex];

        // Iterate through all characters of the link and change the color to a highlight color
        for (int i = 0; i < linkInfo.linkTextLength; i++)
        {
            int charIndex = linkInfo.linkTextfirstCharacterIndex + i;
            TMP_CharacterInfo charInfo = tmp.textInfo.characterInfo[charIndex];

            // With overrideColorTags on, the component colour wins over rich-text colours, so that
            // is the one to restore later.
            if (tmp.overrideColorTags)
                _lastHoveredColor = tmp.color;
            else
                _lastHoveredColor = charInfo.color;

            // Each glyph owns four vertices starting at vertexIndex in the mesh of its material.
            int meshIndex = charInfo.materialReferenceIndex;
            int vertexIndex = charInfo.vertexIndex;

            Color32[] vertexColors = tmp.textInfo.meshInfo[meshIndex].colors32;

            // Invisible characters, such as spaces, have no quad and are skipped.
            if (charInfo.isVisible)
            {
                vertexColors[vertexIndex + 0] = _linkHoverColor;
                vertexColors[vertexIndex + 1] = _linkHoverColor;
                vertexColors[vertexIndex + 2] = _linkHoverColor;
                vertexColors[vertexIndex + 3] = _linkHoverColor;
            }
        }

        // Upload the changes to the text mesh
        tmp.UpdateVertexData(TMP_VertexDataUpdateFlags.All);

        // Store current hover state
        _lastHoveredText = tmp;
        // Recorded so the next hover change or exit can call ResetLinkColor on this exact link.
        _lastHoveredLinkIndex = linkIndex;
    }

    /// <summary>
    /// Writes the single stored colour back to every visible glyph of the link, pushes the mesh,
    /// and clears the hover state to no link.
    /// </summary>
    private void ResetLinkColor(TextMeshProUGUI tmp, int linkIndex)
    {
        TMP_LinkInfo linkInfo = tmp.textInfo.linkInfo[linkIndex];
        for (int i = 0; i < linkInfo.linkTextLength; i++)
        {
            int charIndex = linkInfo.linkTextfirstCharacterIndex + i;
            TMP_CharacterInfo charInfo = tmp.textInfo.characterInfo[charIndex];
            int meshIndex = charInfo.materialReferenceIndex;
            int vertexIndex = charInfo.vertexIndex;
            Color32[] vertexColors = tmp.textInfo.meshInfo[meshIndex].colors32;
            if (charInfo.isVisible)
            {
                vertexColors[vertexIndex + 0] = _lastHoveredColor;
                vertexColors[vertexIndex + 1] = _lastHoveredColor;
                vertexColors[vertexIndex + 2] = _lastHoveredColor;
                vertexColors[vertexIndex + 3] = _lastHoveredColor;
            }
        }

        // Upload the changes to the text mesh
        tmp.UpdateVertexData(TMP_VertexDataUpdateFlags.All);

        // Reset current hover state
        _lastHoveredText = null;
        // -1 together with a null text is the no-hover state that Update checks before resetting.
        _lastHoveredLinkIndex = -1;
    }

    /// <summary>
    /// Starts a new file only after any unsaved changes have been saved or discarded.
    /// </summary>
    public void New()
    {
        if (!MenuLocked)
            CheckUnsavedChanges(() => Singleton<DataManager>.Instance.NewFile());
    }

    public void Save()
    {
        // Does nothing when there is nothing unsaved; a file that was never saved is sent to
        // SaveAs for a path.
        if (!MenuLocked && Singleton<DataManager>.Instance.AreUnsavedChanges())
        {
            if (string.IsNullOrEmpty(Singleton<DataManager>.Instance.CurrentFile))
                SaveAs();
            else
                Singleton<DataManager>.Instance.SaveCurrentFile();
        }
    }

    /// <summary>
    /// Opens a save panel with the current file's folder and name, or an empty folder and the
    /// placeholder name, and the espt extension.
    /// </summary>
    public void SaveAs()
    {
        if (!MenuLocked && DataManager.IsAnyDataLoaded())
        {
            string dir = "";
            string saveFilename = TextManager.GetText("POPUP_UNSAVED_NEW");
            if (!string.IsNullOrWhiteSpace(Singleton<DataManager>.Instance.CurrentFile))
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(Singleton<DataManager>.Instance.CurrentFile);
                dir = fileInfo.DirectoryName;
                saveFilename = fileInfo.Name;
            }

            SFB.StandaloneFileBrowser.SaveFilePanelAsync(TextManager.GetText("POPUP_SAVE_TITLE"), dir, saveFilename, "espt", (string filePath) =>
            {
                // An empty path means the panel was cancelled, so nothing is saved and the
                // filename label is unchanged.
                if (!string.IsNullOrEmpty(filePath))
                {
                    Singleton<DataManager>.Instance.SaveFile(filePath);
                    _filenameText.text = filePath;
                }
            });
        }
    }

    public void Open()
    {
        // Opening is only offered once some data is loaded; unsaved changes are not checked here.
        if (!MenuLocked && DataManager.IsAnyDataLoaded())
            _openScreen.Show();
    }

    public void SelectLanguage()
    {
        // The current language comes from PlayerPrefs with a default of "en" and is uppercased
        // into a key, so "pt" reads LANGUAGE_PT.
        GenericDialog.GetGenericDialog().SetText(TextManager.GetText("MENU_LANGUAGE"),
            string.Format(TextManager.GetText("LANGUAGE_SELECT"), TextManager.GetText("LANGUAGE_" + PlayerPrefs.GetString("SelectedLanguage", "en").ToUpper())))
            .SetButton1(TextManager.GetText("LANGUAGE_EN"), () => ChangeLanguage("en"))
            .SetButton2(TextManager.GetText("LANGUAGE_PT"), () => ChangeLanguage("pt"))
            .SetButton3(TextManager.GetText("LANGUAGE_FR"), () => ChangeLanguage("fr"))
            .Show();
    }

    /// <summary>
    /// Persists the choice before reloading texts, so TextManager.Reload can read the new language.
    /// </summary>
    public void ChangeLanguage(string languageCode)
    {
        PlayerPrefs.SetString("SelectedLanguage", languageCode);
        TextManager.Reload();
        if (DataManager.IsAnyDataLoaded())
        {
            _filenameText.text = !string.IsNullOrWhiteSpace(Singleton<DataManager>.Instance.CurrentFile) ? Singleton<DataManager>.Instance.CurrentFile : TextManager.GetText("POPUP_UNSAVED_NEW");
            // Redraws only the current module's page; the other modules are left as they are.
            _moduleControllers[_currentModuleIndex].RefreshPage();
        }
    }

    /// <summary>
    /// Report is gated by MenuLocked and loaded data, while ShowPDF below has no such check.
    /// </summary>
    public void Report()
    {
        if (!MenuLocked && DataManager.IsAnyDataLoaded())
            Singleton<DataManager>.Instance.ShowReport();
    }

    public void ShowPDF()
    {
        Singleton<DataManager>.Instance.ShowPDF();
    }

    /// <summary>
    /// The page number is passed straight to the decision trees screen.
    /// </summary>
    public void ShowDecisionTrees(int page)
    {
        if (!MenuLocked)
            _decisionTrees.Show(page);
    }

    /// <summary>
    /// Calls onComplete after a successful save, after Don't Save, or at once when nothing is
    /// unsaved. Cancel, or closing the save panel without a path, never calls it.
    /// </summary>
    public void CheckUnsavedChanges(System.Action onComplete = null)
    {
        if (Singleton<DataManager>.Instance.AreUnsavedChanges())
        {
            string filename = Singleton<DataManager>.Instance.CurrentFile;
            if (string.IsNullOrEmpty(filename))
                filename = TextManager.GetText("POPUP_UNSAVED_NEW");

            GenericDialog.GetGenericDialog().SetText(TextManager.GetText("POPUP_UNSAVED_TITLE"), 
                string.Format(TextManager.GetText("POPUP_UNSAVED_TEXT"), filename))
                .SetButton1(TextManager.GetText("POPUP_BUTTON_SAVE"), () =>
                {
                    if (string.IsNullOrEmpty(Singleton<DataManager>.Instance.CurrentFile))
                    {
                        // A never-saved file has no folder yet, so the panel opens with an empty
                        // folder and the placeholder name.
                        SFB.StandaloneFileBrowser.SaveFilePanelAsync(TextManager.GetText("POPUP_SAVE_TITLE"), "", TextManager.GetText("POPUP_UNSAVED_NEW"), "espt", (string filePath) =>
                        {
                            if (!string.IsNullOrEmpty(filePath))
                            {
                                Singleton<DataManager>.Instance.SaveFile(filePath);
                                onComplete?.Invoke();
                            }
                        });
                    }
                    else
                    {
                        Singleton<DataManager>.Instance.SaveCurrentFile();
                        onComplete?.Invoke();
                    }
                })
                .SetButton2(TextManager.GetText("POPUP_BUTTON_DONTSAVE"), () =>
                {
                    // Discarding removes the temporary file before continuing.
                    Singleton<DataManager>.Instance.DeleteTempFile();
                    onComplete?.Invoke();
                })
                .SetButton3(TextManager.GetText("POPUP_BUTTON_CANCEL"), () => { })
                .Show();
        }
        else
            onComplete?.Invoke();
    }

    /// <summary>
    /// Application.Quit raises wantsToQuit, so this passes through OnApplicationWantsToQuit.
    /// </summary>
    public void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Returning false cancels the quit and opens the unsaved-changes dialog. Its callback sets
    /// Quitting and calls Quit again, and that second request returns true. If the dialog is
    /// cancelled, Quitting stays false.
    /// </summary>
    private bool OnApplicationWantsToQuit()
    {
        if (!Quitting && Singleton<DataManager>.Instance.AreUnsavedChanges())
        {
            CheckUnsavedChanges(() =>
            {
                Quitting = true;
                Quit();
            });
            return false;
        }
        else
            return true;
    }

    /// <summary>
    /// Order matters here. The splash covers the UI first, decision trees are restarted and
    /// accordions collapsed, then Start reloads the file state and hides the splash, and finally
    /// the module controllers restart.
    /// </summary>
    public void RestartAllUI()
    {
        _splashFade.ShowInstant();

        foreach (DecisionTreeController decisionTreeController in GetComponentsInChildren<DecisionTreeController>(true))
            decisionTreeController.Start();

        foreach (UnityEngine.UI.Extensions.AccordionElement element in GetComponentsInChildren<UnityEngine.UI.Extensions.AccordionElement>(true))
            element.isOn = false;

        Start();

        foreach (ModuleController moduleController in GetComponentsInChildren<ModuleController>(true))
            moduleController.Start();
    }

    /// <summary>
    /// moduleNumber is one-based. The old module is hidden before the index changes, then the new
    /// one is shown and the side panel is redrawn.
    /// </summary>
    public void ChangeModule(int moduleNumber, bool skipPageInitialisation = false)
    {
        _moduleControllers[_currentModuleIndex].Hide();
        _currentModuleIndex = moduleNumber - 1;
        _moduleControllers[_currentModuleIndex].Show(skipPageInitialisation);

        UpdateSidePanel();
    }

    /// <summary>
    /// Marks the current module's accordion entry as open and enables or disables each module's
    /// controls. The first module is always enabled.
    /// </summary>
    public void UpdateSidePanel()
    {
        for (int i = 0; i < DataManager.MODULES_COUNT; i++)
        {
            _moduleAccordionElements[i].isOn = (_currentModuleIndex == i);

            // IsModuleCompleted gets the zero-based index i, so entry 1 (the second module) is
            // enabled once IsModuleCompleted(1) is true.
            bool moduleEnabled = i == 0 || Singleton<DataManager>.Instance.IsModuleCompleted(i);
            _moduleAccordionElements[i].interactable = moduleEnabled;
            _moduleButtons[i].interactable = moduleEnabled;
            _moduleToggleImages[i].color = moduleEnabled ? _moduleEnabledColor : _moduleDisabledColor;
            if (moduleEnabled)
            {
                _moduleToggleImages[i].color = _moduleEnabledColor;
                _moduleTitles[i].color = _moduleEnabledColor;
                _moduleTitles[i].fontStyle = FontStyles.Bold;
                if (_moduleLines[i] != null)
                    _moduleLines[i].color = _moduleEnabledColor;
            }
            else
            {
                // The 0.7 factor darkens RGB and keeps alpha, so white becomes (0.7, 0.7, 0.7, 1).
                _moduleToggleImages[i].color = _moduleDisabledColor * new Color(0.7f, 0.7f, 0.7f, 1);
                _moduleTitles[i].color = _moduleDisabledColor;
                _moduleTitles[i].fontStyle = FontStyles.Bold | FontStyles.Italic;
                if (_moduleLines[i] != null)
                    _moduleLines[i].color = _moduleDisabledColor * new Color(0.7f, 0.7f, 0.7f, 1);
            }
        }
    }

    /// <summary>
    /// Only records completion; the side panel changes when UpdateSidePanel next runs.
    /// </summary>
    public void SetModuleCompleted(int moduleNumber)
    {
        Singleton<DataManager>.Instance.SetModuleCompleted(moduleNumber);
    }

    /// <summary>
    /// Unlike hover, which tries every raycaster, a click only raycasts through the last registered
    /// raycaster.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        _raycastResults.Clear();
        _graphicRaycasters[_graphicRaycasters.Count - 1].Raycast(eventData, _raycastResults);

        // Check to see if we hit a UI element
        if (_raycastResults.Count > 0)
        {
            TextMeshProUGUI tmp = _raycastResults[0].gameObject.GetComponent<TextMeshProUGUI>();
            if (tmp != null)
            {
                int index = TMP_TextUtilities.FindIntersectingLink(tmp, eventData.position, null);
                if (index != -1)
                {
                    TMP_LinkInfo linkInfo = tmp.textInfo.linkInfo[index];
                    // The raw link ID is passed on, and GoToLink decides what it opens.
                    GoToLink(linkInfo.GetLinkID());
                }
            }
        }
    }

    /// <summary>
    /// Handles link IDs from clicked text. IDs starting with MODULE go to module pages; exact
    /// matches in the switch open a screen, video or the PDF; anything else opens as a URL if it is
    /// valid.
    /// </summary>
    public void GoToLink(string linkID)
    {
        const string ID_MODULE_PREFIX = "MODULE";
        const string ID_ANNEX1 = "ADDITIONALCONTENT";
        const string ID_ANNEX1_TABLE1 = "AC_TABLE1";
        const string ID_ANNEX1_TABLE2 = "AC_TABLE2";
        const string ID_ANNEX1_TABLE3 = "AC_TABLE3";
        const string ID_ANNEX1_TABLE4 = "AC_TABLE4";
        const string ID_ANNEX1_TABLE5 = "AC_TABLE5";
        const string ID_ANNEX1_TABLE6 = "AC_TABLE6";
        const string ID_ANNEX1_TABLE7 = "AC_TABLE7";
        const string ID_ANNEX1_TABLE8 = "AC_TABLE8";
        const string ID_ANNEX1_TABLE9 = "AC_TABLE9";
        const string ID_ANNEX1_TABLE10 = "AC_TABLE10";
        const string ID_ANNEX1_ANNEX2 = "AC_ANNEX2";
        const string ID_ANNEX1_ANNEX3 = "AC_ANNEX3";
        const string ID_ANNEX1_FIGURE2 = "AC_FIGURE2";
        const string ID_ANNEX1_DATASETS = "AC_DATASETS";
        const string ID_DECISIONTREES = "DECISIONTREES";
        const string ID_DECISIONTREES_1 = "DECISIONTREES_1";
        const string ID_DECISIONTREES_1_1 = "DECISIONTREES_1_1";
        const string ID_DECISIONTREES_1_2 = "DECISIONTREES_1_2";
        const string ID_DECISIONTREES_1_3 = "DECISIONTREES_1_3";
        const string ID_DECISIONTREES_1_4 = "DECISIONTREES_1_4";
        const string ID_DECISIONTREES_1_5 = "DECISIONTREES_1_5";
        const string ID_DECISIONTREES_1_6 = "DECISIONTREES_1_6";
        const string ID_DECISIONTREES_1_7 = "DECISIONTREES_1_7";
        const string ID_DECISIONTREES_2 = "DECISIONTREES_2";
        const string ID_DECISIONTREES_2_1 = "DECISIONTREES_2_1";
        const string ID_DECISIONTREES_2_2 = "DECISIONTREES_2_2";
        const string ID_DECISIONTREES_2_3 = "DECISIONTREES_2_3";
        const string ID_DECISIONTREES_2_4 = "DECISIONTREES_2_4";
        const string ID_DECISIONTREES_2_5 = "DECISIONTREES_2_5";
        const string ID_DECISIONTREES_2_6 = "DECISIONTREES_2_6";
        const string ID_DECISIONTREES_3 = "DECISIONTREES_3";
        const string ID_DECISIONTREES_3_1 = "DECISIONTREES_3_1";
        const string ID_DECISIONTREES_3_2 = "DECISIONTREES_3_2";
        const string ID_ONBOARDING_INTRO = "VIDEO_INTRO";
        const string ID_ONBOARDING_STEP1 = "VIDEO_STEP_1";
        const string ID_ONBOARDING_STEP2 = "VIDEO_STEP_2";
        const string ID_ONBOARDING_STEP3 = "VIDEO_STEP_3";
        const string ID_ONBOARDING_STEP4 = "VIDEO_STEP_4";
        const string ID_PDF = "ESPT_PDF";

        // Module navigation links (pages)
        if (linkID.StartsWith(ID_MODULE_PREFIX))
        {
            // Reads exactly one digit after the prefix, so "MODULE3_X" gives module 3. A non-digit
            // there makes int.Parse throw a FormatException.
            int moduleNumber = int.Parse(linkID.Substring(ID_MODULE_PREFIX.Length, 1));
            bool skipPageInitialisation = linkID.Contains("_");
            // An underscore marks a page link. The page is set on the target controller before
            // ChangeModule, and Show is then told to skip page initialisation.
            if (skipPageInitialisation)
                _moduleControllers[moduleNumber - 1].GoToPage(linkID);

            // If the target module is already shown, only the side panel is refreshed.
            if (_currentModuleIndex != moduleNumber - 1)
                ChangeModule(moduleNumber, skipPageInitialisation);
            else
                UpdateSidePanel();
        }

        // Screen navigation links
        else
        {
            // Matching is exact and case-sensitive, so an ID such as "ac_table1" falls through to
            // the URL check.
            switch (linkID)
            {
                case ID_ANNEX1:
                    _additionalContent.Show((int)AdditionalContentScreen.AC_PAGES.CONTENT);
                    break;
                case ID_ANNEX1_TABLE1:
                    _additionalContent.Show((int)AdditionalContentScreen.AC_PAGES.TABLE1);
                    break;
                case ID_ANNEX1_TABLE2:
                    _additionalContent.Show((int)AdditionalContentScreen.AC_PAGES.TABLE2);
                    break;
                case ID_ANNEX1_TABLE3:
                    _additionalContent.Show((int)AdditionalContentScreen.AC_PAGES.TABLE3);
                    break;
                case ID_ANNEX1_TABLE4:
                    _additionalContent.Show((int)AdditionalContentScreen.AC_PAGES.TABLE4);
                    break;
                case ID_ANNEX1_TABLE5:
                    _additionalContent.Show((int)AdditionalContentScreen.AC_PAGES.TABLE5);
                    break;
                case ID_ANNEX1_TABLE6:
                    _additionalContent.Show((int)AdditionalContentScreen.AC_PAGES.TABLE6);
                    break;
                case ID_ANNEX1_TABLE7:
                    _additionalContent.Show((int)AdditionalContentScreen.AC_PAGES.TABLE7);
                    break;
                case ID_ANNEX1_TABLE8:
                    _additionalContent.Show((int)AdditionalContentScreen.AC_PAGES.TABLE8);
                    break;
                case ID_ANNEX1_TABLE9:
                    _additionalContent.Show((int)AdditionalContentScreen.AC_PAGES.TABLE9);
                    break;
                case ID_ANNEX1_TABLE10:
                    _additionalContent.Show((int)AdditionalContentScreen.AC_PAGES.TABLE10);
                    break;
                case ID_ANNEX1_ANNEX2:
                    _additionalContent.Show((int)AdditionalContentScreen.AC_PAGES.ANNEX2);
                    break;
                case ID_ANNEX1_ANNEX3:
                    _additionalContent.Show((int)AdditionalContentScreen.AC_PAGES.ANNEX3);
                    break;
                case ID_ANNEX1_FIGURE2:
                    _additionalContent.Show((int)AdditionalContentScreen.AC_PAGES.FIGURE2);
                    break;
                case ID_ANNEX1_DATASETS:
                    _additionalContent.Show((int)AdditionalContentScreen.AC_PAGES.DATASET_DETAILS);
                    break;
                case ID_DECISIONTREES:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_INDEX);
                    break;
                case ID_DECISIONTREES_1:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_ROOT);
                    break;
                case ID_DECISIONTREES_1_1:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_1_1);
                    break;
                case ID_DECISIONTREES_1_2:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_1_2);
                    break;
                case ID_DECISIONTREES_1_3:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_1_3);
                    break;
                case ID_DECISIONTREES_1_4:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_1_4);
                    break;
                case ID_DECISIONTREES_1_5:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_1_5);
                    break;
                case ID_DECISIONTREES_1_6:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_1_6);
                    break;
                case ID_DECISIONTREES_1_7:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_1_7);
                    break;
                case ID_DECISIONTREES_2:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_2);
                    break;
                case ID_DECISIONTREES_2_1:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_2_1);
                    break;
                case ID_DECISIONTREES_2_2:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_2_2);
                    break;
                case ID_DECISIONTREES_2_3:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_2_3);
                    break;
                case ID_DECISIONTREES_2_4:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_2_4);
                    break;
                case ID_DECISIONTREES_2_5:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_2_5);
                    break;
                case ID_DECISIONTREES_2_6:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_2_6);
                    break;
                case ID_DECISIONTREES_3:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_3);
                    break;
                case ID_DECISIONTREES_3_1:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_3_1);
                    break;
                case ID_DECISIONTREES_3_2:
                    _decisionTrees.Show((int)DecisionTreesScreen.DT_PAGES.DT_3_2);
                    break;
                case ID_ONBOARDING_INTRO:
                    _onboarding.Show((int)Onboarding.ONBOARDING_VIDEOS.INTRO);
                    break;
                case ID_ONBOARDING_STEP1:
                    _onboarding.Show((int)Onboarding.ONBOARDING_VIDEOS.STEP_1);
                    break;
                case ID_ONBOARDING_STEP2:
                    _onboarding.Show((int)Onboarding.ONBOARDING_VIDEOS.STEP_2);
                    break;
                case ID_ONBOARDING_STEP3:
                    _onboarding.Show((int)Onboarding.ONBOARDING_VIDEOS.STEP_3);
                    break;
                case ID_ONBOARDING_STEP4:
                    _onboarding.Show((int)Onboarding.ONBOARDING_VIDEOS.STEP_4);
                    break;
                case ID_PDF:
                    ShowPDF();
                    break;
                default:
                    // IDs that match nothing and are not valid URLs are ignored.
                    if (PreHelpers.IsValidURL(linkID))
                        Application.OpenURL(linkID);
                    break;
            }
        }
    }

    /// <summary>
    /// Keeps _tooltipShowing in step with the shared tooltip, so Update can hide it only when it is
    /// showing.
    /// </summary>
    private void ShowTooltip(string text, Vector3 position)
    {
        _tooltipShowing = true;
        UnityEngine.UI.Extensions.BoundTooltipItem.Instance.ShowTooltip(text, position);
    }

    private void HideTooltip()
    {
        _tooltipShowing = false;
        UnityEngine.UI.Extensions.BoundTooltipItem.Instance.HideTooltip();
    }

    /// <summary>
    /// Async layout rebuilding that forces it a frame later. Works better than normal graphics rebuilding
    /// Use for decision trees, localised texts, etc.
    /// </summary>
    /// <param name="tr">Transform holding Layout Group, null applies to current gameobject</param>
    public void RebuildLayouts(Transform tr = null)
    {
        // Coroutines cannot start on an inactive GameObject, so the rebuild is skipped there. A
        // null transform rebuilds the whole UI and also marks every cached decision tree
        // controller Dirty.
        if (gameObject.activeInHierarchy)
        {
            if (tr == null)
            {
                tr = transform;
                for (int i = 0; i < _dtControllers.Length; i++)
                    _dtControllers[i].Dirty = true;
            }
            StartCoroutine(RebuildLayoutsCoroutine(tr));
        }
    }

    /// <summary>
    /// Coroutine for layout rebuilding - done any earlier and some elements won't have updated. There's a double rebuild as sometimes content size fitter settings won't update properly (possibly a Unity bug)
    /// </summary>
    /// <param name="tr"></param>
    /// <returns></returns>
    private IEnumerator RebuildLayoutsCoroutine(Transform tr = null)
    {
        // Find all layout grounds
        LayoutGroup[] layoutGroups = tr.GetComponentsInChildren<LayoutGroup>(false);

        // Wait for next frame
        yield return new WaitForEndOfFrame();

        // Rebuild all
        for (int i = 0; i < layoutGroups.Length; i++)
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroups[i].transform as RectTransform);

        // Wait for next frame
        yield return new WaitForEndOfFrame();

        // Rebuild all again
        for (int i = 0; i < layoutGroups.Length; i++)
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroups[i].transform as RectTransform);
    }

    /// <summary>
    /// Add graphic raycaster to the update list
    /// </summary>
    /// <param name="raycaster"></param>
    public void AddRaycaster(GraphicRaycaster raycaster)
    {
        // A new raycaster is checked first on hover and is the only one checked on click.
        _graphicRaycasters.Add(raycaster);
    }

    /// <summary>
    /// Remove graphic raycaster from the update list
    /// </summary>
    /// <param name="raycaster"></param>
    public void RemoveRaycaster(GraphicRaycaster raycaster)
    {
        // Removes every entry equal to the raycaster, so adding it twice does no harm.
        _graphicRaycasters.RemoveAll(r => r == raycaster);
    }

    /// <summary>
    /// Returns to 30 fps with background running only when the rate was reduced. The idle countdown
    /// is reset to 2 seconds on every call.
    /// </summary>
    public void IncreaseFrameRate()
    {
        if (_optimizingFrameRate)
        {
            _optimizingFrameRate = false;
            Application.targetFrameRate = 30;
            Application.runInBackground = true;
        }

        _frameOptimizerTimer = 2f;
    }

    public void DecreaseFrameRate()
    {
        // Sets 15 fps and turns off background running until the next user input or new hover.
        _optimizingFrameRate = true;
        Application.targetFrameRate = 15;
        Application.runInBackground = false;
    }
    /// <summary>
    /// Steps the fallback mode 0→1→2→0: from 2 the increment gives 3, which wraps to 0. Then it
    /// reloads texts, refreshes the current page and updates the debug label.
    /// </summary>
    public void NextTextFallbackMode()
    {
        if (++TextFallbackMode > 2)
            TextFallbackMode = 0;

        TextManager.Reload();
        if (DataManager.IsAnyDataLoaded())
            _moduleControllers[_currentModuleIndex].RefreshPage();

        switch (TextFallbackMode)
        {
            case 1:
                _locDebugText.text = "Showing localised texts, fallback to localisation sheet keys";
                _locDebug.Show();
                break;
            // Mode 2 only changes the label, so the panel shown in mode 1 stays visible.
            case 2:
                _locDebugText.text = "Showing localisation sheet keys";
                break;
            case 0:
            default:
                _locDebugText.text = "Showing localised texts, fallback to English (default)";
                _locDebug.Hide();
                break;
        }
    }
}
