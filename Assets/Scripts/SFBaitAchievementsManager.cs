/*
 * Routes gameplay and shop events into achievement triggers and stores completed achievements.
 * Instance finds or creates the one manager object through the base singleton's shared static
 * fields. AwakeManager, called by the configuration component, hooks shop events once the shop
 * reports it is initialized. Update polls for the game system and then subscribes to game-state,
 * record, fish-spawn and loss events. Each Notify method fetches the achievements of one trigger
 * type, casts each trigger to the matching trigger class and forwards the event; most of these
 * handlers ignore events while _gameRunning is false, which OnGameStateChanged maintains.
 */
using System.Collections.Generic;
using Assets.Common.Source.Achievements.Triggers;
using Assets.Common.Source.Achievements;
using UnityEngine;

namespace Assets.Scripts
{
    internal class SFBaitAchievementsManager : SFAchievementsManager
    {
        /// <summary>
        /// Found in AwakeManager or later in OnGameStateChanged, and read there for the equipped
        /// hat and costume names.
        /// </summary>
        private SFPaperdoll _paperDoll;
        private SFShopManager _shopManager;
        /// <summary>
        /// Stays null until Update finds it; after that Update returns at once, so the game
        /// handlers are registered a single time.
        /// </summary>
        private scr_system _system;
        private bool _gameRunning = false;
        /// <summary>
        /// Counts avoided vertical fish since the last reset; cleared by a non-vertical avoid, a
        /// vertical bite, a loss or any game-state change.
        /// </summary>
        private int _verticalFishAvoided = 0;

        /// <summary>
        /// Reads and writes the base singleton's _instance, Lock and quitting flag, so this getter
        /// and the base class share one stored object. Returns null while the application is
        /// quitting; otherwise the lock guards a lookup that reuses a scene object or creates a
        /// persistent one.
        /// </summary>
        public static new SFBaitAchievementsManager Instance
        {
            get
            {
                if (SFSingleton<SFAchievementsManager>._applicationIsQuitting)
                {
                    SFDebug.LogWarning("[Singleton] " + typeof(SFBaitAchievementsManager) + 
                        " already destroyed on application quit. Won't create again - returning null.");
                    return null;
                }
 
                lock (SFSingleton<SFAchievementsManager>.Lock)
                {
                    if (SFSingleton<SFAchievementsManager>._instance == null)
                    {
                        SFSingleton<SFAchievementsManager>._instance = 
                            (SFBaitAchievementsManager) FindObjectOfType(typeof(SFBaitAchievementsManager));
 
                        // With more than one such object in the scene, logs an error and returns
                        // the one already stored, without creating another.
                        if (FindObjectsOfType(typeof(SFBaitAchievementsManager)).Length > 1)
                        {
                            SFDebug.LogError("[Singleton] Something went really wrong, " +
                                "there should never be more than 1 singleton!" +
                                " Reopening the scene might fix it.");
                            return (SFBaitAchievementsManager)SFSingleton<SFAchievementsManager>._instance;
                        }
 
                        if (SFSingleton<SFAchievementsManager>._instance == null)
                        {
                            // No scene object exists, so one is created, named after the type and
                            // kept across scene loads.
                            GameObject singleton = new GameObject();
                            SFSingleton<SFAchievementsManager>._instance = singleton.AddComponent<SFBaitAchievementsManager>();
                            singleton.name = "(singleton) " + typeof(SFBaitAchievementsManager).Name;
 
                            DontDestroyOnLoad(singleton);
 
                            SFDebug.Log("[Singleton] An instance of " + typeof(SFBaitAchievementsManager).Name + 
                                " is needed in the scene, so '" + singleton.name +
                                "' was created with DontDestroyOnLoad.");
                        } else {
                            SFDebug.Log("[Singleton] Using instance already created: " +
                                SFSingleton<SFAchievementsManager>._instance.gameObject.name);
                        }
                    }
 
                    return (SFBaitAchievementsManager) SFSingleton<SFAchievementsManager>._instance;
                }
            }
        }

        /// <summary>
        /// Runs the base setup first, then looks up the shop manager and paperdoll; a missing shop
        /// manager returns before the shop handler is added or the counter is reset.
        /// </summary>
        public new void AwakeManager(bool activatedAchievementsAfterAllCompletion, int maxActiveAchievements, bool requeueAchievements)
        {
            base.AwakeManager(activatedAchievementsAfterAllCompletion, maxActiveAchievements, requeueAchievements);

            _shopManager = FindObjectOfType<SFShopManager>();
            if (_shopManager == null)
            {
                SFDebug.LogWarning("There is no shop manager, retry on update.");
                return;
            }

            // Currency and item-balance handlers are only attached once the shop reports it is
            // initialized, in the handler below.
            _shopManager.AddShopInitializedHandler(OnSoomlaStoreInitialized);

            _paperDoll = FindObjectOfType<SFPaperdoll>();
            if (_paperDoll == null)
            {
                SFDebug.LogWarning("There is no paperdoll manager, retry on update.");
                return;
            }

            _verticalFishAvoided = 0;
        }

        private void OnSoomlaStoreInitialized()
        {
            SFDebug.Log("Soomla store has been initialized.");
            _shopManager.AddCoinEarnedHandler(NotifyVirtualCurrencyUpdated);
            _shopManager.AddOnGoodBalanceChangedHandler(NotifyVirtualItemUpdated);
        }

        /// <summary>
        /// Polls every frame until a scr_system object exists, then subscribes once to game-state
        /// changes and to its record, fish-spawn and loss events.
        /// </summary>
        private void Update()
        {
            if (_system != null)
            {
                return;
            }

            _system = FindObjectOfType<scr_system>();
            if (_system == null)
            {
                return;
            }

            SFTimeKeeping.GetInstance().AddOnGameStateChangedHandler(OnGameStateChanged);
            _system.AddRecordIncreasedHandler(NotifyRecordIncreased);
            _system.AddFishSpawnedHandler(NotifyFishSpawned);
            _system.AddLoseHandler(NotifyPlayerLost);
        }

        /// <summary>
        /// Only sharks spawned while the game is running get avoid, bite and hit handlers; those
        /// spawned at other times never report to achievements.
        /// </summary>
        private void NotifyFishSpawned(scr_shark shark)
        {
            if (!_gameRunning)
            {
                return;
            }

            SFDebug.Log("Fish : " + shark.gameObject.name + " has been spawned.");
            shark.AddFishAvoidedHandler(NotifyItemAvoided);
            shark.AddFishBiteHandler(NotifyItemBite);
            shark.AddFishHitHandler(NotifyItemHit);
        }

        /// <summary>
        /// Currency changes feed the same VirtualItemUpdatedTrigger achievements as item balance
        /// changes, with the currency id in place of an item id.
        /// </summary>
        private void NotifyVirtualCurrencyUpdated(string currencyId, int amount)
        {
            if (!_gameRunning)
            {
                return;
            }

            SFDebug.Log("Currency : " + currencyId + " has been updated. Amount change : " + amount);

            IEnumerable<SFAchievement> achievements = GetAchievements(SFAchievementTriggerType.VirtualItemUpdatedTrigger);
            // A null result is treated as no achievements of this trigger type.
            if (achievements == null)
            {
                return;
            }

            foreach (SFAchievement achievement in achievements)
            {
                var achievementTrigger = (SFVirtualItemUpdatedAchievementTrigger) achievement.GetTrigger();
                bool valueModified = achievementTrigger.NotifyVirtualItemUpdated(currencyId, amount);
                if (!valueModified)
                {
                    continue;
                }
                
                UpdateAchievementState(achievement);
            }
        }
        
        private void NotifyVirtualItemUpdated(string itemId, int balanceChange)
        {
            if (!@global.started)
            {
                return;
            }

            SFDebug.Log("Item : " + itemId + " has been updated.");

            IEnumerable<SFAchievement> achievements = GetAchievements(SFAchievementTriggerType.VirtualItemUpdatedTrigger);
            if (achievements == null)
            {
                return;
            }

            foreach (SFAchievement achievement in achievements)
            {
                var achievementTrigger = (SFVirtualItemUpdatedAchievementTrigger) achievement.GetTrigger();
                bool valueModified = achievementTrigger.NotifyVirtualItemUpdated(itemId, balanceChange);
                if (!valueModified)
                {
                    continue;
                }

                OnAchievementUpdatedAction?.Invoke(achievement);

                if (!achievementTrigger.IsCompleted())
                {
                    continue;
                }

                OnAchievementCompleted(achievement);
            }
        }

        /// <summary>
        /// Clears the vertical-fish counter before the running check, so even a loss outside a
        /// running game restarts the streak.
        /// </summary>
        private void NotifyPlayerLost(float currentTime)
        {
            _verticalFishAvoided = 0;

            if (!_gameRunning)
            {
                return;
            }

            IEnumerable<SFAchievement> achievements = GetAchievements(SFAchievementTriggerType.LostTrigger);
            if (achievements == null)
            {
                return;
            }

            foreach (SFAchievement achievement in achievements)
            {
                var achievementTrigger = (SFLoseAchievementTrigger) achievement.GetTrigger();
                // Each loss trigger gets the time value from the loss event and reports whether
                // its progress changed.
                bool valueModified = achievementTrigger.NotifyLost(currentTime);
                if (!valueModified)
                {
                    continue;
                }

                SFDebug.Log("Record increased to : " + (int) currentTime);
                UpdateAchievementState(achievement);
            }
        }

        private void NotifyRecordIncreased(float startTime, float currentTime, int numberOfFishBites)
        {
            if (!_gameRunning)
            {
                return;
            }

            IEnumerable<SFAchievement> achievements = GetAchievements(SFAchievementTriggerType.RecordTrigger);
            if (achievements == null)
            {
                return;
            }

            foreach (SFAchievement achievement in achievements)
            {
                var achievementTrigger = (SFRecordAchievementTrigger) achievement.GetTrigger();
                // Each record trigger receives the start time, the current time and the number of
                // fish bites, and reports whether its progress changed.
                bool valueModified = achievementTrigger.NotifyRecordUpdated(startTime, currentTime, numberOfFishBites);
                if (!valueModified)
                {
                    continue;
                }

                SFDebug.Log("Record increased to : " + (int) currentTime);
                UpdateAchievementState(achievement);
            }
        }

        /// <summary>
        /// Avoided vertical fish reach the triggers only once eight are counted: the first seven
        /// return here, and the eighth sets the counter back to 0 and notifies with that fish's id.
        /// A non-vertical avoid notifies at once.
        /// </summary>
        private void NotifyItemAvoided(string itemId, bool verticalFish)
        {
            if (!_gameRunning)
            {
                return;
            }

            if (verticalFish)
            {
                _verticalFishAvoided++;
                if (_verticalFishAvoided < 8)
                {
                    return;
                }
            }

            // Reached by a non-vertical avoid or by the eighth vertical one; either way the count
            // starts again from zero.
            _verticalFishAvoided = 0;

            SFDebug.Log("Item : " + itemId + " has been avoided");

            IEnumerable<SFAchievement> achievements = GetAchievements(SFAchievementTriggerType.SurvivalItemAvoidTrigger);
            if (achievements == null)
            {
                return;
            }

            // Some workaround because unity does not remove the clone name.
            itemId = itemId.Replace("(Clone)", string.Empty);

            foreach (SFAchievement achievement in achievements)
            {
                var achievementTrigger = (SFSurvivalItemAvoidAchievementTrigger) achievement.GetTrigger();
                bool valueModified = achievementTrigger.NotifyItemAvoided(itemId);
                if (!valueModified)
                {
                    continue;
                }

                UpdateAchievementState(achievement);
            }
        }

        /// <summary>
        /// A fatal bite is processed even when the game is not marked running, e.g. dead true with
        /// _gameRunning false; a non-fatal bite needs a running game.
        /// </summary>
        private void NotifyItemBite(string itemId, bool verticalFish, bool dead)
        {
            if (!dead && !_gameRunning)
            {
                return;
            }

            // A bite from a vertical fish breaks the avoid streak, so the next eight vertical
            // avoids are needed again.
            if (verticalFish)
            {
                _verticalFishAvoided = 0;
            }

            SFDebug.Log("Item : " + itemId + " bite us and we are dead ? = " + dead);

            IEnumerable<SFAchievement> achievements = GetAchievements(SFAchievementTriggerType.SurvivalItemBiteTrigger);
            if (achievements == null)
            {
                return;
            }

            // Some workaround because unity does not remove the clone name.
            itemId = itemId.Replace("(Clone)", string.Empty);

            foreach (SFAchievement achievement in achievements)
            {
                var achievementTrigger = (SFSurvivalItemBiteAchievementTrigger) achievement.GetTrigger();
                bool valueModified = achievementTrigger.NotifyItemBite(itemId, dead);
                if (!valueModified)
                {
                    continue;
                }

                UpdateAchievementState(achievement);
            }
        }

        private void NotifyItemHit(string itemId)
        {
            if (!_gameRunning)
            {
                return;
            }

            SFDebug.Log("Item : " + itemId + " has been hit");

            IEnumerable<SFAchievement> achievements = GetAchievements(SFAchievementTriggerType.SurvivalItemHitTrigger);
            if (achievements == null)
            {
                return;
            }

            // Some workaround because unity does not remove the clone name.
            itemId = itemId.Replace("(Clone)", string.Empty);

            foreach (SFAchievement achievement in achievements)
            {
                var achievementTrigger = (SFSurvivalItemHitAchievementTrigger) achievement.GetTrigger();
                bool valueModified = achievementTrigger.NotifyItemHit(itemId);
                if (!valueModified)
                {
                    continue;
                }

                UpdateAchievementState(achievement);
            }
        }
        
        /// <summary>
        /// Handler registered with the time keeper in Update; recomputes _gameRunning and, when a
        /// run starts, reports the equipped items to the equip triggers.
        /// </summary>
        private void OnGameStateChanged(bool running)
        {
            _gameRunning = running && @global.started;

            _verticalFishAvoided = 0;

            if (!_gameRunning)
            {
                return;
            }

            // Looks the paperdoll up again if AwakeManager did not find it; without one the equip
            // triggers are not notified for this run.
            if (_paperDoll == null)
            {
                _paperDoll = FindObjectOfType<SFPaperdoll>();
                if (_paperDoll != null)
                {
                    SFDebug.Log("Paperdoll manager found.");
                }

                if (_paperDoll == null)
                {
                    SFDebug.LogError("No paperdoll manager found.");
                    return;
                }
            }

            // Instantiated objects carry a (Clone) suffix in their names, stripped so they can
            // match configured ids; an empty slot becomes null in the array passed below.
            string hat = _paperDoll.GetEquipedHat() != null ? _paperDoll.GetEquipedHat().name.Replace("(Clone)", string.Empty) : null;
            string costume = _paperDoll.GetEquipedCostume() != null ? _paperDoll.GetEquipedCostume().name.Replace("(Clone)", string.Empty) : null;

            IEnumerable<SFAchievement> achievements = GetAchievements(SFAchievementTriggerType.VirtualItemEquipTrigger);
            if (achievements == null)
            {
                return;
            }

            foreach (SFAchievement achievement in achievements)
            {
                var achievementTrigger = (SFVirtualItemEquipAchievementTrigger) achievement.GetTrigger();
                // The array always holds the hat first and the costume second, either of which may
                // be null.
                bool valueModified = achievementTrigger.NotifyVirtualItemEquiped(new string[]{hat, costume});
                if (!valueModified)
                {
                    continue;
                }

                UpdateAchievementState(achievement);
            }
        }

        /// <summary>
        /// Common path for a changed trigger: raises the update event, then, once the achievement
        /// is complete, raises OnAchievementCompleted and stores a completed entry.
        /// </summary>
        private void UpdateAchievementState(SFAchievement achievement)
        {
            OnAchievementUpdatedAction?.Invoke(achievement);

            if (!achievement.ResetOnReload())
            {
                AddStatisticsEntry(achievement, false);
            }

            if (!achievement.IsCompleted())
            {
                return;
            }

            OnAchievementCompleted(achievement);
            AddStatisticsEntry(achievement, true);
        }

        /// <summary>
        /// Writes "ID;&lt;id&gt;;&lt;score&gt;;" under the Achievement_Completed PlayerPrefs key,
        /// replacing any earlier value, and records the same id and score with the statistics
        /// manager. The score is cut to an int, e.g. 12.9 becomes 12.
        /// </summary>
        private void AddStatisticsEntry(SFAchievement achievement, bool completed)
        {
            // Only save completed achievements.
            if (!completed)
            {
                return;
            }

            string prefsKey = completed ? "Achievement_Completed" : "Achievement_Update";
            PlayerPrefs.SetString(prefsKey, "ID;" + achievement.GetId() + ";" + (int)achievement.GetTrigger().GetScore() + ";");
            SFStatisticsManager.GetInstance().RecordAction(prefsKey, achievement.GetId(), (int)achievement.GetTrigger().GetScore(), 0f);
        }
    }
}
