/*
 * Checks that settings save and load back the same values, and that each name keeps its own file.
 * Each test points the application data folder at a new temporary folder before any settings call
 * and deletes it in Dispose.
 */
using System;
using System.IO;
using AtasciiView;
using Xunit;

public class SettingsTests : IDisposable {

    /// <summary>
    /// A new GUID per test instance keeps one test from reading files another test stored.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    // the application data folder, on Linux
    public SettingsTests() {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
    }

    public void Dispose() {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    [Fact]
    public void GlobalAndDocumentDefaultsRoundTripApart() {
        settings global = new settings("") {
            width = 80, font = 5, size = 4, tab = false, line = false, theme = 0,
            custompath = "/glyphs", customtype = 4, customfont = "Courier New",
            customfont_bold = true, customfont_italic = true,
        };
        global.save();
        new settings("/docs/game.atr") { font = 3, size = 1 }.save();

        settings g = new settings("");
        g.load();
        Assert.True(g.loaded);
        Assert.Equal((80, 5, 4, false, false, 0), (g.width, g.font, g.size, g.tab, g.line, g.theme));
        Assert.Equal(("/glyphs", 4, "Courier New", true, true), (g.custompath, g.customtype, g.customfont, g.customfont_bold, g.customfont_italic));

        settings d = new settings("/docs/game.atr");
        d.load();
        Assert.True(d.loaded);
        // Width 40, tabs and lines true and theme 1 are starting values, not the global's 80,
        // false, false and 0, so the document did not read the global file.
        Assert.Equal((40, 3, 1, true, true, 1), (d.width, d.font, d.size, d.tab, d.line, d.theme));
        Assert.Null(d.custompath);
        Assert.Null(d.customfont);
    }

    [Fact]
    public void DocumentNeverSavedKeepsStartingValues() {
        // A global file exists, yet another name finds no file of its own, so load leaves loaded
        // false.
        new settings("").save();

        settings d = new settings("/docs/other.txt");
        d.load();
        Assert.False(d.loaded);
        Assert.Equal((40, 0, 2, true, true, 1, 0), (d.width, d.font, d.size, d.tab, d.line, d.theme, d.customtype));
    }
}
