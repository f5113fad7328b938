/*
 * On entering the sub-state machine, sets the integer parameter to a random value from 0 to
 * animationCount - 1. The integer Random.Range excludes its maximum, so a count of 3 yields 0, 1
 * or 2.
 */
using UnityEngine;

[SharedBetweenAnimators]
public class RandomStateMachine : StateMachineBehaviour
{
	[SerializeField]
	private string parameterName;

	[SerializeField]
	private int animationCount;

	public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
	{
		animator.SetInteger(parameterName, Random.Range(0, animationCount));
	}
}
