/*
 * Runs the open-file screen, which has two pages: a list of recent files and a browser rooted at
 * the user's Documents folder that lists subfolders and .espt files. Start loads a .espt file
 * passed as the first command-line argument; otherwise it shows this screen when nothing is
 * loaded. GoToPage switches the ContentController page, repopulates that page's list and restyles
 * the page buttons. Creating or opening a file runs inside a UIManager.CheckUnsavedChanges
 * callback before DataManager acts and the screen hides. _currentPath is the folder being browsed,
 * and _documentsPath is the root that ParentFolder will not go above.
 */
using SFB;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;

public class OpenScreen : MonoBehaviour {
    [SerializeField]
    private ContentController _contentController;
    [SerializeField]
    private GameObject _closeButton;
    [SerializeField]
    private Button[] _pageButtons;
    [SerializeField]
    private Transform _recentListContainer;
    [SerializeField]
    private GameObject _recentListElementPrefab;
    [SerializeField]
    private TextMeshProUGUI _currentPathText;
    [SerializeField]
    private Transform _documentsListContainer;
    [SerializeField]
    private GameObject _documentListElementPrefab;
    [SerializeField]
    private GameObject _folderListElementPrefab;

    private string _documentsPath = "";
    private string _currentPath = "";
    private int _currentPage;
    private UIAnimator _animator;
    private GraphicRaycaster _graphicRaycaster;

    private void Awake() {
        _animator = GetComponent<UIAnimator>();
        _graphicRaycaster = GetComponent<GraphicRaycaster>();
    }

    public void Start() {
        _documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        string[] args = Environment.GetCommandLineArgs();
        // Only args[1] is checked. It must end in .espt, compared case-insensitively, and it must
        // exist on disk.
        if (args.Length > 1 && args[1].ToLower().EndsWith(".espt") && File.Exists(args[1])) {
            Singleton<DataManager>.Instance.LoadFile(args[1]);
        } else {
            if (!DataManager.IsAnyDataLoaded()) {
                Show();
            }
        }
    }

    public void Show() {
        Singleton<UIManager>.Instance.AddRaycaster(_graphicRaycaster);
        // With data already loaded, the menu is locked and a close button is offered. With nothing
        // loaded, no close button is shown.
        UIManager.MenuLocked = DataManager.IsAnyDataLoaded();
        _closeButton.SetActive(DataManager.IsAnyDataLoaded());
        // Show always resets to page 0, the recent list, and Hide passes -1 to ContentController.
        _contentController.Show(0);
        _currentPage = 0;
        PopulateRecentList();
        UpdatePageButtons();
        _animator.Show();
    }

    public void Hide() {
        Singleton<UIManager>.Instance.RemoveRaycaster(_graphicRaycaster);
        UIManager.MenuLocked = false;
        _contentController.Show(-1);
        _animator.Hide();
    }

    public void GoToPage(int pageIndex) {
        // Selecting the current page again does nothing, so the browser keeps its folder.
        // Switching to any other non-zero page resets browsing to the Documents root.
        if (pageIndex == _currentPage) {
            return;
        }
        _contentController.Show(pageIndex);
        _currentPage = pageIndex;
        if (pageIndex == 0) {
            PopulateRecentList();
        } else {
            _currentPath = _documentsPath;
            PopulateDocumentsList();
        }
        UpdatePageButtons();
    }

    private void PopulateRecentList() {
        //clear
        foreach (Transform child in _recentListContainer) {
            Destroy(child.gameObject);
        }
        //populate
        Dictionary<string, DateTime> access = new Dictionary<string, DateTime>();
        foreach (string file in Singleton<DataManager>.Instance.RecentFiles) {
            FileInfo fInfo = new FileInfo(file);
            access.Add(file, fInfo.LastAccessTime);
        }
        foreach (var fileEntry in access.OrderByDescending(f => f.Value)) {
            FileListElement flElement = Instantiate(_recentListElementPrefab, _recentListContainer).GetComponent<FileListElement>();
            flElement.FilePath = fileEntry.Key;
        }
    }

    private void PopulateDocumentsList() {
        FileInfo documents = new FileInfo(_documentsPath);
        // The header drops the prefix up to the parent of Documents, e.g.
        // C:\Users\me\Documents\Work becomes Documents\Work. The prefix is matched with a
        // backslash separator, so this trimming applies to Windows-style paths.
        _currentPathText.text = _currentPath.Replace(documents.DirectoryName + "\\", "");
        //clear
        foreach (Transform child in _documentsListContainer) {
            Destroy(child.gameObject);
        }
        //folders
        string[] folders = Directory.GetDirectories(_currentPath);
        foreach (string folder in folders) {
            FileListElement flElement = Instantiate(_folderListElementPrefab, _documentsListContainer).GetComponent<FileListElement>();
            flElement.FilePath = folder;
        }
        //files
        string[] files = Directory.GetFiles(_currentPath, "*.espt");
        foreach (string file in files) {
            FileListElement flElement = Instantiate(_documentListElementPrefab, _documentsListContainer).GetComponent<FileListElement>();
            flElement.FilePath = file;
        }
    }

    public void UpdatePageButtons() {
        for (int p = 0; p < _pageButtons.Length; p++) {
            if (_pageButtons[p] != null) {
                // Each non-null page button is made interactable and given full-alpha bold text,
                // which is also underlined for the current page index.
                _pageButtons[p].interactable = true;
                TextMeshProUGUI text = _pageButtons[p].GetComponentInChildren<TextMeshProUGUI>(true);
                if (_pageButtons[p].interactable) {
                    text.color = new Color(text.color.r, text.color.g, text.color.b, 1.0f);
                    if (_currentPage == p) {
                        text.fontStyle = FontStyles.Bold | FontStyles.Underline;
                    } else {
                        text.fontStyle = FontStyles.Bold;
                    }
                } else {
                    text.color = new Color(text.color.r, text.color.g, text.color.b, 0.5f);
                    text.fontStyle = FontStyles.Bold | FontStyles.Italic;
                }
            }
        }
    }

    public void New() {
        // NewFile and Hide run only inside the callback handed to CheckUnsavedChanges, so nothing
        // happens unless that callback is invoked.
        Singleton<UIManager>.Instance.CheckUnsavedChanges(() => {
            Singleton<DataManager>.Instance.NewFile();
            Hide();
        });
    }

    public void Browse() {
        // Browse opens the native dialog with no initial folder, and BrowseCurrent opens it at the
        // folder being browsed. Both allow a single .espt selection and ignore an empty result.
        StandaloneFileBrowser.OpenFilePanelAsync(TextManager.GetText("POPUP_OPEN_TITLE", true, null, true), "", "espt", false, (string[] filePaths) => {
            if (filePaths.Length > 0 && !String.IsNullOrEmpty(filePaths[0])) {
                OpenFile(filePaths[0]);
            }
        });
    }

    public void BrowseCurrent() {
        StandaloneFileBrowser.OpenFilePanelAsync(TextManager.GetText("POPUP_OPEN_TITLE", true, null, true), _currentPath, "espt", false, (string[] filePaths) => {
            if (filePaths.Length > 0 && !String.IsNullOrEmpty(filePaths[0])) {
                OpenFile(filePaths[0]);
            }
        });
    }

    public void OpenFile(string filePath) {
        Singleton<UIManager>.Instance.CheckUnsavedChanges(() => {
            Singleton<DataManager>.Instance.LoadFile(filePath);
            Hide();
        });
    }

    /// <summary>
    /// Replaces the browsed folder and rebuilds the list; the Documents root is not changed.
    /// </summary>
    public void OpenFolder(string path) {
        _currentPath = path;
        PopulateDocumentsList();
    }

    public void ParentFolder() {
        // Stops at the Documents root by comparing the two path strings exactly. For a folder
        // path, FileInfo.DirectoryName gives its parent folder.
        if (_currentPath != _documentsPath) {
            OpenFolder(new FileInfo(_currentPath).DirectoryName);
        }
    }
}
