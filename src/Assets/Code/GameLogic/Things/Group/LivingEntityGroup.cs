/*
 * Holds a group of living entities that know their group through their Group field, and keeps both
 * sides in step when a member is added or removed. In each physics step the group drops members
 * that have strayed too far or died, and removes null entries. It then works out a shared
 * Direction and Center that lean halfway toward the leader, and checks one member to see whether
 * it should lead. Normally the largest member leads; PermanentLeader freezes that choice. The
 * group destroys itself when it is left with one member or none.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Group
{
    public class LivingEntityGroup : MonoBehaviour
    {
        public enum GroupState
        {
            Normal,
            DontEat
        }


        public const int MAX = 50;
        public GroupState state;

        /// <summary>
        /// Density is the member count times this, so 4 members give 1.2.
        /// </summary>
        public float DensityIntensity = 0.3f;

        private LivingEntity _leader;
        private List<LivingEntity> _LivingEntityes = new List<LivingEntity>();

        /// <summary>
        /// Index of the single member checked for leadership in this step. It walks through the
        /// list one step at a time.
        /// </summary>
        private int SingleTestPTR;
        private Nest _nest;

        /// <summary>
        /// Each entity is taken out of any group it was in before it joins the new one.
        /// </summary>
        public static void CreateGroup(LivingEntity f1, LivingEntity f2)
        {
            LivingEntityGroup group = new GameObject("Group").AddComponent<LivingEntityGroup>();
            group.AddLivingEntity(f1);
            group.AddLivingEntity(f2);
        }

        public static void MergeGroups(LivingEntityGroup f1, LivingEntityGroup f2)
        {
            // Each add takes the member out of f2's list, so the members are read from a copy.
            foreach (LivingEntity f in f2._LivingEntityes.ToArray())
                if (f != null)
                    f1.AddLivingEntity(f);

            // Any null entries in f2 are not moved and are destroyed along with it.
            Destroy(f2.gameObject);
        }

        public Formation Formation { get; set; }

        public LivingEntity Leader
        {
            get { return _leader; }
            set { _leader = value; }
        }

        /// <summary>
        /// f must not be null. The old group's removal sets f.Group to null, so f.Group is assigned
        /// only after it.
        /// </summary>
        public void AddLivingEntity(LivingEntity f)
        {
            _LivingEntityes.Add(f);
            if (f.Group != null)
                f.Group.RemoveLivingEntity(f);
            f.Group = this;

            if (!PermanentLeader)
            {
                // Only a strictly larger member takes over: with a leader at 1.2, a newcomer at
                // 1.5 leads, and one at 1.2 does not.
                if (Leader == null || f.Scale > Leader.Scale)
                    Leader = f;
            }
            Density = _LivingEntityes.Count*DensityIntensity;
        }

        /// <summary>
        /// Passing null removes one null entry. An empty group destroys itself and returns before
        /// anything else is updated.
        /// </summary>
        public void RemoveLivingEntity(LivingEntity f)
        {
            _LivingEntityes.Remove(f);

            if (f != null)
                f.Group = null;

            if (_LivingEntityes.Count == 0)
            {
                Destroy(gameObject);
                return;
            }

            if (f == Leader)
            {
                Leader = null;
                // When the leader leaves, the permanent flag is cleared too, so a new leader can
                // be chosen by size.
                PermanentLeader = false;
            }

            Density = _LivingEntityes.Count * DensityIntensity;
        }

        public ReadOnlyCollection<LivingEntity> LivingEntityes
        {
            // A read-only view over the live list, so it shows later adds and removals.
            get { return _LivingEntityes.AsReadOnly(); }
        }

        public float Density { get; set; }

        private void FixedUpdate()
        {
            Direction = Vector3.zero;
            Center = Vector3.zero;

            bool hasNulls = false;
            bool hasDeads = false;

            if (_LivingEntityes.Count == 1)
                Destroy(gameObject);

            for (int i = 0; i < _LivingEntityes.Count; i++)
            {
                LivingEntity member = _LivingEntityes[i];
                if (member != null)
                {
                    // Members further than 50 from the leader are dropped unless DontLeaveBehind
                    // is set; the next member then moves to this index, and the averages leave
                    // the dropped one out.
                    if ((_leader != null) && (!DontLeaveBehind) &&
                        Vector3.Distance(member.Position, _leader.Position) > 50)
                    {
                        RemoveLivingEntity(member);
                        // Stepping back makes the loop visit the member that moved into this
                        // index.
                        i--;
                        continue;
                    }

                    // With a permanent leader the sums are skipped, because Direction and Center
                    // are replaced by the leader's own below.
                    if (!PermanentLeader)
                    {
                        Direction += member.Forward;
                        Center += member.Position;
                    }

                    if (member.Dead)
                        hasDeads = true;
                }
                else
                {
                    hasNulls = true;
                }
            }

            if (Leader != null)
            {
                // The count includes null entries, which added nothing to the sums. Example:
                // members at x = 0 and x = 4 with the leader at 4 give a mean of 2, then (2 + 4) /
                // 2 = 3. The leader is counted in the mean as well.
                Direction /= _LivingEntityes.Count;
                Direction += Leader.Forward;
                Direction /= 2;

                Center /= _LivingEntityes.Count;
                Center += Leader.Position;
                Center /= 2;

                if (PermanentLeader)
                {
                    Direction = Leader.Forward;
                    Center = Leader.Position;
                }
            }

            //check leader every X frames only
            if (SingleTestPTR > _LivingEntityes.Count - 1)
                SingleTestPTR = 0;
            else
            {
                // With 10 members the pointer checks indices 0 to 9 and then spends one step
                // resetting, so each member is reconsidered once every 11 steps.
                if (!PermanentLeader)
                {
                    LivingEntity member = _LivingEntityes[SingleTestPTR];
                    if (member != null)
                    {
                        if ((Leader == null || (member.Scale > Leader.Scale)))
                        {
                            // This scan never promotes the member that is the local player.
                            // AddLivingEntity has no such check.
                            if (!member.IsMyPlayer)
                                Leader = member;
                        }
                    }
                }

                SingleTestPTR++;
            }

            // At most one null entry and one dead member are removed in each step. Any others are
            // removed in later steps.
            if (hasNulls)
                RemoveLivingEntity(null);

            if (hasDeads)
                RemoveLivingEntity(_LivingEntityes.Find(entity => entity.Dead));
        }

        /// <summary>
        /// The average of the members' forward vectors, mixed with the leader's. It is not
        /// normalized.
        /// </summary>
        public Vector3 Direction { get; private set; }
        public Vector3 Center { get; private set; }

        public bool PermanentLeader { get; set; }
        /// <summary>
        /// When set, members are not dropped for being more than 50 units from the leader.
        /// </summary>
        public bool DontLeaveBehind { get; set; }
    }
}
