/*
 * Two Agent patches run during missions, and each one checks its own setting from the global MCM
 * settings on every call. A postfix on Agent.Die refills the killer's health when the killer is
 * the player. A prefix on the retreat-behavior setter stops player-team agents from being switched
 * into retreat.
 */
using HarmonyLib;
using MCM.Abstractions.Base.Global;
using TaleWorlds.MountAndBlade;

namespace DRADATO.ExtendedGameSettings.Patches {
    // Vampire: a kill by the player restores the player to max health.
    // Patches Agent.Die — when the blow that killed the agent came from the
    // player, the player heals to full health.
    [HarmonyPatch(typeof(Agent), nameof(Agent.Die))]
    public class VampirePatch {
        static void Postfix(Blow b) {
            if (!GlobalSettings<Settings>.Instance.Vampire) return;
            // When OwnerId is below zero, no lookup is made and owner stays null.
            var owner = b.OwnerId >= 0 ? Mission.Current?.FindAgentWithIndex(b.OwnerId) : null;
            if (owner != null && owner.IsPlayerControlled && owner.IsActive()) {
                owner.Health = owner.HealthLimit;
            }
        }
    }

    // No retreat: player soldiers stand and fight instead of fleeing.
    [HarmonyPatch(typeof(Agent), nameof(Agent.SetAgentAIPerformingRetreatBehavior))]
    public class NoRetreatPatch {
        static bool Prefix(Agent __instance, bool isAgentAIPerformingRetreatBehavior) {
            if (isAgentAIPerformingRetreatBehavior && GlobalSettings<Settings>.Instance.NoRetreat) {
                // Returning false makes Harmony skip the original setter, so the agent keeps its
                // current behavior. Calls that switch retreat off still run.
                if (__instance.Team?.IsPlayerTeam == true) return false;
            }
            return true;
        }
    }
}
