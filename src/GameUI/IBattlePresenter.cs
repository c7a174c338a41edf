namespace GameUI
{
    /// <summary>
    /// Presenter of a battle view: the view builds it in Awake, calls Init, and Terminate when it goes.
    /// </summary>
    public interface IBattlePresenter
    {
        void Init();

        void Terminate();
    }
}
