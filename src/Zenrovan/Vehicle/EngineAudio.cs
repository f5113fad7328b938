using Zenrovan.Audio;
using UnityEngine;
namespace Zenrovan.Vehicle
{
    [RequireComponent(typeof(Motor))]
    public class EngineAudio : MonoBehaviour
    {
        /// <summary>
        /// Data regarding the audio source
        /// </summary>
        [System.Serializable]
        public class RPMAudio
        {
            /// <summary>
            /// For inspector display only
            /// </summary>
            [Tooltip("For inspector display only")]
            [SerializeField]
            string name = "RPM Level";
            /// <summary>
            /// If we should be playing this audio
            /// </summary>
            [Tooltip("If this audio should play")]
            [Header("Audio")]
            public bool active = true;

            /// <summary>
            /// The clip to play
            /// </summary>
            [Tooltip("The clip to play at the desired level")]
            public AudioClip clip;
            /// <summary>
            /// The input we desire to play at full volume
            /// </summary>
            [Tooltip("The input at which we play this audio in full")]
            [Header("Play Conditions")]
            public float desiredInput = 1f;
            /// <summary>
            /// The level from 0-1 that we desire to play at
            /// </summary>
            [Tooltip("The level at which the audio plays in full")]
            [Range(0, 1f)]
            public float rpm = 0.8f;
            /// <summary>
            /// The source to play the rpm audio clip through
            /// </summary>
            AudioSource audio;
            /// <summary>
            /// The audio settings
            /// </summary>
            [Tooltip("The setting to apply to the source")]
            public AudioSetting setting;
            /// <summary>
            /// The range from the desired RPM that the volume should start fading
            /// </summary>
            [Header("Fade - These are additive/negative not absoulte values")]
            [Tooltip("The range from the min we fade the audio in")]
            [Range(0.01f, 1)]
            public float fadeLower = 0.25f;
            /// <summary>
            /// The range from the desired RPM that the volume should start fading
            /// </summary>
            [Tooltip("The range from the max we fade the audio in")]
            [Range(0.01f, 1)]
            public float fadeUpper = 0.25f;

            /// <summary>
            /// The pitch over the life of the this audio
            /// </summary>
            [Header("Pitch")]
            [Tooltip("The min pitch to use")]
            [Range(0, 2)]
            public float minPitch = 0.8f;
            /// <summary>
            /// The pitch over the life of the this audio
            /// </summary>
            [Tooltip("The min pitch to use")]
            [Range(0, 2)]
            public float maxPitch = 1.2f;

            /// <summary>
            /// The currently calculated volume
            /// </summary>
            float volume;
            /// <summary>
            /// The currently calculated pitch
            /// </summary>
            float pitch;
            /// <summary>
            /// The level in which the motor is matched by the desired input on a scale 0-1
            /// </summary>
            float matchedInput;
            /// <summary>
            /// The range from the fade in point (min rpm) to the fade out point (max rpm)
            /// </summary>
            float rpmRange;
            /// <summary>
            /// The point of which we start fading the audio in
            /// </summary>
            float fadeInPoint;
            /// <summary>
            /// The point of which we start fading the audio out
            /// </summary>
            float fadeOutPoint;

            /// <summary>
            /// Sets up all the calculations to be made at runtime
            /// </summary>
            /// <param name="go">The object to add the audio source to</param>
            public void Initialize(GameObject go)
            {
                audio = go.AddComponent<AudioSource>();
                setting.Apply(audio, clip);
                fadeInPoint = Mathf.Clamp01(rpm - fadeLower);
                fadeOutPoint = Mathf.Clamp01(rpm + fadeUpper);
                rpmRange = fadeOutPoint - fadeInPoint;
                audio.Play();
                if (string.IsNullOrEmpty(name))
                {
                    //for inspector
                    Debug.Log("Motor audio naming helps with editing!");
                }
            }

            /// <summary>
            /// Sets the level of our audio based off curent conditions
            /// </summary>
            /// <param name="input">The acceleration input</param>
            /// <param name="rpmPosition">The current rpm level of the motor</param>
            /// <param name="playing">If the audio should be playing</param>
            public void SetLevels(float input, float rpmPosition, bool playing)
            {
                //if audio source is not playing
                if (!audio.isPlaying)
                {
                    //play it!
                    if (playing && active)
                    {
                        audio.Play();
                    }
                    else
                    {
                        return;
                    }
                }
                //otherwise it is playing, so if we shouldnt be playing,
                //or we arent active stop it
                else if (audio.isPlaying)
                {
                    if (!playing || !active)
                    {
                        audio.Stop();
                    }
                }
                if (active)
                {
                    //calculate how similar our desired and input values are
                    matchedInput = 1 - Mathf.Abs(input - desiredInput);
                    //reset levels to full
                    volume = 1;
                    pitch = 1;
                    //if the motor is under the ideal rpm, start fading in
                    if (rpmPosition < rpm)
                    {
                        volume = Mathf.Lerp(0, 1, (rpmPosition - fadeInPoint) / fadeLower);
                    }
                    //otherwise start fading out
                    else if (rpmPosition > rpm)
                    {
                        volume = Mathf.InverseLerp(1, 0, (rpmPosition - rpm) / fadeUpper);
                    }
                    //and set the pitch lerping, (rpmPosition - fadeInPoint) is our relative position in our range
                    pitch = Mathf.Lerp(minPitch, maxPitch, (rpmPosition - fadeInPoint) / rpmRange);

                    //finally set the audio volume relative to the senarios parameters, square root the volume so that it will go faster
                    audio.volume = Mathf.Sqrt((volume * matchedInput));
                    audio.pitch = pitch;
                }
            }
        }

        /// <summary>
        /// The array of sources to set based off rpm level
        /// </summary>
        [Tooltip("The audios that will play at certain rpms")]
        [SerializeField]
        RPMAudio[] rpmAudios;
        /// <summary>
        /// The game object to add audio sources to (can be empty, it will use this gameobject
        /// </summary>
        [SerializeField]
        [Tooltip("The object to add the audio to, uses this one by default")]
        GameObject audioObject;

        /// <summary>
        /// The motor we are tracking rpm for
        /// </summary>
        Motor motor;
        /// <summary>
        /// The input at the time of updating audio, cached for correction in external calls
        /// </summary>
        float input;
        /// <summary>
        /// If we have initialized and are able to play audio
        /// </summary>
        public bool Playing { get; set; }
        /// <summary>
        /// The axis to get acceleration input from
        /// </summary>
        [Tooltip("The axis to take acceleration input from")]
        [SerializeField]
        string accelerationAxis = "Vertical";

        void Start()
        {
            motor = GetComponent<Motor>();
            if (!audioObject)
            {
                audioObject = this.gameObject;
            }
            for (int i = 0; i < rpmAudios.Length; i++)
            {
                rpmAudios[i].Initialize(audioObject);
            }
            Playing = true;
        }
        void Update()
        {
            UpdateAudio();
        }
        /// <summary>
        /// This function is held in a public config to be called by other classes if execution order is a issue
        /// </summary>
        public void UpdateAudio()
        {
            //get our input
            input = motor.Input != null ? Mathf.Clamp(motor.Input.GetAxis(accelerationAxis), 0, 1f) : 0f;
            //for each audio
            for (int i = 0; i < rpmAudios.Length; i++)
            {
                //set the level of our audio based off our conditions
                rpmAudios[i].SetLevels(input, motor.TorquePoint, Playing);
            }
        }
    }
}
