using System.Collections.Generic;
using UnityEngine;

namespace TORVATRA
{
    /// <summary>
    /// A shape drawn on the map, outlined by its points.
    /// </summary>
    public class DMMapShape : MonoBehaviour
    {
        /// <summary>The shape's points, in order.</summary>
        public List<DMMapPoint> points = new List<DMMapPoint>();

        /// <summary>Drops a point that is going away.</summary>
        public void RemovePoint(DMMapPoint point)
        {
            points.Remove(point);
        }
    }
}
