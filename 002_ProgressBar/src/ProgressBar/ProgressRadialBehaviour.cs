//ProgressRadialBehaviour.cs
//This class is a behaviour attached to a UI.Image (radialCCW or radialCW)
//It is used to fill the Image and set timer/text for the player

using UnityEngine;
using UnityEngine.UI;

namespace ProgressBar
{
    /// <summary>
    /// Start fetches this Image and draws progress through its fillAmount, so the attribute
    /// guarantees the component exists when the behaviour is added.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class ProgressRadialBehaviour : MonoBehaviour, ProgressBar.Utils.IIncrementable,ProgressBar.Utils.IDecrementable
    {
        private Image m_Fill;
        /// <summary>
        /// Target fill as a fraction from 0 to 1; TransitoryValue is the shown fill that Update
        /// moves toward it each frame.
        /// </summary>
        private float m_Value;

        [SerializeField]
        private Text m_AttachedText;
        /// <summary>
        /// Fill fraction per second; for example, 0.5 takes two seconds to go from empty to full.
        /// </summary>
        public float ProgressSpeed;

        public bool TriggerOnComplete;

        [SerializeField]
        private ProgressBar.Utils.OnCompleteEvent OnCompleteMethods;

        public float Value
        {
            get
            {
                // Reports the target, not the animated value, as a rounded percent; for example,
                // m_Value 0.456 gives 46.
                return Mathf.Round(m_Value * 100.0f);
            }
            set
            {
                SetFillerSizeAsPercentage(value);
            }
        }

        public float TransitoryValue
        {
            get;
            private set;
        }

        public bool isDone
        {
            get
            {
                // Exact equality works because every setter clamps to exactly 1.0f.
                return m_Value == 1.0f;
            }
        }

        public bool isPaused
        {
            get
            {
                // True once the animation has caught up with the target.
                return TransitoryValue == m_Value;
            }
        }

        void Start()
        {
            m_Fill = GetComponent<Image>();
            m_Value = 0;
            SetFillerSize(0);
        }

        void Update()
        {
            // Once the shown value equals the target, this block is skipped, so OnComplete fires
            // only in the frame the animation arrives at full.
            if (TransitoryValue != m_Value)
            {

                float direction = m_Value - TransitoryValue;

                if (direction > 0)
                {
                    TransitoryValue += ProgressSpeed * Time.deltaTime;
                    // Snapping stops overshoot: with 0.95 shown, speed 1 and a 0.1 s frame, 1.05
                    // becomes the target 1.0, and isPaused turns true that same frame.
                    if (TransitoryValue >= m_Value)
                    {
                        TransitoryValue = m_Value;
                    }
                }
                else if (direction < 0)
                {
                    TransitoryValue -= ProgressSpeed * Time.deltaTime;
                    if (TransitoryValue <= m_Value)
                    {
                        TransitoryValue = m_Value;
                    }
                }

                //Check for overflow
                if (TransitoryValue >= 1.0f)
                {
                    TransitoryValue = 1.0f;
                }
                else if (TransitoryValue < 0.0f)
                {
                    TransitoryValue = 0.0f;
                }

                //Apply
                SetFillerSize(TransitoryValue);

                //will call the complete events
                if (TriggerOnComplete && isPaused && isDone)
                {
                    OnComplete();
                }
            }

        }

        public void SetFillerSize(float fill)
        {

            if (m_AttachedText)
            {
                // The label follows the value passed in, which Update passes as the animated fill;
                // for example, 0.333 shows "33 %".
                m_AttachedText.text = Mathf.RoundToInt(fill * 100) + " %";
            }

            m_Fill.fillAmount = fill;
        }


        public void SetFillerSizeAsPercentage(float Percent)
        {
            // Input is a percent; for example, 150 becomes 1.5 and is then clamped to 1.0.
            m_Value = Percent / 100.0f;

            if (m_Value < 0.0f)
            {
                m_Value = 0.0f;
            }
            else if (m_Value > 1.0f)
            {
                m_Value = 1.0f;
            }
        }
        public void OnComplete()
        {
            OnCompleteMethods.Invoke();
        }

        public void IncrementValue (float inc)
        {
            // Uses the same percent units as Value, so inc 10 adds 0.1 to the target, with the
            // result capped at full.
            m_Value += inc / 100.0f;
            if (m_Value > 1.0f)
            {
                m_Value = 1.0f;
            }
        }

        public void DecrementValue (float dec)
        {
            // Percent units again; for example, dec 30 from 0.2 gives -0.1, which is clamped to 0.
            m_Value -= dec / 100.0f;
            if (m_Value < 0.0f)
            {
                m_Value = 0.0f;
            }
        }
    }
}
