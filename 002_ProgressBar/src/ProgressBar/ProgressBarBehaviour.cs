using System;
using UnityEngine;
using UnityEngine.UI;

namespace ProgressBar
{
    /// <summary>
    /// A progress bar on a filled Image: the fill eases to Value at ProgressSpeed, and an attached Text shows "n %".
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class ProgressBarBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Text m_AttachedText;
        private Image m_Fill;
        private float m_Value;

        /// <summary>Share of the whole bar the fill moves per second (1: empty to full in one second).</summary>
        public float ProgressSpeed = 1f;

        /// <summary>The target, in percent; values outside 0..100 are clamped.</summary>
        public float Value
        {
            get { return Mathf.Round(m_Value); }
            set { m_Value = Mathf.Clamp(value, 0f, 100f); }
        }

        /// <summary>The fill shown now, in percent; set it with Value to jump there at once.</summary>
        public float TransitoryValue { get; set; }

        void Awake()
        {
            m_Fill = GetComponent<Image>();
        }

        void Update()
        {
            float step = ProgressSpeed * 100f * Time.deltaTime;
            float t = Mathf.Clamp(TransitoryValue, 0f, 100f);
            TransitoryValue = t < m_Value ? Math.Min(t + step, m_Value) : Math.Max(t - step, m_Value);
            m_Fill.fillAmount = TransitoryValue / 100f;
            if (m_AttachedText) m_AttachedText.text = Mathf.RoundToInt(TransitoryValue) + " %";
        }
    }
}
