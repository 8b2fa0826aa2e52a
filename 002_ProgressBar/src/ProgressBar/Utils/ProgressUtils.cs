//ProgressUtils.cs
//This file is used to declare all the class in progress bar.

using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ProgressBar.Utils
{
    /// <summary>
    /// Serializable lets Unity show and edit this event's listeners in the inspector;
    /// ProgressRadialBehaviour invokes it from OnComplete.
    /// </summary>
    [Serializable]
    public class OnCompleteEvent : UnityEvent {}

    public class FillerProperty
    {
        public float MaxWidth;
        public float MinWidth;

        /// <summary>
        /// Arguments come minimum first, then maximum.
        /// </summary>
        public FillerProperty(float Min, float Max)
        {
            MinWidth = Min;
            MaxWidth = Max;
        }
    }

    public class ProgressValue
    {
        private float m_Value;
        private float m_MaxValue;

        public ProgressValue(float value, float MaxValue)
        {
            m_Value = value;
            m_MaxValue = MaxValue;
        }

        public void Set(float newValue)
        {
            m_Value = newValue;
        }

        public float AsFloat
        {
            get
            {
                return m_Value;
            }
        }

        public int AsInt
        {
            get
            {
                // The cast truncates toward zero, so 2.9 gives 2.
                return (int)m_Value;
            }
        }

        public float Normalized
        {
            get
            {
                // Float division: 25 of 200 gives 0.125, so PercentAsFloat is 12.5 and
                // PercentAsInt is 12. A maximum of zero yields infinity or NaN rather than an
                // exception.
                return m_Value / m_MaxValue;
            }
        }

        public float PercentAsFloat
        {
            get
            {
                return Normalized * 100f;
            }
        }

        public float PercentAsInt
        {
            get
            {
                // The percent is truncated to a whole number but returned as a float.
                return (int)PercentAsFloat;
            }
        }
    }
}
