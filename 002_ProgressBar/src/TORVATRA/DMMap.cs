using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORVATRA
{
    /// <summary>
    /// One way of showing the map: its name, the object at its centre and its scale.
    /// </summary>
    [Serializable]
    public class DMMapConfig
    {
        /// <summary>The config's name, e.g. "Fullscreen".</summary>
        public string name;

        /// <summary>The object the map centres on (the local player); none centres on the origin.</summary>
        public Transform objectToFocusOn;

        /// <summary>Map units per world unit.</summary>
        public float zoom = 10f;
    }

    /// <summary>
    /// The level map: the DMMapIcons' icons under iconContainer, laid out around the loaded config's focus.
    /// </summary>
    public class DMMap : MonoBehaviour
    {
        /// <summary>The map of the loaded level.</summary>
        public static DMMap instance;

        /// <summary>The ways of showing the map; loadedConfig picks the one in use.</summary>
        public List<DMMapConfig> configs = new List<DMMapConfig>();
        public int loadedConfig;

        /// <summary>Holds the icons (made under the map if not set).</summary>
        public GameObject iconContainer;

        void Awake()
        {
            instance = this;
            if (iconContainer) return;
            iconContainer = new GameObject("Icons", typeof(RectTransform));
            iconContainer.transform.SetParent(transform, false);
        }

        void OnDestroy()
        {
            if (instance == this) instance = null;
        }

        /// <summary>Where a world position lies in iconContainer: its offset from the focus, times the zoom.</summary>
        public Vector3 ToMap(Vector3 world)
        {
            DMMapConfig c = configs[loadedConfig];
            Vector3 d = (world - (c.objectToFocusOn ? c.objectToFocusOn.position : Vector3.zero)) * c.zoom;
            return new Vector3(d.x, d.y, 0f);
        }
    }
}
