/*
 * Three Agent patches work together so that the player does not react to hits while the Untouched
 * setting is on. The HandleBlow prefix removes stun and knock effects from each blow before the
 * game processes it. The getter postfix reports the player as never being struck, and the
 * SetActionChannel prefix drops striked-priority animations. Each patch checks the setting and
 * IsPlayerControlled itself, so other agents behave as normal.
 */
using HarmonyLib;
using MCM.Abstractions.Base.Global;
using TaleWorlds.MountAndBlade;
using TaleWorlds.Library;

namespace DRADATO.ExtendedGameSettings.Patches {
    // Untouched: the player shrugs off hits — no stun, knock-back or knock-down,
    // and no hit-reaction animations.
    [HarmonyPatch(typeof(Agent), nameof(Agent.HandleBlow))]
    public class UntouchedBlowPatch {
        // Prefix runs BEFORE original. Clears the stun period and the knock-back
        // and knock-down flags of a blow on the player and marks it as shrugged off.
        static void Prefix(Agent __instance,
                           [HarmonyArgument(0)] ref Blow blow,
                           ref AttackCollisionData collisionData) {
            if (!GlobalSettings<Settings>.Instance.Untouched) return;
            if (__instance == null || !__instance.IsPlayerControlled) return;
            blow.DefenderStunPeriod = 0f;
            // Clearing flags with &= ~ leaves every other bit of BlowFlag unchanged.
            blow.BlowFlag &= ~BlowFlags.KnockBack;
            blow.BlowFlag &= ~BlowFlags.KnockDown;
            blow.BlowFlag |= BlowFlags.ShrugOff;
        }
    }

    // Also patch IsInBeingStruckAction so the player's animation framework doesn't
    // see the character as hit (no flinch/recoil animations).
    [HarmonyPatch(typeof(Agent), nameof(Agent.IsInBeingStruckAction), MethodType.Getter)]
    public class UntouchedBeingStruckPatch {
        static void Postfix(Agent __instance, ref bool __result) {
            if (GlobalSettings<Settings>.Instance.Untouched &&
                __instance != null && __instance.IsPlayerControlled) {
                // For every other agent, the original getter's answer is kept.
                __result = false;
            }
        }
    }

    // Also prevent hit-reaction action channel from being set at all for the player.
    [HarmonyPatch(typeof(Agent), nameof(Agent.SetActionChannel))]
    public class UntouchedActionChannelPatch {
        static bool Prefix(Agent __instance, int channelNo, AnimFlags additionalFlags) {
            if (!GlobalSettings<Settings>.Instance.Untouched) return true;
            if (__instance == null || !__instance.IsPlayerControlled) return true;
            // Returning false makes Harmony skip SetActionChannel entirely, so the striked
            // animation is never applied. Calls without that flag go through unchanged.
            if (additionalFlags != 0 && (additionalFlags & AnimFlags.amf_priority_striked) != 0) {
                return false;
            }
            return true;
        }
    }
}
