/*
 * Downloads localisation text from a web endpoint for locale columns 2 through 9, one blocking
 * request per column, and saves each response as a UTF-8 text file under the persistent data path.
 * The two-letter code after the LANGUAGECODE_ marker names the file, and a PlayerPrefs flag is set
 * when a column reports EN.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using System.Text;

public static class LiveUpdateManager
{
    /// <summary>
    /// Checks the ESPT/Localisation + XX (all languages) spreadsheet for any updates
    /// </summary>
    public static void DownloadLocalisations()
    {
        // Eight requests, one per column from 2 to 9, run one after another.
        for (int col = 2; col <= 9; col++)
            if (UpdateXML("Localisations_", "Localisation", col))
                PlayerPrefs.SetInt("TextManagerLiveUpdate", 1);
    }

    private static bool UpdateXML(string Name, string Dir, int LocaleColumn)
    {
        string Locale = "XX";

        using UnityWebRequest www = UnityWebRequest.Get("http://www.localisation-host.example/gdocs/getxmlparsed_locale_espt.php" +
            "?name=" + Name + Locale +
            "&localecolumn=" + LocaleColumn.ToString());
        // The loop below spins until the request finishes, so the caller is blocked for the whole
        // download.
        www.SendWebRequest();
        while (!www.isDone) ;

        if (string.IsNullOrEmpty(www.error))
        {
            string CSVData = www.downloadHandler.text;
            // Turns each LF into CRLF before saving.
            CSVData = CSVData.Replace("\n", "\r\n");

            int LocaleStart = CSVData.IndexOf("LANGUAGECODE_");
            if (LocaleStart >= 0)
            {
                // Takes the two characters after the marker, so "LANGUAGECODE_PT" yields "PT" and
                // the file becomes Localisations_PT.txt.
                Locale = CSVData.Substring(LocaleStart + "LANGUAGECODE_".Length, 2);
                Directory.CreateDirectory(Application.persistentDataPath + "/" + Dir);
                File.WriteAllBytes(Application.persistentDataPath + "/" + Dir + "/" + Name + Locale + ".txt", Encoding.UTF8.GetBytes(CSVData));
                Debug.Log(Name + Locale + " downloaded.");
            }

            // Without the marker Locale stays "XX", nothing is written and the result is false.
            return Locale == "EN";
        }

        Debug.Log("Download error: " + www.error);

        return false;
    }
}
