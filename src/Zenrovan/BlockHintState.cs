/*
 * Hint state of a block. Enter locks the block and shows the hint sprite in place of the block
 * renderer, fading it in. Any mirrored renderer is drawn on the UI layer with its mirror transform
 * off. On destroy it calls OnDestroyHint.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Zenrovan
{
	[Serializable]
	public class BlockHintState : BaseBlockState
	{
		[SerializeField]
		private GameObject hintSprite;
		
		public override void Enter () {
			blockController.Lock();
			hintSprite.SetActive(true);
			blockController.BlockRenderer.gameObject.SetActive (false);
			blockController.HintBlockFadeIn();

			if (blockController.MirroredRenderer != null) {
				blockController.MirroredRenderer.sortingLayerName = "UI";
				blockController.MirroredRenderer.sortingOrder = 14;
			}
			
			if (blockController.MirrorTransform != null) {
				blockController.MirrorTransform.enabled = false;
			}
		}

		public override void OnDestroy() {
			blockController.OnDestroyHint();
		}
	}
}
