/*
 * Drives the pages of module 3, where the user picks sampling methods and analysis techniques and
 * builds a survey design, reading and writing each choice through the DataManager singleton.
 * RefreshPageContent fills whichever page is current from stored data. GetNextBackButtons and
 * UpdatePageButtons set the navigation labels, the section-visited flags and the side accordion,
 * and OnNextButtonPressed and OnBackButtonPressed move between pages by page key. The toggle,
 * input and button listeners store each change at once and then call UpdatePageButtons so labels
 * and button states follow. The sampling design page keeps its own registry of input fields, which
 * must stay in step with the Row children of the table panel, and every edit there saves the whole
 * grid again.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Behaviour is keyed on the CurrentPage string. A page with no case gets nothing from
/// RefreshPageContent, and it falls to the default branches of GetNextBackButtons and
/// OnNextButtonPressed.
/// </summary>
public class Module3Controller : ModuleController {
    [Header("Module 3")]
    [SerializeField] private Color _panelsRegularColor = Color.white;
    [SerializeField] private Color _panelsHighlightColor = Color.white;

    /// <summary>
    /// Labels of the three index-page buttons (methods, techniques, design). Each shows the
    /// "change" text once its section holds a choice, and the "go" text otherwise.
    /// </summary>
    [SerializeField] private TextMeshProUGUI _methodsButtonText = null;
    [SerializeField] private TextMeshProUGUI _techniquesButtonText = null;
    [SerializeField] private TextMeshProUGUI _designButtonText = null;

    /// <summary>
    /// The show-all toggle decides whether methods not recommended by the module 2 indicators are
    /// listed. Its label text changes with its state.
    /// </summary>
    [SerializeField] private Toggle _methodsShowAllToggle = null;
    [SerializeField] private TextMeshProUGUI _methodsShowAllText = null;
    /// <summary>
    /// Per-method arrays are indexed by method number minus one, so each needs at least
    /// DataManager.METHODS_COUNT entries.
    /// </summary>
    [SerializeField] private Transform[] _methodsSelectPanels = null;
    [SerializeField] private Toggle[] _methodsToggles = null;
    [SerializeField] private Transform[] _methodsProsconsPanels = null;

    /// <summary>
    /// Per-technique arrays are indexed by technique number minus one, up to
    /// DataManager.TECHNIQUES_COUNT.
    /// </summary>
    [SerializeField] private Transform[] _techniquesPanels = null;
    [SerializeField] private Toggle[] _techniquesToggles = null;
    /// <summary>
    /// There is one panel array per module 2 indicator group, for the methods, techniques-analysis
    /// and techniques-select pages. Entry k-1 of a group's array is active only while indicator k
    /// of that group is selected, and each array needs DataManager.INDICATORS_COUNT[group-1]
    /// entries.
    /// </summary>
    [SerializeField] private GameObject[] _methodsIndicators1Panels = null;
    [SerializeField] private GameObject[] _methodsIndicators2Panels = null;
    [SerializeField] private GameObject[] _methodsIndicators3Panels = null;
    [SerializeField] private GameObject[] _methodsIndicators4Panels = null;
    [SerializeField] private GameObject[] _techniquesAnalysisIndicators1Panels = null;
    [SerializeField] private GameObject[] _techniquesAnalysisIndicators2Panels = null;
    [SerializeField] private GameObject[] _techniquesAnalysisIndicators3Panels = null;
    [SerializeField] private GameObject[] _techniquesAnalysisIndicators4Panels = null;
    [SerializeField] private GameObject[] _techniquesSelectIndicators1Panels = null;
    [SerializeField] private GameObject[] _techniquesSelectIndicators2Panels = null;
    [SerializeField] private GameObject[] _techniquesSelectIndicators3Panels = null;
    [SerializeField] private GameObject[] _techniquesSelectIndicators4Panels = null;

    /// <summary>
    /// Survey type toggles are indexed by survey type minus one. The group is asked whether any
    /// toggle is on when a change leaves none selected.
    /// </summary>
    [SerializeField] private Toggle[] _surveyTypeToggles = null;
    [SerializeField] private ToggleGroup _surveyTypeToggleGroup = null;
    [SerializeField] private Button _surveyTypeTreeButton = null;

    [SerializeField] private TextMeshProUGUI _siteTypeText = null;
    /// <summary>
    /// Site type panels and toggles are indexed by site type minus one, up to
    /// DataManager.SITETYPES_COUNT.
    /// </summary>
    [SerializeField] private Transform[] _siteTypePanels = null;
    [SerializeField] private Toggle[] _siteTypeToggles = null;
    [SerializeField] private ToggleGroup _siteTypeToggleGroup = null;

    [SerializeField] private TextMeshProUGUI _samplingSitesText = null;
    [SerializeField] private TMP_InputField _samplingSitesInput = null;

    [SerializeField] private TextMeshProUGUI _samplingDesignText = null;
    /// <summary>
    /// The table panel holds the Row children first, followed by the add-row button panel. That
    /// panel is moved back to last sibling whenever rows are added.
    /// </summary>
    [SerializeField] private RectTransform _samplingDesignTablePanel = null;
    /// <summary>
    /// Template copied for each new design row. When the template row itself is removed, this
    /// reference moves to another child so later copies still have a source.
    /// </summary>
    [SerializeField] private GameObject _samplingDesignRow1 = null;
    [SerializeField] private Transform _samplingDesignAddRowButtonPanel = null;
    [SerializeField] private TextMeshProUGUI _samplingDesignExtraColumnButtonText = null;
    /// <summary>
    /// One list of input fields per design row, in the same order as the Row children. Index 4 of
    /// each list is the optional fifth column. OnSamplingDesignRemoveButtonPressed finds a row's
    /// list by its sibling index, so this order must match the panel.
    /// </summary>
    private List<List<TMP_InputField>> _samplingDesignTable = new List<List<TMP_InputField>>();

    [SerializeField] private TextMeshProUGUI _reviewText = null;
    [SerializeField] private TextMeshProUGUI _reviewText2 = null;
    /// <summary>
    /// Shown only when the sampling sites text is long, in which case the review text is split
    /// around it into two parts.
    /// </summary>
    [SerializeField] private GameObject _reviewSamplingSitesPanel = null;
    [SerializeField] private TextMeshProUGUI _reviewSamplingSitesText = null;
    [SerializeField] private GameObject _reviewDesignPanel = null;
    /// <summary>
    /// Review copy of the sampling design, filled from stored data only and grown or trimmed to the
    /// stored row count.
    /// </summary>
    [SerializeField] private RectTransform _reviewTablePanel = null;
    [SerializeField] private GameObject _reviewTableRow1 = null;

    /// <summary>
    /// The three side accordion sections: 0 methods, 1 techniques, 2 design. Exactly one is opened
    /// while a section page of this module is shown.
    /// </summary>
    [SerializeField] private UnityEngine.UI.Extensions.AccordionElement[] _sideAccordionElements = null;
    
    /// <summary>
    /// Whether the design table shows its fifth column. It decides whether saves write 4 or 5
    /// columns, and the "+"/"-" label of the column button.
    /// </summary>
    private bool _samplingDesignExtraColumnEnabled = false;

    /// <summary>
    /// Module number used for progress, completion and section-visited calls. MODULE + 1 is the
    /// module opened after the review page.
    /// </summary>
    protected override int MODULE {
        get {
            return 3;
        }
    }
    /// <summary>
    /// The module counts as fully progressed once stored progress reaches the page index of the
    /// review page.
    /// </summary>
    protected override int MAX_PROGRESS {
        get {
            return GetPageIndex("MODULE3_REVIEW");
        }
    }

    /// <summary>
    /// Fills the current page's widgets from stored data, building texts from TextManager entries
    /// whose placeholders (#METHODS#, #SITETYPE# and so on) are replaced with the user's choices. A
    /// value not yet chosen is replaced by a link tag to the page that sets it, with that page's
    /// title as the label.
    /// </summary>
    protected override void RefreshPageContent() {
        switch (CurrentPage) {
            case "MODULE3_INDEX":
                if (Singleton<DataManager>.Instance.AnyM3MethodSelected()) {
                    _methodsButtonText.text = TextManager.GetText("MODULES_BUTTON_CHANGE");
                } else {
                    _methodsButtonText.text = TextManager.GetText("MODULES_BUTTON_GO");
                }
                if (Singleton<DataManager>.Instance.AnyM3TechniqueSelected()) {
                    _techniquesButtonText.text = TextManager.GetText("MODULES_BUTTON_CHANGE");
                } else {
                    _techniquesButtonText.text = TextManager.GetText("MODULES_BUTTON_GO");
                }
                // The design button counts as started if any of the four design parts (survey
                // type, site type, sampling sites, sampling design) holds a value.
                if (Singleton<DataManager>.Instance.AnyM3SurveyTypeSelected() || Singleton<DataManager>.Instance.AnyM3SiteTypeSelected() || Singleton<DataManager>.Instance.AnyM3SampligSitesSet() || Singleton<DataManager>.Instance.AnyM3SamplingDesignSet()) {
                    _designButtonText.text = TextManager.GetText("MODULES_BUTTON_CHANGE");
                } else {
                    _designButtonText.text = TextManager.GetText("MODULES_BUTTON_GO");
                }
                break;

            case "MODULE3_REVIEW":
                // The review page lists every choice. methodsText and techniquesText are joined
                // with ", " in ascending number order.
                string methodsText = "";
                int listed = 0;
                if (Singleton<DataManager>.Instance.AnyM3MethodSelected()) { // Methods
                    for (int m = 1; m <= DataManager.METHODS_COUNT; m++) {
                        if (Singleton<DataManager>.Instance.GetM3Method(m)) {
                            // listed++ > 0 adds a separator before every title except the first.
                            // For example, with methods 2 and 5 selected you get "Title2, Title5".
                            methodsText += (listed++ > 0 ? ", " : "") + TextManager.GetText("MODULE3_METHODS_" + m + "_TITLE");
                        }
                    }
                } else {
                    // With nothing selected, the list is replaced by a link tag to
                    // MODULE3_METHODS_SELECT, labelled with that page's title.
                    methodsText = TextManager.ReplaceCustomTags("<link=\"MODULE3_METHODS_SELECT\">" + TextManager.GetText("MODULE3_METHODS_SELECT") + "</link>");
                }
                string techniquesText = "";
                listed = 0;
                if (Singleton<DataManager>.Instance.AnyM3TechniqueSelected()) { // Techniques
                    for (int t = 1; t <= DataManager.TECHNIQUES_COUNT; t++) {
                        if (Singleton<DataManager>.Instance.GetM3Technique(t)) {
                            techniquesText += (listed++ > 0 ? ", " : "") + TextManager.GetText("MODULE3_TECHNIQUES_" + t + "_TITLE");
                        }
                    }
                } else {
                    techniquesText = TextManager.ReplaceCustomTags("<link=\"MODULE3_TECHNIQUES_SELECT\">" + TextManager.GetText("MODULE3_TECHNIQUES_SELECT") + "</link>");
                }
                string surveyTypeText = "";
                if (Singleton<DataManager>.Instance.AnyM3SurveyTypeSelected()) { // Survey Type
                    // The survey type text is its title followed by a link to its decision tree.
                    int st = Singleton<DataManager>.Instance.GetM3SurveyType();
                    string stNum = st.ToString();
                    surveyTypeText = TextManager.GetText("MODULE3_DESIGN_SURVEYTYPE_" + stNum + "_TITLE");
                    string decisionTreeText = "";
                    string decisionTreeCode = "";
                    int numTree;
                    // The survey type's _TREE entry must parse as an integer, for example "3"
                    // giving DECISIONTREES_3.
                    if (int.TryParse(TextManager.GetText("MODULE3_DESIGN_SURVEYTYPE_" + stNum + "_TREE"), out numTree)) {
                        decisionTreeCode = "DECISIONTREES_" + numTree;
                        string title = "DECISIONTREES_" + numTree + "_TITLE";
                        decisionTreeText = TextManager.GetText(title);
                        // GetText returning the key itself is taken to mean the tree has no title,
                        // and the text is cleared so the fallback below applies.
                        if (decisionTreeText == title) decisionTreeText = "";
                    } if (string.IsNullOrEmpty(decisionTreeText)) {
                        decisionTreeCode = "DECISIONTREES";
                        decisionTreeText = TextManager.GetText("DECISIONTREES_TITLE");
                    }
                    surveyTypeText += " " + TextManager.ReplaceCustomTags("<link=\"" + decisionTreeCode + "\">" + decisionTreeText + "</link>");
                } else {
                    surveyTypeText = TextManager.ReplaceCustomTags("<link=\"MODULE3_DESIGN_SURVEYTYPE\">" + TextManager.GetText("MODULE3_DESIGN_SURVEYTYPE") + "</link>");
                }
                string siteTypeText = "";
                if (Singleton<DataManager>.Instance.AnyM3SiteTypeSelected()) { // Site Type
                    int st = Singleton<DataManager>.Instance.GetM3SiteType();
                    string sNum = st.ToString();
                    siteTypeText = TextManager.GetText("MODULE3_DESIGN_SITETYPE_" + sNum + "_TITLE");
                    // The _GUIDANCE entry's text is itself used as a key. It becomes the link
                    // target and is looked up again for the link label.
                    string siteTypeGuidance = TextManager.GetText("MODULE3_DESIGN_SITETYPE_" + sNum + "_GUIDANCE");
                    siteTypeText += " " + TextManager.ReplaceCustomTags("<link=\"" + siteTypeGuidance + "\">" + TextManager.GetText(siteTypeGuidance) + "</link>");
                } else {
                    siteTypeText = TextManager.ReplaceCustomTags("<link=\"MODULE3_DESIGN_SITETYPE\">" + TextManager.GetText("MODULE3_DESIGN_SITETYPE") + "</link>");
                }
                string samplingSitesText = "";
                if (Singleton<DataManager>.Instance.AnyM3SampligSitesSet()) { // Sampling Sites
                    samplingSitesText = Singleton<DataManager>.Instance.GetM3SamplingSites();
                } else {
                    samplingSitesText = TextManager.ReplaceCustomTags("<link=\"MODULE3_DESIGN_SAMPLINGSITES\">" + TextManager.GetText("MODULE3_DESIGN_SAMPLINGSITES") + "</link>");
                }
                // The split gives one more part than there are newlines. So 5 or more newlines (6+
                // lines) move the sites into their own panel, and the #BREAK# marker takes their
                // place in the text.
                if (samplingSitesText.Split('\n').Length > 5) {
                    _reviewSamplingSitesPanel.SetActive(true);
                    _reviewSamplingSitesText.text = samplingSitesText;
                    samplingSitesText = "#BREAK#";
                } else {
                    _reviewSamplingSitesPanel.SetActive(false);
                }
                // Multi-line site lists start on a new line after the placeholder's label. A
                // "#BREAK#" marker has no newline, so it is left untouched.
                if (samplingSitesText.Contains("\n")) samplingSitesText = "\n" + samplingSitesText;
                // The CustomHighlight style, if that component exists, is passed to GetText. The
                // argument is null when the component is missing.
                _reviewText.text = TextManager.GetText("MODULE3_REVIEW_TEXT", true, _reviewText.GetComponent<CustomHighlight>()?.Style, true)
                                               .Replace("#METHODS#", methodsText)
                                               .Replace("#TECHNIQUES#", techniquesText)
                                               .Replace("#SURVEYTYPE#", surveyTypeText)
                                               .Replace("#SITETYPE#", siteTypeText)
                                               .Replace("#SAMPLINGSITES#", samplingSitesText);
                // With no sampling design set, a link to the design page is appended to the end of
                // the first review text.
                if (!Singleton<DataManager>.Instance.AnyM3SamplingDesignSet(true)) {
                    _reviewText.text += " " + TextManager.ReplaceCustomTags("<link=\"MODULE3_DESIGN_SAMPLINGDESIGN\">" + TextManager.GetText("MODULE3_DESIGN_SAMPLINGDESIGN") + "</link>");
                }
                // The first text keeps everything before the marker and _reviewText2 everything
                // after it, so the two texts sit above and below the sampling sites panel.
                if (samplingSitesText == "#BREAK#") {
                    string text = _reviewText.text;
                    int index = text.IndexOf("#BREAK#");
                    if (index >= 0) {
                        _reviewText.text = text.Substring(0, index).Trim();
                        text = text.Substring(index + "#BREAK#".Length);
                        _reviewText2.text = text.TrimStart();
                    }
                } else {
                    // Cleared so a second text left from an earlier refresh with a long list does
                    // not remain.
                    _reviewText2.text = "";
                }
                if (Singleton<DataManager>.Instance.AnyM3SamplingDesignSet(true)) { // SamplingDesign
                    _reviewDesignPanel.SetActive(true);
                    string[,] samplingDesignTable = Singleton<DataManager>.Instance.GetM3SamplingDesign();
                    // A stored grid wider than 4 columns means the optional fifth column was in
                    // use.
                    bool extraColumnEnabled = samplingDesignTable.GetLength(1) > 4;
                    // Adds rows by copying the row template until the table can be filled.
                    if (_reviewTablePanel.childCount < samplingDesignTable.GetLength(0)) {
                        for (int i = _reviewTablePanel.childCount; i < samplingDesignTable.GetLength(0); i++) {
                            GameObject.Instantiate(_reviewTableRow1, _reviewTablePanel).transform.SetAsLastSibling();
                        }
                    }
                    // Each Row child is matched by position to a grid row. Rows past the grid's
                    // row count are destroyed, so the review table shrinks when rows were removed
                    // since the last visit.
                    for (int i = 0; i < _reviewTablePanel.childCount; i++) {
                        Transform child = _reviewTablePanel.GetChild(i);
                        // Children whose names do not start with "Row" are skipped and left in
                        // place.
                        if (child.gameObject.name.StartsWith("Row")) {
                            if (i < samplingDesignTable.GetLength(0)) {
                                // The last child of each row is left out, so only the fields
                                // before it are filled. Fields 0–3 always get text, and field 4 is
                                // shown and filled only when the grid has a fifth column.
                                for (int j = 0; j < child.childCount - 1; j++) {
                                    TMP_InputField tab = child.GetChild(j).GetComponent<TMP_InputField>();
                                    if (j < 4) {
                                        tab.text = samplingDesignTable[i, j];
                                    } else {
                                        tab.gameObject.SetActive(extraColumnEnabled);
                                        if (extraColumnEnabled) {
                                            tab.text = samplingDesignTable[i, j];
                                        }
                                    }
                                }
                            } else {
                                // Destroy is deferred to the end of the frame, so childCount and
                                // the child indices stay the same for the rest of this loop.
                                Destroy(child.gameObject);
                            }
                        }
                    }
                } else {
                    _reviewDesignPanel.SetActive(false);
                }
                break;

            case "MODULE3_METHODS_SELECT":
                bool anyMethodSelected = false;
                // Each indicator panel mirrors whether the user selected that indicator in module
                // 2. Groups are 1-based and indicators within a group run from 1.
                for (int m = 1; m <= DataManager.INDICATORS_COUNT[0]; m++) {
                    _methodsIndicators1Panels[m - 1].SetActive(Singleton<DataManager>.Instance.GetM2Indicator(1, m));
                }
                for (int m = 1; m <= DataManager.INDICATORS_COUNT[1]; m++) {
                    _methodsIndicators2Panels[m - 1].SetActive(Singleton<DataManager>.Instance.GetM2Indicator(2, m));
                }
                for (int m = 1; m <= DataManager.INDICATORS_COUNT[2]; m++) {
                    _methodsIndicators3Panels[m - 1].SetActive(Singleton<DataManager>.Instance.GetM2Indicator(3, m));
                }
                for (int m = 1; m <= DataManager.INDICATORS_COUNT[3]; m++) {
                    _methodsIndicators4Panels[m - 1].SetActive(Singleton<DataManager>.Instance.GetM2Indicator(4, m));
                }
                // The toggles are set from stored data before anything reads
                // _methodsToggles[m].isOn below.
                for (int m = 0; m < DataManager.METHODS_COUNT; m++) {
                    _methodsToggles[m].isOn = Singleton<DataManager>.Instance.GetM3Method(m + 1);
                }
                // anyMethodSelected turns true at the first non-recommended method whose toggle is
                // on. Recommended panels are always shown. A non-recommended panel is shown only
                // when that flag is already true at its turn in the loop, so its position relative
                // to the first selected non-recommended method decides it.
                anyMethodSelected = false;
                for (int m = 0; m < DataManager.METHODS_COUNT; m++) {
                    bool match = IsMethodRecommended(m + 1);
                    if (match) {
                        _methodsSelectPanels[m].GetComponent<Image>().color = _panelsRegularColor;
                    } else {
                        if (!anyMethodSelected && _methodsToggles[m].isOn) anyMethodSelected = true;
                        _methodsSelectPanels[m].GetComponent<Image>().color = _panelsHighlightColor;
                    }
                    if (match || anyMethodSelected) {
                        _methodsSelectPanels[m].gameObject.SetActive(true);
                    } else {
                        _methodsSelectPanels[m].gameObject.SetActive(false);
                    }
                }
                // The show-all toggle starts on only when a non-recommended method is already
                // selected, so that selection stays visible.
                _methodsShowAllToggle.isOn = anyMethodSelected;
                UpdateMethodsShowAllToggleText();
                break;

            case "MODULE3_METHODS_PROSCONS":
                for (int m = 0; m < DataManager.METHODS_COUNT; m++) {
                    // Pros/cons panels are tinted the same way as on the select page, regular for
                    // recommended methods and highlight for the rest. None are hidden.
                    if (IsMethodRecommended(m + 1)) {
                        _methodsProsconsPanels[m].GetComponent<Image>().color = _panelsRegularColor;
                    } else {
                        _methodsProsconsPanels[m].GetComponent<Image>().color = _panelsHighlightColor;
                    }
                }
                break;

            case "MODULE3_TECHNIQUES_ANALYSIS":
                for (int ind = 1; ind <= DataManager.INDICATORS_COUNT[0]; ind++) {
                    _techniquesAnalysisIndicators1Panels[ind - 1].SetActive(Singleton<DataManager>.Instance.GetM2Indicator(1, ind));
                }
                for (int ind = 1; ind <= DataManager.INDICATORS_COUNT[1]; ind++) {
                    _techniquesAnalysisIndicators2Panels[ind - 1].SetActive(Singleton<DataManager>.Instance.GetM2Indicator(2, ind));
                }
                for (int ind = 1; ind <= DataManager.INDICATORS_COUNT[2]; ind++) {
                    _techniquesAnalysisIndicators3Panels[ind - 1].SetActive(Singleton<DataManager>.Instance.GetM2Indicator(3, ind));
                }
                for (int ind = 1; ind <= DataManager.INDICATORS_COUNT[3]; ind++) {
                    _techniquesAnalysisIndicators4Panels[ind - 1].SetActive(Singleton<DataManager>.Instance.GetM2Indicator(4, ind));
                }
                break;

            case "MODULE3_TECHNIQUES_SELECT":
                for (int ind = 1; ind <= DataManager.INDICATORS_COUNT[0]; ind++) {
                    bool indOn = Singleton<DataManager>.Instance.GetM2Indicator(1, ind);
                    _techniquesSelectIndicators1Panels[ind - 1].SetActive(indOn);
                }
                for (int ind = 1; ind <= DataManager.INDICATORS_COUNT[1]; ind++) {
                    bool indOn = Singleton<DataManager>.Instance.GetM2Indicator(2, ind);
                    _techniquesSelectIndicators2Panels[ind - 1].SetActive(indOn);
                }
                for (int ind = 1; ind <= DataManager.INDICATORS_COUNT[2]; ind++) {
                    bool indOn = Singleton<DataManager>.Instance.GetM2Indicator(3, ind);
                    _techniquesSelectIndicators3Panels[ind - 1].SetActive(indOn);
                }
                for (int ind = 1; ind <= DataManager.INDICATORS_COUNT[3]; ind++) {
                    bool indOn = Singleton<DataManager>.Instance.GetM2Indicator(4, ind);
                    _techniquesSelectIndicators4Panels[ind - 1].SetActive(indOn);
                }
                // Technique toggles are restored from stored data. Technique numbers are 1-based,
                // so toggle t shows technique t + 1.
                for (int t = 0; t < DataManager.TECHNIQUES_COUNT; t++) {
                    _techniquesToggles[t].isOn = Singleton<DataManager>.Instance.GetM3Technique(t + 1);
                }
                break;

            case "MODULE3_DESIGN_SURVEYTYPE":
                for (int m = 0; m < DataManager.SURVEYTYPES_COUNT; m++) {
                    // Only the toggle for the stored survey type is on. A stored 0 (none) turns
                    // all of them off, and a stored 2 turns on toggle index 1 only.
                    _surveyTypeToggles[m].isOn = (m == Singleton<DataManager>.Instance.GetM3SurveyType() - 1);
                }
                break;

            case "MODULE3_DESIGN_SITETYPE":
                // The survey number is read even when none is set, because the panel tint below
                // compares against its digits in every case.
                int surveyType = Singleton<DataManager>.Instance.GetM3SurveyType();
                string surveyNum = surveyType.ToString();
                string surveyTitleText;
                if (Singleton<DataManager>.Instance.AnyM3SurveyTypeSelected()) { // Survey Type
                    surveyTitleText = TextManager.GetText("MODULE3_DESIGN_SURVEYTYPE_" + surveyNum + "_TITLE");
                } else {
                    surveyTitleText = TextManager.ReplaceCustomTags("<link=\"MODULE3_DESIGN_SURVEYTYPE\">" + TextManager.GetText("MODULE3_DESIGN_SURVEYTYPE") + "</link>");
                }
                _siteTypeText.text = TextManager.GetText("MODULE3_DESIGN_SITETYPE_TEXT", true, _siteTypeText.GetComponent<CustomHighlight>()?.Style, true)
                                        .Replace("#SURVEYTYPE#", surveyTitleText);
                for (int i = 0; i < DataManager.SITETYPES_COUNT; i++) {
                    // A site type matches when its _SURVEY text contains the survey number as a
                    // substring. For example, survey type 2 matches an entry "1,2", so that panel
                    // keeps the regular colour and the others are highlighted.
                    if (TextManager.GetText("MODULE3_DESIGN_SITETYPE_" + (i + 1) + "_SURVEY").Contains(surveyNum)) {
                        _siteTypePanels[i].GetComponent<Image>().color = _panelsRegularColor;
                    } else {
                        _siteTypePanels[i].GetComponent<Image>().color = _panelsHighlightColor;
                    }
                }
                for (int m = 0; m < DataManager.SITETYPES_COUNT; m++) {
                    // Same rule as for survey types: a stored 0 leaves every site type toggle off.
                    _siteTypeToggles[m].isOn = (m == Singleton<DataManager>.Instance.GetM3SiteType() - 1);
                }
                break;

            case "MODULE3_DESIGN_SAMPLINGSITES":
                int sType = Singleton<DataManager>.Instance.GetM3SiteType();
                string sTypeNum = sType.ToString();
                if (Singleton<DataManager>.Instance.AnyM3SiteTypeSelected()) { // Site Type
                    // Builds the same title-plus-guidance-link text that the review page uses for
                    // the site type.
                    siteTypeText = TextManager.GetText("MODULE3_DESIGN_SITETYPE_" + sTypeNum + "_TITLE");
                    string siteTypeGuidance = TextManager.GetText("MODULE3_DESIGN_SITETYPE_" + sTypeNum + "_GUIDANCE");
                    siteTypeText += " " + TextManager.ReplaceCustomTags("<link=\"" + siteTypeGuidance + "\">" + TextManager.GetText(siteTypeGuidance) + "</link>");
                } else {
                    siteTypeText = TextManager.ReplaceCustomTags("<link=\"MODULE3_DESIGN_SITETYPE\">" + TextManager.GetText("MODULE3_DESIGN_SITETYPE") + "</link>");
                }
                // The module 1 question and the site type text are placed into this page's intro.
                _samplingSitesText.text = TextManager.GetText("MODULE3_DESIGN_SAMPLINGSITES_TEXT", true, _samplingSitesText.GetComponent<CustomHighlight>()?.Style, true)
                                         .Replace("#QUESTION#", Singleton<DataManager>.Instance.GetM1Question())
                                         .Replace("#SITETYPE#", siteTypeText);
                // The input shows the stored sites text. Edits return to the store through
                // OnSamplingSitesEndEdit.
                _samplingSitesInput.text = Singleton<DataManager>.Instance.GetM3SamplingSites();
                break;

            case "MODULE3_DESIGN_SAMPLINGDESIGN":
                int siteTypeOpt = Singleton<DataManager>.Instance.GetM3SiteType();
                string siteTypeValue = siteTypeOpt.ToString();
                // Builds the same site type text as the sampling sites page.
                if (Singleton<DataManager>.Instance.AnyM3SiteTypeSelected()) { // Site Type
                    siteTypeText = TextManager.GetText("MODULE3_DESIGN_SITETYPE_" + siteTypeValue + "_TITLE");
                    string siteTypeGuidance = TextManager.GetText("MODULE3_DESIGN_SITETYPE_" + siteTypeValue + "_GUIDANCE");
                    siteTypeText += " " + TextManager.ReplaceCustomTags("<link=\"" + siteTypeGuidance + "\">" + TextManager.GetText(siteTypeGuidance) + "</link>");
                } else {
                    siteTypeText = TextManager.ReplaceCustomTags("<link=\"MODULE3_DESIGN_SITETYPE\">" + TextManager.GetText("MODULE3_DESIGN_SITETYPE") + "</link>");
                }
                string samplingDesignMethodsText = "";
                int listedMethods = 0;
                // Methods are listed the same way as on the review page, comma-joined in number
                // order.
                if (Singleton<DataManager>.Instance.AnyM3MethodSelected()) { // Methods
                    for (int m = 1; m <= DataManager.METHODS_COUNT; m++) {
                        if (Singleton<DataManager>.Instance.GetM3Method(m)) {
                            samplingDesignMethodsText += (listedMethods++ > 0 ? ", " : "") + TextManager.GetText("MODULE3_METHODS_" + m + "_TITLE");
                        }
                    }
                } else {
                    samplingDesignMethodsText = TextManager.ReplaceCustomTags("<link=\"MODULE3_METHODS_SELECT\">" + TextManager.GetText("MODULE3_METHODS_SELECT") + "</link>");
                }
                _samplingDesignText.text = TextManager.GetText("MODULE3_DESIGN_SAMPLINGDESIGN_TEXT", true, _samplingDesignText.GetComponent<CustomHighlight>()?.Style, true)
                                         .Replace("#QUESTION#", Singleton<DataManager>.Instance.GetM1Question())
                                         .Replace("#SITETYPE#", siteTypeText)
                                         .Replace("#METHODS#", samplingDesignMethodsText);
                // The registry is rebuilt from scratch on every refresh. It is filled below with
                // the input fields of the rows that are kept.
                _samplingDesignTable = new List<List<TMP_InputField>>();
                string[,] table = Singleton<DataManager>.Instance.GetM3SamplingDesign();
                // With no stored design, a 2-row, 4-column default comes from text entries. Rows
                // are 0-based and columns 1-based in the key, so the top-left cell reads
                // MODULE3_DESIGN_SAMPLINGDESIGN_0_1.
                if (table == null) {
                    table = new string[2, 4];
                    for (int i = 0; i < table.GetLength(0); i++) {
                        for (int j = 0; j < table.GetLength(1); j++) {
                            table[i, j] = TextManager.GetText("MODULE3_DESIGN_SAMPLINGDESIGN_" + i + "_" + (j+1));
                        }
                    }
                }
                _samplingDesignExtraColumnEnabled = table.GetLength(1) > 4;
                // childCount includes the add-row panel, so rows present = childCount − 1. For
                // example, 2 children (1 row + panel) with a 3-row grid: the loop runs i = 1..2
                // and adds 2 rows. With 4 children and 3 rows, nothing is added.
                if (_samplingDesignTablePanel.childCount <= table.GetLength(0)) {
                    for (int i = _samplingDesignTablePanel.childCount - 1; i < table.GetLength(0); i++) {
                        GameObject.Instantiate(_samplingDesignRow1, _samplingDesignTablePanel).transform.SetAsLastSibling();
                    }
                    // New rows are appended after the add-row panel, so the panel is moved back to
                    // the end.
                    _samplingDesignAddRowButtonPanel.SetAsLastSibling();
                }
                // Row children at positions below the grid's row count are kept and registered in
                // order, and any further rows are destroyed. Destroy is deferred, so the indices
                // used here stay valid during the loop.
                for (int i = 0; i < _samplingDesignTablePanel.childCount; i++) {
                    Transform child = _samplingDesignTablePanel.GetChild(i);
                    if (child.gameObject.name.StartsWith("Row")) {
                        if (i < table.GetLength(0)) {
                            _samplingDesignTable.Add(new List<TMP_InputField>());
                            for (int j = 0; j < child.childCount - 1; j++) {
                                TMP_InputField tab = child.GetChild(j).GetComponent<TMP_InputField>();
                                if (j < 4) {
                                    tab.text = table[i, j];
                                } else {
                                    tab.gameObject.SetActive(_samplingDesignExtraColumnEnabled);
                                    if (_samplingDesignExtraColumnEnabled) {
                                        tab.text = table[i, j];
                                    }
                                }
                                // This indexing assumes the kept Row children are the first
                                // children of the panel, so child i and registry entry i refer to
                                // the same row.
                                _samplingDesignTable[i].Add(tab);
                            }
                        } else {
                            Destroy(child.gameObject);
                        }
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Sets the next/back labels and whether next is enabled, using TextManager text looked up
    /// under the target page's key.
    /// </summary>
    protected override void GetNextBackButtons(ref string nextButtonText, ref string backButtonText) {
        int progress = Singleton<DataManager>.Instance.GetModuleProgress(MODULE);
        switch (CurrentPage) {
            case "MODULE3_INDEX":
                // The review page can only be reached from the index after every section (methods,
                // techniques, design) has been marked visited by UpdatePageButtons.
                _nextButton.interactable = Singleton<DataManager>.Instance.AllM3SectionsVisited();
                nextButtonText = TextManager.GetText("MODULE3_REVIEW");
                break;

            case "MODULE3_REVIEW":
                _nextButton.interactable = true;
                nextButtonText = TextManager.GetText("MODULE4");
                backButtonText = TextManager.GetText("MODULE3_INDEX");
                break;

            case "MODULE3_METHODS_SELECT":
                _nextButton.interactable = true;
                nextButtonText = TextManager.GetText("MODULE3_METHODS_PROSCONS");
                backButtonText = TextManager.GetText("MODULE3_INDEX");
                break;

            case "MODULE3_METHODS_PROSCONS":
                _nextButton.interactable = true;
                nextButtonText = TextManager.GetText("MODULE3_INDEX");
                backButtonText = TextManager.GetText("MODULE3_METHODS_SELECT");
                break;

            // Guidance and key-concept pages lead forward to their section's select page. They do
            // not set backButtonText, so it keeps whatever value the caller passed in.
            case "MODULE3_METHODS_GUIDANCE":
            case "MODULE3_METHODS_KEYCONCEPTS":
                _nextButton.interactable = true;
                nextButtonText = TextManager.GetText("MODULE3_METHODS_SELECT");
                break;



            case "MODULE3_TECHNIQUES_ANALYSIS":
                _nextButton.interactable = true;
                nextButtonText = TextManager.GetText("MODULE3_TECHNIQUES_SELECT");
                backButtonText = TextManager.GetText("MODULE3_INDEX");
                break;

            case "MODULE3_TECHNIQUES_SELECT":
                _nextButton.interactable = true;
                nextButtonText = TextManager.GetText("MODULE3_INDEX");
                backButtonText = TextManager.GetText("MODULE3_TECHNIQUES_ANALYSIS");
                break;

            case "MODULE3_TECHNIQUES_GUIDANCE":
                _nextButton.interactable = true;
                nextButtonText = TextManager.GetText("MODULE3_TECHNIQUES_SELECT");
                break;



            case "MODULE3_DESIGN_SURVEYTYPE":
                _nextButton.interactable = true;
                nextButtonText = TextManager.GetText("MODULE3_DESIGN_SITETYPE");
                backButtonText = TextManager.GetText("MODULE3_INDEX");
                break;

            case "MODULE3_DESIGN_SITETYPE":
                _nextButton.interactable = true;
                nextButtonText = TextManager.GetText("MODULE3_DESIGN_KEYCONCEPTS");
                backButtonText = TextManager.GetText("MODULE3_DESIGN_SURVEYTYPE");
                break;

            case "MODULE3_DESIGN_KEYCONCEPTS":
                _nextButton.interactable = true;
                nextButtonText = TextManager.GetText("MODULE3_DESIGN_SAMPLINGSITES");
                backButtonText = TextManager.GetText("MODULE3_DESIGN_SITETYPE");
                break;

            case "MODULE3_DESIGN_SAMPLINGSITES":
                _nextButton.interactable = true;
                nextButtonText = TextManager.GetText("MODULE3_DESIGN_SAMPLINGDESIGN");
                backButtonText = TextManager.GetText("MODULE3_DESIGN_KEYCONCEPTS");
                break;

            case "MODULE3_DESIGN_SAMPLINGDESIGN":
                _nextButton.interactable = true;
                nextButtonText = TextManager.GetText("MODULE3_INDEX");
                backButtonText = TextManager.GetText("MODULE3_DESIGN_SAMPLINGSITES");
                break;

            case "MODULE3_DESIGN_SENTINELGUIDANCE":
            case "MODULE3_DESIGN_FOCUSGUIDANCE":
            case "MODULE3_DESIGN_TARGETEDGUIDANCE":
                _nextButton.interactable = true;
                // Design guidance pages can be opened from the review, sampling sites or sampling
                // design page. Next leads back to the review page only when the review page opened
                // them, and back is labelled after the page that opened them.
                if (LastPage == "MODULE3_REVIEW") {
                    nextButtonText = TextManager.GetText("MODULE3_REVIEW");
                } else {
                    nextButtonText = TextManager.GetText("MODULE3_INDEX");
                    if (LastPage == "MODULE3_DESIGN_SAMPLINGSITES") {
                        backButtonText = TextManager.GetText("MODULE3_DESIGN_SAMPLINGSITES");
                    } else if (LastPage == "MODULE3_DESIGN_SAMPLINGDESIGN") {
                        backButtonText = TextManager.GetText("MODULE3_DESIGN_SAMPLINGDESIGN");
                    }
                }
                break;

            default:
                _nextButton.interactable = true;
                // Pages without their own case lead to the index until progress reaches the review
                // page's index, and to the review page after that. OnNextButtonPressed follows the
                // same rule.
                if (progress < MAX_PROGRESS) {
                    nextButtonText = TextManager.GetText("MODULE3_INDEX");
                } else {
                    nextButtonText = TextManager.GetText("MODULE3_REVIEW");
                }
                break;
        }
    }

    protected override void UpdatePageButtons() {
        // After the base update, being on a section page marks that section visited (1 methods, 2
        // techniques, 3 design) and opens only that section's accordion element. Pages of another
        // module close all three elements.
        base.UpdatePageButtons();
        if (Singleton<UIManager>.Instance.CurrentModule == MODULE) {
            switch (CurrentPage) {
                case "MODULE3_METHODS_SELECT":
                case "MODULE3_METHODS_PROSCONS":
                case "MODULE3_METHODS_GUIDANCE":
                case "MODULE3_METHODS_KEYCONCEPTS":
                    Singleton<DataManager>.Instance.SetM3SectionVisited(1);
                    _sideAccordionElements[0].isOn = true;
                    _sideAccordionElements[1].isOn = false;
                    _sideAccordionElements[2].isOn = false;
                    break;

                case "MODULE3_TECHNIQUES_ANALYSIS":
                case "MODULE3_TECHNIQUES_SELECT":
                case "MODULE3_TECHNIQUES_GUIDANCE":
                    Singleton<DataManager>.Instance.SetM3SectionVisited(2);
                    _sideAccordionElements[0].isOn = false;
                    _sideAccordionElements[1].isOn = true;
                    _sideAccordionElements[2].isOn = false;
                    break;

                case "MODULE3_DESIGN_SURVEYTYPE":
                case "MODULE3_DESIGN_SITETYPE":
                case "MODULE3_DESIGN_KEYCONCEPTS":
                case "MODULE3_DESIGN_SAMPLINGSITES":
                case "MODULE3_DESIGN_SAMPLINGDESIGN":
                case "MODULE3_DESIGN_SENTINELGUIDANCE":
                case "MODULE3_DESIGN_FOCUSGUIDANCE":
                case "MODULE3_DESIGN_TARGETEDGUIDANCE":
                    Singleton<DataManager>.Instance.SetM3SectionVisited(3);
                    _sideAccordionElements[0].isOn = false;
                    _sideAccordionElements[1].isOn = false;
                    _sideAccordionElements[2].isOn = true;
                    break;
            }

            // The decision tree button text follows the same rules as the review page: the
            // numbered tree title if the _TREE entry parses and has a title, otherwise the generic
            // title.
            if (CurrentPage == "MODULE3_DESIGN_SURVEYTYPE") { // update Decision Tree button text
                string decisionTreeText = "";
                if (Singleton<DataManager>.Instance.AnyM3SurveyTypeSelected()) { // Survey Type
                    int st = Singleton<DataManager>.Instance.GetM3SurveyType();
                    int numTree;
                    if (int.TryParse(TextManager.GetText("MODULE3_DESIGN_SURVEYTYPE_" + st + "_TREE"), out numTree)) {
                        string title = "DECISIONTREES_" + numTree + "_TITLE";
                        decisionTreeText = TextManager.GetText("DECISIONTREES_" + numTree + "_TITLE");
                        if (decisionTreeText == title) decisionTreeText = "";
                    }
                } if (string.IsNullOrEmpty(decisionTreeText)) {
                    decisionTreeText = TextManager.GetText("DECISIONTREES_TITLE");
                }
                _surveyTypeTreeButton.GetComponentInChildren<TextMeshProUGUI>().text = decisionTreeText;
            }
            if (CurrentPage == "MODULE3_DESIGN_SAMPLINGDESIGN") { // update Sampling Design Table buttons
                // The column button shows "-" to remove the fifth column when it is shown, and "+"
                // to add it when it is hidden.
                _samplingDesignExtraColumnButtonText.text = _samplingDesignExtraColumnEnabled ? "-" : "+";
                // The loop covers the children from index 1 up to, but not including, the last one
                // (the add-row panel). Their remove buttons can be clicked only while the registry
                // has more than 2 rows.
                for (int row = 1; row < _samplingDesignTablePanel.childCount - 1; row++) {
                    _samplingDesignTablePanel.GetChild(row).GetComponentInChildren<Button>().interactable = (_samplingDesignTable.Count > 2);
                }
            }
        } else {
            _sideAccordionElements[0].isOn = false;
            _sideAccordionElements[1].isOn = false;
            _sideAccordionElements[2].isOn = false;
        }
    }

    // Button listeners:

    public void OnMethodsShowAllToggleChanged(bool isOn) {
        // Turning show-all on reveals every method panel. Turning it off hides the non-recommended
        // panels again.
        for (int m = 0; m < DataManager.METHODS_COUNT; m++) {
            bool match = IsMethodRecommended(m + 1);
            if (isOn || match)
                _methodsSelectPanels[m].gameObject.SetActive(true);
            else {
                // A hidden method is deselected first, so no method stays checked out of sight.
                if (_methodsToggles[m].isOn) _methodsToggles[m].isOn = false;
                _methodsSelectPanels[m].gameObject.SetActive(false);
            }
        }
        UpdatePageButtons();
        UpdateMethodsShowAllToggleText();
    }

    /// <summary>
    /// A method is recommended when any selected module 2 indicator, written as "group.index" with
    /// both parts 1-based, occurs in the method's _INDICATORS text. For example, indicator 2 of
    /// group 3 selected and "3.2" in that text makes the method recommended. It returns at the
    /// first match.
    /// </summary>
    private bool IsMethodRecommended(int method) {
        for (int ind1 = 0; ind1 < DataManager.INDICATORS_COUNT.Length; ind1++) {
            for (int ind2 = 0; ind2 < DataManager.INDICATORS_COUNT[ind1]; ind2++) {
                if (Singleton<DataManager>.Instance.GetM2Indicator(ind1 + 1, ind2 + 1)
                 && TextManager.GetText("MODULE3_METHODS_" + method + "_INDICATORS").Contains((ind1 + 1) + "." + (ind2+1))) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The show-all label gets an extra note appended when a non-recommended method is selected
    /// while showing all. The loop stops at the first such method, so the note is added at most
    /// once.
    /// </summary>
    private void UpdateMethodsShowAllToggleText() {
        if (_methodsShowAllToggle.isOn) {
            _methodsShowAllText.text = TextManager.GetText("MODULE3_METHODS_SELECT_SHOWALL_ON", true, _methodsShowAllText.GetComponent<CustomHighlight>()?.Style, true);
            for (int m = 0; m < DataManager.METHODS_COUNT; m++) { // check if one of the non-recommended methods is selected
                if (Singleton<DataManager>.Instance.GetM3Method(m + 1) && !IsMethodRecommended(m + 1)) {
                    _methodsShowAllText.text += " " + TextManager.GetText("MODULE3_METHODS_SELECT_SHOWALL_NONREC", true, _methodsShowAllText.GetComponent<CustomHighlight>()?.Style, true);
                    break;
                }
            }
        } else {
            _methodsShowAllText.text = TextManager.GetText("MODULE3_METHODS_SELECT_SHOWALL_OFF", true, _methodsShowAllText.GetComponent<CustomHighlight>()?.Style, true);
        }
    }

    public void OnMethodToggleChanged(int method) {
        // Method numbers are 1-based, so toggle method − 1 holds the state that is stored for
        // method.
        Singleton<DataManager>.Instance.SetM3Method(method, _methodsToggles[method - 1].isOn);
        UpdatePageButtons();
        UpdateMethodsShowAllToggleText();
    }

    public void OnTechniqueToggleChanged(int technique) {
        Singleton<DataManager>.Instance.SetM3Technique(technique, _techniquesToggles[technique - 1].isOn);
        UpdatePageButtons();
    }

    /// <summary>
    /// The first toggle found on is stored as a 1-based survey type. When the group reports none
    /// on, 0 is stored to mean no selection.
    /// </summary>
    public void OnSurveyTypeTogglesChanged(bool isOn) {
        for (int i = 0; i < DataManager.SURVEYTYPES_COUNT; i++) {
            if (_surveyTypeToggles[i].isOn) { // there is one selected
                Singleton<DataManager>.Instance.SetM3SurveyType(i + 1);
                UpdatePageButtons();
                return;
            }
        }
        if (!_surveyTypeToggleGroup.AnyTogglesOn()) { // no toggles are selected
            Singleton<DataManager>.Instance.SetM3SurveyType(0);
        }
        UpdatePageButtons();
    }

    /// <summary>
    /// Same rule as for survey types: the first site type toggle that is on is stored, or 0 when
    /// none is on.
    /// </summary>
    public void OnSiteTypeTogglesChanged(bool isOn) {
        for (int i = 0; i < DataManager.SITETYPES_COUNT; i++) {
            if (_siteTypeToggles[i].isOn) { // there is one selected
                Singleton<DataManager>.Instance.SetM3SiteType(i + 1);
                UpdatePageButtons();
                return;
            }
        }
        if (!_siteTypeToggleGroup.AnyTogglesOn()) { // no toggles are selected
            Singleton<DataManager>.Instance.SetM3SiteType(0);
        }
        UpdatePageButtons();
    }

    /// <summary>
    /// The sites text is stored as typed, with no parsing. The review page counts its lines to
    /// choose its layout.
    /// </summary>
    public void OnSamplingSitesEndEdit(string text) {
        Singleton<DataManager>.Instance.SetM3SamplingSites(text);
        UpdatePageButtons();
    }
    public void OnSamplingDesignEndEdit(string text) {
        // Any cell edit saves the whole grid from the registry, not just the changed cell.
        SaveSamplingDesignTable();
    }
    public void OnSamplingDesignExtraColumnButtonPressed() {
        // Hiding the column keeps the fields' text but saves only 4 columns, so the fifth column's
        // values are dropped from the store. Showing the column again saves whatever those fields
        // still hold.
        _samplingDesignExtraColumnEnabled = !_samplingDesignExtraColumnEnabled;
        for (int row = 0; row < _samplingDesignTable.Count; row++) {
            _samplingDesignTable[row][4].gameObject.SetActive(_samplingDesignExtraColumnEnabled);
        }
        SaveSamplingDesignTable();
    }

    public void OnSamplingDesignAddRowButtonPressed() {
        // The template row is copied with whatever text it holds, so every field is cleared below.
        // The last child of the copy is left out, as in the other row loops.
        Transform row = GameObject.Instantiate(_samplingDesignRow1, _samplingDesignTablePanel).transform;
        row.SetAsLastSibling();
        List<TMP_InputField> newRow = new List<TMP_InputField>();
        for (int j = 0; j < row.childCount - 1; j++) {
            TMP_InputField tab = row.GetChild(j).GetComponent<TMP_InputField>();
            tab.text = "";
            newRow.Add(tab);
            // The new row's fifth field follows the current column setting.
            if (j == 4) {
                tab.gameObject.SetActive(_samplingDesignExtraColumnEnabled);
            }
        }
        _samplingDesignTable.Add(newRow);
        // The new row was appended after the add-row panel, so the panel is moved back to the end
        // before saving.
        _samplingDesignAddRowButtonPanel.SetAsLastSibling();
        SaveSamplingDesignTable();
    }
    public void OnSamplingDesignRemoveButtonPressed(Button button) {
        Transform row = button.transform.parent;
        // The registry entry is found by the row's sibling index, which relies on the Row children
        // being the first children, in registry order.
        _samplingDesignTable.RemoveAt(row.GetSiblingIndex());
        // Removing the template row would leave nothing to copy from, so the reference moves to
        // the child at index 2 before the row is destroyed.
        if (row.gameObject == _samplingDesignRow1) _samplingDesignRow1 = _samplingDesignTablePanel.GetChild(2).gameObject;
        // DestroyImmediate takes the row out at once, so the child count read by UpdatePageButtons
        // during the save already leaves it out.
        GameObject.DestroyImmediate(row.gameObject);
        SaveSamplingDesignTable();
    }
    private void SaveSamplingDesignTable() {
        // A 3-row registry with the extra column on gives a 3×5 grid. With it off the grid is 3×4,
        // and any fifth-field text is left out.
        int columns = _samplingDesignExtraColumnEnabled ? 5 : 4;
        string[,] newTable = new string[_samplingDesignTable.Count, columns];
        for (int row = 0; row < _samplingDesignTable.Count; row++) {
            for (int j = 0; j < columns; j++) {
                newTable[row, j] = _samplingDesignTable[row][j].text;
            }
        }
        Singleton<DataManager>.Instance.SetM3SamplingDesign(newTable);
        UpdatePageButtons();
    }

    /// <summary>
    /// Opens the decision tree named by the survey type's _TREE entry. Tree 0 is used when no
    /// survey type is set or the entry does not parse as an integer.
    /// </summary>
    public void OnDecisionTreeButtonPressed() {
        if (Singleton<DataManager>.Instance.AnyM3SurveyTypeSelected()) {
            int st = Singleton<DataManager>.Instance.GetM3SurveyType();
            int numTree;
            if (int.TryParse(TextManager.GetText("MODULE3_DESIGN_SURVEYTYPE_" + st + "_TREE"), out numTree)) {
                Singleton<UIManager>.Instance.ShowDecisionTrees(numTree);
                return;
            }
            Singleton<UIManager>.Instance.ShowDecisionTrees(0);
            return;
        }
        Singleton<UIManager>.Instance.ShowDecisionTrees(0);
    }


    /// <summary>
    /// Moves to the next page. It mirrors the labels set in GetNextBackButtons, so any change to
    /// the page flow has to be made in both.
    /// </summary>
    public override void OnNextButtonPressed() {
        switch (CurrentPage) {
            case "MODULE3_INDEX":
                GoToPage("MODULE3_REVIEW");
                break;

            case "MODULE3_REVIEW":
                // The review page's next button marks this module completed and then switches to
                // the following module.
                Singleton<UIManager>.Instance.SetModuleCompleted(MODULE);
                Singleton<UIManager>.Instance.ChangeModule(MODULE + 1);
                break;

            case "MODULE3_METHODS_SELECT":
                GoToPage("MODULE3_METHODS_PROSCONS");
                break;

            case "MODULE3_METHODS_PROSCONS":
                GoToPage("MODULE3_INDEX");
                break;

            case "MODULE3_METHODS_GUIDANCE":
            case "MODULE3_METHODS_KEYCONCEPTS":
                GoToPage("MODULE3_METHODS_SELECT");
                break;


            case "MODULE3_TECHNIQUES_ANALYSIS":
                GoToPage("MODULE3_TECHNIQUES_SELECT");
                break;

            case "MODULE3_TECHNIQUES_SELECT":
                GoToPage("MODULE3_INDEX");
                break;

            case "MODULE3_TECHNIQUES_GUIDANCE":
                GoToPage("MODULE3_TECHNIQUES_SELECT");
                break;



            case "MODULE3_DESIGN_SURVEYTYPE":
                GoToPage("MODULE3_DESIGN_SITETYPE");
                break;

            case "MODULE3_DESIGN_SITETYPE":
                GoToPage("MODULE3_DESIGN_KEYCONCEPTS");
                break;

            case "MODULE3_DESIGN_KEYCONCEPTS":
                GoToPage("MODULE3_DESIGN_SAMPLINGSITES");
                break;

            case "MODULE3_DESIGN_SAMPLINGSITES":
                GoToPage("MODULE3_DESIGN_SAMPLINGDESIGN");
                break;

            case "MODULE3_DESIGN_SAMPLINGDESIGN":
                GoToPage("MODULE3_INDEX");
                break;

            case "MODULE3_DESIGN_SENTINELGUIDANCE":
            case "MODULE3_DESIGN_FOCUSGUIDANCE":
            case "MODULE3_DESIGN_TARGETEDGUIDANCE":
                // Design guidance pages return to the review page only when it opened them, and to
                // the index otherwise.
                if (LastPage == "MODULE3_REVIEW") {
                    GoToPage("MODULE3_REVIEW");
                } else {
                    GoToPage("MODULE3_INDEX");
                }
                break;

            default:
                if (Singleton<DataManager>.Instance.GetModuleProgress(MODULE) < MAX_PROGRESS) {
                    GoToPage("MODULE3_INDEX");
                } else {
                    // MAX_PROGRESS is the page index of the review page, so this overload moves to
                    // the review page by index.
                    GoToPage(MAX_PROGRESS);
                }
                break;
        }
    }

    public override void OnBackButtonPressed() {
        // On the first page of the module, back opens the VIDEO_STEP_3 link instead of another
        // page.
        if (_currentPage > 0) {
            switch (CurrentPage) {
                case "MODULE3_METHODS_PROSCONS":
                    GoToPage("MODULE3_METHODS_SELECT");
                    break;

                case "MODULE3_TECHNIQUES_SELECT":
                    GoToPage("MODULE3_TECHNIQUES_ANALYSIS");
                    break;

                case "MODULE3_DESIGN_SITETYPE":
                    GoToPage("MODULE3_DESIGN_SURVEYTYPE");
                    break;

                case "MODULE3_DESIGN_KEYCONCEPTS":
                    GoToPage("MODULE3_DESIGN_SITETYPE");
                    break;

                case "MODULE3_DESIGN_SAMPLINGSITES":
                    GoToPage("MODULE3_DESIGN_KEYCONCEPTS");
                    break;

                case "MODULE3_DESIGN_SAMPLINGDESIGN":
                    GoToPage("MODULE3_DESIGN_SAMPLINGSITES");
                    break;

                case "MODULE3_DESIGN_SENTINELGUIDANCE":
                case "MODULE3_DESIGN_FOCUSGUIDANCE":
                case "MODULE3_DESIGN_TARGETEDGUIDANCE":
                    // Design guidance pages go back to whichever page opened them.
                    GoToPage(_lastPage);
                    break;

                default:
                    // Every other page, including the review page and the first page of each
                    // section, goes back to the index.
                    GoToPage("MODULE3_INDEX");
                    break;
            }
        } else {
            Singleton<UIManager>.Instance.GoToLink("VIDEO_STEP_3");
        }
    }
}
