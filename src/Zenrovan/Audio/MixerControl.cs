/*
 * Links an exposed AudioMixer parameter to a UI Slider or Toggle on the same object and keeps the
 * chosen level in PlayerPrefs under the parameter name. Start runs Initialize, which builds the
 * prefs key and pushes the saved level into the mixer, then sets the UI from the saved value.
 * SetValue and Toggle write the mixer and, when save is on, the prefs. Update also pushes the
 * public value field into the mixer whenever it changes, but not over a saved level at start.
 */
namespace Zenrovan.Audio {
  using UnityEngine;
  using UnityEngine.Audio;
  using UnityEngine.UI;

  /// <summary>
  /// Control for a slider and a mixer.
  /// </summary>
  public class MixerControl : MonoBehaviour {

    #region Private Variables
    [Tooltip("The Audio Mixer to control")]
    [SerializeField]
    private AudioMixer audioMixer;

    [Tooltip("Name of the parameter to control")]
    [SerializeField]
    private string parameterName;

    [Tooltip("The value we are setting")]
    [SerializeField]
    public float value;

    [SerializeField]
    [Tooltip("If the controls should act like a toggle")]
    private bool isToggle;

    [SerializeField]
    [Tooltip("The ON value for this parameter, used for Toggles")]
    [DisplayIf("isToggle", true)]
    private float onValue;

    [Tooltip("The value that's considered as OFF for this parameter")]
    [DisplayIf("isToggle", true)]
    [SerializeField]
    private float offValue;

    [DisplayIf("isToggle", true)]
    [SerializeField]
    [Tooltip("Whether the toggle needs to be inversed")]
    private bool inverseToggle;

    private const string PREFS_KEY = "MixerControl";
    private string playerprefsKey;
    private float lastValue;

    [Tooltip("If the edited setting should save to disc")]
    [SerializeField]
    private bool save = true;
    #endregion

    #region Public Properties
    public float Value {
      get {
        audioMixer.GetFloat(parameterName, out float value);
        return value;
      }

      private set {
        audioMixer.SetFloat(parameterName, value);
      }
    }

    /// <summary>
    /// Falls back to the mixer's current value when nothing is saved, and needs playerprefsKey from
    /// Initialize first.
    /// </summary>
    public float SavedParameterValue {
      get {
        if (save) {
          return PlayerPrefs.GetFloat(playerprefsKey, Value);
        } else {
          return Value;
        }
      }

      private set {
        PlayerPrefs.SetFloat(playerprefsKey, value);
      }
    }

    public bool IsOn {
      get {
        // E.g. with inverseToggle, onValue 0 and offValue -80, Toggle(true) stores -80, and IsOn
        // then returns true again, so the UI state round-trips.
        bool on = (SavedParameterValue != offValue);
        return inverseToggle ? !on : on;
      }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Initializes this mixer control
    /// </summary>
    public void Initialize() {
      // Prefixing keeps each parameter's saved value under its own key.
      playerprefsKey = PREFS_KEY + parameterName;
      Value = SavedParameterValue;
      // A saved level wins over the value field, which Update then pushes only once it changes.
      if (save && PlayerPrefs.HasKey(playerprefsKey)) {
        lastValue = value;
      }
    }

    /// <summary>
    /// Toggles a piece of audio if its a toggle
    /// </summary>
    /// <param name="on">if the audio should be on or off</param>
    public void Toggle(bool on) {
      // Without a mixer or a parameter name there is nothing to set.
      if (audioMixer == null || string.IsNullOrEmpty(parameterName)) {
        return;
      }

      on = inverseToggle ? !on : on;
      // A request to turn off when the mixer already sits at offValue returns early, writing
      // neither mixer nor prefs.
      if (!on) {
        float audioValue = Value;
        if (audioValue == offValue) {
          return;
        }
      }

      Value = on ? onValue : offValue;
      if (save) {
        SavedParameterValue = on ? onValue : offValue;
      }
    }

    /// <summary>
    /// Sets the value that will be used to control the parameter
    /// </summary>
    /// <param name="value">The value we are setting the parameter</param>
    public void SetValue(float value) {
      if (audioMixer == null || string.IsNullOrEmpty(parameterName)) {
        return;
      }

      Value = value;
      if (save) {
        SavedParameterValue = value;
      }
    }
    #endregion

    #region Unity Methods
    private void Start() {
      Initialize();

      Toggle toggle = GetComponent<Toggle>();
      if (toggle != null) {
        toggle.isOn = IsOn;
      }

      Slider slider = GetComponent<Slider>();
      if (slider != null) {
        slider.value = SavedParameterValue;
      }
    }

    private void Update() {
      // lastValue starts at 0, so a nonzero value at start is pushed on the first frame, unless
      // Start has applied a saved level.
      if (value != lastValue) {
        Value = value;
      }

      lastValue = value;
    }
    #endregion
  }
}
