namespace Catch_A_Cold
{
    /// <summary>
    /// This enum contains the different ways the game can be played.
    /// </summary>
    public enum GameType
    {
        /// <summary>
        /// Values are set explicitly, so reordering members does not change the number a stored or
        /// compared value maps to.
        /// </summary>
        SinglePlayer = 0,
        TwoPlayer = 1,
        XboxLiveHost = 2,
        XboxLiveJoin = 3
    }

    /// <summary>
    /// This enum contains the different game modes of the game.
    /// </summary>
    public enum Mode
    {
        Sprint = 0,
        Normal = 1,
        Powerful = 2,
        Marathon = 3,
        Speedy = 4
    }

    /// <summary>
    /// This enum contains the different kind of single player games of the game.
    /// </summary>
    public enum SinglePlayerGameType
    {
        TopSpeed = 0,
        SizeMatters = 1,
        Shooter = 2,
        Blind = 3
    }

    /// <summary>
    /// This enum contains the different kind of levels of the game.
    /// </summary>
    public enum SinglePlayerLevel
    {
        /// <summary>
        /// Endless follows the three numbered stages as the last value.
        /// </summary>
        I = 0,
        II = 1,
        III = 2,
        Endless = 3
    }

    /// <summary>
    /// This enum holds all the difficulties that the game has to offer.
    /// </summary>
    public enum Difficulty
    {
        Beginner = 0,
        Easy = 1,
        Normal = 2,
        Impossible = 3
    }

    /// <summary>
    /// This enum holds all the menu states.
    /// </summary>
    public enum GameMenu
    {
        Playing = 0,
        Paused = 1,
        Loading = 2,
        GameOver = 3,
        Finished = 4
    }

    /// <summary>
    /// Names the two main controller actions a press resolves to; each pairs a gamepad button with
    /// its Start or Back counterpart, and None marks that neither was pressed.
    /// </summary>
    public enum ButtonCommand
    {
        None = 0,
        AorStart = 1,
        BorBack = 2
    }
}
