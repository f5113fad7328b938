/*
 * Each frame reads one input axis or button from an IInput source and writes it into one Animator
 * parameter. The value goes in as a held bool, as a float axis value, or as a trigger on the press
 * frame. The input reference and parameter hash are resolved once in Start, and Update depends on
 * both.
 */
namespace Zenrovan.Animations {
  using Zenrovan.UserInput;
  using UnityEngine;

  /// <summary>
  /// Component that can allow for on animator controllers to be set based off of user input.
  /// Works with Rewired input framework
  /// </summary>
  [RequireComponent(typeof(Animator))]
  public class InputAnimation : MonoBehaviour {

    #region Private Variables
    [Tooltip("Object used for input values")]
    [SerializeField]
    private Object inputObject;

    [Tooltip("The axis to read input from")]
    [SerializeField]
    private string inputAxis;

    [Tooltip("The key for the animation to set")]
    [SerializeField]
    private string parameterKey;

    [SerializeField]
    [Tooltip("The type of parameter we are setting")]
    private ParamterType type = ParamterType.BOOL;
    
    private IInput input;
    private Animator animator;
    private int parameterHash;
    #endregion

    #region Unity Methods
    private void Start() {
      // OnValidate only runs in the editor, so calling it here resolves input in builds as well.
      OnValidate();
      animator = GetComponent<Animator>();
      parameterHash = Animator.StringToHash(parameterKey);
    }

    private void OnValidate() {
      input = inputObject.Validate<IInput>(ref inputObject);
    }

    private void Update() {
      switch (type) {
        case ParamterType.BOOL:
          animator.SetBool(parameterHash, input.GetButton(inputAxis));
          break;
        case ParamterType.FLOAT:
          animator.SetFloat(parameterHash, input.GetAxis(inputAxis));
          break;
        case ParamterType.TRIGGER:
          // Only the frame the button goes down fires the trigger, so holding the button does not
          // retrigger it every frame.
          if (input.GetButtonDown(inputAxis)) {
            animator.SetTrigger(parameterHash);
          }
          break;
      }
    }
    #endregion

    /// <summary>
    /// All the supported parameter types for Unity mecanim
    /// </summary>
    private enum ParamterType {
      FLOAT,
      BOOL,
      TRIGGER
    }
  }
}
