/*
 * Plays the example program with click, field, key, drag, enter and leave commands, then checks
 * what each screen command printed or the files left in the config folder. A screen line gives an
 * element's name, position and size in brackets, then its caption in quotes. Tests that play
 * several sessions on one folder rely on what the earlier session saved.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace CommandBinds.Tests;

public class MenuTests
{
    [Fact]
    public void OverlayShowsInTheWorldHidesWhenThePlayerLeavesAndCancelsARecording()
    {
        string[] screens = Game.Screens(Game.Play(Game.NewFolder(),
            "wait 0.1", "click Macros", "click +", "click Keys", "screen",
            "leave", "wait 1.1", "screen", "enter", "wait 1.1", "key F9", "screen"));

        // While keys are being recorded, the Keys field shows the prompt.
        Assert.Contains("\"Press keys... (Esc cancels)\"", screens[0]);
        // Leaving removes the overlay; after entering again, the Keys field reads none, so leaving
        // ended the recording and the later F9 was not taken.
        Assert.DoesNotContain("MenuButton", screens[1]);
        Assert.Contains("MenuButton", screens[2]);
        Assert.Contains("Keys [146,184 234x30] \"none - click to set\"", screens[2]);
    }

    [Fact]
    public void MenuButtonOpensAndClosesTheMenuWhoseTilesArePaged()
    {
        string dir = Game.NewFolder();
        Game.Write(dir, "CommandBinds.json", "{ \"Menu\": { \"Columns\": 1, \"Rows\": 1 } }");
        Game.Write(dir, "CommandBinds.macros.json", "[{ \"Name\": \"M1\", \"Commands\": [\".a\"] }]");
        string[] screens = Game.Screens(Game.Play(dir, "wait 0.1", "click Macros", "screen", "click >", "screen", "click Macros", "screen"));

        // With one column and one row, each page holds one tile, so M1 and the + tile fill two
        // pages, both tiles in the same place.
        Assert.Contains("Page/Label: \"1/2\"", screens[0]);
        Assert.Contains("Tile [114,106 52x52] \"M1\"", screens[0]);
        Assert.Contains("Page/Label: \"2/2\"", screens[1]);
        Assert.Contains("Tile [114,106 52x52] \"+\"", screens[1]);
        // A second click on Macros closes the menu.
        Assert.DoesNotContain("MacroMenu", screens[2]);
    }

    [Fact]
    public void EditorRefusesAnInvalidMacroSavesANewOneAndChangesOneInPlace()
    {
        string dir = Game.NewFolder();
        string output = Game.Play(dir, "wait 0.1", "click Macros", "click +", "field 1 Ab", "field 2 hello", "click Save", "screen");
        // The refusal reason goes to the status line and no macros file is written.
        Assert.Contains("Status/Label: \"'hello' is not a command (must start with '.')\"", Game.Screens(output)[0]);
        Assert.False(File.Exists(Path.Combine(dir, "CommandBinds.macros.json")));

        Game.Play(dir, "wait 0.1", "click Macros", "click +", "field 1 Ab", "field 2 .a", "field 3 .b", "click Color 3",
            "click Keys", "key F9 LeftCtrl", "click ScreenButton", "click Save");
        Macro made = Assert.Single(Game.Saved(dir));
        // Color 3 picks Palette.Colors[2], so the colour buttons count from one; keys pressed as
        // F9 then LeftCtrl are stored with LeftCtrl first.
        Assert.Equal(("Ab", Palette.Colors[2], "B1"), (made.Name, made.Color, made.Button));
        Assert.Equal(new[] { ".a", ".b" }, made.Commands);
        Assert.Equal(new[] { "LeftCtrl", "F9" }, made.Keys);

        // Editing changes the macro in place: the first command becomes .c, while name, button and
        // the count of one are kept.
        Game.Play(dir, "wait 0.1", "click Macros", "click Edit", "click Tile", "click Edit 2", "field 2 .c", "click Save");
        Macro changed = Assert.Single(Game.Saved(dir));
        Assert.Equal(("Ab", "B1"), (changed.Name, changed.Button));
        Assert.Equal(new[] { ".c", ".b" }, changed.Commands);
    }

    [Fact]
    public void DeletingAMacroTakesTwoPresses()
    {
        string dir = Game.NewFolder();
        Game.Write(dir, "CommandBinds.macros.json", "[{ \"Name\": \"M1\", \"Commands\": [\".a\"] }]");
        string[] screens = Game.Screens(Game.Play(dir, "wait 0.1", "click Macros", "click Edit", "click Tile", "click Delete", "screen"));
        // The first Delete only asks for confirmation and the file keeps the macro; pressing Sure?
        // then empties it.
        Assert.Contains("\"Sure?\"", screens[0]);
        Assert.Single(Game.Saved(dir));

        Game.Play(dir, "wait 0.1", "click Macros", "click Edit", "click Tile", "click Delete", "click Sure?");
        Assert.Empty(Game.Saved(dir));
    }

    [Fact]
    public void ScreenButtonsShowTheirMacroOrTextOrIdAndEmptyOnesCanBeHidden()
    {
        string dir = Game.NewFolder();
        string buttons = "\"Buttons\": [{ \"Id\": \"B1\", \"Text\": \"Go\" }, { \"Id\": \"B2\" }, { \"Id\": \"B3\" }]";
        Game.Write(dir, "CommandBinds.json", "{ " + buttons + " }");
        Game.Write(dir, "CommandBinds.macros.json", "[{ \"Name\": \"M1\", \"Commands\": [\".a\"], \"Button\": \"B2\" }]");
        string shown = Game.Screens(Game.Play(dir, "wait 0.1", "screen"))[0];
        // A button bound to a macro shows the macro's name even without its own text; an unbound
        // one shows its text, else its id.
        Assert.Contains("Bind_B1 [1864,0 56x56] \"Go\"", shown);
        Assert.Contains("Bind_B2 [1864,0 56x56] \"M1\"", shown);
        Assert.Contains("Bind_B3 [1864,0 56x56] \"B3\"", shown);

        // With HideEmptyButtons, only the button bound to a macro stays, so B1 is hidden despite
        // its text.
        Game.Write(dir, "CommandBinds.json", "{ \"HideEmptyButtons\": true, " + buttons + " }");
        shown = Game.Screens(Game.Play(dir, "wait 0.1", "screen"))[0];
        Assert.Equal(new[] { "Bind_B2" }, shown.Split('\n').Where(l => l.StartsWith("Bind_")).Select(l => l.Split(' ')[0]));
    }

    [Fact]
    public void WindowDraggedByItsTitleStaysOnScreenAndKeepsItsPlaceNextStart()
    {
        string dir = Game.NewFolder();
        string[] screens = Game.Screens(Game.Play(dir, "wait 0.1", "click Macros",
            "drag 100 100 500 500", "screen", "drag 40 290 540 590", "screen", "drag 540 590 3000 3000", "screen"));
        // The first drag starts off the title bar, so the window stays at 20,60; the second moves
        // it by 500,300 to 520,360.
        Assert.Contains("MacroMenu [20,60 246x252]", screens[0]);
        Assert.Contains("MacroMenu [520,360 246x252]", screens[1]);
        // The far drag is clamped so the window's far corner sits at 1920,1080 (1674 + 246, 828 +
        // 252); that place is saved and used on the next start.
        Assert.Contains("MacroMenu [1674,828 246x252]", screens[2]);
        Assert.Equal("1674 828", File.ReadAllText(Path.Combine(dir, "CommandBinds.window.txt")));

        Assert.Contains("MacroMenu [1674,828 246x252]", Game.Screens(Game.Play(dir, "wait 0.1", "click Macros", "screen"))[0]);
    }
}
