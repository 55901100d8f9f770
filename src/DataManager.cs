/*
 * Keeps one in-memory plan record in a static FileData field. Callers read and write it through
 * getters and setters, and it is persisted with BinaryFormatter. Each setter that changes a value
 * rewrites a temp file, so the temp file's existence marks unsaved changes. Saving copies that
 * temp file to the chosen path and deletes it; loading deserializes a chosen file through a binder
 * that admits only three types. On later launches a leftover temp file is moved to a numbered
 * recovered file, and the class also fills a Word template into a report and tracks decision-tree
 * reveal state with or without a loaded plan.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;
using SFB;
using System.IO.Compression;

/// <summary>
/// Reached through Singleton&lt;DataManager&gt;; the plan field is static, so IsAnyDataLoaded can
/// be asked without an instance.
/// </summary>
public class DataManager : Singleton<DataManager>
{
    /// <summary>
    /// Length of the per-module progress and audio arrays; modules are numbered 1 to MODULES_COUNT
    /// and stored at index number minus one.
    /// </summary>
    public static readonly int MODULES_COUNT = 4;

    #region MODULE 1
    public static readonly int OBJECTIVES_COUNT = 11;
    #endregion

    #region MODULE 2
    /// <summary>
    /// Indicator counts for the four Module 2 tables, in table order: table 1 has 12, table 2 has
    /// 8, and so on, 31 in all. The array length, 4, is the number of tables the report loop walks.
    /// </summary>
    public static readonly int[] INDICATORS_COUNT = new int[] { 12, 8, 7, 4 };
    #endregion

    #region MODULE 3
    /// <summary>
    /// These counts size the Module 3 arrays when a setter first allocates them. Survey and site
    /// types are stored as a single 1-based number, so their counts size no array in this class.
    /// </summary>
    public static readonly int M3_SECTIONS_COUNT = 3;
    public static readonly int METHODS_COUNT = 11;
    public static readonly int TECHNIQUES_COUNT = 11;
    public static readonly int SURVEYTYPES_COUNT = 4;
    public static readonly int SITETYPES_COUNT = 3;
    #endregion

    #region MODULE 4
    // Here not declared more constants for Module 4 (the budget table) because the number of rows and columns could be flexible in the future, if it's required.
    #endregion

    #region DECISIONTREES
    public static readonly int DECISIONTREES_COUNT = 16;

    /// <summary>
    /// Decision-tree reveal state used while no plan is loaded. It is never serialized; it holds
    /// one list per tree, indexed from zero.
    /// </summary>
    private List<int>[] _noData_DT_ItemsRevealed = new List<int>[DECISIONTREES_COUNT];
    #endregion

    /// <summary>
    /// Supplies the running build's version string, which CheckUpdates compares as an integer
    /// against the APP_VERSION text.
    /// </summary>
    [SerializeField] private VersionString _versionString;

    // Used for loading and saving files
    private static FileData _data;
    /// <summary>
    /// Autosave target under persistentDataPath; whether it exists is what AreUnsavedChanges
    /// reports.
    /// </summary>
    private string _tempfilePath = "";
    /// <summary>
    /// Plain-text list of recent plan paths, one per line, read by LoadRecent and rewritten by
    /// SaveRecent.
    /// </summary>
    private string _recentPath = "";
    /// <summary>
    /// Path of the plan last loaded or saved. It is empty for a new plan, which makes ShowReport
    /// fall back to the default report name.
    /// </summary>
    private string _currentFile = "";
    public string CurrentFile { get { return _currentFile; } }

    // Used for autosave and recovered files
    private bool _saveLocked = false;
    /// <summary>
    /// Recent plan paths in insertion order; SaveFile and LoadFile add a path only if it is not
    /// already listed.
    /// </summary>
    private List<string> _recentFiles = new List<string>();
    public List<string> RecentFiles { get { return _recentFiles; } }

    /// <summary>
    /// True after a change was autosaved and before SaveFile, LoadFile or DeleteTempFile removed
    /// the temp file.
    /// </summary>
    public bool AreUnsavedChanges()
    {
        return File.Exists(_tempfilePath);
    }

    public static bool IsAnyDataLoaded()
    {
        // In this class only NewFile, LoadFile and the first-run branch of Awake assign a plan,
        // and OnDestroy clears it.
        return _data != null;
    }

    public void Awake()
    {
        // Both paths must be set before LoadRecent and the recovery below, which use them.
        _tempfilePath = Application.persistentDataPath + "/tempfile";
        _recentPath = Application.persistentDataPath + "/recent";
        LoadRecent();

        // FirstRun is written by SetIntroShown, and before that a blank plan is created. On later
        // launches no plan is created here, so IsAnyDataLoaded stays false until NewFile or
        // LoadFile.
        if (!PlayerPrefs.HasKey("FirstRun"))
        {
            _data = new FileData();
        }
        else
        {
            // Recover Temp File
            if (File.Exists(_tempfilePath))
            {
                if (!Directory.Exists(Application.persistentDataPath + "/Recovered"))
                    Directory.CreateDirectory(Application.persistentDataPath + "/Recovered");

                var finalPath = "";
                // Takes the first free name from Recovered001 to Recovered999. With Recovered001
                // and Recovered002 present, the temp file becomes Recovered003.espt. If all 999
                // exist, the temp file stays where it is.
                for (int i = 1; i <= 999; i++)
                {
                    finalPath = Application.persistentDataPath + "/Recovered/Recovered" + i.ToString("000") + ".espt";
                    if (!File.Exists(finalPath))
                    {
                        File.Copy(_tempfilePath, finalPath);
                        File.Delete(_tempfilePath);
                        _recentFiles.Add(finalPath);
                        SaveRecent();
                        break;
                    }
                }
            }
        }
    }

    private void Start()
    {
        CheckUpdates();
    }

    private void OnDestroy()
    {
        // Clears the static plan so IsAnyDataLoaded reports false once this manager is gone.
        _data = null;
    }

    /// <summary>
    /// Both versions must parse as plain integers. For example, current 12 and latest 13 shows the
    /// update dialog, whose first button opens the APP_URL text. A non-numeric string on either
    /// side only logs an error.
    /// </summary>
    public void CheckUpdates()
    {
        int currentVersion;
        int latestVersion;
        if(int.TryParse(TextManager.GetText("APP_VERSION"), out latestVersion) && int.TryParse(_versionString.Version, out currentVersion))
        {
            if (latestVersion > currentVersion)
            {
                GenericDialog.GetGenericDialog().SetText(TextManager.GetText("POPUP_UPDATE"), string.Format(TextManager.GetText("POPUP_UPDATE_TEXT"), currentVersion, latestVersion))
                    .SetButton1(TextManager.GetText("POPUP_UPDATE_YES"), () => { Application.OpenURL(TextManager.GetText("APP_URL")); })
                    .SetButton2(TextManager.GetText("POPUP_UPDATE_NO"), () => { })
                    .Show();
            }
        }
        else
        {
            Debug.LogError("Error parsing version strings, current: " + _versionString.Version + ", latest: " + TextManager.GetText("APP_VERSION"));
        }
    }

    /// <summary>
    /// Rebuilds the recent list from disk. It drops paths whose files are gone or were last
    /// accessed 30 or more days ago, then rewrites the file so dropped entries leave it too. With
    /// no recent file, SaveRecent creates one.
    /// </summary>
    private void LoadRecent()
    {
        if (File.Exists(_recentPath))
        {
            foreach (string file in File.ReadLines(_recentPath))
            {
                if (File.Exists(file))
                {
                    if (new FileInfo(file).LastAccessTime.AddDays(30) > DateTime.Now)
                    {
                        _recentFiles.Add(file);
                    }
                }
            }
        }

        SaveRecent();
    }

    private void SaveRecent()
    {
        File.WriteAllLines(_recentPath, _recentFiles);
    }

    /// <summary>
    /// Starts a blank plan with no path. RestartAllUI runs under the save lock, so SaveTempFile
    /// calls made while the UI restarts return without writing the blank state.
    /// </summary>
    public void NewFile()
    {
        _currentFile = "";
        _data = new FileData();
        _saveLocked = true;
        UIManager.Instance.RestartAllUI();
        _saveLocked = false;
    }

    /// <summary>
    /// Discards autosaved changes; AreUnsavedChanges is false afterwards.
    /// </summary>
    public void DeleteTempFile()
    {
        File.Delete(_tempfilePath);
    }

    /// <summary>
    /// Serializes the whole plan, replacing any previous temp file. Setters call this whenever a
    /// value changes, so the temp file holds the latest edit.
    /// </summary>
    private void SaveTempFile()
    {
        // This is done to avoid overwritting the temp file after loading another file.
        if (_saveLocked)
            return;

        using (FileStream fs = File.Create(_tempfilePath))
        { 
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(fs, _data);
        }
    }

    public void SaveCurrentFile()
    {
        // Reuses _currentFile as is, so it needs a plan path already chosen by an earlier save or
        // load.
        SaveFile(_currentFile);
    }

    /// <summary>
    /// Saving never serializes to filePath directly. The temp file holds the latest state, so it is
    /// copied over the target and then deleted. With no temp file, the current plan is written to
    /// it first so the copy has a source.
    /// </summary>
    public void SaveFile(string filePath)
    {
        _currentFile = filePath;

        if (!File.Exists(_tempfilePath))
            SaveTempFile();

        // Copy comes before delete: if the copy throws, the temp file and its unsaved changes
        // remain.
        File.Copy(_tempfilePath, filePath, true);
        File.Delete(_tempfilePath);

        if (!_recentFiles.Contains(filePath))
        {
            _recentFiles.Add(filePath);
            SaveRecent();
        }
    }

    /// <summary>
    /// The binder limits which types the stream may produce; a file naming any other type makes
    /// Deserialize throw, leaving _data and _currentFile unchanged. After loading, the temp file is
    /// removed so the loaded plan has no unsaved changes. The UI is then rebuilt under the save
    /// lock so the rebuild does not rewrite the temp file.
    /// </summary>
    public void LoadFile(string filePath)
    {
        using (FileStream fs = File.Open(filePath, FileMode.Open))
        {   
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new FileDataBinder();
            _data = (FileData)bf.Deserialize(fs);
        }
        _currentFile = filePath;
        File.Delete(_tempfilePath);
        
        if (!_recentFiles.Contains(filePath))
        {
            _recentFiles.Add(filePath);
            SaveRecent();
        }

        _saveLocked = true;
        UIManager.Instance.RestartAllUI();
        _saveLocked = false;
    }

    /// <summary>
    /// Offers a save dialog for the .docx report, defaulting to the plan's folder and name. A plan
    /// at C:/plans/site.espt suggests the folder C:/plans and the name site. A blank path from the
    /// dialog generates nothing.
    /// </summary>
    public void ShowReport()
    {
        var path = "";
        var filename = TextManager.GetText("REPORT_DEFAULT_NAME");
        
        if (!string.IsNullOrWhiteSpace(CurrentFile))
        {
            FileInfo fi = new FileInfo(CurrentFile);
            path = fi.DirectoryName;
            filename = Path.GetFileNameWithoutExtension(fi.Name);
        }

        StandaloneFileBrowser.SaveFilePanelAsync(TextManager.GetText("MENU_REPORT"), path, filename, "docx", (string filePath) =>
        {
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                // OpenURL hands the finished report's path to the operating system, so the
                // document opens in its default application.
                GenerateReport(filePath);
                Application.OpenURL(filePath);
            }
        });
    }

    public void ShowPDF()
    {
        // Language code pt or fr picks a matching manual; any other code picks the English one.
        var fileName = (PreHelpers.GetLanguageCode() == "pt") ? "/espt-por-feb21-final.pdf" : (PreHelpers.GetLanguageCode() == "fr") ? "/espt-fra-feb21-final.pdf" : "/espt-eng-feb21-final.pdf";
        var tempPath = Application.persistentDataPath + "/Temp";
        Directory.CreateDirectory(tempPath);
        // The manual is copied out of streaming assets once and reused on later calls, so OpenURL
        // always gets a plain file path.
        if (!File.Exists(tempPath + fileName))
            File.Copy(Application.streamingAssetsPath + fileName, tempPath + fileName);
        Application.OpenURL(tempPath + fileName);
    }

    /// <summary>
    /// A .docx is a zip archive. The current language's template is extracted, every #NAME#
    /// placeholder in its word/document.xml is replaced with escaped plan text or generated
    /// WordprocessingML, and the folder is zipped back to reportPath. Inserted text must close and
    /// reopen the surrounding w:t, w:r, w:p or table elements, which is what the long markup
    /// strings below do.
    /// </summary>
    public void GenerateReport(string reportPath)
    {
        // The template name comes from the upper-cased language code, so code fr gives
        // Report_FR.docx.
        var templatePath = Application.streamingAssetsPath + "/Report_" + PreHelpers.GetLanguageCode().ToUpper() + ".docx";
        var extractPath = Application.persistentDataPath + "/Temp/Report";
        var path = extractPath + "/word/document.xml";
        
        Directory.CreateDirectory(Application.persistentDataPath + "/Temp");
        // CreateFromDirectory fails if reportPath already exists, and ExtractToDirectory fails on
        // existing files, so both leftovers are removed first.
        File.Delete(reportPath);

        if (Directory.Exists(extractPath))
            Directory.Delete(extractPath, true);

        ZipFile.ExtractToDirectory(templatePath, extractPath);

        var content = File.ReadAllText(path);

        // Escaped slashes keep the separators literal, giving day/month/year with slashes whatever
        // the current culture's date separator is.
        content = content.Replace("#DATE#", DateTime.Now.ToString("dd\\/MM\\/yyyy"));
        
        content = content.Replace("#QUESTION#", ScapeXMLCharacters(GetM1Question()));

        // The free-text objectives come first, then each selected objective as its own numbered
        // list paragraph. The separator closes the current text, run and paragraph and opens a new
        // list paragraph. It is skipped only when nothing precedes the first item.
        var objectives = ScapeXMLCharacters(GetM1ObjectivesText());
        var objectivesLineSpacing = "</w:t></w:r></w:p><w:p w14:paraId=\"40EB9421\" w14:textId=\"5AF30371\" w:rsidR=\"003C4ED1\" w:rsidRDefault=\"005F50A5\" w:rsidP=\"003C4ED1\"><w:pPr><w:pStyle w:val=\"Content\"/><w:numPr><w:ilvl w:val=\"0\"/><w:numId w:val=\"1\"/></w:numPr><w:ind w:left=\"447\" w:hanging=\"283\"/></w:pPr><w:r><w:t>";
        for (var i = 1; i <= DataManager.OBJECTIVES_COUNT; i++)
            if (GetM1Objective(i))
                objectives += (!string.IsNullOrEmpty(objectives) ? objectivesLineSpacing : "") + ScapeXMLCharacters(TextManager.GetText(string.Format("MODULE1_SELECTOBJECTIVES_{0}", i), false));
        content = content.Replace("#OBJECTIVES#", objectives);

        var indicators = string.Empty;
        var indicatorsLineSpacing = "</w:t><w:br/><w:t>";
        // Walks tables 1 to 4 and each 1-based indicator within them, so table 2, indicator 3
        // reads the key MODULE2_INDICATORS_2_3_INDICATOR. Selected indicators are joined with a
        // Word line break inside one paragraph.
        for (var t = 1; t <= DataManager.INDICATORS_COUNT.Length; t++)
            for (var i = 1; i <= DataManager.INDICATORS_COUNT[t - 1]; i++)
                if (GetM2Indicator(t, i))
                    indicators += (!string.IsNullOrEmpty(indicators) ? indicatorsLineSpacing : "") + ScapeXMLCharacters(TextManager.GetText(string.Format("MODULE2_INDICATORS_{0}_{1}_INDICATOR", t, i), false));
        content = content.Replace("#INDICATORS#", indicators);

        var methods = string.Empty;
        var methodsLineSpacing = "</w:t><w:br/><w:t>";
        // Methods, and techniques below, use the same join as indicators: each selected title,
        // separated by a line break.
        for (var i = 1; i <= DataManager.METHODS_COUNT; i++)
            if (GetM3Method(i))
                methods += (!string.IsNullOrEmpty(methods) ? methodsLineSpacing : "") + ScapeXMLCharacters(TextManager.GetText(string.Format("MODULE3_METHODS_{0}_TITLE", i), false));
        content = content.Replace("#METHODS#", methods);

        var techniques = string.Empty;
        var techniquesLineSpacing = "</w:t><w:br/><w:t>";
        for (var i = 1; i <= DataManager.TECHNIQUES_COUNT; i++)
            if (GetM3Technique(i))
                techniques += (!string.IsNullOrEmpty(techniques) ? techniquesLineSpacing : "") + ScapeXMLCharacters(TextManager.GetText(string.Format("MODULE3_TECHNIQUES_{0}_TITLE", i), false));
        content = content.Replace("#TECHNIQUES#", techniques);

        // Survey and site types are 1-based choices, with 0 meaning none. When nothing is chosen,
        // the placeholder is blanked rather than left visible.
        if (AnyM3SurveyTypeSelected())
            content = content.Replace("#SURVEYTYPE#", ScapeXMLCharacters(TextManager.GetText(string.Format("MODULE3_DESIGN_SURVEYTYPE_{0}_TITLE", GetM3SurveyType()), false)));
        else
            content = content.Replace("#SURVEYTYPE#", "");

        if (AnyM3SiteTypeSelected())
            content = content.Replace("#SITETYPE#", ScapeXMLCharacters(TextManager.GetText(string.Format("MODULE3_DESIGN_SITETYPE_{0}_TITLE", GetM3SiteType()), false)));
        else
            content = content.Replace("#SITETYPE#", "");

        // Sampling-sites text is escaped like other free text, so its newlines become Word line
        // breaks.
        if (AnyM3SampligSitesSet())
            content = content.Replace("#SAMPLINGSITES#", ScapeXMLCharacters(GetM3SamplingSites()));
        else
            content = content.Replace("#SAMPLINGSITES#", "");

        // Row 0 of the grid is the header, and rows 1 onward are data. Widths use pct units, which
        // are fiftieths of a percent, so five columns at 1000 or four at 1250 each add up to 5000,
        // the full table width.
        if (AnyM3SamplingDesignSet())
        {
            var samplingDesign = GetM3SamplingDesign();
            bool colCount5 = samplingDesign.GetLength(1) == 5;

            var designHeader = string.Empty;
            var tableSpacingHeader = "</w:t></w:r></w:p></w:tc><w:tc><w:tcPr><w:tcW w:w=\"" + ((colCount5) ? "1000" : "1250") + "\" w:type=\"pct\"/><w:vAlign w:val=\"bottom\"/></w:tcPr><w:p w14:paraId=\"7535FF51\" w14:textId=\"4A4516B4\" w:rsidR=\"009E16EA\" w:rsidRDefault=\"009E16EA\" w:rsidP=\"00A26587\"><w:pPr><w:pStyle w:val=\"Content\"/><w:rPr><w:b/><w:bCs/></w:rPr></w:pPr><w:r><w:rPr><w:b/><w:bCs/></w:rPr><w:t>";
            // The first header cell is already open in the document, so the separator, which
            // closes a cell and opens a bold one, goes only between columns.
            for (var x = 0; x < samplingDesign.GetLength(1); x++)
            {
                if (x > 0)
                    designHeader += tableSpacingHeader;
                designHeader += ScapeXMLCharacters(samplingDesign[0, x]);
            }
            // #COLUMNWIDTH# sets the first column's width to match the generated ones.
            content = content.Replace("#DESIGNHEADER#", designHeader).Replace("#COLUMNWIDTH#", (colCount5) ? "1000" : "1250");

            var design = string.Empty;
            var lineSpacing = "</w:t></w:r></w:p></w:tc></w:tr><w:tr w:rsidR=\"009E16EA\" w14:paraId=\"3AAE3BA6\" w14:textId=\"77777777\" w:rsidTr=\"009E16EA\"><w:tc><w:tcPr><w:tcW w:w=\"" + ((colCount5) ? "1000" : "1250") + "\" w:type=\"pct\"/><w:shd w:val=\"clear\" w:color=\"auto\" w:fill=\"E2EEE7\"/></w:tcPr><w:p w14:paraId=\"56106FC2\" w14:textId=\"62200FD1\" w:rsidR=\"009E16EA\" w:rsidRDefault=\"009E16EA\" w:rsidP=\"00F70A36\"><w:pPr><w:pStyle w:val=\"Content\"/></w:pPr><w:r><w:t>";
            var tableSpacing = "</w:t></w:r></w:p></w:tc><w:tc><w:tcPr><w:tcW w:w=\"" + ((colCount5) ? "1000" : "1250") + "\" w:type=\"pct\"/><w:shd w:val=\"clear\" w:color=\"auto\" w:fill=\"E2EEE7\"/></w:tcPr><w:p w14:paraId=\"519CFD34\" w14:textId=\"6C5BA938\" w:rsidR=\"009E16EA\" w:rsidRDefault=\"009E16EA\" w:rsidP=\"00F70A36\"><w:pPr><w:pStyle w:val=\"Content\"/></w:pPr><w:r><w:t>";
            // Between data rows the separator closes the row and opens a new one with its first
            // shaded cell; between columns it closes a cell and opens the next.
            for (var i = 1; i < samplingDesign.GetLength(0); i++)
            {
                if (i > 1)
                    design += lineSpacing;
                for (var x = 0; x < samplingDesign.GetLength(1); x++)
                {
                    if (x > 0)
                        design += tableSpacing;
                    design += ScapeXMLCharacters(samplingDesign[i, x]);
                }
            }
            content = content.Replace("#DESIGN#", design);
        }
        else
        {
            // With no grid, three separators produce four empty header cells and four empty data
            // cells, matching the 1250 width.
            var designHeader = string.Empty;
            var tableSpacingHeader = "</w:t></w:r></w:p></w:tc><w:tc><w:tcPr><w:tcW w:w=\"1250\" w:type=\"pct\"/><w:vAlign w:val=\"bottom\"/></w:tcPr><w:p w14:paraId=\"7535FF51\" w14:textId=\"4A4516B4\" w:rsidR=\"009E16EA\" w:rsidRDefault=\"009E16EA\" w:rsidP=\"00A26587\"><w:pPr><w:pStyle w:val=\"Content\"/><w:rPr><w:b/><w:bCs/></w:rPr></w:pPr><w:r><w:rPr><w:b/><w:bCs/></w:rPr><w:t>";
            for (var x = 1; x < 4; x++)
            {
                designHeader += tableSpacingHeader;
            }
            content = content.Replace("#DESIGNHEADER#", designHeader).Replace("#COLUMNWIDTH#", "1250");

            var design = string.Empty;
            var tableSpacing = "</w:t></w:r></w:p></w:tc><w:tc><w:tcPr><w:tcW w:w=\"1250\" w:type=\"pct\"/><w:shd w:val=\"clear\" w:color=\"auto\" w:fill=\"E2EEE7\"/></w:tcPr><w:p w14:paraId=\"519CFD34\" w14:textId=\"6C5BA938\" w:rsidR=\"009E16EA\" w:rsidRDefault=\"009E16EA\" w:rsidP=\"00F70A36\"><w:pPr><w:pStyle w:val=\"Content\"/></w:pPr><w:r><w:t>";
            for (var x = 1; x < 4; x++)
            {
                design += tableSpacing;
            }
            content = content.Replace("#DESIGN#", design);
        }

        // Currency formatting with C follows CurrentCulture, whose symbol SetM4Currency replaces.
        if (AnyM4BudgetSet())
            content = content.Replace("#BUDGET#", GetM4Budget().ToString("C"));
        else
            content = content.Replace("#BUDGET#", "");

        // Header labels are filled whether or not any budget rows exist.
        content = content.Replace("#LINEHEADER#", ScapeXMLCharacters(TextManager.GetText("MODULE4_BUDGET_HEADER_LINE", false))).Replace("#COUNTHEADER#", ScapeXMLCharacters(TextManager.GetText("MODULE4_BUDGET_HEADER_COUNT", false))).Replace("#COSTHEADER#", ScapeXMLCharacters(TextManager.GetText("MODULE4_BUDGET_HEADER_COST", false))).Replace("#TOTALHEADER#", ScapeXMLCharacters(TextManager.GetText("MODULE4_BUDGET_HEADER_TOTAL", false)));

        // The first entry fills the #LINE#, #COUNT#, #COST# and #TOTAL# placeholders already in
        // the document. Each further entry is built from the row markup below and inserted at the
        // BUDGETLINES comment marker. For example, (Fuel, 2, 10.5) and (Staff, 3, 100) give row
        // totals 21 and 300 and a total cost of 321.
        if (AnyM4BudgetTableSet())
        {
            var budgetLine = GetM4BudgetTable();
            // A row's total is count times cost as a float; the count itself is printed without
            // formatting.
            content = content.Replace("#LINE#", ScapeXMLCharacters(budgetLine[0].Item1)).Replace("#COUNT#", budgetLine[0].Item2.ToString()).Replace("#COST#", budgetLine[0].Item3.ToString("C")).Replace("#TOTAL#", (budgetLine[0].Item2 * budgetLine[0].Item3).ToString("C"));
            float total = (budgetLine[0].Item2 * budgetLine[0].Item3);
            var budgetSpacing = "";
            var lineSpacing = "<w:tr w:rsidR=\"005348B7\" w14:paraId=\"0FB6A182\" w14:textId=\"77777777\" w:rsidTr=\"005348B7\"><w:tc><w:tcPr><w:tcW w:w=\"2600\" w:type=\"pct\"/><w:shd w:val=\"clear\" w:color=\"auto\" w:fill=\"E2EEE7\"/></w:tcPr><w:p w14:paraId=\"4A80D2AF\" w14:textId=\"2BBEF2B5\" w:rsidR=\"00B800A2\" w:rsidRDefault=\"005348B7\" w:rsidP=\"00037F11\"><w:pPr><w:pStyle w:val=\"Content\"/></w:pPr><w:r><w:t>#LINE#</w:t></w:r></w:p></w:tc><w:tc><w:tcPr><w:tcW w:w=\"800\" w:type=\"pct\"/><w:shd w:val=\"clear\" w:color=\"auto\" w:fill=\"E2EEE7\"/></w:tcPr><w:p w14:paraId=\"2DE7EAE0\" w14:textId=\"390F10F9\" w:rsidR=\"00B800A2\" w:rsidRDefault=\"005348B7\" w:rsidP=\"00037F11\"><w:pPr><w:pStyle w:val=\"Content\"/><w:jc w:val=\"end\"/></w:pPr><w:r><w:t>#COUNT#</w:t></w:r></w:p></w:tc><w:tc><w:tcPr><w:tcW w:w=\"800\" w:type=\"pct\"/><w:shd w:val=\"clear\" w:color=\"auto\" w:fill=\"E2EEE7\"/></w:tcPr><w:p w14:paraId=\"09513D6C\" w14:textId=\"3FD72F37\" w:rsidR=\"00B800A2\" w:rsidRDefault=\"005348B7\" w:rsidP=\"00037F11\"><w:pPr><w:pStyle w:val=\"Content\"/><w:jc w:val=\"end\"/></w:pPr><w:r><w:t>#COST#</w:t></w:r></w:p></w:tc><w:tc><w:tcPr><w:tcW w:w=\"800\" w:type=\"pct\"/><w:shd w:val=\"clear\" w:color=\"auto\" w:fill=\"E2EEE7\"/></w:tcPr><w:p w14:paraId=\"4B1F6D73\" w14:textId=\"6C3C6E45\" w:rsidR=\"00B800A2\" w:rsidRDefault=\"005348B7\" w:rsidP=\"00037F11\"><w:pPr><w:pStyle w:val=\"Content\"/><w:jc w:val=\"end\"/></w:pPr><w:r><w:t>#TOTAL#</w:t></w:r></w:p></w:tc></w:tr>";
            for (var i = 1; i < budgetLine.Length; i++)
            {
                budgetSpacing += lineSpacing.Replace("#LINE#", ScapeXMLCharacters(budgetLine[i].Item1)).Replace("#COUNT#", budgetLine[i].Item2.ToString()).Replace("#COST#", budgetLine[i].Item3.ToString("C")).Replace("#TOTAL#", (budgetLine[i].Item2 * budgetLine[i].Item3).ToString("C"));
                total += (budgetLine[i].Item2 * budgetLine[i].Item3);
            }
            content = content.Replace("<!--#BUDGETLINES#-->", budgetSpacing);
            content = content.Replace("#TOTALCOST#", total.ToString("C"));
        }
        else
        {
            // With no rows, the single row's cells are emptied, and the BUDGETLINES marker stays
            // behind as an XML comment.
            content = content.Replace("#LINE#", "").Replace("#COUNT#", "").Replace("#COST#", "").Replace("#TOTAL#", "");
            content = content.Replace("#TOTALCOST#", "");
        }

        // Only document.xml is rewritten; every other template part is zipped back unchanged, and
        // the extraction folder is then removed.
        File.WriteAllText(path, content);

        ZipFile.CreateFromDirectory(extractPath, reportPath);

        Directory.Delete(extractPath, true);
    }

    /// <summary>
    /// Turns app text into WordprocessingML run text. The b, i and u tags are first swapped for
    /// placeholders so they survive escaping, and the listed rich-text tags are stripped. Then
    /// &amp;, &lt; and &gt; are escaped, and the placeholders become run properties. &amp; goes
    /// first so the &amp;lt; and &amp;gt; it produces are not escaped again.
    /// </summary>
    public string ScapeXMLCharacters(string text)
    {
        text = text.Replace("<b>", "#BOLD#").Replace("</b>", "#ENDBOLD#").Replace("<i>", "#ITALIC#").Replace("</i>", "#ENDITALIC#").Replace("<u>", "#UNDERLINE#").Replace("</u>", "#ENDUNDERLINE#");
        string[] unwantedTags = { "<align", "<alpha", "<color", "<cspace", "<font", "<indent", "<line-height", "<line-indent", "<lowercase", "<uppercase", "<smallcaps", "<margin", "<mark", "<mspace", "<noparse", "<nobr", "<page", "<pos", "<size", "<space", "<sprite", "<style", "<sub", "<sup", "<voffset", "<width", "<tooltip", "<t>", "<h>" };
        // i advances only when a tag is no longer found, so every occurrence of one tag is removed
        // before moving on. Each pass cuts the opening tag up to its '>' and then the first
        // matching closing tag, so <color=#f00>Hi</color> becomes Hi.
        for (var i = 0; i < unwantedTags.Length;)
        {
            var startTag = text.IndexOf(unwantedTags[i]);
            if (startTag >= 0)
            {
                var endTag = text.IndexOf('>', startTag);
                if (endTag >= 0)
                {
                    text = text.Remove(startTag, endTag - startTag + 1);
                    startTag = text.IndexOf(unwantedTags[i].Insert(1, "/"));
                    if (startTag >= 0 && endTag >= 0)
                    {
                        endTag = text.IndexOf('>', startTag);
                        if (endTag >= 0)
                            text = text.Remove(startTag, endTag - startTag + 1);
                    }
                }
                else
                    i++;
            }
            else
                i++;
        }
        // A newline closes the current text, adds a line break and reopens text, so breaks stay
        // inside one paragraph.
        text = text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\n", "</w:t><w:br/><w:t>").Replace("#BOLD#", "<w:rPr><w:b w:val=\"true\"/></w:rPr>").Replace("#ENDBOLD#", "<w:rPr><w:b w:val=\"false\"/></w:rPr>").Replace("#ITALIC#", "<w:rPr><w:i w:val=\"true\"/></w:rPr>").Replace("#ENDITALIC#", "<w:rPr><w:i w:val=\"false\"/></w:rPr>").Replace("#UNDERLINE#", "<w:rPr><w:u w:val=\"true\"/></w:rPr>").Replace("#ENDUNDERLINE#", "<w:rPr><w:u w:val=\"false\"/></w:rPr>");
        return text;
    }
    #region Module Flow

    /// <summary>
    /// IntroShown and FirstRun live in PlayerPrefs, not in the plan, so they hold across all plans.
    /// </summary>
    public bool IsIntroShown()
    {
        return PlayerPrefs.GetInt("IntroShown") == 1;
    }

    /// <summary>
    /// Setting FirstRun makes later launches take the recovery path in Awake. The temp file is
    /// written only the first time the intro is marked shown.
    /// </summary>
    public void SetIntroShown()
    {
        PlayerPrefs.SetInt("FirstRun", 1);

        if (!IsIntroShown())
        {
            PlayerPrefs.SetInt("IntroShown", 1);
            SaveTempFile();
        }
    }

    /// <summary>
    /// ModulesCompleted holds the highest module finished: with 2 stored, modules 1 and 2 count as
    /// completed and module 3 does not.
    /// </summary>
    public bool IsModuleCompleted(int moduleNumber)
    {
        return _data.ModulesCompleted >= moduleNumber;
    }

    public int GetLastModuleCompleted()
    {
        return _data.ModulesCompleted;
    }

    /// <summary>
    /// Only raises the stored value, so completing module 1 after module 3 leaves 3.
    /// </summary>
    public void SetModuleCompleted(int moduleNumber)
    {
        if (moduleNumber > _data.ModulesCompleted)
        {
            _data.ModulesCompleted = moduleNumber;
            SaveTempFile();
        }
    }

    /// <summary>
    /// Module numbers are 1-based; a missing array, or one too short for the module, yields 0.
    /// </summary>
    public int GetModuleProgress(int moduleNumber)
    {
        if (_data.ModulesProgress != null && _data.ModulesProgress.Length >= moduleNumber)
        {
            return _data.ModulesProgress[moduleNumber - 1];
        }

        return 0;
    }

    public void SetModuleProgress(int moduleNumber, int progress)
    {
        // A missing or too short array is replaced by a zeroed array of MODULES_COUNT entries
        // before writing.
        if (_data.ModulesProgress == null || _data.ModulesProgress.Length < moduleNumber)
            _data.ModulesProgress = new int[MODULES_COUNT];

        _data.ModulesProgress[moduleNumber - 1] = progress;
        SaveTempFile();
    }

    public int GetModuleAudiosPlayed(int moduleNumber)
    {
        if (_data.ModulesAudiosPlayed != null && _data.ModulesAudiosPlayed.Length >= moduleNumber)
        {
            return _data.ModulesAudiosPlayed[moduleNumber - 1];
        }

        return 0;
    }

    /// <summary>
    /// Keeps the highest count seen; a lower value is ignored and does not save.
    /// </summary>
    public void SetModuleAudiosPlayed(int moduleNumber, int audioPlayed)
    {
        if (_data.ModulesAudiosPlayed == null || _data.ModulesAudiosPlayed.Length < moduleNumber)
            _data.ModulesAudiosPlayed = new int[MODULES_COUNT];

        if (audioPlayed > _data.ModulesAudiosPlayed[moduleNumber - 1])
        {
            _data.ModulesAudiosPlayed[moduleNumber - 1] = audioPlayed;
            SaveTempFile();
        }
    }
    #endregion


    #region Module 1 *DataManager Methods*

    public bool AnyM1QuestionSet()
    {
        return !string.IsNullOrWhiteSpace(_data.M1_Question);
    }

    public string GetM1Question()
    {
        return _data.M1_Question;
    }

    /// <summary>
    /// Setters like this write the temp file only when the value really changes, so repeated
    /// identical calls cause no disk write.
    /// </summary>
    public void SetM1Question(string text)
    {
        if (_data.M1_Question != text)
        {
            _data.M1_Question = text;
            SaveTempFile();
        }
    }

    /// <summary>
    /// True if any objective is ticked; a missing array counts as none.
    /// </summary>
    public bool AnyM1ObjectivesSelected()
    {
        if (_data.M1_Objectives != null)
        {
            foreach (bool objective in _data.M1_Objectives)
                if (objective)
                    return true;
        }

        return false;
    }

    public bool GetM1Objective(int objective)
    {
        return _data.M1_Objectives != null && _data.M1_Objectives.Length >= objective && _data.M1_Objectives[objective - 1];
    }

    /// <summary>
    /// Objective numbers are 1-based, up to OBJECTIVES_COUNT, and the array is created on first
    /// set.
    /// </summary>
    public void SetM1Objective(int objective, bool selected)
    {
        if (_data.M1_Objectives == null || _data.M1_Objectives.Length < objective)
            _data.M1_Objectives = new bool[OBJECTIVES_COUNT];

        if (_data.M1_Objectives[objective - 1] != selected)
        {
            _data.M1_Objectives[objective - 1] = selected;
            SaveTempFile();
        }
    }

    public bool AnyM1ObjectivesTextSet()
    {
        return !string.IsNullOrWhiteSpace(_data.M1_ObjectivesText);
    }

    public string GetM1ObjectivesText()
    {
        return _data.M1_ObjectivesText;
    }

    public void SetM1ObjectivesText(string text)
    {
        if (_data.M1_ObjectivesText != text)
        {
            _data.M1_ObjectivesText = text;
            SaveTempFile();
        }
    }
    #endregion


    #region Module 2 *DataManager Methods*

    /// <summary>
    /// table 0 checks all four tables, and 1 to 4 checks only that one, so
    /// AnyM2IndicatorSelected(3) looks only at the third array. Any other number finds nothing and
    /// returns false.
    /// </summary>
    public bool AnyM2IndicatorSelected(int table = 0)
    {
        if (_data.M2_Indicators1 != null)
        {
            if (table == 0 || table == 1)
            {
                foreach (bool indicator in _data.M2_Indicators1)
                    if (indicator)
                        return true;
            }
        }

        if (_data.M2_Indicators2 != null)
        {
            if (table == 0 || table == 2)
            {
                foreach (bool indicator in _data.M2_Indicators2)
                    if (indicator)
                        return true;
            }
        }

        if (_data.M2_Indicators3 != null)
        {
            if (table == 0 || table == 3)
            {
                foreach (bool indicator in _data.M2_Indicators3)
                    if (indicator)
                        return true;
            }
        }

        if (_data.M2_Indicators4 != null)
        {
            if (table == 0 || table == 4)
            {
                foreach (bool indicator in _data.M2_Indicators4)
                    if (indicator)
                        return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Table and indicator are both 1-based. A missing or short array reads as unselected, and an
    /// unknown table logs an error and returns false.
    /// </summary>
    public bool GetM2Indicator(int table, int indicator)
    {
        switch (table)
        {
            case 1: return _data.M2_Indicators1 != null && _data.M2_Indicators1.Length >= indicator && _data.M2_Indicators1[indicator - 1];
            case 2: return _data.M2_Indicators2 != null && _data.M2_Indicators2.Length >= indicator && _data.M2_Indicators2[indicator - 1];
            case 3: return _data.M2_Indicators3 != null && _data.M2_Indicators3.Length >= indicator && _data.M2_Indicators3[indicator - 1];
            case 4: return _data.M2_Indicators4 != null && _data.M2_Indicators4.Length >= indicator && _data.M2_Indicators4[indicator - 1];
        }
        Debug.LogError(string.Format("Error: Indicator table {0} does not exist.", table));
        return false;
    }

    /// <summary>
    /// Each table's array is created at its own INDICATORS_COUNT size on first use; an unknown
    /// table only logs an error.
    /// </summary>
    public void SetM2Indicator(int table, int indicator, bool selected)
    {
        switch (table)
        {
            case 1:
                {
                    if (_data.M2_Indicators1 == null || _data.M2_Indicators1.Length < indicator)
                        _data.M2_Indicators1 = new bool[DataManager.INDICATORS_COUNT[0]];
                    if (_data.M2_Indicators1[indicator - 1] != selected)
                    {
                        _data.M2_Indicators1[indicator - 1] = selected;
                        SaveTempFile();
                    }
                }
                break;
            case 2:
                {
                    if (_data.M2_Indicators2 == null || _data.M2_Indicators2.Length < indicator)
                        _data.M2_Indicators2 = new bool[DataManager.INDICATORS_COUNT[1]];
                    if (_data.M2_Indicators2[indicator - 1] != selected)
                    {
                        _data.M2_Indicators2[indicator - 1] = selected;
                        SaveTempFile();
                    }
                }
                break;
            case 3:
                {
                    if (_data.M2_Indicators3 == null || _data.M2_Indicators3.Length < indicator)
                        _data.M2_Indicators3 = new bool[DataManager.INDICATORS_COUNT[2]];
                    if (_data.M2_Indicators3[indicator - 1] != selected)
                    {
                        _data.M2_Indicators3[indicator - 1] = selected;
                        SaveTempFile();
                    }
                }
                break;
            case 4:
                {
                    if (_data.M2_Indicators4 == null || _data.M2_Indicators4.Length < indicator)
                        _data.M2_Indicators4 = new bool[DataManager.INDICATORS_COUNT[3]];
                    if (_data.M2_Indicators4[indicator - 1] != selected)
                    {
                        _data.M2_Indicators4[indicator - 1] = selected;
                        SaveTempFile();
                    }
                }
                break;
            default:
                Debug.LogError(string.Format("Error: Indicator table {0} does not exist.", table));
                break;
        }
    }
    #endregion


    #region Module 3 *DataManager Methods*
    /// <summary>
    /// False until the array exists and all M3_SECTIONS_COUNT entries are true.
    /// </summary>
    public bool AllM3SectionsVisited()
    {
        if (_data.M3_SectionsVisited != null)
        {
            foreach (bool section in _data.M3_SectionsVisited)
                if (!section)
                    return false;

            return true;
        }
        return false;
    }

    public bool GetM3SectionVisited(int section)
    {
        return _data.M3_SectionsVisited != null && _data.M3_SectionsVisited.Length >= section && _data.M3_SectionsVisited[section - 1];
    }

    /// <summary>
    /// Marks a 1-based section visited. Nothing here clears it, and saving happens only on the
    /// first visit.
    /// </summary>
    public void SetM3SectionVisited(int section)
    {
        if (_data.M3_SectionsVisited == null || _data.M3_SectionsVisited.Length < section)
                _data.M3_SectionsVisited = new bool[M3_SECTIONS_COUNT];

        if (!_data.M3_SectionsVisited[section - 1])
        {
            _data.M3_SectionsVisited[section - 1] = true;
            SaveTempFile();
        }
    }

    public bool AnyM3MethodSelected()
    {
        if (_data.M3_Methods != null)
        {
            foreach (bool technique in _data.M3_Methods)
                if (technique)
                    return true;
        }

        return false;
    }

    public bool GetM3Method(int method)
    {
        return _data.M3_Methods != null && _data.M3_Methods.Length >= method && _data.M3_Methods[method - 1];
    }

    public void SetM3Method(int method, bool selected)
    {
        if (_data.M3_Methods == null || _data.M3_Methods.Length < method)
            _data.M3_Methods = new bool[METHODS_COUNT];

        if (_data.M3_Methods[method - 1] != selected)
        {
            _data.M3_Methods[method - 1] = selected;
            SaveTempFile();
        }
    }

    public bool AnyM3TechniqueSelected()
    {
        if (_data.M3_Techniques != null)
        {
            foreach (bool technique in _data.M3_Techniques)
                if (technique)
                    return true;
        }

        return false;
    }

    public bool GetM3Technique(int technique)
    {
        return _data.M3_Techniques != null && _data.M3_Techniques.Length >= technique && _data.M3_Techniques[technique - 1];
    }

    public void SetM3Technique(int technique, bool selected)
    {
        if (_data.M3_Techniques == null || _data.M3_Techniques.Length < technique)
            _data.M3_Techniques = new bool[TECHNIQUES_COUNT];

        if (_data.M3_Techniques[technique - 1] != selected)
        {
            _data.M3_Techniques[technique - 1] = selected;
            SaveTempFile();
        }
    }

    /// <summary>
    /// 0 is the unset value; any positive number counts as a chosen survey type.
    /// </summary>
    public bool AnyM3SurveyTypeSelected()
    {
        return _data.M3_SurveyType > 0;
    }

    public int GetM3SurveyType()
    {
        return _data.M3_SurveyType;
    }

    public void SetM3SurveyType(int surveyType)
    {
        if (_data.M3_SurveyType != surveyType)
        {
            _data.M3_SurveyType = surveyType;
            SaveTempFile();
        }
    }

    public bool AnyM3SiteTypeSelected()
    {
        return _data.M3_SiteType > 0;
    }

    public int GetM3SiteType()
    {
        return _data.M3_SiteType;
    }

    public void SetM3SiteType(int siteType)
    {
        if (_data.M3_SiteType != siteType)
        {
            _data.M3_SiteType = siteType;
            SaveTempFile();
        }
    }

    public bool AnyM3SampligSitesSet()
    {
        return !string.IsNullOrWhiteSpace(_data.M3_SamplingSites);
    }

    public string GetM3SamplingSites()
    {
        return _data.M3_SamplingSites;
    }

    public void SetM3SamplingSites(string text)
    {
        if (_data.M3_SamplingSites != text)
        {
            _data.M3_SamplingSites = text;
            SaveTempFile();
        }
    }

    /// <summary>
    /// Without compareEmpty, any non-empty grid counts as set even if every cell is blank. With
    /// compareEmpty, at least one non-blank cell is needed.
    /// </summary>
    public bool AnyM3SamplingDesignSet(bool compareEmpty = false)
    {
        if (_data.M3_SamplingDesign != null && _data.M3_SamplingDesign.Length > 0)
        {
            if (compareEmpty)
            {
                for (var i = 0; i < _data.M3_SamplingDesign.GetLength(0); i++)
                {
                    for (var t = 0; t < _data.M3_SamplingDesign.GetLength(1); t++)
                    {
                        if (!string.IsNullOrWhiteSpace(_data.M3_SamplingDesign[i, t]))
                            return true;
                    }
                }
            }
            else
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the stored grid itself or null, so callers must check for null.
    /// </summary>
    public string[,] GetM3SamplingDesign()
    {
        if (AnyM3SamplingDesignSet())
            return _data.M3_SamplingDesign;
        return null;
    }

    /// <summary>
    /// Replaces the whole grid and saves with no change check.
    /// </summary>
    public void SetM3SamplingDesign(string[,] samplingDesign)
    {
        _data.M3_SamplingDesign = samplingDesign;
        SaveTempFile();
    }
    #endregion


    #region Module 4 *DataManager Methods*
    /// <summary>
    /// A budget of 0 or less counts as not set, and the report then leaves #BUDGET# empty.
    /// </summary>
    public bool AnyM4BudgetSet()
    {
        return _data.M4_Budget > 0f;
    }

    public float GetM4Budget()
    {
        return _data.M4_Budget;
    }

    public void SetM4Budget(float budget)
    {
        if (_data.M4_Budget != budget)
        {
            _data.M4_Budget = budget;
            SaveTempFile();
        }
    }

    public bool AnyM4CurrencySet()
    {
        return !string.IsNullOrWhiteSpace(_data.M4_Currency);
    }

    /// <summary>
    /// Gives an empty string, not null, when no currency is stored.
    /// </summary>
    public string GetM4Currency()
    {
        return AnyM4CurrencySet() ? _data.M4_Currency : string.Empty;
    }

    /// <summary>
    /// Besides storing the symbol, this swaps CurrentCulture for a clone whose currency symbol is
    /// the given one, or $ when blank. Every later C-format call, such as the report's amounts,
    /// then shows it. The clone is needed because the current culture object may be read-only. The
    /// swap runs even when the stored value did not change.
    /// </summary>
    public void SetM4Currency(string currency)
    {
        if (_data.M4_Currency != currency)
        {
            _data.M4_Currency = currency;
            SaveTempFile();
        }

        if (string.IsNullOrWhiteSpace(currency))
            currency = "$";

        var culture = System.Globalization.CultureInfo.CurrentCulture.Clone() as System.Globalization.CultureInfo;
        culture.NumberFormat.CurrencySymbol = currency;
        System.Globalization.CultureInfo.CurrentCulture = culture;
    }

    /// <summary>
    /// An empty array counts as no table, and the report treats it like null.
    /// </summary>
    public bool AnyM4BudgetTableSet()
    {
        return _data.M4_BudgetTable != null && _data.M4_BudgetTable.Length > 0;
    }

    /// <summary>
    /// Lets callers create an array of the same tuple type this class stores.
    /// </summary>
    public (string, int, float)[] NewM4BudgetTable(int arrayLength = 0)
    {
        return new (string, int, float)[arrayLength];
    }

    /// <summary>
    /// The element names serve callers only; the stored array is the same (string, int, float)[].
    /// </summary>
    public (string name, int count, float cost)[] GetM4BudgetTable()
    {
        return AnyM4BudgetTableSet() ? _data.M4_BudgetTable : null;
    }

    /// <summary>
    /// Replaces the whole table and saves with no change check.
    /// </summary>
    public void SetM4BudgetTable((string, int, float)[] budgetTable)
    {
        _data.M4_BudgetTable = budgetTable;
        SaveTempFile();
    }
    #endregion



    #region DECISION TREES*DataManager Methods*

    /** AnyDTItemsRevealed - returns whether any item of the decision tree is saved as revealed. */
    public bool AnyDTItemsRevealed(int decisionTree)
    {
        // Tree numbers here are 0-based indexes, unlike module numbers. With a plan loaded, the
        // plan's lists are read; otherwise the in-memory lists are read.
        if (IsAnyDataLoaded())
        {
            return _data.DT_ItemsRevealed != null && _data.DT_ItemsRevealed.Length > decisionTree && _data.DT_ItemsRevealed[decisionTree] != null && _data.DT_ItemsRevealed[decisionTree].Count > 0;
        }
        else
        {
            return _noData_DT_ItemsRevealed != null && _noData_DT_ItemsRevealed.Length > decisionTree && _noData_DT_ItemsRevealed[decisionTree] != null && _noData_DT_ItemsRevealed[decisionTree].Count > 0;
        }
    }

    /** GetDTItemsRevealed - returns array of items in decision trees saved as revealed. */
    public int[] GetDTItemsRevealed(int decisionTree)
    {
        // Returns an empty array, never null, when nothing is revealed; ToArray gives the caller
        // its own copy of the list.
        if (IsAnyDataLoaded())
        {
            if (!AnyDTItemsRevealed(decisionTree))
                return new int[] { };
            else
                return _data.DT_ItemsRevealed[decisionTree].ToArray();
        }
        else
        {
            if (!AnyDTItemsRevealed(decisionTree))
                return new int[] { };
            else
                return _noData_DT_ItemsRevealed[decisionTree].ToArray();
        }
    }

    /** SetDTItemRevealed - sets the revealed state of particular item number in specific decision tree (w/ number)
                            returns whether or not the saved data was modified*/
    public bool SetDTItemRevealed(int decisionTree, int item, bool revealed = true)
    {
        // The return value tells SetDTItemsRevealed whether to save; this method never writes the
        // temp file itself. Creating an empty list for a tree counts as a modification.
        if (IsAnyDataLoaded())
        {
            bool modified = false;
            // A missing or too short array is replaced by DECISIONTREES_COUNT empty slots.
            if (_data.DT_ItemsRevealed == null || _data.DT_ItemsRevealed.Length <= decisionTree)
                _data.DT_ItemsRevealed = new List<int>[DECISIONTREES_COUNT];
            if (_data.DT_ItemsRevealed[decisionTree] == null)
            {
                _data.DT_ItemsRevealed[decisionTree] = new List<int>();
                modified = true;
            }

            if (revealed)
            {
                if (!_data.DT_ItemsRevealed[decisionTree].Contains(item))//prevents doubles
                {
                    _data.DT_ItemsRevealed[decisionTree].Add(item);
                    modified = true;
                }
            }
            else
            {
                if (_data.DT_ItemsRevealed[decisionTree].Contains(item))//cannot remove item from array if it never was there
                {
                    _data.DT_ItemsRevealed[decisionTree].Remove(item);
                    modified = true;
                } 
            }
            
            return modified;
        }
        else
        {
            // Without a plan, changes go to the in-memory lists, are never saved, and this branch
            // returns false.
            if (_noData_DT_ItemsRevealed == null || _noData_DT_ItemsRevealed.Length <= decisionTree)
                _noData_DT_ItemsRevealed = new List<int>[DECISIONTREES_COUNT];
            if (_noData_DT_ItemsRevealed[decisionTree] == null)
            {
                _noData_DT_ItemsRevealed[decisionTree] = new List<int>();
            }

            if (revealed)
            {
                if (!_noData_DT_ItemsRevealed[decisionTree].Contains(item))//prevents doubles
                {
                    _noData_DT_ItemsRevealed[decisionTree].Add(item);
                }
            }
            else
            {
                if (_noData_DT_ItemsRevealed[decisionTree].Contains(item))//cannot remove item from array if it never was there
                {
                    _noData_DT_ItemsRevealed[decisionTree].Remove(item);
                }
            }
            
            return false;//don't bother
        }
    }

    /** SetDTItemsRevealed - similar to previous function, but for any number of items, saving once if anything changed */
    public void SetDTItemsRevealed(int decisionTree, int[] items, bool revealed = true)
    {
        // Applies every item and saves once at the end if any call reported a change, instead of
        // once per item.
        if (IsAnyDataLoaded())
        {
            bool modified = false;
            foreach (var item in items)
            {
                modified |= SetDTItemRevealed(decisionTree, item, revealed);
            }
            if (modified)
            {
                SaveTempFile();
            }
        }
        else
        {
            foreach (var item in items)
            {
                SetDTItemRevealed(decisionTree, item, revealed);
            }
        }
    }
    #endregion

    // A plan file holds only these types, so opening a file creates no other objects.
    private class FileDataBinder : SerializationBinder
    {
        /// <summary>
        /// Types are matched by full type name only; the assembly name recorded in the stream is
        /// ignored.
        /// </summary>
        private static readonly Type[] _types = { typeof(FileData), typeof(List<int>), typeof((string, int, float)) };

        /// <summary>
        /// Any type name not in _types throws, which aborts Deserialize in LoadFile before _data is
        /// replaced.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Array.Find(_types, t => t.FullName == typeName);
            if (type == null)
                throw new SerializationException("Unexpected type in a plan file: " + typeName);
            return type;
        }
    }
}
