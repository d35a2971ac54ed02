/*
 * Checks what the share handler writes to the log, the screenshot files and their counter, and the
 * copy of the bundled video. Sheet builds the expected share-sheet prefix from the handler's
 * non-public static TITLE field through reflection, so the tests follow that value without
 * repeating it.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ShareTests
{
    static readonly string Sheet = "Share sheet: " + typeof(ShareHandler).GetField("TITLE", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) + " | Join the fun! ";

    [Fact]
    public void ShareTextGivesTheSheetTheTitleAndText()
    {
        Park.Load();
        Park.Find<ShareHandler>().ShareText();
        Assert.Contains(Sheet, Debug.Lines);
    }

    [Fact]
    public void ScreenshotsAreNumberedPngsOfTheScreen()
    {
        Park.Load();
        string first = Application.persistentDataPath + "/screenshot+0.png";
        Park.Find<ShareHandler>().ShareTextAndImage();
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith(Sheet));
        // Sharing with an image writes nothing to the sheet until a frame has run, so the sheet
        // line only appears after this step.
        PlayerLoop.RunFrame();

        Assert.Contains(Sheet + " | " + first + " (image/*)", Debug.Lines);
        Assert.Contains("Analytics: Social Share=Present with screenshot", Debug.Lines);
        byte[] png = File.ReadAllBytes(first);
        // Checks the first four bytes and bytes 16 to 23 of the file against fixed values instead
        // of comparing the whole image.
        Assert.Equal(new byte[] { 137, 80, 78, 71, 0, 0, 5, 0, 0, 0, 2, 208 }, new[] { png[0], png[1], png[2], png[3], png[16], png[17], png[18], png[19], png[20], png[21], png[22], png[23] });

        Park.Find<ShareHandler>().ShareTextAndImage();
        PlayerLoop.RunFrame();
        // ScreenshotsTaken numbers the files: after two shares it is 2, and the second file is
        // screenshot+1.
        Assert.Equal(2, PlayerPrefs.GetInt("ScreenshotsTaken"));
        Assert.True(File.Exists(Application.persistentDataPath + "/screenshot+1.png"));
    }

    [Fact]
    public void TheVideoIsCopiedToStorageAndShared()
    {
        Park.Load();
        string copy = Application.persistentDataPath + "/small_1_1.mp4";
        // Deleting any earlier copy first shows that the share writes it fresh, byte for byte,
        // from streaming assets.
        File.Delete(copy);
        Park.Find<ShareHandler>().ShareTextAndVIdeo();

        Assert.NotEmpty(File.ReadAllBytes(copy));
        Assert.Equal(File.ReadAllBytes(Application.streamingAssetsPath + "/small_1_1.mp4"), File.ReadAllBytes(copy));
        Assert.Contains(Sheet + " | " + copy + " (video/mp4)", Debug.Lines);
    }
}
