using Assets.Code.Generic;
using UnityEngine;

namespace Assets.Code.UI
{
    /// <summary>
    /// The camera that draws the 2D interface; made from the "#UICamera" prefab by Create and kept
    /// across scene loads.
    /// </summary>
    public class UICamera : Monosingleton<UICamera>
    {
        /// <summary>
        /// The Camera component on this object, used to place UI objects at screen positions.
        /// </summary>
        public Camera Camera
        {
            get { return GetComponent<Camera>(); }
        }
    }
}
