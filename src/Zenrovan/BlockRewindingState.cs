/*
 * Rewinding state of a block; its only override is OnDestroy, which calls OnDestroyBlock.
 */
using System;
using Zenrovan.Collections.InventorySystem;
using Zenrovan.FauxPhysics;
using Zenrovan.Audio;
using DG.Tweening;
using UnityEngine;

namespace Zenrovan
{
	[Serializable]
	public class BlockRewindingState : BaseBlockState
	{
		public override void OnDestroy() {
			blockController.OnDestroyBlock();
		}
	}
}
