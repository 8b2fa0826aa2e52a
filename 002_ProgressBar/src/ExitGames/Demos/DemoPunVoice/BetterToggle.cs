/*
 * Rebroadcasts changes of the sibling Toggle through a static event, so any subscriber hears every
 * BetterToggle in the scene and receives the Toggle that changed.
 */
namespace ExitGames.Demos.DemoPunVoice
{
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Toggle))]
    [DisallowMultipleComponent]
    public class BetterToggle : MonoBehaviour
    {
        private Toggle toggle;
        public static event OnToggle ToggleValueChanged;

        public delegate void OnToggle(Toggle toggle);

        private void Start()
        {
            this.toggle = GetComponent<Toggle>();
            // The new bool is dropped; handlers read the state from the Toggle passed to them.
            this.toggle.onValueChanged.AddListener((bool value) =>
            {
                this.OnToggleValueChanged();
            });
        }

        public void OnToggleValueChanged()
        {
            if (ToggleValueChanged != null)
            {
                ToggleValueChanged(this.toggle);
            }
        }
    }
}
