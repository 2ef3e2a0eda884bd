/// <summary>
/// A game controller whose drag start can be cleared, so a new drag starts from where the finger
/// is when a player gets the ball.
/// </summary>
public interface ITouchResetable
{
    void ResetRedTouchStartPosition();
    void ResetBlueTouchStartPosition();
}
