using UnityEngine;

public static partial class Scene
{
    private static ModuleController BuildModule2(Transform content) => Module<Module2Controller>(content, "Module2", new[] { "MODULE2_OBJECTIVES", "MODULE2_GUIDANCE", "MODULE2_INDICATORS", "MODULE2_THEMES", "MODULE2_REVIEW" }, new[] { 0, 1, 2, 3, 4 }, out _);
    private static ModuleController BuildModule3(Transform content) => Module<Module3Controller>(content, "Module3", new[] { "MODULE3_INDEX", "MODULE3_REVIEW" }, new[] { 0, 1 }, out _);
    private static ModuleController BuildModule4(Transform content) => Module<Module4Controller>(content, "Module4", new[] { "MODULE4_OBJECTIVES", "MODULE4_ADVISE", "MODULE4_BUDGET", "MODULE4_REVIEW" }, new[] { 0, 1, 2, 3 }, out _);
}
