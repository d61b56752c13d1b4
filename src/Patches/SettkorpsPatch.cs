/*
 * A set of independent Harmony patches on map, campaign and mission code, each gated by its own
 * MCM setting that is read on every call. Postfixes overwrite results after the game computes
 * them. Prefixes either rewrite arguments before the original runs, or return false to skip it.
 * The two governor patches share the same checks, so the added bonus amounts and the perk-active
 * answers agree for the town the player is standing in.
 */
using HarmonyLib;
using Helpers;
using MCM.Abstractions.Base.Global;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ObjectSystem;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.Conversation.Persuasion;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DRADATO.ExtendedGameSettings.Patches {
    // No fog of war: hideouts are spotted from any distance.
    [HarmonyPatch(typeof(DefaultMapVisibilityModel), "GetHideoutSpottingDistance")]
    public class FogOfWarPatch {
        static void Postfix(ref float __result) {
            // 999999 is far beyond any map distance, so hideouts are spotted at practically any
            // range.
            if (GlobalSettings<Settings>.Instance.RemoveFogOfWar)
                __result = 999999f;
        }
    }

    // No fog of war (party range): armies, bandits, caravans visible on map.
    [HarmonyPatch(typeof(DefaultMapVisibilityModel), "GetPartySpottingRange")]
    public class FogOfWarRangePatch {
        static void Postfix(ref ExplainedNumber __result) {
            // Replacing the ExplainedNumber throws away the game's computed value together with
            // any factors already added to it.
            if (GlobalSettings<Settings>.Instance.RemoveFogOfWar)
                __result = new ExplainedNumber(999999f);
        }
    }

    // Spy network: every settlement counts as inspected.
    [HarmonyPatch(typeof(Settlement), nameof(Settlement.IsInspected), MethodType.Getter)]
    public class SpyNetworkPatch {
        static void Postfix(ref bool __result) {
            // This only ever turns the result to true. With the setting off, the game's own answer
            // is kept.
            if (GlobalSettings<Settings>.Instance.SpyNetwork)
                __result = true;
        }
    }

    // Conversation Success: when ApplyEffects is called on a persuasion task,
    // force moveToNextStageChance and blockRandomOptionChance to 1.0f.
    [HarmonyPatch(typeof(PersuasionTask), "ApplyEffects")]
    public class ConversationSuccessPatch {
        static void Prefix(ref float moveToNextStageChance, ref float blockRandomOptionChance) {
            if (GlobalSettings<Settings>.Instance.ConversationSuccess) {
                // Both are ref parameters, so the original ApplyEffects runs with both chances at
                // 1.0 instead of the values it was called with.
                moveToNextStageChance = 1.0f;
                blockRandomOptionChance = 1.0f;
            }
        }
    }

    // No Judgment: the player's hero never gains power.
    // Blocks all Hero.AddPower calls where the player is the target.
    [HarmonyPatch(typeof(Hero), nameof(Hero.AddPower))]
    public class NoJudgmentPatch {
        static bool Prefix(Hero __instance) {
            if (GlobalSettings<Settings>.Instance.NoJudgment &&
                __instance == Hero.MainHero)
                return false;
            return true;
        }
    }

    // You Lead Siege: when the player's party is in an army led by someone else
    // that is besieging a settlement, the encounter menu is switched to the
    // siege menu so the player can run the siege as a subordinate commander.
    [HarmonyPatch(typeof(DefaultEncounterGameMenuModel), nameof(DefaultEncounterGameMenuModel.GetEncounterMenu))]
    public class PlayerLeadsSiegePatch {
        static void Postfix(ref string __result) {
            if (!GlobalSettings<Settings>.Instance.PlayerLeadsSiege) return;
            // These two siege menus are left alone, so a result that already leads into the siege
            // flow is not rewritten.
            if (__result == "continue_siege_after_attack" ||
                __result == "menu_siege_strategies") return;
            // Check if player is in an army where someone else leads
            if (MobileParty.MainParty.Army != null &&
                MobileParty.MainParty.Army.LeaderParty != MobileParty.MainParty &&
                MobileParty.MainParty.Army.LeaderParty.BesiegedSettlement != null) {
                // Example: the player's party follows another lord's army that is besieging a
                // town, so any other menu the game picked becomes the siege continuation menu. A
                // player-led army, or an army that is not besieging, keeps the original menu.
                __result = "continue_siege_after_attack";
            }
        }
    }

    // Easy stealth: disable battle mode while the mission is in stealth mode.
    // Intercepts Mission.SetMissionMode to prevent switching to Battle mode
    // if the mission is currently in stealth mode.
    [HarmonyPatch(typeof(Mission), nameof(Mission.SetMissionMode))]
    public class EasyStealthPatch {
        static bool Prefix(Mission __instance, MissionMode __0) {
            if (!GlobalSettings<Settings>.Instance.EasyStealth) return true;
            // Block BattleMode transition when in stealth
            if (__instance.Mode == MissionMode.Stealth &&
                __0 == MissionMode.Battle) return false;
            return true; // let everything else through
        }
    }

    // Ello Govena: apply the player's governor perk bonuses to an own town the
    // player is inside while another hero is the actual governor.
    // Optional per-setting flag `PlayerGovernorBonus`.
    [HarmonyPatch(typeof(PerkHelper), nameof(PerkHelper.AddPerkBonusForTown))]
    public class ElloGovenaPatch {
        static void Postfix(PerkObject perk, Town town, ref ExplainedNumber bonuses) {
            if (!GlobalSettings<Settings>.Instance.PlayerGovernorBonus) return;
            // Because of the null-conditional chain, the patch does nothing when the player is
            // outside every settlement or inside a different one.
            if (Hero.MainHero?.CurrentSettlement?.Town != town) return;
            if (town.OwnerClan != Clan.PlayerClan) return;
            if (town.Governor == Hero.MainHero) return; // already set as active governor — nothing to do
            bool isPrimary = perk.PrimaryRole == PartyRole.Governor;
            bool isSecondary = perk.SecondaryRole == PartyRole.Governor;
            if (!isPrimary && !isSecondary) return;
            if (Hero.MainHero.GetPerkValue(perk)) {
                // A perk whose primary and secondary roles are both governor uses its primary
                // bonus.
                float bonus = isPrimary ? perk.PrimaryBonus : perk.SecondaryBonus;
                bonuses.Add(bonus, perk.Name);
            }
        }
    }

    // Ello Govena: in the same case, also report the player's governor perks
    // as active for the town.
    [HarmonyPatch(typeof(PerkHelper), nameof(PerkHelper.GetPerkValueForTown))]
    public class ElloGovenaGetPerkPatch {
        static void Postfix(PerkObject perk, Town town, ref bool __result) {
            // An answer that is already true is kept, so this patch can only turn false into true.
            if (__result) return;
            if (!GlobalSettings<Settings>.Instance.PlayerGovernorBonus) return;
            if (Hero.MainHero?.CurrentSettlement?.Town != town) return;
            if (town.OwnerClan != Clan.PlayerClan) return;
            if (town.Governor == Hero.MainHero) return;
            if (perk.PrimaryRole != PartyRole.Governor && perk.SecondaryRole != PartyRole.Governor) return;
            // The conditions match ElloGovenaPatch, so a perk reported active here is the same one
            // whose bonus that patch adds.
            __result = Hero.MainHero.GetPerkValue(perk);
        }
    }

    // Player Marriage Proposals: When this setting is enabled, the player's hero
    // counts as suitable for marriage when unmarried, active, not a minor
    // faction hero and not already engaged.
    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.GameComponents.DefaultMarriageModel), "IsSuitableForMarriage")]
    public class PlayerMarriageProposalsPatch {
        static void Postfix(Hero maidenOrSuitor, ref bool __result) {
            if (__result) return; // Already eligible
            if (!GlobalSettings<Settings>.Instance.PlayerMarriageProposals) return;
            if (!maidenOrSuitor.IsHumanPlayerCharacter) return; // Only the player
            if (maidenOrSuitor.Spouse != null) return; // Already married
            if (!maidenOrSuitor.IsActive) return; // Dead or inactive
            if (maidenOrSuitor.IsMinorFactionHero) return; // Bandit/mercenary
            // Check if hero is already engaged
            try {
                // Any exception from this lookup is swallowed, and execution then falls through to
                // mark the hero as suitable.
                var cb = TaleWorlds.CampaignSystem.Campaign.Current?.GetCampaignBehavior<TaleWorlds.CampaignSystem.CampaignBehaviors.IMarriageOfferCampaignBehavior>();
                if (cb != null && cb.IsHeroEngaged(maidenOrSuitor)) return;
            }
            catch { }
            // This is reached only when all checks above pass and the engagement lookup failed,
            // found no behavior, or reported the hero as not engaged.
            __result = true;
        }
    }

    // Max Security: set player-owned town Security stat to 100% every time it changes.
    [HarmonyPatch(typeof(Town), nameof(Town.Security), MethodType.Setter)]
    public class MaxSecurityPatch {
        static void Prefix(Town __instance, ref float value) {
            // Every assignment to Security on a player-owned town is replaced with 100 before the
            // setter stores it, whatever the caller passed. Other towns keep the value passed in.
            if (GlobalSettings<Settings>.Instance.MaxSecurity &&
                __instance.OwnerClan == Clan.PlayerClan)
                value = 100f;
        }
    }
}
