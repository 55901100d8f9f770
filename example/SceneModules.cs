using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static partial class Scene
{
    private static readonly Color Highlight = new Color(1f, 0.9f, 0.7f);

    private static ModuleController BuildModule2(Transform content)
    {
        string[] pages = { "MODULE2_OBJECTIVES", "MODULE2_GUIDANCE", "MODULE2_INDICATORS", "MODULE2_THEMES", "MODULE2_REVIEW" };
        Module2Controller module = Module<Module2Controller>(content, "Module2", pages, new[] { 0, 1, 2, 3, 4 }, out Transform[] page);
        Bodies(module, page, pages, 0, 1, 2, 3, 4);
        var headers = new GameObject[DataManager.INDICATORS_COUNT.Length];
        var panels = new Transform[31];
        var toggles = new Toggle[31];
        var reviews = new GameObject[31];
        int k = 0;
        for (int g = 0; g < headers.Length; g++)
        {
            headers[g] = Loc(page[2], "Group" + (g + 1), "MODULE2_INDICATORS_GROUP_" + (g + 1)).gameObject;
            for (int i = 1; i <= DataManager.INDICATORS_COUNT[g]; i++, k++)
            {
                string id = (g + 1) + "_" + i;
                panels[k] = Go("Panel" + id, page[2]).transform;
                toggles[k] = Toggle(panels[k], "Indicator" + id, "MODULE2_INDICATORS_" + id + "_INDICATOR", module, "OnIndicatorToggleChanged", k);
                reviews[k] = Loc(page[4], "Indicator" + id, "MODULE2_INDICATORS_" + id + "_INDICATOR").gameObject;
            }
        }
        Toggle showAll = Toggle(page[2], "ShowAll", null, module, "OnShowAllToggleChanged");
        Set(module, "_showAllToggle", showAll);
        Set(module, "_showAllText", Styled(showAll.transform, "Text"));
        Set(module, "_indicatorsHeaders", headers);
        Set(module, "_indicatorsPanels", panels);
        Set(module, "_indicatorsToggles", toggles);
        Set(module, "_indicatorsReviewPanels", reviews);
        return module;
    }

    private static ModuleController BuildModule3(Transform content)
    {
        string[] pages = { "MODULE3_INDEX", "MODULE3_METHODS_GUIDANCE", "MODULE3_METHODS_KEYCONCEPTS", "MODULE3_METHODS_SELECT", "MODULE3_METHODS_PROSCONS",
            "MODULE3_TECHNIQUES_GUIDANCE", "MODULE3_TECHNIQUES_ANALYSIS", "MODULE3_TECHNIQUES_SELECT", "MODULE3_DESIGN_SURVEYTYPE", "MODULE3_DESIGN_SITETYPE",
            "MODULE3_DESIGN_KEYCONCEPTS", "MODULE3_DESIGN_SAMPLINGSITES", "MODULE3_DESIGN_SAMPLINGDESIGN", "MODULE3_DESIGN_SENTINELGUIDANCE",
            "MODULE3_DESIGN_FOCUSGUIDANCE", "MODULE3_DESIGN_TARGETEDGUIDANCE", "MODULE3_REVIEW" };
        var unlocks = new int[pages.Length];
        unlocks[16] = 16;
        Module3Controller module = Module<Module3Controller>(content, "Module3", pages, unlocks, out Transform[] page);
        Bodies(module, page, pages, 0, 1, 2, 3, 4, 5, 6, 7, 8, 10, 13, 14, 15);
        string[] sections = { "METHODS", "TECHNIQUES", "DESIGN" };
        string[] firsts = { "MODULE3_METHODS_GUIDANCE", "MODULE3_TECHNIQUES_GUIDANCE", "MODULE3_DESIGN_SURVEYTYPE" };
        var accordions = new AccordionElement[3];
        Transform holder = Go("Sections", module.transform).transform;
        for (int i = 0; i < 3; i++)
        {
            string name = char.ToUpper(sections[i][0]) + sections[i].Substring(1).ToLower();
            Loc(page[0], name + "Title", "MODULE3_" + sections[i]);
            Set(module, "_" + name.ToLower() + "ButtonText", Button(page[0], name, null, module, "GoToPage", firsts[i]).GetComponentInChildren<TextMeshProUGUI>());
            accordions[i] = Add<AccordionElement>(Go(name + "Accordion", holder));
            Loc(accordions[i].transform, "Title", "MODULE3_" + sections[i]);
        }
        Set(module, "_sideAccordionElements", accordions);

        Toggle showAll = Toggle(page[3], "ShowAll", null, module, "OnMethodsShowAllToggleChanged");
        Set(module, "_methodsShowAllToggle", showAll);
        Set(module, "_methodsShowAllText", Styled(showAll.transform, "Text"));
        var select = new Transform[11];
        var methods = new Toggle[11];
        var proscons = new Transform[11];
        var techniquePanels = new Transform[11];
        var techniques = new Toggle[11];
        for (int m = 1; m <= 11; m++)
        {
            select[m - 1] = Panel(page[3], "MethodPanel" + m);
            methods[m - 1] = Toggle(select[m - 1], "Method" + m, "MODULE3_METHODS_" + m + "_TITLE", module, "OnMethodToggleChanged", m);
            proscons[m - 1] = Panel(page[4], "ProsCons" + m);
            Loc(proscons[m - 1], "Title", "MODULE3_METHODS_" + m + "_TITLE");
            Loc(proscons[m - 1], "Text", "MODULE3_METHODS_" + m + "_PROSCONS");
            techniquePanels[m - 1] = Go("TechniquePanel" + m, page[7]).transform;
            techniques[m - 1] = Toggle(techniquePanels[m - 1], "Technique" + m, "MODULE3_TECHNIQUES_" + m + "_TITLE", module, "OnTechniqueToggleChanged", m);
        }
        Set(module, "_methodsSelectPanels", select);
        Set(module, "_methodsToggles", methods);
        Set(module, "_methodsProsconsPanels", proscons);
        Set(module, "_techniquesPanels", techniquePanels);
        Set(module, "_techniquesToggles", techniques);
        foreach (var (p, field) in new[] { (3, "_methodsIndicators"), (6, "_techniquesAnalysisIndicators"), (7, "_techniquesSelectIndicators") })
            for (int g = 0; g < 4; g++)
            {
                var panels = new GameObject[DataManager.INDICATORS_COUNT[g]];
                for (int i = 0; i < panels.Length; i++)
                    panels[i] = Loc(page[p], "Indicator" + (g + 1) + "_" + (i + 1), "MODULE2_INDICATORS_" + (g + 1) + "_" + (i + 1) + "_INDICATOR").gameObject;
                Set(module, field + (g + 1) + "Panels", panels);
            }

        ToggleGroup surveyGroup = Add<ToggleGroup>(Go("SurveyTypes", page[8]));
        surveyGroup.allowSwitchOff = true;
        Set(module, "_surveyTypeToggleGroup", surveyGroup);
        Set(module, "_surveyTypeToggles", Group(surveyGroup, "SurveyType", 4, null, module, "OnSurveyTypeTogglesChanged"));
        Set(module, "_surveyTypeTreeButton", Button(page[8], "DecisionTree", null, module, "OnDecisionTreeButtonPressed"));
        Set(module, "_siteTypeText", Styled(page[9], "Text"));
        ToggleGroup siteGroup = Add<ToggleGroup>(Go("SiteTypes", page[9]));
        Set(module, "_siteTypeToggleGroup", siteGroup);
        var sitePanels = new Transform[3];
        Set(module, "_siteTypeToggles", Group(siteGroup, "SiteType", 3, sitePanels, module, "OnSiteTypeTogglesChanged"));
        Set(module, "_siteTypePanels", sitePanels);
        Set(module, "_samplingSitesText", Styled(page[11], "Text"));
        Set(module, "_samplingSitesInput", Input(page[11], "SitesInput", module, null, "OnSamplingSitesEndEdit"));

        Set(module, "_samplingDesignText", Styled(page[12], "Text"));
        Transform table = Go("Table", page[12], 0, 0, 1000, 300).transform;
        Set(module, "_samplingDesignTablePanel", table);
        Transform header = Row(table, "Row0", module, "OnSamplingDesignEndEdit");
        Set(module, "_samplingDesignExtraColumnButtonText", Button(header, "ExtraColumn", null, module, "OnSamplingDesignExtraColumnButtonPressed").GetComponentInChildren<TextMeshProUGUI>());
        Transform row = Row(table, "Row1", module, "OnSamplingDesignEndEdit");
        Button remove = Button(row, "Remove", "MODULE3_DESIGN_SAMPLINGDESIGN_REMOVE", null, null);
        Wire(remove.onClick, module, "OnSamplingDesignRemoveButtonPressed", remove);
        Set(module, "_samplingDesignRow1", row.gameObject);
        Transform add = Go("AddRowPanel", table).transform;
        Button(add, "AddRow", "MODULE3_DESIGN_SAMPLINGDESIGN_ADDROW", module, "OnSamplingDesignAddRowButtonPressed");
        Set(module, "_samplingDesignAddRowButtonPanel", add);

        Set(module, "_reviewText", Styled(page[16], "Review"));
        GameObject sites = Go("SitesPanel", page[16]);
        Set(module, "_reviewSamplingSitesPanel", sites);
        Set(module, "_reviewSamplingSitesText", Text(sites.transform, "Text", ""));
        Set(module, "_reviewText2", Text(page[16], "Review2", ""));
        GameObject design = Go("DesignPanel", page[16]);
        Set(module, "_reviewDesignPanel", design);
        Transform reviewTable = Go("Table", design.transform, 0, 0, 1000, 300).transform;
        Set(module, "_reviewTablePanel", reviewTable);
        Row(reviewTable, "Row0", null, null);
        Set(module, "_reviewTableRow1", Row(reviewTable, "Row1", null, null).gameObject);
        return module;
    }

    private static ModuleController BuildModule4(Transform content)
    {
        string[] pages = { "MODULE4_OBJECTIVES", "MODULE4_ADVISE", "MODULE4_BUDGET", "MODULE4_REVIEW" };
        Module4Controller module = Module<Module4Controller>(content, "Module4", pages, new[] { 0, 1, 2, 3 }, out Transform[] page);
        Bodies(module, page, pages, 0, 1, 2);
        Transform b = page[2];
        TMP_InputField budget = Input(b, "BudgetInput", null, null, null);
        Wire(budget.onSelect, module, "OnSelectBudgetCurrencyInput", budget);
        Wire(budget.onEndEdit, module, "OnBudgetInputEndEdit");
        Wire(budget.onEndEdit, module, "OnEndEditBudgetCurrencyInput", budget);
        Set(module, "_budgetInput", budget);
        Loc(b, "CurrencyLabel", "MODULE4_BUDGET_CURRENCY");
        Set(module, "_currencyInput", Input(b, "CurrencyInput", module, null, "OnCurrencyInputEndEdit"));
        GameObject row = Go("BudgetRow", Prefabs, 0, 0, 1000, 40);
        foreach (string column in new[] { "LINE", "COUNT", "COST", "TOTAL" })
            Loc(b, "Header" + column, "MODULE4_BUDGET_HEADER_" + column);
        foreach (string name in new[] { "Line", "Count", "Price", "Total" })
        {
            TMP_InputField input = Input(row.transform, name, null, null, null);
            if (name == "Price" || name == "Total")
            {
                Wire(input.onSelect, module, "OnSelectBudgetCurrencyInput", input);
                Wire(input.onEndEdit, module, "OnEndEditBudgetCurrencyInput", input);
            }
            Wire(input.onEndEdit, module, "OnBudgetTableEndEdit", input);
        }
        Button remove = Button(row.transform, "Remove", "MODULE4_BUDGET_REMOVE", null, null);
        Wire(remove.onClick, module, "OnBudgetRemoveRowButtonPressed", remove);
        Set(module, "_budgetTableRowPrefab", row);
        Set(module, "_budgetTablePanel", Go("Table", b, 0, 0, 1000, 400).transform);
        Button(b, "AddLine", "MODULE4_BUDGET_ADDLINE", module, "ShowBudgetNewRowMenu");
        GameObject menu = Screen("LineMenu", b);
        ((RectTransform)menu.transform).sizeDelta = new Vector2(300, 400);
        Loc(menu.transform, "Title", "MODULE4_BUDGET_MENU");
        Button item = Button(menu.transform, "Item", null, null, null);
        Wire(item.onClick, module, "AddNewBudgetTableRow", item.GetComponentInChildren<TextMeshProUGUI>());
        Wire(item.onClick, module, "HideBudgetNewRowMenu");
        Set(module, "_budgetNewRowMenuPanel", menu.transform);
        Set(module, "_budgetNewRowMenuAnimator", menu.GetComponent<UIAnimator>());
        Set(module, "_budgetNewRowMenuButton1", item);
        Loc(b, "TotalLabel", "MODULE4_BUDGET_TOTAL");
        Set(module, "_budgetTotalText", Text(b, "Total", ""));
        Loc(b, "DifferenceLabel", "MODULE4_BUDGET_DIFFERENCE");
        Set(module, "_budgetDifferenceText", Text(b, "Difference", ""));
        Set(module, "_reviewText", Styled(page[3], "Review"));
        return module;
    }

    private static void Bodies(ModuleController module, Transform[] page, string[] pages, params int[] which)
    {
        foreach (int i in which)
            Loc(page[i], "Body", pages[i] + "_TEXT", "Highlight");
        if (!(module is Module4Controller))
        {
            Set(module, "_panelsRegularColor", Color.white);
            Set(module, "_panelsHighlightColor", Highlight);
        }
    }

    private static TextMeshProUGUI Styled(Transform parent, string name)
    {
        TextMeshProUGUI text = Text(parent, name, "");
        Set(Add<CustomHighlight>(text.gameObject), "_style", "Highlight");
        return text;
    }

    private static Transform Panel(Transform parent, string name)
    {
        GameObject go = Go(name, parent, 0, 0, 600, 60);
        Add<Image>(go);
        return go.transform;
    }

    private static Toggle[] Group(ToggleGroup group, string name, int count, Transform[] panels, Object target, string method)
    {
        var toggles = new Toggle[count];
        for (int i = 1; i <= count; i++)
        {
            Transform parent = group.transform;
            if (panels != null)
                parent = panels[i - 1] = Panel(parent, name + "Panel" + i);
            toggles[i - 1] = Toggle(parent, name + i, "MODULE3_DESIGN_" + name.ToUpper() + "_" + i + "_TITLE", target, method);
            toggles[i - 1].group = group;
        }
        return toggles;
    }

    /// <summary>A sampling design row: five cells, then a slot for the row's button (the review's rows get an empty one).</summary>
    private static Transform Row(Transform table, string name, Object target, string endEdit)
    {
        Transform row = Go(name, table, 0, 0, 1000, 40).transform;
        for (int j = 1; j <= 5; j++)
            Input(row, "Cell" + j, target, null, endEdit).interactable = target != null;
        if (target == null)
            Go("End", row);
        return row;
    }
}
