using System;
using System.IO;

/// <summary>
/// Starts the game on a fresh player's data folder (or a given one, for a restart).
/// </summary>
public static class TestHost
{
    public static string NewDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static GameHost NewGame()
    {
        return new GameHost(NewDir());
    }

    /// <summary>
    /// Starts the game on dir (fresh when null), waits through the logo and taps the start menu:
    /// the root menu is shown when this returns.
    /// </summary>
    public static GameHost AtRootMenu(string dir = null)
    {
        var game = new GameHost(dir ?? NewDir());
        game.Execute("wait 9");
        game.Execute("call MainMenuEventHandler ShowStartMenu");
        game.Execute("wait 3");
        return game;
    }
}
