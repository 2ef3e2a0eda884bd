using UnityEngine;

namespace Globals
{
    public enum GameMode
    {
        SinglePlayer,
        SinglePlayerLeague,
        SinglePlayerCup,
        SplitScreen,
        Multiplayer,
        FriendlyMode
    }

    /// <summary>
    /// BallInMotion is the default: nobody holds the ball until a player script claims it.
    /// </summary>
    public enum GameState
    {
        BallInMotion,
        RedActive,
        BlueActive
    }

    /// <summary>
    /// The order matters: MatchSimulator weighs a team by this number.
    /// </summary>
    public enum AIDifficulty
    {
        Beginner,
        Amateur,
        Advanced,
        Professional,
        WorldClass
    }

    /// <summary>
    /// The panel the menu scene opens on. StartUp is the default, for the first visit.
    /// </summary>
    public enum MenuScreen
    {
        StartUp,
        MainMenu,
        SinglePlayer,
        SinglePlayerLeagueCentral,
        SinglePlayerCupCentral
    }

    /// <summary>
    /// Where the ball is put for a kick-off. The pitch runs along z with red defending the
    /// negative end, so each team gets the ball in its own half; it drops from just above the
    /// ground.
    /// </summary>
    public static class PlayerPositions
    {
        public static readonly Vector3 RedPlayerBallResetPosition = new Vector3(0f, 0.5f, -3f);
        public static readonly Vector3 BluePlayerBallResetPosition = new Vector3(0f, 0.5f, 3f);
    }
}
