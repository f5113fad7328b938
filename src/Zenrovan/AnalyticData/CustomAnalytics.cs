/*
 * Represents one analytic value and writes it into every listed AnalyticsManager, using this
 * asset's name as the key. The Set overloads store a value as it is. Increment and Append read
 * each manager's current value, combine it with the argument, and write the result back, so each
 * manager keeps its own running total. StartTimer and EndTimer measure elapsed game time and store
 * it as a float.
 */
using UnityEngine;

namespace Zenrovan.AnalyticData
{
    [CreateAssetMenu(menuName = "Scriptable Object/Analytics/Custom Analytics")]
    public class CustomAnalytics : ScriptableObject
    {
        [Tooltip("If we should debug this object")]
        [SerializeField]
        protected bool debug;
        [Tooltip("The manager to use for analytics")]
        [SerializeField]
        protected AnalyticsManager[] analyticsManagers;

        private float timerStart;
        private float timerEnd;

        public float Timer
        {
            // Both ends come from Time.time. For example, a start of 12.5 and an end of 20.0 give
            // 7.5 seconds. Both fields start at 0.
            get { return timerEnd - timerStart; }
        }

        public void Set(bool value)
        {
            SetData(value);
        }

        public void Set(int value)
        {
            SetData(value);
        }

        public void Set(float value)
        {
            SetData(value);
        }

        public void Set(string value)
        {
            SetData(value);
        }

        public void Increment(int amount)
        {
            for (int i = 0; i < analyticsManagers.Length; i++)
            {
                // A missing key reads as 0. A key stored as a float would fail to unbox as an int
                // here.
                analyticsManagers[i].SetData(name, analyticsManagers[i].GetData<int>(name) + amount);
            }
        }

        public void Increment(float amount)
        {
            for(int i = 0; i < analyticsManagers.Length; ++i)
            {
                analyticsManagers[i].SetData(name, analyticsManagers[i].GetData<float>(name) + amount);
            }
        }

        public void Append(string value)
        {
            for (int i = 0; i < analyticsManagers.Length; i++)
            {
                // A missing key reads as null, and null + value gives just value, so the first
                // Append stores the argument alone.
                analyticsManagers[i].SetData(name, analyticsManagers[i].GetData<string>(name) + value);
            }
        }

        public void StartTimer()
        {
            timerStart = Time.time;
            if(debug)
            {
                Debug.Log(name + " timer started");
            }
        }

        public void EndTimer()
        {
            timerEnd = Time.time;
            // Only the elapsed float is stored. Calling EndTimer again without a new StartTimer
            // measures from the same start.
            SetData(Timer);
            if (debug)
            {
                Debug.Log(name + " timer ended");
            }
        }

        protected void SetData(object value)
        {
            for (int i = 0; i < analyticsManagers.Length; i++)
            {
                // Each manager may send and clear its data while this loop is still running. A
                // later Increment on that manager then starts again from the default.
                analyticsManagers[i].SetData(name, value);
            }
        }
    }
}
