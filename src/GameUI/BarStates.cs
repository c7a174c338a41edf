namespace GameUI
{
    /// <summary>
    /// States of a prize mark on the research progress bar, as ProgressBarPrizeElement.Draw
    /// indexes them: Fill shows the prize still to be taken, Taken the collected one.
    /// </summary>
    public enum BarStates
    {
        Fill,
        Taken
    }
}
