/*
 * Turns animator state enter and exit into named method calls by SendMessage, either on the
 * animator's GameObject or up through its parents. An empty method name skips that call, and
 * DontRequireReceiver means no error is raised when no component has the method.
 */
using UnityEngine;

[SharedBetweenAnimators]
public class StateMachineEvents : StateMachineBehaviour
{
	[SerializeField]
	private bool sendMessageUpwards;

	[SerializeField]
	private string onStateEnterMethod;

	[SerializeField]
	private string onStateExitMethod;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!string.IsNullOrEmpty(onStateEnterMethod))
		{
			// SendMessage reaches components on this GameObject only, while SendMessageUpwards
			// also tries each parent in turn.
			if (!sendMessageUpwards)
				animator.SendMessage(onStateEnterMethod, SendMessageOptions.DontRequireReceiver);
			else
				animator.SendMessageUpwards(onStateEnterMethod, SendMessageOptions.DontRequireReceiver);
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!string.IsNullOrEmpty(onStateExitMethod))
		{
			if (!sendMessageUpwards)
				animator.SendMessage(onStateExitMethod, SendMessageOptions.DontRequireReceiver);
			else
				animator.SendMessageUpwards(onStateExitMethod, SendMessageOptions.DontRequireReceiver);
		}
	}
}
