/*
 * A base task with a small state machine driven by TasksManager. Begin sets Started, runs OnBegin,
 * then sets Idle. Each Update calls OnUpdate until it reports Complete, which sets Finish. Break
 * sets Break unless the task has already ended. End only runs OnEnd and leaves the state
 * unchanged.
 */
namespace Tasks
{
	public class BaseTask
	{
		private TaskSate _state;

		public enum UpdateResult
		{
			Complete,
			Waiting,
		}

		public BaseTask()
        {
            
		}

        public TaskSate State 
        {
            get => _state;
            protected set
            {
                _state = value;
            }
        }

        public bool IsEnd()
        {
            return State == TaskSate.Finish || State == TaskSate.Break;
        }

        internal void Break()
        {
            // A finished task keeps Finish rather than being turned into Break.
            if (IsEnd()) return;
            State = TaskSate.Break;
        }

        internal void Begin()
        {
            State = TaskSate.Started;

            OnBegin();
            State = TaskSate.Idle;
        }

        internal void Update()
        {
            if (!IsEnd())
            {
                var res = OnUpdate();
                if (res == UpdateResult.Complete)
                {
                    State = TaskSate.Finish;
                }
            }
        }

        internal void End()
        {
            OnEnd();
        }

        protected virtual void OnBegin()
        {
            
        }

        protected virtual void OnEnd()
        {
        }

        protected virtual UpdateResult OnUpdate()
        {
            // With the default hook, a task that does not override it finishes on its first
            // update.
            return UpdateResult.Complete;
        }
    }

}
