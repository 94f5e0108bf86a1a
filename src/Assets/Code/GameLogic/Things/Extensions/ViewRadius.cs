/*
 * Keeps a list of active things within the parent LivingEntity's group range and reports changes
 * to that entity. On Awake the component finds its LivingEntity and registers itself as that
 * entity's View. About seven times a second, Update first drops at most one entry that has become
 * invisible, moved beyond GroupRange or been destroyed, calling Miss for it. It then scans the
 * Branch's visible objects and calls Confront for each new one in range. Nothing is checked while
 * the entity has no Branch.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Extensions
{
    public class ViewRadius : MonoBehaviour
    {
        /// <summary>
        /// Checks per second; the threshold is 1/7, about 0.143 s of accumulated time.
        /// </summary>
        private const float UpdatePerSec = 7;

        float _updateTime;

        public LivingEntity Main;

        public List<ActiveThing> thingsIn;

        public bool Active { get; set; }

        void Awake()
        {
            Main = GetComponentInParent<LivingEntity>();

            Main.View = this;

            thingsIn = new List<ActiveThing>();
        }

        void Update()
        {
            // Each frame adds at most 0.05 s, so even a 0.2 s frame counts as 0.05, and the check
            // fires on the third such frame (0.15 > 0.143).
            _updateTime += Mathf.Clamp(Time.deltaTime, 0, 0.05f);
            if (_updateTime > 1f / UpdatePerSec)
            {
                _updateTime = 0;

                if (Main.Branch != null)
                {
                    for (int i = 0; i < thingsIn.Count; i++)
                    {
                        var thing = thingsIn[i];

                        if (thing != null)
                        {
                            // Removing and then breaking keeps the loop from indexing past the
                            // shifted list, so several departures are handled over several ticks.
                            if(thing.Invisible || Vector3.Distance(thing.Position, Main.Position) > Main.GroupRange)
                            {
                                Main.Miss(thing);
                            
                                thingsIn.Remove(thing);

                                break;
                            }
                            
                        }
                        else
                        {
                            thingsIn.Remove(null);

                            break;
                        }
                            

                    }

                    var list = Main.Branch.ObjectsVisible;

                    for (int i = 0; i < list.Count; i++)
                    {
                        var item = list[i];

                        if (item != null)
                        {
                            if (item != Main && !item.Invisible)
                            {
                                // The Contains test keeps each thing in the list once, so Confront
                                // fires when a thing enters range, not on every tick it stays
                                // there.
                                if (Vector3.Distance(item.Position, Main.Position) < Main.GroupRange && !thingsIn.Contains(item))
                                {
                                    thingsIn.Add(item);
                                    Main.Confront(item);
                                }
                            }
                        }
                    }
                    
                }
            }
        }

        void OnDrawGizmos()
        {
            if (Main != null)
            {
                // The sphere is drawn 40% of the range ahead of the object for the scene view
                // only; the range test itself is centred on Main.Position.
                Gizmos.DrawWireSphere(transform.position + transform.forward * Main.GroupRange * 0.4f, Main.GroupRange);
            }
        }
    }
}
