/// <summary>
/// Seven game states, Playing (0) through Run (6), in declaration order.
/// </summary>
public enum GameState
{
    Playing,
    CellMoving,
    ItemUsing,
    AnimationPlaying,
    GameOver,
    Paused,
    Run
}
