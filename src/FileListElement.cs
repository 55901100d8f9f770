/*
 * Fills one file entry's name, folder and date labels from its path. It forwards open-file and
 * open-folder requests to the nearest parent OpenScreen.
 */
using System.IO;
using UnityEngine;
using TMPro;

public class FileListElement : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _nameText;
    [SerializeField] private TextMeshProUGUI _pathText;
    [SerializeField] private TextMeshProUGUI _dateText;

    private string _filePath;
    public string FilePath
    {
        get => _filePath;
        set
        {
            _filePath = value;
            var fileInfo = new FileInfo(_filePath);
            _nameText.text = fileInfo.Name;
            // When the path label is shown, the date is the last access time. Otherwise it is the
            // last write time. Both use day/month/year and hours:minutes with literal slashes.
            if (_pathText != null && _pathText.gameObject.activeSelf)
            {
                _pathText.text = fileInfo.DirectoryName;
                _dateText.text = fileInfo.LastAccessTime.ToString("dd\\/MM\\/yyyy HH:mm");
            }
            else
            {
                _dateText.text = fileInfo.LastWriteTime.ToString("dd\\/MM\\/yyyy HH:mm");
            }
        }
    }
    
    public void OpenFile()
    {
        // Does nothing when no parent OpenScreen exists.
        GetComponentInParent<OpenScreen>()?.OpenFile(_filePath);
    }

    public void OpenFolder()
    {
        GetComponentInParent<OpenScreen>()?.OpenFolder(_filePath);
    }
}
