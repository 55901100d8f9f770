using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstRunOpensModuleOneWithTheIntroVideo()
    {
        using (var s = new Session())
        {
            string shown = s.Run("show");
            Assert.Contains("Module1/Pages/MODULE1_OBJECTIVES/Title: Module objectives", shown);
            Assert.Contains("Onboarding/Go/Label: Skip", shown);
            Assert.DoesNotContain("Onboarding", s.Run("click Onboarding/Go", "show"));
        }
    }
}
