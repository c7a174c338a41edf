/*
 * Base for services, with empty Begin, End and Dispose hooks that subclasses override.
 */
using System;
using UnityEngine;

namespace Game.Core
{
	public abstract class Service:IDisposable
	{
		public virtual void Begin()
		{
		}

		public virtual void End()
		{
		}

		public virtual void Dispose()
		{
		}
	}
}
