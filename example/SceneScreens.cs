/*
 * Builds the onboarding, decision-tree and additional-content screens in code, plus a separate
 * canvas of file-dialog samples, each as a GameObject hierarchy with its components attached.
 * Private fields of each component are filled through Set by field name, so every string passed to
 * Set must match a field of that component. Buttons are given a target and a method name. The
 * decision-tree and additional-content builders derive their pages, side buttons and text keys
 * from the names of each screen's page enum, so the enum's order fixes both the index each button
 * is given and the place of that button in the side menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.Video;

public static partial class Scene
{
    private static Onboarding BuildOnboarding()
    {
        GameObject go = Screen("Onboarding", Canvas);
        Onboarding onboarding = Add<Onboarding>(go);
        VideoPlayer player = Add<VideoPlayer>(go);
        // The player renders into this one RenderTexture, and the Video RawImage shows the same
        // texture, so the two must keep sharing it.
        player.targetTexture = new RenderTexture(1280, 720);
        Add<RawImage>(Go("Video", go.transform, 0, 60, 1280, 720)).texture = player.targetTexture;
        Set(onboarding, "_videoPlayer", player);
        // Two clip sets, one plain and one with the _PT suffix. Clips explains the names.
        Set(onboarding, "_clips", Clips(""));
        Set(onboarding, "_clipsPT", Clips("_PT"));
        // Kept in a local because it is both handed to the screen and used as the button's
        // starting image.
        Sprite play = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
        Set(onboarding, "_playSprite", play);
        Set(onboarding, "_pauseSprite", Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero));
        Image image = Button(go.transform, "PlayPause", null, onboarding, "PlayPause").GetComponent<Image>();
        image.sprite = play;
        Set(onboarding, "_playPauseButtonImage", image);
        // The text component is looked for among the Go button's children, not on the button
        // itself.
        Set(onboarding, "_goButtonText", Button(go.transform, "Go", null, onboarding, "Hide").GetComponentInChildren<TMPro.TextMeshProUGUI>());
        return onboarding;
    }

    /// <summary>
    /// Makes five clips: Intro, then Step1 to Step4, each with the language suffix appended, so
    /// Clips("_PT") gives Intro_PT, Step1_PT up to Step4_PT. The intro gets 3 as its second
    /// argument and each step gets 2.
    /// </summary>
    private static VideoClip[] Clips(string language)
    {
        var clips = new VideoClip[5];
        for (int i = 0; i < clips.Length; i++)
            clips[i] = new VideoClip((i == 0 ? "Intro" : "Step" + i) + language, i == 0 ? 3 : 2);
        return clips;
    }

    private static DecisionTreesScreen BuildDecisionTrees()
    {
        GameObject go = Screen("DecisionTrees", Canvas);
        DecisionTreesScreen screen = Add<DecisionTreesScreen>(go);
        // This child named Pages is what go.transform.Find("Pages") returns below, so no other
        // direct child of go may share that name. The accordions' own Pages objects sit deeper,
        // under Side.
        Set(screen, "_contentController", Add<ContentController>(Go("Pages", go.transform, 100, 0, 1300, 900)));
        Transform side = Go("Side", go.transform, -650, 0, 200, 900).transform;
        // Three side groups, each with the title key DECISIONTREES_n_TITLE for n from 1 to 3. Page
        // buttons are sorted into them by index below.
        var accordions = new AccordionElement[3];
        for (int a = 0; a < accordions.Length; a++)
        {
            GameObject acc = Go("Group" + (a + 1), side);
            accordions[a] = Add<AccordionElement>(acc);
            Loc(acc.transform, "Title", "DECISIONTREES_" + (a + 1) + "_TITLE");
            Set(accordions[a], "_content", Add<AccordionChildContent>(Go("Pages", acc.transform)).transform);
        }
        string[] pages = Enum.GetNames(typeof(DecisionTreesScreen.DT_PAGES));
        var buttons = new Button[pages.Length];
        int tree = 0;
        for (int i = 0; i < pages.Length; i++)
        {
            // The key drops the first two characters of the enum name, removes _INDEX and turns
            // _ROOT into _1. For example, DT_2 gives DECISIONTREES_2.
            string link = "DECISIONTREES" + pages[i].Substring(2).Replace("_INDEX", "").Replace("_ROOT", "_1");
            Transform page = Screen(pages[i], go.transform.Find("Pages")).transform;
            Loc(page, "Title", link + "_TITLE");
            // Page 0 gets its button straight on the side panel. Pages 1 to 8 go into the first
            // group, 9 to 15 into the second and 16 onward into the third, so page 9 lands in
            // Group2.
            Transform parent = i == 0 ? side : accordions[i < 9 ? 0 : i < 16 ? 1 : 2].transform.Find("Pages");
            // Each button is given its page index i together with GoToPage, so button order
            // follows the enum order.
            buttons[i] = Button(parent, link, link, screen, "GoToPage", i);
            Add<PointerOnHover>(buttons[i].gameObject);
            // Page 0, DT_2 and DT_3 are plain text pages and every other page gets a tree. The
            // tree counter counts only those pages, so the first tree page gets 0, the next gets
            // 1, and so on.
            if (i == 0 || pages[i] == "DT_2" || pages[i] == "DT_3")
                Loc(page, "Body", link + "_TEXT", "c1");
            else
                BuildTree(page, link + "_TITLE", tree++);
        }
        Set(screen, "_pageButtons", buttons);
        Set(screen, "_sideAccordionElements", accordions);
        Button(go.transform, "Close", "MENU_CLOSE", screen, "Hide");
        return screen;
    }

    /// <summary>A small tree: a question, two answers (each hides the other and reveals its outcome), two outcomes, lines.</summary>
    private static void BuildTree(Transform page, string title, int index)
    {
        GameObject view = Go("Tree", page, 0, -50, 1300, 700);
        DecisionTreeController controller = Add<DecisionTreeController>(view);
        ScrollRect scroll = Add<ScrollRect>(view);
        scroll.content = (RectTransform)Go("Content", view.transform, 0, 0, 1600, 700).transform;
        Transform panel = Go(title, scroll.content, 0, 0, 1600, 700).transform;
        Color answer = new Color(0.2f, 0.4f, 0.8f), outcome = new Color(0.8f, 0.5f, 0.1f);
        DecisionTreeItem question = Item(panel, "Question", "DT_QUESTION", 0, 250, 400, Accent);
        DecisionTreeItem yes = Item(panel, "AnswerYes", null, -500, 0, 300, answer);
        DecisionTreeItem no = Item(panel, "AnswerNo", null, 500, 0, 300, answer);
        DecisionTreeItem yesOutcome = Item(panel, "OutcomeYes", "DT_OUTCOME_YES", -500, -250, 400, outcome);
        DecisionTreeItem noOutcome = Item(panel, "OutcomeNo", "DT_OUTCOME_NO", 500, -250, 400, outcome);
        // Lines are made after the items they join, because each line needs its from and to
        // transforms.
        DecisionTreeItem toYes = Line(panel, question, yes), toNo = Line(panel, question, no);
        DecisionTreeItem toYesOutcome = Line(panel, yes, yesOutcome), toNoOutcome = Line(panel, no, noOutcome);
        // Besides the other answer, the line leading to that answer is hidden too, and the line to
        // the chosen outcome is revealed along with the outcome.
        Answer(yes, "Yes", new[] { no, toNo }, new[] { yesOutcome, toYesOutcome });
        Answer(no, "No", new[] { yes, toYes }, new[] { noOutcome, toNoOutcome });
        // This is the running tree count from BuildDecisionTrees, not the page index.
        Set(controller, "_dtIndex", index);
        Set(controller, "_scrollRect", scroll);
        // Only the question, both answers and the two lines to them start revealed. The outcomes
        // and their lines wait until an answer is chosen.
        Set(controller, "_revealOnStart", new[] { question, yes, no, toYes, toNo });
        Transform tools = Go("Tools", page, 0, 380, 1300, 40).transform;
        Set(controller, "_undoButton", Button(tools, "Undo", "DT_UNDO", controller, "Undo"));
        Set(controller, "_redoButton", Button(tools, "Redo", "DT_REDO", controller, "Redo"));
        // Restart alone passes an extra false. The two zoom buttons pass 1 and -1 to the same Zoom
        // method.
        Set(controller, "_restartButton", Button(tools, "Restart", "DT_RESTART", controller, "Restart", false));
        Set(controller, "_revealButton", Button(tools, "RevealAll", "DT_REVEALALL", controller, "RevealAll"));
        Button(tools, "ZoomIn", "DT_ZOOMIN", controller, "Zoom", 1f);
        Button(tools, "ZoomOut", "DT_ZOOMOUT", controller, "Zoom", -1f);
        Button(tools, "Export", "DT_EXPORT", controller, "Export");
    }

    /// <summary>
    /// CanvasGroup is added before UIAnimator, which requires it. A null key leaves the item
    /// without a Text, as happens for both answers, whose label comes from the button that Answer
    /// adds.
    /// </summary>
    private static DecisionTreeItem Item(Transform panel, string name, string key, float x, float y, float w, Color border)
    {
        GameObject go = Go(name, panel, x, y, w, 100);
        Add<CanvasGroup>(go);
        Add<UIAnimator>(go);
        Add<Image>(go);
        Add<Image>(Go("Border", go.transform, 0, 0, w, 100)).color = border;
        if (key != null)
            Loc(go.transform, "Text", key);
        return Add<DecisionTreeItem>(go);
    }

    /// <summary>
    /// A DecisionTreeLine is returned as a DecisionTreeItem, so lines are hidden and revealed like
    /// items. The line keeps the two items' transforms as its ends.
    /// </summary>
    private static DecisionTreeItem Line(Transform panel, DecisionTreeItem from, DecisionTreeItem to)
    {
        GameObject go = Go("Line", panel);
        Add<CanvasGroup>(go);
        Add<UIAnimator>(go);
        Add<UILineRenderer>(go);
        DecisionTreeLine line = Add<DecisionTreeLine>(go);
        Set(line, "_from", from.transform);
        Set(line, "_to", to.transform);
        return line;
    }

    private static void Answer(DecisionTreeItem item, string name, DecisionTreeItem[] hide, DecisionTreeItem[] reveal)
    {
        // The button gets no target or method, because the DecisionTreeButton added to it
        // subscribes to its click itself. Its text key is DT_ plus the upper-case name: DT_YES or
        // DT_NO.
        DecisionTreeButton button = Add<DecisionTreeButton>(Button(item.transform, name, "DT_" + name.ToUpper(), null, null).gameObject);
        Set(button, "_hide", hide);
        Set(button, "_reveal", reveal);
    }

    private static AdditionalContentScreen BuildAdditionalContent()
    {
        GameObject go = Screen("AdditionalContent", Canvas);
        AdditionalContentScreen screen = Add<AdditionalContentScreen>(go);
        Transform content = Go("Pages", go.transform, 100, 0, 1300, 900).transform;
        Set(screen, "_contentController", Add<ContentController>(content.gameObject));
        Transform side = Go("Side", go.transform, -650, 0, 200, 900).transform;
        string[] pages = Enum.GetNames(typeof(AdditionalContentScreen.AC_PAGES));
        string[] cells = { "YES", "NO", "DEPENDS", "RESISTANCE" };
        var buttons = new Button[pages.Length];
        for (int i = 0; i < pages.Length; i++)
        {
            // Page 0 uses ADDITIONALCONTENT, DATASET_DETAILS uses AC_DATASETS, and any other page
            // uses AC_ plus its enum name. The same string is both the title key and the side
            // button's key.
            string link = i == 0 ? "ADDITIONALCONTENT" : pages[i] == "DATASET_DETAILS" ? "AC_DATASETS" : "AC_" + pages[i];
            Transform page = Screen(pages[i], content).transform;
            Loc(page, "Title", link);
            buttons[i] = Button(side, link, link, screen, "GoToPage", i);
            Add<PointerOnHover>(buttons[i].gameObject);
            if (i == 0)
                Loc(page, "Body", "ADDITIONALCONTENT_TEXT", "c1");
            // Every page whose name starts with TABLE gets four cells: YES, NO, DEPENDS and
            // RESISTANCE. Each cell's text starts empty, and its ColorPanelLocalisation holds the
            // key AC_ plus the cell name, such as AC_YES.
            if (pages[i].StartsWith("TABLE"))
            {
                Transform table = Go("Table", page, 0, 0, 1200, 400).transform;
                foreach (string cell in cells)
                {
                    GameObject box = Go(cell, table, 0, 0, 300, 60);
                    Add<Image>(box);
                    Text(box.transform, "Text", "", 300, 60);
                    Set(Add<ColorPanelLocalisation>(box), "_localisedTextID", "AC_" + cell);
                }
            }
        }
        // The figure goes under the page object named FIGURE2, so AC_PAGES needs a page with that
        // name. Its preferred size of 800x600 matches its texture.
        GameObject figure = Go("Figure", content.Find("FIGURE2"), 0, 0, 600, 450);
        LayoutElement layout = Add<LayoutElement>(figure);
        layout.preferredWidth = 800;
        layout.preferredHeight = 600;
        Add<RawImage>(figure).texture = new Texture2D(800, 600);
        Add<KeepAspectRatio>(figure);
        Set(screen, "_pageButtons", buttons);
        Button(go.transform, "Close", "MENU_CLOSE", screen, "Hide");
        return screen;
    }

    private static void BuildSamples()
    {
        // The samples get their own root Canvas rather than going under the shared Canvas. The
        // GraphicRaycaster lets their buttons receive clicks.
        Transform samples = Go("Samples", null, 960, 540, 1920, 1080).transform;
        Add<Canvas>(samples.gameObject);
        Add<GraphicRaycaster>(samples.gameObject);
        // Each open sample gets an output: a RawImage for the image, one Text for a single file
        // and another Text for several files.
        Sample<CanvasSampleOpenFileImage>(samples, "OpenImage").output = Add<RawImage>(Go("Image", samples));
        Sample<CanvasSampleOpenFileText>(samples, "OpenText").output = Add<Text>(Go("Text", samples));
        Sample<CanvasSampleOpenFileTextMultiple>(samples, "OpenTexts").output = Add<Text>(Go("Texts", samples));
        Sample<CanvasSampleSaveFileImage>(samples, "SaveImage");
        Sample<CanvasSampleSaveFileText>(samples, "SaveText");
    }

    /// <summary>
    /// Adds T to the GameObject of a new button that is given null for its key, target and method.
    /// </summary>
    private static T Sample<T>(Transform parent, string name) where T : Component => Add<T>(Button(parent, name, null, null, null).gameObject);
}
