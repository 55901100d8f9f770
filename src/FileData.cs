/*
 * Serializable record of saved progress: overall and per-module counters, per-module answers and
 * choices grouped under the M1_ to M4_ prefixes, a budget table of (string, int, float) rows, and
 * an array of integer lists under DT_ItemsRevealed.
 */
using System.Collections.Generic;

[System.Serializable]
public class FileData
{
    public int ModulesCompleted;
    public int[] ModulesProgress;
    public int[] ModulesAudiosPlayed;

    public string M1_Question;
    public bool[] M1_Objectives;
    public string M1_ObjectivesText;

    public bool[] M2_Indicators1;
    public bool[] M2_Indicators2;
    public bool[] M2_Indicators3;
    public bool[] M2_Indicators4;

    public bool[] M3_SectionsVisited;
    public bool[] M3_Methods;
    public bool[] M3_Techniques;
    public int M3_SurveyType;
    public int M3_SiteType;
    public string M3_SamplingSites;
    public string[,] M3_SamplingDesign;

    public float M4_Budget;
    public string M4_Currency;
    public (string, int, float)[] M4_BudgetTable;

    public List<int>[] DT_ItemsRevealed;
}
