namespace Game.Abilities.States
{
    /// <summary>
    /// This state has no exit of its own and only moves forward on a click.
    /// </summary>
    public class AbilityStateWaitForClick : AbilityState
    {
        protected override void InternalUpdateState()
        {
            // nothing, because this state can be left only by external call of UpdateState() when player click
        }

        public override void UpdateState()
        {
            _ability.GotoNextState();
        }
    }
}
