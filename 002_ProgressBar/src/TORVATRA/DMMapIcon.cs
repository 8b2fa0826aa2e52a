using UnityEngine;
using UnityEngine.UI;

namespace TORVATRA
{
    /// <summary>
    /// Shows its object on the DMMap: a tinted icon in the map's icon container, kept where the object is; hidden
    /// while this component is disabled.
    /// </summary>
    public class DMMapIcon : MonoBehaviour
    {
        /// <summary>The icon's colour.</summary>
        public Color tint = Color.white;

        /// <summary>The icon on the map (made at Awake).</summary>
        public GameObject iconGO;

        void Awake()
        {
            iconGO = new GameObject(name + " Icon", typeof(RectTransform));
            iconGO.AddComponent<Image>();
            if (DMMap.instance) iconGO.transform.SetParent(DMMap.instance.iconContainer.transform, false);
        }

        void OnEnable()
        {
            if (iconGO) iconGO.SetActive(true);
        }

        void OnDisable()
        {
            if (iconGO) iconGO.SetActive(false);
        }

        void OnDestroy()
        {
            if (iconGO) Destroy(iconGO);
        }

        void LateUpdate()
        {
            DMMap map = DMMap.instance;
            if (!map) return;
            if (iconGO.transform.parent != map.iconContainer.transform) iconGO.transform.SetParent(map.iconContainer.transform, false);
            iconGO.transform.localPosition = map.ToMap(transform.position);
            iconGO.GetComponent<Image>().color = tint;
        }
    }
}
