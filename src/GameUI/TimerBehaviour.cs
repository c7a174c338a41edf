namespace GameUI
{
    /// <summary>
    /// Direction of a TimerUpgrade: counting down from the given seconds, or up from them.
    /// </summary>
    public enum TimerBehaviour
    {
        Countdown,
        Clockwise
    }
}
