/*
 * Base class for block states. Initialize stores the owning BlockController for subclasses, and
 * every other hook is empty, so a state overrides only what it needs.
 */
using UnityEngine;

namespace Zenrovan
{
	public abstract class BaseBlockState
	{
		protected BlockController blockController;

		public virtual void Initialize (BlockController controller)
		{
			blockController = controller;
		}

		public virtual void IntervalUpdate ()
		{
			
		}

		public virtual void NewUpdate ()
		{
			
		}

		public virtual void Enter()
		{
			
		}

		public virtual void Exit()
		{
			
		}

		public virtual void OnDestroy()
		{
			
		}
	}
}
