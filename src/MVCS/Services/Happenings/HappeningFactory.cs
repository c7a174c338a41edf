/*
 * Creates a happening for a preset type through the DI container, so its injected fields are
 * filled. Permanent gives PermanentHappening, Lottery gives LuckyHappening, and any other type
 * gives null, which callers must handle. Validate instantiates a PermanentHappening as a container
 * check.
 */
using MVCS.Services.Happenings.Containers;
using Zenject;

namespace MVCS.Services.Happenings
{
	public class HappeningFactory : IFactory<HappeningPreset.Type, IHappening>, IValidatable
	{
		private readonly DiContainer _container;

		public HappeningFactory(DiContainer container)
		{
			_container = container;
		}

		public IHappening Create(HappeningPreset.Type preset)
		{
			switch (preset)
			{
				case HappeningPreset.Type.Permanent:
					return _container.Instantiate<PermanentHappening>();
				case HappeningPreset.Type.Lottery:
					return _container.Instantiate<LuckyHappening>();
			}
			return null;
		}

		public void Validate()
		{
			_container.Instantiate<PermanentHappening>();
		}
	}
}
