/*
 * Collects key/value pairs in a ScriptableObject and sends them together as one Unity Analytics
 * custom event named after this asset. Values arrive through SetData. Storing the key named by
 * sendAnalytic triggers a send, and the optional focus-loss hook or an explicit call can send as
 * well. Each send can add the current scene name, logs the AnalyticsResult, and then empties the
 * dictionary whether or not sending succeeded. An optional scene-start hook also empties it, so
 * values gathered in one scene do not leak into the next. Awake and OnDestroy subscribe and
 * unsubscribe these hooks, based on the two flags.
 */
using Zenrovan.SceneUtility;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace Zenrovan.AnalyticData
{
	[CreateAssetMenu(menuName = "Scriptable Object/Analytics/Analytics Manager")]
	public class AnalyticsManager : ScriptableObject
    {
        [Tooltip("If we should debug this object")]
        [SerializeField]
        protected bool debug;
        [Tooltip("The scene controls to obtain scene information")]
        [SerializeField]
        private SceneControls sceneControls;
        [Tooltip("If we should include the current scene name in the data")]
        [SerializeField]
        private bool addSceneName;
        [Tooltip("Clear the data on scene start")]
        [SerializeField]
        private bool clearOnSceneStart;
        [Header("Send Events")]
        [SerializeField]
        [Tooltip("Which analytic will trigger a send")]
        private string sendAnalytic;
        [Tooltip("If we should send once the app loses focus")]
        [SerializeField]
        private bool sendOnFocusLost;

        private Dictionary<string, object> data = new Dictionary<string, object>();

        private const int CHAR_LIMIT = 500;
        private const int ITEM_LIMIT = 10;
        private const string EDITOR_POSTFIX = " (Editor)";
        private const string NAME_KEY = "Scene Name";


        #region Unity API

        void Awake()
        {
            if (clearOnSceneStart)
            {
                SceneControls.onSceneStart += Clear;
            }
            if (sendOnFocusLost)
            {
                ApplicationManager.onLostFocus += Send;
            }
        }

        private void OnDestroy()
        {
            // Unsubscribing relies on the flags having the same values they had at Awake.
            // Otherwise a handler stays attached, or removal does nothing.
            if (clearOnSceneStart)
            {
                SceneControls.onSceneStart -= Clear;
            }
            if (sendOnFocusLost)
            {
                ApplicationManager.onLostFocus -= Send;
            }
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// The debug parameter hides the serialized debug field inside this method. Only the
        /// argument decides whether this log line appears.
        /// </summary>
        public void SetData(string key, object value, bool debug=false)
        {
            if (debug)
            {
                Debug.Log("Setting value " + key + " for analytic " + name + " to " + value);
            }
            // Setting an existing key overwrites it, so the last value wins.
            data[key] = value;
            // The trigger check runs after the value is stored, so the value that triggers a send
            // is included in it.
            CheckData(key);
        }

        public T GetData<T>(string key)
        {
            if (data.ContainsKey(key))
            {
                // Unboxing needs the exact stored type. For example, a float read back as int
                // throws InvalidCastException.
                return (T)data[key];
            }
            else
            {
                // An absent key yields the type's default: 0 for numbers and null for strings.
                return default(T);
            }
        }

        public void Send()
        {
            // With no data, nothing is sent, including the scene name.
            if (data.Count > 0)
            {
                if(addSceneName && sceneControls != null && sceneControls.CurrentScene != null)
                {
                    // The scene name is stored under "Scene Name" and replaces any value a caller
                    // set under that key.
                    data[NAME_KEY] = sceneControls.CurrentScene.name;
                }

                // send the analytic
                AnalyticsResult result = Analytics.CustomEvent(this.name, data);

                MonitorResult(result);
                // Clearing happens even after an error result, so the values of a failed event are
                // dropped.
                data.Clear();
            }
        }

        #endregion

        #region Logic

        void MonitorResult(AnalyticsResult result)
        {
            // Every listed failure result is logged as an error whatever the debug setting. Any
            // other result is logged only in debug mode.
            switch (result)
            {
                case AnalyticsResult.NotInitialized:
                case AnalyticsResult.AnalyticsDisabled:
                case AnalyticsResult.TooManyItems:
                case AnalyticsResult.SizeLimitReached:
                case AnalyticsResult.TooManyRequests:
                case AnalyticsResult.InvalidData:
                case AnalyticsResult.UnsupportedPlatform:
                    Debug.LogError(name + " sending analytics error:\n" + result.ToString());
                    break;
                default:
                    if (debug)
                    {
                        // This runs inside Send before the dictionary is cleared, so it lists the
                        // pairs that were just sent.
                        LogAnalytic(name + " sent analytics with message: " + result.ToString() + "\n");
                    }
                    break;
            }
        }

        private void CheckData(string analytic)
        {
            // The key is compared with sendAnalytic by exact string equality.
            if(analytic == sendAnalytic)
            {
                Send();
                if (debug)
                {
                    Debug.Log("Sending " + name + " analytic because we received an analytic matching " + sendAnalytic);
                }
            }
        }

        private void LogAnalytic(string prefix)
        {
            foreach (KeyValuePair<string, object> kvp in data)
            {
                // Each pair is appended as "key = value" on its own line after the prefix.
                prefix += kvp.Key + " = " + kvp.Value + "\n";
            }
            Debug.Log(prefix);
        }

        private void Clear()
        {
            data.Clear();
        }

        #endregion
    }
}
