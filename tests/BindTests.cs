/*
 * Plays scripts of the example host's commands through Game, checking [system] replies, the chat
 * lines Game.Chat finds and the binds file, then table-tests Binds' key and command parsing.
 */
using System.IO;
using UnityEngine.InputSystem;
using Xunit;

namespace CommandBinds.Tests;

public class BindTests
{
    [Fact]
    public void BindTypedInChatIsAnsweredToThePlayerAndSaved()
    {
        string dir = Game.NewFolder();
        string output = Game.Play(dir, "chat .bind F5 .help; .kit");

        // Answered privately, never sent as chat, and saved as key, tab, commands as typed.
        Assert.Contains("[system] F5: .help; .kit", output);
        Assert.Empty(Game.Chat(output));
        Assert.Equal("F5\t.help; .kit", File.ReadAllText(Path.Combine(dir, "vrisingmod.commandbinds.txt")).Trim());
    }

    [Fact]
    public void BoundKeySendsItsCommandsOncePerPressUntilUnbound()
    {
        string dir = Game.NewFolder();
        string output = Game.Play(dir, "chat .bind F5 .help; .kit", "key F5", "wait 0.6", "chat .unbind F5", "key F5", "wait 0.5");

        // One press sends each command once; the press after .unbind adds nothing.
        Assert.Equal(new[] { ".help", ".kit" }, Game.Chat(output));
        Assert.Contains("[system] F5 unbound", output);
    }

    [Fact]
    public void ChatLinesThatAreNotOursGoOnToTheGame()
    {
        string output = Game.Play(Game.NewFolder(), "chat hello there", "chat .bindx F5 .a", "chat .bind Foo .help");

        // .bindx isn't the bind command and passes on; a bad key is answered, not sent.
        Assert.Equal(new[] { "hello there", ".bindx F5 .a" }, Game.Chat(output));
        Assert.Contains("[system] Unknown key 'Foo'", output);
    }

    /// <summary>
    /// Names ignore case, a lone digit is its Digit key; 30, None and IMESelected are refused, and
    /// key is checked only when ok.
    /// </summary>
    [Theory]
    [InlineData("1", true, Key.Digit1)]
    [InlineData("f5", true, Key.F5)]
    [InlineData("30", false, Key.None)]
    [InlineData("None", false, Key.None)]
    [InlineData("IMESelected", false, Key.IMESelected)]
    [InlineData("Foo", false, Key.None)]
    public void TryKeyTakesKeyNamesAndLoneDigitsOnly(string text, bool ok, Key key)
    {
        Assert.Equal(ok, Binds.TryKey(text, out Key got));
        if (ok) Assert.Equal(key, got);
    }

    /// <summary>
    /// Empty pieces and spaces drop out; at most six commands, each starting with '.', none an
    /// .unbind.
    /// </summary>
    [Theory]
    [InlineData(".a;; .b ;", null)]
    [InlineData(";", "no commands")]
    [InlineData(".a;.b;.c;.d;.e;.f;.g", "7 commands, max 6")]
    [InlineData(".a; hello", "'hello' is not a command (must start with '.')")]
    [InlineData(".a; .unbind K", "'.unbind K' can't be bound")]
    public void TryCommandsRefusesWhatCanNotBeBound(string text, string error)
    {
        Assert.Equal(error == null, Binds.TryCommands(text, out string[] commands, out string got));
        Assert.Equal(error, got);
        if (error == null) Assert.Equal(new[] { ".a", ".b" }, commands);
    }
}
