/*
 * Spawns NPC fish whenever this side is not a client, and offers spawn helpers for other code.
 * Start stores the static Instance, creates Gameplay and ServerSettings, loads the egg prefab and
 * every LivingEntity prefab under NPCS, then runs CheckAndSpawn, which tops each prefab's
 * population up to its maximum forever. Every spawn path goes through SpawnStatic to SpawnFinal,
 * which instantiates, scales and sets home and prefab reference; in survival mode a juvenile is
 * replaced by a baby, optionally wrapped in an egg by SpawnEgg. Network registration happens only
 * in NetworkSpawn or SpawnANetworkPlayer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Libaries.Generic;
using Assets.Code.Things;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.Maps {

    public class NpcGenerator : MonoBehaviour {
        public static EggSphere Egg;

        public List<LivingEntity> Fishes;
        public static NpcGenerator Instance;

        private Baby BabyPrefab { get { return AutoSerializedAsset<GameLogic.MaterialManager>.Asset.BabyPrefab; } }

        /// <summary>
        /// Spawning runs wherever this instance is not a client.
        /// </summary>
        public bool SpawnNPCs { get { return !CustomNetworkManager.IsClient; } }

        private void Start() {
            Instance = this;
            Gameplay.Create();
            ServerSettings.Create();
            Egg = Resources.Load<EggSphere>("NPCS/EggSphere");
            Fishes = new List<LivingEntity>(Resources.LoadAll<LivingEntity>("NPCS"));
            StartCoroutine(CheckAndSpawn());
        }

        private IEnumerator CheckAndSpawn() {
            yield return new WaitForSeconds(2f);
            while (true) {
                // While this side is a client the loop only polls every two seconds.
                while (!SpawnNPCs)
                    yield return new WaitForSeconds(2);
                // With every prefab dropped there is nothing left to spawn on this map.
                if (Fishes.Count == 0)
                    yield break;

                foreach (var entity in Fishes) {
                    // Yielding one frame per prefab spreads the checks across frames.
                    yield return new WaitForEndOfFrame();
                    // A prefab with no spawn points on this map is dropped; the break is needed
                    // because removing from Fishes invalidates the foreach, and the outer loop
                    // then starts a fresh pass.
                    if (Map.Instance.ActiveSpawns.ContainsKey(entity)) {
                        // On a server, a fish is skipped when the loaded server settings have no
                        // entry for its name or forbid bot spawns for it.
                        if (CustomNetworkManager.IsServer) {
                            if (!CustomNetworkManager.Instance.LoadedServerSettings.FishSpawnsEnabled.ContainsKey(entity.name)) continue;
                            if (!CustomNetworkManager.Instance.LoadedServerSettings.FishSpawnsEnabled[entity.name].AllowBotSpawn) continue;
                        }
                        // Counts are keyed by prefab name and start at 0 the first time a name is
                        // seen.
                        if (!LivingEntity.FishAmountList.ContainsKey(entity.name))
                            LivingEntity.FishAmountList.Add(entity.name, 0);
                        // A batch is spawned only while the current count is below the maximum
                        // from ApplyPlayerSize.
                        if (LivingEntity.FishAmountList[entity.name]<ApplyPlayerSize(entity)) {
                            LivingEntity lastEntity = null;
                            List<NPCSpawn> spawnList = Map.Instance.ActiveSpawns[entity];
                            NPCSpawn spawn = spawnList[UnityEngine.Random.Range(0, spawnList.Count)];
                            Vector3 pos = spawn.transform.position;
                            bool adult = true;
                            // Adult chance is 50 + 50 × SurvivalDifficulty percent, since the
                            // integer Range returns 0 to 99: difficulty 0 gives 50%, 0.5 gives
                            // 75%, 1 makes every spawn adult.
                            if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival && entity.SpawnType != LivingEntity.SurvivalSpawnType.NONE) {
                                adult = UnityEngine.Random.Range(0, 100) < 50 + 50 * AutoSerializedAsset<GameLogic.GameConfig>.Asset.SurvivalDifficulty;
                            }

                            // The bound is redrawn on every check, between 1 and a fifth of the
                            // deficit; with a maximum of 30 and 10 alive it is a fresh value in 1
                            // to 4 each pass.
                            for (int i = 0; i < UnityEngine.Random.Range(1f, (ApplyPlayerSize(entity) - LivingEntity.FishAmountList[entity.name]) / 5f); i++) {
                                // Each fish lands within ±range on every axis of the chosen spawn
                                // point, scaled by 0.7.
                                var spawned = SpawnStatic(entity, pos + new Vector3(UnityEngine.Random.Range(-spawn.range, spawn.range), UnityEngine.Random.Range(-spawn.range, spawn.range), UnityEngine.Random.Range(-spawn.range, spawn.range)) * 0.7f, adult) as LivingEntity;
                                if (spawned != null) {
                                    // The integer Range adds 1 to 4 levels.
                                    spawned.Level += UnityEngine.Random.Range(1, 5);
                                    // Each fish after the first in a batch calls Confront on the
                                    // one spawned just before it.
                                    if (lastEntity != null) spawned.Confront(lastEntity);
                                    lastEntity = spawned;
                                    NetworkSpawn(spawned);
                                }

                            }
                        }
                    }
                    else {
                        Fishes.Remove(entity);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// GetMaxCount is truncated to an int, so 12.9 gives 12.
        /// </summary>
        public int ApplyPlayerSize(LivingEntity entity) {
            return (int) entity.GetMaxCount();
        }

        /// <summary>
        /// Network players are always spawned adult at a random spawn point of their fish; skin -1
        /// uses the fish itself, any other value indexes fish.Skins. The object becomes the
        /// connection's player under the given controller id cast to short.
        /// </summary>
        public ActiveThing SpawnANetworkPlayer(LivingEntity fish, int skin, NetworkConnection conn, int playerControlledID) {
            ActiveThing res = null;

            List<NPCSpawn> spawnList = Map.Instance.ActiveSpawns[fish];
            NPCSpawn spawn = spawnList[UnityEngine.Random.Range(0, spawnList.Count)];
            Vector3 pos = spawn.transform.position + new Vector3(UnityEngine.Random.Range(-spawn.range, spawn.range), UnityEngine.Random.Range(-spawn.range, spawn.range), UnityEngine.Random.Range(-spawn.range, spawn.range)) * 0.7f;
            if (skin != -1) {
                res = SpawnStatic(fish.Skins[skin], pos, true);
            }
            else {
                res = SpawnStatic(fish, pos, true);
            }
            NetworkServer.AddPlayerForConnection(conn, res.gameObject, (short) playerControlledID);
            return res;
        }

        /// <summary>
        /// Same placement as a network player, but the result is not network-spawned here.
        /// </summary>
        public ActiveThing Spawn(LivingEntity fish, bool adult = true, int skin = -1) {
            ActiveThing res = null;

            List<NPCSpawn> spawnList = Map.Instance.ActiveSpawns[fish];
            NPCSpawn spawn = spawnList[UnityEngine.Random.Range(0, spawnList.Count)];
            Vector3 pos = spawn.transform.position + new Vector3(UnityEngine.Random.Range(-spawn.range, spawn.range), UnityEngine.Random.Range(-spawn.range, spawn.range), UnityEngine.Random.Range(-spawn.range, spawn.range)) * 0.7f;
            if (skin != -1) {
                res = SpawnStatic(fish.Skins[skin], pos, adult);
            }
            else {
                res = SpawnStatic(fish, pos, adult);
            }
            return res;
        }

        private static void NetworkSpawn(ActiveThing r) {
            // Only the server registers the object, giving authority to its local client
            // connection.
            if (CustomNetworkManager.IsServer)
                NetworkServer.SpawnWithClientAuthority(r.gameObject, CustomNetworkManager.Instance.ServerToLocalClientConnection);
        }

        /// <summary>
        /// Spawns at an exact position and registers it on the network.
        /// </summary>
        public ActiveThing Spawn(LivingEntity fish, Vector3 pos, bool adult = true) {
            ActiveThing res = SpawnStatic(fish, pos, adult);
            NetworkSpawn(res);
            return res;
        }

        private ActiveThing SpawnStatic(LivingEntity entity, Vector3 pos, bool adult = true) {
            ActiveThing res = null;
            // All four conditions must hold for a juvenile; any other case spawns the entity
            // itself at its minimum size.
            if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival && entity is Fish && !adult && entity.SpawnType != LivingEntity.SurvivalSpawnType.NONE) {
                // The baby uses SpecialBaby at its MinSize when set, otherwise the shared baby
                // prefab at half the fish's MinSize clamped to 0.2 to 1.5: MinSize 1 gives 0.5,
                // 0.2 gives 0.2, 4 gives 1.5. A positive scale keeps the prefab's level.
                var baby = SpawnFinal(entity.SpecialBaby != null ? entity.SpecialBaby as LivingEntity : BabyPrefab, pos, false, entity.SpecialBaby != null ? entity.SpecialBaby.MinSize : Mathf.Clamp(entity.MinSize * 0.5f, 0.2f, 1.5f)) as Baby;
                baby.AdultFish = entity as Fish;
                // Egg-type fish return the egg; SpawnEgg hides the baby until hatching.
                if (entity.SpawnType == LivingEntity.SurvivalSpawnType.Egg) {
                    var egg = SpawnEgg(baby);
                    egg.ToHatchAdultType = entity.GetType();
                    // The egg and its first child both take the material chosen for this fish.
                    egg.GetComponent<Renderer>().material = egg.GetMaterial(entity);
                    egg.transform.GetChild(0).GetComponent<Renderer>().material = egg.GetMaterial(entity);
                    res = egg;
                }
                else {
                    res = baby;
                }
            }
            else {
                res = SpawnFinal(entity, pos, false, -1);
            }
            return res;
        }

        /// <summary>
        /// A scale of zero or less means "use MinSize", and outside survival that also
        /// resets Level to 1. So callers that pass a scale keep the prefab's level.
        /// </summary>
        public static LivingEntity SpawnFinal(LivingEntity fish, Vector3 pos, bool withEgg = false, float scale = -1f) {
            // The rotation tilts by at most one degree around x and z, with no turn around y.
            var spawned = Instantiate(fish.gameObject, pos, Quaternion.Euler(new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)))) as GameObject;

            if (spawned == null) throw new Exception("Bad spawn final: " + fish.name);
            var entity = spawned.GetComponent<LivingEntity>();

            if (scale > 0) {
                entity.Scale = scale;
            }
            else {
                entity.Scale = entity.MinSize;

                if (Gameplay.Instance.GameMode != Gameplay.Mode.Survival) {
                    entity.Level = 1;
                }
            }

            if (withEgg) SpawnEgg(entity);

            // Home records the spawn point, and the reference keeps the source prefab rather than
            // the instance.
            entity.Home = pos;
            entity.Refe.Prefab = fish.gameObject;

            return entity;
        }

        /// <summary>
        /// The egg is placed at the fish, which is deactivated until OnHatch runs.
        /// </summary>
        public static EggSphere SpawnEgg(LivingEntity f) {
            var egg = Instantiate(Egg.gameObject, f.transform.position, Quaternion.identity) as GameObject;

            var eggSphere = egg.GetComponent<EggSphere>();
            f.gameObject.SetActive(false);
            f.GetComponent<GameLogic.Things.Referencing.ResourceReference>().Prefab = f.gameObject;

            // The egg starts at scale 0.1 and stores the fish's own scale as HatchScale.
            eggSphere.Scale = 0.1f;
            eggSphere.ToHatch = f;
            eggSphere.HatchScale = f.Scale;
            // On hatching the fish takes over the egg's parent, position and rotation before being
            // reactivated.
            eggSphere.OnHatch = () => {
                f.transform.parent = eggSphere.transform.parent;
                f.transform.position = eggSphere.transform.position;
                f.transform.rotation = eggSphere.transform.rotation;
                f.gameObject.SetActive(true);
            };


            return eggSphere;
        }

        /// <summary>
        /// The same random offset as the spawn helpers; e must have spawn points in ActiveSpawns.
        /// </summary>
        public static Vector3 FindPositionToSpawn(LivingEntity e) {
            List<NPCSpawn> spawnList = Map.Instance.ActiveSpawns[e];
            NPCSpawn spawn = spawnList[UnityEngine.Random.Range(0, spawnList.Count)];
            Vector3 pos = spawn.transform.position + new Vector3(UnityEngine.Random.Range(-spawn.range, spawn.range), UnityEngine.Random.Range(-spawn.range, spawn.range), UnityEngine.Random.Range(-spawn.range, spawn.range)) * 0.7f;
            return pos;
        }
    }
}
