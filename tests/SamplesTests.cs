/*
 * Exercises the sample file-dialog screen. Each click opens a dialog that takes the next typed
 * line as its answer: several files are given as paths joined by a pipe character, and an empty
 * line leaves the dialog with no file.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SamplesTests
{
    [Fact]
    public void SamplesOpenAndSaveThroughTheFileDialog()
    {
        using (var s = new Session())
        {
            string red = Path.Combine(s.Home, "red"), text = Path.Combine(s.Home, "sample"), a = Path.Combine(s.Home, "a.txt"), b = Path.Combine(s.Home, "b.txt");
            File.WriteAllText(a, "first ");
            File.WriteAllText(b, "second");
            // Names typed without an extension are saved with .png or .txt added, as the open
            // lines that follow expect.
            string shown = s.Run("click SaveImage", red, "click OpenImage", red + ".png", "click SaveText", text,
                "click OpenText", text + ".txt", "click OpenTexts", a + "|" + b, "show");
            Assert.Contains("Samples/Image (image 100x100)", shown);
            Assert.Contains("Samples/Text: Example text created by StandaloneFileBrowser", shown);
            Assert.Contains("Samples/Texts: first second", shown);
            var image = new Texture2D(2, 2);
            Assert.True(image.LoadImage(File.ReadAllBytes(red + ".png")));
            // The saved image is 100×100 and red at its middle pixel.
            Assert.Equal(Color.red, image.GetPixel(50, 50));
        }
    }

    [Fact]
    public void AnEmptyAnswerLeavesThingsAsTheyWere()
    {
        using (var s = new Session())
        {
            string a = Path.Combine(s.Home, "a.txt");
            File.WriteAllText(a, "kept");
            // Empty answers after the two opens keep both texts, show no image and write no file,
            // so the home folder holds only a.txt.
            string shown = s.Run("click OpenText", a, "click OpenTexts", a, "click OpenText", "", "click OpenTexts", "",
                "click OpenImage", "", "click SaveImage", "", "click SaveText", "", "show");
            Assert.Contains("Samples/Text: kept", shown);
            Assert.Contains("Samples/Texts: kept", shown);
            Assert.DoesNotContain("Samples/Image (image", shown);
            Assert.Equal(new[] { a }, Directory.GetFiles(s.Home, "*.*"));
        }
    }
}
