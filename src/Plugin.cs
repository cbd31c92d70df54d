/*
 * A BepInEx IL2CPP plugin that changes what happens when a Mother is staggered while still giving
 * birth. It only acts on the host. A Harmony prefix on EnemyLocomotion.ChangeState asks
 * BirthResume.ShouldResume whether to rewrite a requested Stagger into GiveBirth. It does so only
 * when the give-birth state's triggering ability still reports birthing. A prefix on
 * DoStartGiveBirth stamps the time per state object, and a postfix on Enter replays the give-birth
 * animation unless that stamp is under one second old. Each patch logs and swallows its own
 * exceptions.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;
using Il2CppInterop.Runtime.Injection;
using GTFO.API;
using Enemies;
using System.Collections.Generic;
using UnityEngine;

namespace MotherBirthFix
{
    [BepInPlugin(GUID, NAME, VERSION)]
    [BepInDependency("dev.gtfomodding.gtfo-api", BepInDependency.DependencyFlags.HardDependency)]
    public class Plugin : BasePlugin
    {
        public const string GUID = "quadador.MotherBirthFix";
        public const string NAME = "MotherBirthFix";
        public const string VERSION = "1.0.0";

        /// <summary>
        /// Static copy of the plugin's log so the static patch classes can write to it.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource L;
        internal static ConfigEntry<bool> Enabled;
        internal static ConfigEntry<bool> ReplayAnimation;

        public override void Load()
        {
            L = Log;
            Enabled = Config.Bind("General", "Enabled", true,
                "A Mother that is staggered (or glued) while babies are still coming out goes back to "
              + "standing still until the birth is done, instead of running around while they spawn. "
              + "Only the host's mod changes this.");
            ReplayAnimation = Config.Bind("General", "ReplayBirthAnimation", true,
                "Play the give-birth animation again when she goes back to giving birth after the stagger. "
              + "Host only: clients see her stand still, but may not see the animation.");

            // The timestamps are keyed by native pointers, so clearing them at level cleanup keeps
            // entries from one level from matching state objects in the next.
            LevelAPI.OnLevelCleanup += BirthResume.Clear;

            try
            {
                // Applies every Harmony patch class in this assembly. If it throws, the loaded
                // message below is never logged.
                new Harmony(GUID).PatchAll(typeof(Plugin).Assembly);
            }
            catch (System.Exception e)
            {
                Log.LogError($"Patching failed, {NAME} is inactive: {e}");
                return;
            }

            Log.LogInfo($"{NAME} {VERSION} loaded");
        }
    }

    /// <summary>
    /// Tracks when each give-birth state last started, and decides when a stagger goes back to giving birth.
    /// </summary>
    internal static class BirthResume
    {
        // How recent (seconds) a DoStartGiveBirth has to be for an Enter to count as a newly started
        // give birth. Such an Enter leaves the animation alone.
        private const float FreshStartWindow = 1f;

        /// <summary>
        /// Maps the native pointer of each give-birth state object to the Time.time of its last
        /// DoStartGiveBirth. An entry is overwritten on each start and removed only by Clear.
        /// </summary>
        private static readonly Dictionary<nint, float> s_lastStart = new();

        internal static void Clear() => s_lastStart.Clear();

        internal static void MarkStart(ES_BirtherGiveBirth state)
        {
            s_lastStart[state.Pointer] = Time.time;
        }

        private static bool IsFreshStart(ES_BirtherGiveBirth state)
        {
            // A missing entry counts as not fresh. For example, with a start stamped at 10.0, an
            // Enter at 10.4 gives 0.4 < 1 and is fresh, while an Enter at 12.0 gives 2.0 and is
            // not.
            return s_lastStart.TryGetValue(state.Pointer, out float t) && Time.time - t < FreshStartWindow;
        }

        /// <summary>
        /// Returns true only when every check passes. The config value is read on each call, so it
        /// is not cached.
        /// </summary>
        internal static bool ShouldResume(EnemyLocomotion loco, ES_StateEnum newState)
        {
            if (!Plugin.Enabled.Value) return false;

            // Only a stagger, and only on the host.
            if (newState != ES_StateEnum.Stagger) return false;
            if (!SNetwork.SNet.IsMaster) return false;

            ES_BirtherGiveBirth state = loco.BirtherGiveBirth;
            if (state == null) return false;

            // Not when she is already giving birth or despawning.
            ES_StateEnum from = loco.CurrentStateEnum;
            if (from == ES_StateEnum.GiveBirth || from == ES_StateEnum.Despawn) return false;

            EAB_Birthing trigger = state.m_triggeringAbility;
            // This is the deciding test: the ability that started the give birth must still be
            // birthing. A null ability means no resume.
            return trigger != null && trigger.IsBirthing();
        }

        internal static void ReplayAnimation(ES_BirtherGiveBirth state)
        {
            if (!Plugin.Enabled.Value || !Plugin.ReplayAnimation.Value) return;

            // A newly started give birth keeps its own animation.
            if (IsFreshStart(state)) return;

            EnemyLocomotion loco = state.m_locomotion;
            EnemyAgent agent = state.m_enemyAgent;
            if (loco == null || loco.m_animator == null || agent == null || agent.EnemyMovementData == null) return;

            // Root motion is switched on before the cross-fade. The blend time is taken from the
            // enemy's BlendIntoAttackAnim movement setting.
            loco.m_animator.applyRootMotion = true;
            loco.m_animator.CrossFadeInFixedTime(EnemyLocomotion.s_hashGiveBirth, agent.EnemyMovementData.BlendIntoAttackAnim);
        }
    }

    // A stagger while the Mother's birthing ability is still running goes to the give-birth state instead.
    [HarmonyPatch(typeof(EnemyLocomotion), nameof(EnemyLocomotion.ChangeState))]
    internal static class Patch_ChangeState
    {
        /// <summary>
        /// Because state is passed by ref, rewriting it here makes the original ChangeState run
        /// with GiveBirth instead of Stagger. The debug line is written before the rewrite, so
        /// CurrentStateEnum still shows the state being left.
        /// </summary>
        private static void Prefix(EnemyLocomotion __instance, ref ES_StateEnum state)
        {
            try
            {
                if (!BirthResume.ShouldResume(__instance, state)) return;

                Plugin.L.LogDebug($"Mother left {__instance.CurrentStateEnum} while still birthing, back to giving birth");
                state = ES_StateEnum.GiveBirth;
            }
            catch (System.Exception e)
            {
                // If this throws, the state is left as it stands and the original ChangeState
                // still runs.
                Plugin.L.LogError(e);
            }
        }
    }

    [HarmonyPatch(typeof(ES_BirtherGiveBirth), nameof(ES_BirtherGiveBirth.DoStartGiveBirth))]
    internal static class Patch_DoStartGiveBirth
    {
        private static void Prefix(ES_BirtherGiveBirth __instance)
        {
            try
            {
                // Stamping in a prefix records the time before the original method runs, so an
                // Enter reached within the next second sees a fresh start.
                BirthResume.MarkStart(__instance);
            }
            catch (System.Exception e)
            {
                Plugin.L.LogError(e);
            }
        }
    }

    [HarmonyPatch(typeof(ES_BirtherGiveBirth), nameof(ES_BirtherGiveBirth.Enter))]
    internal static class Patch_Enter
    {
        private static void Postfix(ES_BirtherGiveBirth __instance)
        {
            try
            {
                // As a postfix, the cross-fade is issued after the original Enter has done its own
                // work.
                BirthResume.ReplayAnimation(__instance);
            }
            catch (System.Exception e)
            {
                Plugin.L.LogError(e);
            }
        }
    }
}
