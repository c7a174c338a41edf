namespace Game.Mutator
{
	/// <summary>
	/// One value change: applying it runs the modifier and keeps the change it reports, removing
	/// it hands that change back to the revert. Each is done at most once in turn.
	/// </summary>
	public class Mutator : IMutator
	{
		private readonly ModifyValueReturnDeltaDelegate _modify;
		private readonly ModifyValueDelegate _revert;
		private readonly ModificationAllowedDelegate _allowed;
		private bool _applied;
		private float _delta;

		public Mutator(ModifyValueReturnDeltaDelegate modify, ModifyValueDelegate revert, ModificationAllowedDelegate allowed = null)
		{
			_modify = modify;
			_revert = revert;
			_allowed = allowed;
		}

		public bool ModificationAllowed()
		{
			return _allowed == null || _allowed();
		}

		public void ApplyModification()
		{
			if (_applied || !ModificationAllowed())
				return;
			_delta = _modify();
			_applied = true;
		}

		public void RemoveModification()
		{
			if (!_applied)
				return;
			_applied = false;
			_revert(_delta);
		}
	}
}
