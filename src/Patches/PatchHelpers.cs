/*
 * Harmony patches that rewrite campaign and battle results in the player's favour when the
 * matching toggle in the global MCM Settings instance is on. Most are postfixes that take the
 * original return value through __result and overwrite it only for the main party, the main hero,
 * the player clan or a player-controlled agent, so every other caller keeps the original result. A
 * few are prefixes that change an argument before the original runs, or return false so the
 * original is skipped. PatchHelpers holds the clan test used by the wage patches and the refill
 * routine used by all four unlimited-ammo patches. Every patch reads Settings.Instance on each
 * call, so a changed toggle is seen on the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

using Global = MCM.Abstractions.Base.Global;

namespace DRADATO.ExtendedGameSettings.Patches
{
    /// <summary>
    /// Static helpers shared by the patch classes below; they keep no state of their own.
    /// </summary>
    internal static class PatchHelpers
    {
        // Helper method to check if current mobile party belongs to the player's clan
        internal static bool IsPlayerClanParty(MobileParty party)
        {
            // A null party is never the player's; after the main party, any one of the clan, owner
            // or leader links to Clan.PlayerClan is enough, and the null-conditional lookups make
            // a party with no owner or leader fall through to false instead of throwing.
            if (party == null) return false;
            if (party == MobileParty.MainParty) return true; // Main party is always player's

            // Check if party's clan is the player's clan
            if (party.ActualClan == Clan.PlayerClan) return true;
            if (party.Owner?.Clan == Clan.PlayerClan) return true;
            if (party.LeaderHero?.Clan == Clan.PlayerClan) return true;

            return false;
        }

        internal static bool TryGetPlayerAttacker(Blow blow, out Agent attacker)
        {
            attacker = null;
            // attacker is cleared first so a false result always leaves it null; a missing mission
            // or a negative OwnerId is treated as a blow with no attacker agent.
            if (Mission.Current == null || blow.OwnerId < 0) return false;

            attacker = Mission.Current.FindAgentWithIndex(blow.OwnerId);
            // True only when the owner agent exists and is controlled by the player right now;
            // being on the player's team is not enough here.
            return attacker != null && attacker.IsPlayerControlled;
        }

        internal static void RefillAmmo(Agent agent, EquipmentIndex slotIndex)
        {
            if (agent == null) return;
            if (slotIndex == EquipmentIndex.None) return;
            // Only indices 0 through 4 pass, the same range the loop in UnlimitedAmmoPatch walks,
            // so Equipment is never indexed outside it.
            if ((int)slotIndex < 0 || (int)slotIndex >= 5) return;

            MissionWeapon slot = agent.Equipment[slotIndex];
            if (slot.IsEmpty) return;

            // ModifiedMaxAmount is the slot's maximum after item modifiers; a slot whose maximum
            // is zero or less is left as it is.
            short ammo = slot.ModifiedMaxAmount;
            if (ammo <= 0) return;

            // Overwrites the current count with the maximum, so for example a slot at 3 of 30 goes
            // straight back to 30.
            agent.SetWeaponAmountInSlot(slotIndex, ammo, true);
        }
    }

    /// <summary>
    /// Replaces the main party's computed speed with the fixed SuperSpeedValue, discarding every
    /// modifier in the original result; other parties keep their own speed.
    /// </summary>
    [HarmonyPatch(typeof(MobileParty), "Speed", MethodType.Getter)]
    public class PartySpeedPatch
    {
        static void Postfix(MobileParty __instance, ref float __result)
        {
            if (__instance == MobileParty.MainParty && Global.GlobalSettings<Settings>.Instance.SuperSpeed)
            {
                __result = Global.GlobalSettings<Settings>.Instance.SuperSpeedValue;
            }
        }
    }

    /// <summary>
    /// The size cap is read through this getter, its explainer and two model methods, so all four
    /// are patched to keep the number and its tooltip in agreement; each one touches only the main
    /// party.
    /// </summary>
    [HarmonyPatch(typeof(PartyBase), "PartySizeLimit", MethodType.Getter)]
    public class PartyBaseSizeLimitPatch
    {
        static void Postfix(PartyBase __instance, ref int __result)
        {
            if (Global.GlobalSettings<Settings>.Instance.ArmyOfOne)
            {
                if (__instance?.MobileParty == MobileParty.MainParty)
                    __result = Global.GlobalSettings<Settings>.Instance.ArmyOfOneSize;
            }
        }
    }

    [HarmonyPatch(typeof(PartyBase), "PartySizeLimitExplainer", MethodType.Getter)]
    public class PartyBaseSizeLimitExplainerPatch
    {
        static void Postfix(PartyBase __instance, ref ExplainedNumber __result)
        {
            if (Global.GlobalSettings<Settings>.Instance.ArmyOfOne)
            {
                // A fresh ExplainedNumber replaces the original, so earlier explanation lines are
                // dropped while IncludeDescriptions is carried over for the tooltip.
                if (__instance?.MobileParty == MobileParty.MainParty)
                    __result = new ExplainedNumber(Global.GlobalSettings<Settings>.Instance.ArmyOfOneSize, __result.IncludeDescriptions);
            }
        }
    }

    /// <summary>
    /// Same override at the default size limit model; Harmony binds the party argument by its
    /// parameter name, and the main party is reached through its MobileParty.
    /// </summary>
    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.GameComponents.DefaultPartySizeLimitModel), "GetPartyMemberSizeLimit")]
    public class PartySizeLimitModelPatch
    {
        static void Postfix(PartyBase party, ref ExplainedNumber __result)
        {
            if (Global.GlobalSettings<Settings>.Instance.ArmyOfOne)
            {
                if (party?.MobileParty == MobileParty.MainParty)
                    __result = new ExplainedNumber(Global.GlobalSettings<Settings>.Instance.ArmyOfOneSize, __result.IncludeDescriptions);
            }
        }
    }

    /// <summary>
    /// Mobile-party form of the model calculation; the argument is already a MobileParty, so it is
    /// compared with the main party directly.
    /// </summary>
    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.GameComponents.DefaultPartySizeLimitModel), "CalculateMobilePartyMemberSizeLimit")]
    public class MobilePartySizeLimitModelPatch
    {
        static void Postfix(MobileParty party, ref ExplainedNumber __result)
        {
            if (Global.GlobalSettings<Settings>.Instance.ArmyOfOne)
            {
                if (party == MobileParty.MainParty)
                    __result = new ExplainedNumber(Global.GlobalSettings<Settings>.Instance.ArmyOfOneSize, __result.IncludeDescriptions);
            }
        }
    }

    /// <summary>
    /// Forces the main party's food change to zero, so its food stock neither rises nor falls while
    /// the toggle is on.
    /// </summary>
    [HarmonyPatch(typeof(MobileParty), "FoodChange", MethodType.Getter)]
    public class FoodChangePatch
    {
        static void Postfix(MobileParty __instance, ref float __result)
        {
            if (__instance == MobileParty.MainParty && Global.GlobalSettings<Settings>.Instance.NeverHungry)
            {
                __result = 0f;
            }
        }
    }

    [HarmonyPatch(typeof(MobileParty), "InventoryCapacity", MethodType.Getter)]
    public class InventoryCapacityPatch
    {
        static void Postfix(MobileParty __instance, ref int __result)
        {
            if (__instance == MobileParty.MainParty)
            {
                // Either toggle is enough: UnlimitedCargo applies everywhere, UnlimitedShipCargo
                // only while IsCurrentlyAtSea is true; with only the ship toggle on, a party back
                // on land gets its normal capacity on the next read.
                if (Global.GlobalSettings<Settings>.Instance.UnlimitedCargo ||
                    (Global.GlobalSettings<Settings>.Instance.UnlimitedShipCargo && __instance.IsCurrentlyAtSea))
                {
                    __result = 999999;
                }
            }
        }
    }

    /// <summary>
    /// Reports the main party as not visible; LeaveMeAloneAttackDecisionPatch works with this by
    /// also vetoing AI attack decisions aimed at it.
    /// </summary>
    [HarmonyPatch(typeof(MobileParty), "IsVisible", MethodType.Getter)]
    public class LeaveMeAlonePatch
    {
        static void Postfix(MobileParty __instance, ref bool __result)
        {
            if (Global.GlobalSettings<Settings>.Instance.LeaveMeAlone && __instance == MobileParty.MainParty)
            {
                __result = false;
            }
        }
    }

    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.GameComponents.DefaultMobilePartyAIModel), "ShouldConsiderAttacking")]
    public class LeaveMeAloneAttackDecisionPatch
    {
        static void Postfix(MobileParty party, MobileParty targetParty, ref bool __result)
        {
            // Returns early when the AI has already decided not to attack, so this patch only ever
            // turns true into false, never the reverse.
            if (!__result || !Global.GlobalSettings<Settings>.Instance.LeaveMeAlone) return;

            // Attack decisions made by the main party itself are left as computed.
            if (targetParty == MobileParty.MainParty && party != MobileParty.MainParty)
            {
                __result = false;
            }
        }
    }

    /// <summary>
    /// Wages come through this property, the wage model and the clan finance model; all three are
    /// zeroed for the same set of parties, so every route returns zero.
    /// </summary>
    [HarmonyPatch(typeof(MobileParty), "TotalWage", MethodType.Getter)]
    public class WagePatch
    {
        static void Postfix(MobileParty __instance, ref int __result)
        {
            // Apply to ALL player clan parties, not just main party
            if (Global.GlobalSettings<Settings>.Instance.FreeFollowers && PatchHelpers.IsPlayerClanParty(__instance))
            {
                __result = 0;
            }
        }
    }

    /// <summary>
    /// Model version: the total becomes a zero ExplainedNumber that keeps IncludeDescriptions, so a
    /// tooltip shows only the zero and no breakdown lines.
    /// </summary>
    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.GameComponents.DefaultPartyWageModel), "GetTotalWage")]
    public class PartyWageModelPatch
    {
        static void Postfix(MobileParty mobileParty, ref ExplainedNumber __result)
        {
            if (Global.GlobalSettings<Settings>.Instance.FreeFollowers &&
                PatchHelpers.IsPlayerClanParty(mobileParty))
            {
                __result = new ExplainedNumber(0f, __result.IncludeDescriptions);
            }
        }
    }

    /// <summary>
    /// Finance model version, which returns a plain int rather than an ExplainedNumber.
    /// </summary>
    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.GameComponents.DefaultClanFinanceModel), "CalculatePartyWage")]
    public class PartyWageFinancePatch
    {
        static void Postfix(MobileParty mobileParty, ref int __result)
        {
            if (Global.GlobalSettings<Settings>.Instance.FreeFollowers &&
                PatchHelpers.IsPlayerClanParty(mobileParty))
            {
                __result = 0;
            }
        }
    }

    /// <summary>
    /// Every price returned by this model becomes 1 while the toggle is on; there is no check on
    /// the workshop or the buyer.
    /// </summary>
    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.GameComponents.DefaultWorkshopModel), "GetCostForPlayer")]
    public class WorkshopCostPatch
    {
        static void Postfix(ref int __result)
        {
            if (Global.GlobalSettings<Settings>.Instance.FreeWorkshops)
            {
                __result = 1;
            }
        }
    }

    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.Settlements.Workshops.Workshop), "ProfitMade", MethodType.Getter)]
    public class WorkshopProfitPatch
    {
        static void Postfix(TaleWorlds.CampaignSystem.Settlements.Workshops.Workshop __instance, ref int __result)
        {
            // Only a zero or negative profit is raised, and only for workshops owned by the main
            // hero; a workshop reporting -40 returns WastedPotentialProfit, while one reporting
            // 120 keeps 120.
            if (Global.GlobalSettings<Settings>.Instance.WastedPotential &&
                __instance.Owner == Hero.MainHero &&
                __result <= 0)
            {
                __result = Global.GlobalSettings<Settings>.Instance.WastedPotentialProfit;
            }
        }
    }

    /// <summary>
    /// Forces barter offers made by the main hero to count as acceptable; offers from anyone else
    /// keep the original verdict.
    /// </summary>
    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.BarterSystem.BarterManager), "IsOfferAcceptable")]
    public class BarterAcceptPatch
    {
        static void Postfix(TaleWorlds.CampaignSystem.BarterSystem.BarterData args, ref bool __result)
        {
            // The settings instance is read with a null-conditional and defaults to off, so a
            // missing instance leaves barter results unchanged.
            if ((Global.GlobalSettings<Settings>.Instance?.AIAcceptsBarter ?? false) && Hero.MainHero != null)
            {
                if (args?.OffererHero == Hero.MainHero)
                {
                    __result = true;
                }
            }
        }
    }

    /// <summary>
    /// Prefix that rewrites the value about to be stored as the main hero's stamina to that hero's
    /// maximum, so every spend stores the full amount back.
    /// </summary>
    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.CampaignBehaviors.CraftingCampaignBehavior), "SetHeroCraftingStamina")]
    public class SmithingEnergyPatch
    {
        static void Prefix(Hero hero, ref int value)
        {
            if (Global.GlobalSettings<Settings>.Instance.UnlimitedSmithingEnergy && hero == Hero.MainHero)
            {
                try
                {
                    // Use ICraftingCampaignBehavior interface to get max stamina
                    var campaignBehavior = Campaign.Current?.GetCampaignBehavior<ICraftingCampaignBehavior>();
                    if (campaignBehavior != null)
                    {
                        // If the behavior is missing or the lookup throws, value stays as the
                        // caller passed it and the original stores that.
                        value = campaignBehavior.GetMaxHeroCraftingStamina(hero);
                    }
                }
                catch { }
            }
        }
    }

    /// <summary>
    /// The explicit parameter types select the overload that takes a PartyBase and an int.
    /// </summary>
    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.CharacterDevelopment.SkillLevelingManager), "OnTradeProfitMade", new Type[] { typeof(PartyBase), typeof(int) })]
    public class TradeXPPatch
    {
        static void Postfix(PartyBase party, int tradeProfit)
        {
            // Grant Trade XP equal to trade profit when "Easy Trade XP" is enabled
            if (Global.GlobalSettings<Settings>.Instance.EasyTradeXP &&
                tradeProfit > 0 &&
                Hero.MainHero != null &&
                party == PartyBase.MainParty)
            {
                // Added on top of whatever XP the original already granted, so a sale with 150
                // profit adds 150 more Trade XP; zero or negative profit adds nothing.
                Hero.MainHero.AddSkillXp(DefaultSkills.Trade, tradeProfit);
            }
        }
    }

    /// <summary>
    /// The check does not look at the party, so when enabled every party's upgrades skip the item
    /// requirement, not only the player's.
    /// </summary>
    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.GameComponents.DefaultPartyTroopUpgradeModel), "DoesPartyHaveRequiredItemsForUpgrade")]
    public class HorseRequirementsPatch
    {
        static bool Prefix(ref bool __result)
        {
            // Return true to bypass vanilla horse/item requirements when enabled
            if (Global.GlobalSettings<Settings>.Instance.DisableHorseRequirements)
            {
                __result = true;
                return false; // Skip original method
            }

            return true; // Continue with original method
        }
    }

    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.CharacterDevelopment.HeroDeveloper), "AddPerk")]
    public class BothPerksPatch
    {
        static void Postfix(TaleWorlds.CampaignSystem.CharacterDevelopment.HeroDeveloper __instance, TaleWorlds.CampaignSystem.CharacterDevelopment.PerkObject perk)
        {
            if (!Global.GlobalSettings<Settings>.Instance.GrantBothPerks || _applyingAlternate)
                return;

            // Check if this is the player's clan (works for hired companions and clan members)
            Hero hero = __instance.Hero;
            // Clan membership is the only filter, so the main hero and every companion or member
            // of the player clan qualify.
            if (hero?.Clan != Clan.PlayerClan)
                return;
            
            try
            {
                // Get the skill this perk belongs to
                var skill = perk.Skill;
                float level = perk.RequiredSkillValue;

                // Find the other perk for this skill at this level
                var alternatePerk = TaleWorlds.CampaignSystem.CharacterDevelopment.PerkObject.All.FirstOrDefault(p =>
                    p.Skill == skill &&
                    p.RequiredSkillValue == level &&
                    p != perk &&
                    !hero.GetPerkValue(p));

                if (alternatePerk != null)
                {
                    // Grant the alternate perk; the flag prevents infinite recursion
                    _applyingAlternate = true;
                    __instance.AddPerk(alternatePerk);
                    _applyingAlternate = false;
                }
            }
            catch
            {
                // Clears the static flag if the lookup or the nested AddPerk throws, so later perk
                // additions are not all skipped by the guard.
                _applyingAlternate = false;
            }
        }

        /// <summary>
        /// Static and shared by every hero; it is true only while the nested AddPerk call runs.
        /// </summary>
        private static bool _applyingAlternate = false;
    }

    /// <summary>
    /// Makes IsOpened return true for every call while enabled, whatever arguments the original
    /// received.
    /// </summary>
    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.CampaignBehaviors.CraftingCampaignBehavior), "IsOpened")]
    public class LearnSmithingPatch
    {
        static void Postfix(ref bool __result)
        {
            if (Global.GlobalSettings<Settings>.Instance.LearnAllSmithing)
            {
                __result = true;
            }
        }
    }

    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.Actions.AddCompanionAction), "Apply")]
    public class ResetCompanionPerksPatch
    {
        static void Postfix(Hero companion)
        {
            // Runs after a companion has been added; a null companion or one without a
            // HeroDeveloper is skipped.
            if (!Global.GlobalSettings<Settings>.Instance.ResetCompanionPerks ||
                companion?.HeroDeveloper == null) return;

            // Don't reset player perks
            if (companion == Hero.MainHero) return;

            try
            {
                // The non-public setter is looked up by name through reflection each time a
                // companion is added; a null lookup skips the Invoke for every perk.
                var setPerkMethod = typeof(Hero).GetMethod("SetPerkValueInternal",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                int perksReset = 0;
                foreach (var perk in TaleWorlds.CampaignSystem.CharacterDevelopment.PerkObject.All)
                {
                    if (companion.GetPerkValue(perk))
                    {
                        if (setPerkMethod != null)
                        {
                            setPerkMethod.Invoke(companion, new object[] { perk, false });
                        }
                        // Each held perk is traded for one unspent focus point, so a companion
                        // holding 4 perks gains 4 focus points and the message reports 4.
                        companion.HeroDeveloper.UnspentFocusPoints++;
                        perksReset++;
                    }
                }

                if (perksReset > 0)
                {
                    InformationManager.DisplayMessage(new InformationMessage(
                        $"[DRADATO] Reset {perksReset} perks for companion {companion.Name}",
                        Colors.Green));
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// Replaces the player clan's companion limit with CompanionLimitValue; other clans keep their
    /// own limits.
    /// </summary>
    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.Clan), "CompanionLimit", MethodType.Getter)]
    public class CompanionLimitPatch
    {
        static void Postfix(TaleWorlds.CampaignSystem.Clan __instance, ref int __result)
        {
            if (__instance == Clan.PlayerClan && Global.GlobalSettings<Settings>.Instance.ThousandCompanions)
            {
                __result = Global.GlobalSettings<Settings>.Instance.CompanionLimitValue;
            }
        }
    }

    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.Election.SettlementClaimantDecision), "DetermineInitialCandidates")]
    public class PlayerInVotesPatch
    {
        static void Postfix(ref System.Collections.Generic.IEnumerable<TaleWorlds.CampaignSystem.Election.DecisionOutcome> __result)
        {
            if (!Global.GlobalSettings<Settings>.Instance.PlayerInVotes || Clan.PlayerClan == null)
                return;

            // The candidate sequence is copied into a list so it can be searched and then
            // extended.
            var list = __result.ToList();

            // Check if player is already in candidates
            if (!list.Any(o =>
                o is TaleWorlds.CampaignSystem.Election.SettlementClaimantDecision.ClanAsDecisionOutcome clanOutcome &&
                clanOutcome.Clan == Clan.PlayerClan))
            {
                list.Add(new TaleWorlds.CampaignSystem.Election.SettlementClaimantDecision.ClanAsDecisionOutcome(Clan.PlayerClan));
                __result = list;
            }
        }
    }

    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.GameComponents.DefaultSettlementLoyaltyModel), "CalculateLoyaltyChange")]
    public class CultureLoyaltyPatch
    {
        static void Postfix(TaleWorlds.CampaignSystem.Settlements.Town town, ref ExplainedNumber __result)
        {
            if (Global.GlobalSettings<Settings>.Instance.PlayerCultureAffectsLoyalty)
            {
                // Add a flat loyalty bonus to towns owned by the player's clan
                if (town.OwnerClan == Clan.PlayerClan)
                {
                    // Adds a flat 3 as an extra explained line on each loyalty calculation for a
                    // town owned by the player clan, so a change of -2 becomes +1; other towns are
                    // untouched.
                    __result.Add(3f, new TextObject("DRADATO: Culture Effect Removed"));
                }
            }
        }
    }

    /// <summary>
    /// The bare attribute makes Harmony take its targets from TargetMethods, and the single Prefix
    /// below is attached to each listed DeclareWarAction method.
    /// </summary>
    [HarmonyPatch]
    public class PreventWarPatch
    {
        static IEnumerable<MethodBase> TargetMethods()
        {
            // Patch the main War declaration method
            yield return AccessTools.Method(typeof(TaleWorlds.CampaignSystem.Actions.DeclareWarAction), "ApplyByKingdomDecision");
            yield return AccessTools.Method(typeof(TaleWorlds.CampaignSystem.Actions.DeclareWarAction), "ApplyByDefault");
            yield return AccessTools.Method(typeof(TaleWorlds.CampaignSystem.Actions.DeclareWarAction), "ApplyByPlayerHostility");
            yield return AccessTools.Method(typeof(TaleWorlds.CampaignSystem.Actions.DeclareWarAction), "ApplyByRebellion");
            yield return AccessTools.Method(typeof(TaleWorlds.CampaignSystem.Actions.DeclareWarAction), "ApplyByCrimeRatingChange");
            yield return AccessTools.Method(typeof(TaleWorlds.CampaignSystem.Actions.DeclareWarAction), "ApplyByKingdomCreation");
            yield return AccessTools.Method(typeof(TaleWorlds.CampaignSystem.Actions.DeclareWarAction), "ApplyByClaimOnThrone");
            yield return AccessTools.Method(typeof(TaleWorlds.CampaignSystem.Actions.DeclareWarAction), "ApplyByCallToWarAgreement");
        }

        /// <summary>
        /// Harmony binds faction1 and faction2 by name, so each listed target must take parameters
        /// with those names.
        /// </summary>
        static bool Prefix(TaleWorlds.CampaignSystem.IFaction faction1, TaleWorlds.CampaignSystem.IFaction faction2)
        {
            // Only prevent if player is involved (protecting player from wars)
            try
            {
                if (Global.GlobalSettings<Settings>.Instance.PeaceAndSecurity)
                {
                    if (Hero.MainHero?.MapFaction != null)
                    {
                        // Blocks any declaration with the player's map faction on either side,
                        // whichever target was called, and shows the message once per blocked
                        // call; wars between other factions go ahead.
                        if (faction1 == Hero.MainHero.MapFaction || faction2 == Hero.MainHero.MapFaction)
                        {
                            InformationManager.DisplayMessage(new InformationMessage("[DRADATO] Peace & Security prevented war declaration", Colors.Green));
                            return false; // Prevent war involving player
                        }
                    }
                }
            }
            catch { }

            // An exception during the check also lands here, so the declaration then proceeds as
            // normal.
            return true;
        }
    }

    // === Combat Settings Patches ===

    [HarmonyPatch(typeof(TaleWorlds.MountAndBlade.Agent), "RegisterBlow")]
    public class OneHitKillPatch
    {
        static void Prefix(Agent __instance, ref Blow blow)
        {
            if (!Global.GlobalSettings<Settings>.Instance.OneHitKills) return;

            // One-hit kills for player (maximizes damage output)
            var attacker = blow.OwnerId >= 0 ? Mission.Current?.FindAgentWithIndex(blow.OwnerId) : null;
            // The attacker is looked up from the blow's OwnerId; a negative id or no current
            // mission gives no attacker and the blow is unchanged.
            if (attacker != null)
            {
                // Covers the player-controlled agent and every agent on the player's team, so
                // blows from allied troops are raised too; because blow is passed by ref, the
                // change reaches the original RegisterBlow.
                if (attacker.IsPlayerControlled || (attacker.Team?.IsPlayerTeam ?? false))
                {
                    // Always use maximum damage for one-hit kills
                    blow.InflictedDamage = 9999;
                }
            }
        }
    }

    [HarmonyPatch(typeof(TaleWorlds.MountAndBlade.Agent), "HandleBlow")]
    public class InvulnerablePatch
    {
        /// <summary>
        /// [HarmonyArgument(0)] binds the original's first argument to blow by position rather than
        /// by name.
        /// </summary>
        static bool Prefix(Agent __instance, [HarmonyArgument(0)] ref Blow blow, ref AttackCollisionData collisionData)
        {
            // Returning false skips everything HandleBlow would do for a blow against the player
            // agent, not only the health loss; blows against other agents are handled normally.
            if (Global.GlobalSettings<Settings>.Instance.Invulnerable && __instance.IsPlayerControlled)
            {
                // Player takes zero damage
                return false; // Skip original method
            }
            return true; // Continue with original
        }
    }

    [HarmonyPatch(typeof(Mission), "OnAgentShootMissile")]
    public class UnlimitedAmmoPatch
    {
        static void Postfix(Mission __instance, Agent shooterAgent, EquipmentIndex weaponIndex, Vec3 position, Vec3 velocity, Mat3 orientation, bool hasRigidBody, int forcedMissileIndex)
        {
            try
            {
                // Runs after each missile is shot and tops up every ranged weapon or ammunition
                // slot from 0 through 4 of the player agent, not only the slot that fired; any
                // exception is caught inside the patch.
                if (!Global.GlobalSettings<Settings>.Instance.UnlimitedAmmo) return;
                if (shooterAgent == null || !shooterAgent.IsPlayerControlled) return;

                for (EquipmentIndex slotIndex = EquipmentIndex.Weapon0; (int)slotIndex < 5; slotIndex++)
                {
                    MissionWeapon slot = shooterAgent.Equipment[slotIndex];
                    if (slot.IsEmpty) continue;

                    WeaponComponentData weaponData = slot.CurrentUsageItem;
                    if (weaponData == null) continue;
                    // Slots holding neither a ranged weapon nor ammunition, such as melee weapons,
                    // are skipped.
                    if (!weaponData.IsRangedWeapon && !weaponData.IsAmmo) continue;

                    PatchHelpers.RefillAmmo(shooterAgent, slotIndex);
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// Refills the slot the game has just drawn ammunition from, after the original has lowered its
    /// count.
    /// </summary>
    [HarmonyPatch(typeof(Agent), "OnWeaponAmmoConsume")]
    public class UnlimitedAmmoConsumePatch
    {
        static void Postfix(Agent __instance, EquipmentIndex slotIndex, short totalAmmo)
        {
            if (!Global.GlobalSettings<Settings>.Instance.UnlimitedAmmo) return;
            if (__instance == null || !__instance.IsPlayerControlled) return;

            PatchHelpers.RefillAmmo(__instance, slotIndex);
        }
    }

    /// <summary>
    /// Same refill when ammunition is removed from a slot of the player agent.
    /// </summary>
    [HarmonyPatch(typeof(Agent), "OnWeaponAmmoRemoved")]
    public class UnlimitedAmmoRemovedPatch
    {
        static void Postfix(Agent __instance, EquipmentIndex slotIndex)
        {
            if (!Global.GlobalSettings<Settings>.Instance.UnlimitedAmmo) return;
            if (__instance == null || !__instance.IsPlayerControlled) return;

            PatchHelpers.RefillAmmo(__instance, slotIndex);
        }
    }

    [HarmonyPatch(typeof(Agent), "OnWeaponAmmoReload")]
    public class UnlimitedAmmoReloadPatch
    {
        static void Postfix(Agent __instance, EquipmentIndex slotIndex, EquipmentIndex ammoSlotIndex, short totalAmmo)
        {
            if (!Global.GlobalSettings<Settings>.Instance.UnlimitedAmmo) return;
            if (__instance == null || !__instance.IsPlayerControlled) return;

            // Refills ammoSlotIndex, the slot the reload drew from, rather than slotIndex, the
            // weapon being reloaded.
            PatchHelpers.RefillAmmo(__instance, ammoSlotIndex);
        }
    }

    [HarmonyPatch(typeof(Agent), "RegisterBlow")]
    public class FallDamagePatch
    {
        /// <summary>
        /// blow is taken by value, so this prefix only reads it; it shares RegisterBlow with
        /// OneHitKillPatch, and returning false stops the original from running, which drops the
        /// blow.
        /// </summary>
        static bool Prefix(Agent __instance, Blow blow)
        {
            try
            {
                // Fall damage is blocked when FallDamageEnabled is false, and only for the
                // player-controlled agent; any exception lets the blow through.
                if (!Global.GlobalSettings<Settings>.Instance.FallDamageEnabled)
                {
                    if (__instance.IsPlayerControlled && blow.IsFallDamage)
                    {
                        return false; // Skip fall damage for player
                    }
                }
            }
            catch { }
            return true; // Continue with original method
        }
    }
}
