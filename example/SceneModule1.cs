using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    private static ModuleController BuildModule1(Transform content)
    {
        string[] pages = { "MODULE1_OBJECTIVES", "MODULE1_QUESTION", "MODULE1_SELECTOBJECTIVES", "MODULE1_FORMULATEOBJECTIVES", "MODULE1_REVIEW" };
        Module1Controller module = Module<Module1Controller>(content, "Module1", pages, new[] { 0, 1, 2, 3, 4 }, out Transform[] page);
        Loc(page[0], "Body", "MODULE1_OBJECTIVES_TEXT");
        Loc(page[1], "Body", "MODULE1_QUESTION_TEXT");
        Set(module, "_questionInput", Input(page[1], "QuestionInput", module, "OnQuestionTextChanged", "OnQuestionEndEdit"));
        Loc(page[2], "Body", "MODULE1_SELECTOBJECTIVES_TEXT");
        var toggles = new Toggle[DataManager.OBJECTIVES_COUNT];
        for (int i = 0; i < toggles.Length; i++)
            toggles[i] = Toggle(page[2], "Objective" + (i + 1), "MODULE1_SELECTOBJECTIVES_" + (i + 1), module, "OnObjectivesTogglesChanged", i + 1);
        Set(module, "_objectivesToggles", toggles);
        Loc(page[3], "Body", "MODULE1_FORMULATEOBJECTIVES_TEXT");
        Set(module, "_objectivesInput", Input(page[3], "ObjectivesInput", module, "OnObjectivesTextChanged", "OnObjectivesEndEdit"));
        Set(module, "_reviewText", Styled(page[4], "Review"));
        GameObject panel = Go("ObjectivesTextPanel", page[4]);
        Set(module, "_reviewObjectivesTextPanel", panel);
        Set(module, "_reviewObjectivesText", Text(panel.transform, "Text", ""));
        Set(module, "_reviewText2", Text(page[4], "Review2", ""));
        return module;
    }

    private static OpenScreen BuildOpenScreen()
    {
        GameObject go = Screen("OpenScreen", Canvas);
        OpenScreen screen = Add<OpenScreen>(go);
        Loc(go.transform, "Title", "OPEN_TITLE");
        GameObject content = Go("Pages", go.transform);
        Set(screen, "_contentController", Add<ContentController>(content));
        Transform recent = Screen("Recent", content.transform).transform;
        Transform documents = Screen("Documents", content.transform).transform;
        Set(screen, "_pageButtons", new[]
        {
            Button(go.transform, "RecentPage", "OPEN_RECENT", screen, "GoToPage", 0),
            Button(go.transform, "DocumentsPage", "OPEN_DOCUMENTS", screen, "GoToPage", 1)
        });
        Set(screen, "_closeButton", Button(go.transform, "Close", "MENU_CLOSE", screen, "Hide").gameObject);
        Button(go.transform, "New", "MENU_NEW", screen, "New");
        Button(recent, "Browse", "OPEN_BROWSE", screen, "Browse");
        Button(documents, "BrowseHere", "OPEN_BROWSEHERE", screen, "BrowseCurrent");
        Button(documents, "Parent", "OPEN_PARENT", screen, "ParentFolder");
        Set(screen, "_currentPathText", Text(documents, "Path", ""));
        Set(screen, "_recentListContainer", Go("List", recent).transform);
        Set(screen, "_documentsListContainer", Go("List", documents).transform);
        Set(screen, "_recentListElementPrefab", FileElement("RecentFile", true, "OpenFile"));
        Set(screen, "_documentListElementPrefab", FileElement("DocumentFile", false, "OpenFile"));
        Set(screen, "_folderListElementPrefab", FileElement("Folder", false, "OpenFolder"));
        return screen;
    }

    private static GameObject FileElement(string name, bool withPath, string method)
    {
        GameObject go = Go(name, Prefabs, 0, 0, 800, 40);
        FileListElement element = Add<FileListElement>(go);
        Add<Image>(go);
        Wire(Add<Button>(go).onClick, element, method);
        Set(element, "_nameText", Text(go.transform, "Name", ""));
        if (withPath)
            Set(element, "_pathText", Text(go.transform, "Path", ""));
        Set(element, "_dateText", Text(go.transform, "Date", ""));
        return go;
    }
}
