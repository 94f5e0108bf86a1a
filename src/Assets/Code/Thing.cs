using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Code.Libaries;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Water;
using Assets.Code.Things;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.Maps;

namespace Assets.Code
{
    /// <summary>
    /// The base class for all things in the game.
    /// Handles basic components and linking to the map.
    /// </summary>
    public class Thing : MonoBehaviour
    {
        // Public Vars
        /// <summary>
        /// A check for superstatic things. A devide to avoid long render times when lots of superstatic things are close to each other.
        /// </summary>
        public bool IsSuperStatic;

        #region Var
        /// <summary>
        /// The ID of the thing on the map. Also called Index.
        /// </summary>
        public int ID = -1;
        #endregion

        // Public Methods
        /// <summary>
        /// Destroys the thing. (Gameobject)
        /// </summary>
        public void Remove()
        {
            // An ID of -1 means the thing is not registered, so the map is left alone.
            if (ID != -1)
            {
                Map.Instance.Remove(this);
            }
            // Clients only unregister the thing. Destroying the GameObject is left to the
            // non-client side.
            if (CustomNetworkManager.IsClient) { return; }
            if (gameObject != null)
            {
                Destroy(gameObject);
            }
        }
        // Protected Methods
        /// <summary>
        /// Registers the thing on the map.
        /// Plain things get their gameobject activated after a short delay.
        /// </summary>
		protected virtual void Awake()
        {
            // Only exact Thing instances get the delayed activation, not subclasses. The coroutine
            // runs on the map, so it survives this component being disabled.
            if(GetType() == typeof(Thing))
                Map.Instance.StartCoroutine(ActivateAfter(gameObject, 0.1f));
            Map.Instance.Add(this);
        }
        private IEnumerator ActivateAfter(GameObject o, float time)
        {
            yield return new WaitForSeconds(time);
            // The object may be destroyed during the 0.1 s wait.
            if (o != null)
            {
                o.SetActive(true);
            }
        }
        /// <summary>
        /// Whenever a thing is destroyed, it also gets removed from the map.
        /// </summary>
        protected virtual void OnDestroy()
        {
            // The isPlaying check skips map removal when objects are torn down outside play mode.
            if (Application.isPlaying)
            {
                Remove();
            }
        }
    }
}
