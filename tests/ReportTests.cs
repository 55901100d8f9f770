/*
 * Checks that the report is written as a Word file from a template with the plan's answers filled
 * in and then opened. It also checks that the guide is copied into the temp data folder before it
 * is opened.
 */
using System;
using System.IO;
using System.IO.Compression;
using Xunit;

public class ReportTests
{
    [Fact]
    public void ReportIsWrittenFromTheTemplateAndOpened()
    {
        using (var s = new Session())
        {
            string report = Path.Combine(s.Home, "report.docx");
            s.Run("click Onboarding/Go", "click Module1/Next", "click Module1/Next", "type QuestionInput Where & when?", "click Module1/Next",
                "click Objective2", "click Module1/Next", "type ObjectivesInput Fast.");
            Assert.Contains("[save dialog] Title: Report", s.Run("click Menu", "click MenuPanel/Panel/Report", report));
            Assert.Equal(report, s.Opened.Trim());
            // A docx file is a zip archive. Its body XML must hold today's date, the answers with
            // the ampersand escaped, and no leftover placeholders.
            using (ZipArchive zip = ZipFile.OpenRead(report))
            using (var reader = new StreamReader(zip.GetEntry("word/document.xml").Open()))
            {
                string xml = reader.ReadToEnd();
                Assert.Contains(DateTime.Now.ToString("dd/MM/yyyy"), xml);
                Assert.Contains("Where &amp; when?", xml);
                Assert.Contains("Fast.", xml);
                Assert.Contains("Detect presence", xml);
                Assert.DoesNotContain("#QUESTION#", xml);
                Assert.DoesNotContain("#OBJECTIVES#", xml);
            }
        }
    }

    [Fact]
    public void GuideIsCopiedToTempAndOpened()
    {
        using (var s = new Session())
        {
            s.Run("click Onboarding/Go", "click Header/Guide");
            // With no language chosen, the English guide is the one copied and opened.
            string guide = s.Data("Temp/espt-eng-feb21-final.pdf");
            Assert.True(File.Exists(guide));
            Assert.Equal(guide, s.Opened.Trim());
        }
    }
}
