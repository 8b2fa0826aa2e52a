// Stand-in for the TypeWriter package (TypeWriter.Typewriter): types the Text on its object out letter by
// letter over time, from when it is enabled or told to start; it can be completed at once.
using UnityEngine;
using UnityEngine.UI;

namespace TypeWriter
{
    public class Typewriter : MonoBehaviour
    {
        public float lettersPerSecond = 30f;
        Text m_Text;
        string m_Message;
        float m_Shown;
        bool m_Typing;

        void OnEnable() { StartMesage(); }

        // Starts typing the Text's message from its first letter (the game's spelling).
        public void StartMesage()
        {
            if (m_Text == null) m_Text = GetComponent<Text>();
            if (m_Text == null) return;
            if (!m_Typing) m_Message = m_Text.text;
            m_Typing = true;
            m_Shown = 0f;
            m_Text.text = "";
        }

        void Update()
        {
            if (!m_Typing) return;
            m_Shown += lettersPerSecond * Time.deltaTime;
            if (m_Shown >= m_Message.Length) CompleteOnScreen();
            else m_Text.text = m_Message.Substring(0, (int)m_Shown);
        }

        public bool IsComplete() { return !m_Typing; }

        public void CompleteOnScreen()
        {
            if (!m_Typing) return;
            m_Typing = false;
            m_Text.text = m_Message;
        }
    }
}
