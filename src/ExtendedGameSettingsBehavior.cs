/*
 * Hooks the game's daily, hourly, session-start, per-clan daily, settlement-left and
 * kingdom-decision events, and applies player-side features to the campaign, each gated by a flag
 * read from the MCM global settings. These features cover gold, healing, town stat boosts, skill
 * and relation raising, smithing unlocks, automatic policy adoption and a one-shot perk reset.
 * Most handlers wrap their work in try/catch, so a failure shows a red in-game message instead of
 * escaping the event. Several features reach private game fields or methods by name through
 * reflection and do nothing when that member is not found. The only state kept between calls is
 * the flag that limits the perk reset to one run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Buildings;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using MCM.Abstractions.Base.Global;

namespace DRADATO.ExtendedGameSettings
{
    public class ExtendedGameSettingsBehavior : CampaignBehaviorBase
    {
        /// <summary>
        /// Set after the first perk reset, so later daily ticks skip it even if the setting is
        /// switched on again. SyncData stores nothing, so the flag is not written to the save and
        /// starts false for each new behavior instance.
        /// </summary>
        private bool _resetPlayerPerksExecuted;

        /// <summary>
        /// Looked up on every access instead of being kept in a field, so each handler reads
        /// whatever settings instance MCM currently holds.
        /// </summary>
        private Settings Settings => GlobalSettings<Settings>.Instance;

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, OnDailyTick);
            CampaignEvents.HourlyTickEvent.AddNonSerializedListener(this, OnHourlyTick);
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
            CampaignEvents.DailyTickClanEvent.AddNonSerializedListener(this, OnDailyTickClan);
            CampaignEvents.OnSettlementLeftEvent.AddNonSerializedListener(this, OnSettlementLeft);
            CampaignEvents.KingdomDecisionAdded.AddNonSerializedListener(this, OnKingdomDecisionAdded);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private void OnSessionLaunched(CampaignGameStarter starter)
        {
            ApplySessionStartEffects();
        }

        private void OnDailyTick()
        {
            try
            {
				// The amount is added to the hero's gold every game day, not set as a total. The
				// N0 format groups thousands, so 10000 prints as 10,000 in an English culture.
				if (Settings.UnlimitedCash && Hero.MainHero != null)
				{
					Hero.MainHero.ChangeHeroGold(Settings.DailyCashAmount);
					InformationManager.DisplayMessage(new InformationMessage(
						$"[DRADATO] +{Settings.DailyCashAmount:N0} gold from Unlimited Cash Flow",
						Colors.Green));
				}

                if (Settings.InstantHealing)
                {
                    HealPlayerPartyFully();
                }

                // Runs every day whatever the settings are, because each town bonus inside checks
                // its own flag.
                ApplySettlementDailyBonuses();

                if (Settings.KnowItAll)
                {
                    SetAllSkillsToKnowItAllLevel();
                }

                if (Settings.MaxReputation)
                {
                    SetMaxReputationWithAll();
                }

                // Runs at most once per behavior instance. The setting is also switched back off
                // so the menu no longer shows it as pending. The flag is set even when no reset
                // route was found, because ResetPlayerPerks reports that case by message instead
                // of by exception.
                if (Settings.ResetPlayerPerks && !_resetPlayerPerksExecuted)
                {
                    ResetPlayerPerks();
                    _resetPlayerPerksExecuted = true;
                    Settings.ResetPlayerPerks = false; // turn off
                }
            }
            catch (Exception ex)
            {
                // All daily features share one try block, so an exception in one skips the
                // features after it for that day. The error is shown to the player instead of
                // rethrown.
                InformationManager.DisplayMessage(new InformationMessage($"[DRADATO] Error in daily tick: {ex.Message}", Colors.Red));
            }
        }

        private void OnHourlyTick()
        {
            try
            {
				if (Settings.EarlyWarning)
				{
					CheckUpcomingWars();
				}
            }
            catch (Exception ex)
            {
                InformationManager.DisplayMessage(new InformationMessage($"[DRADATO] Error in hourly tick: {ex.Message}", Colors.Red));
            }
        }

        private void OnKingdomDecisionAdded(KingdomDecision decision, bool isPlayerInvolved)
        {
            try
            {
				if (!Settings.Dictator)
				{
					return;
				}

                // Only handle policy decisions and immediately apply them for the player's kingdom.
                if (!(decision is KingdomPolicyDecision policyDecision))
                {
                    return;
                }

                // The null-conditional chain covers a hero with no clan and a clan outside any
                // kingdom. Decisions in other kingdoms are left to the game's normal handling.
                var mainKingdom = Hero.MainHero?.Clan?.Kingdom;
                if (mainKingdom == null || policyDecision.Kingdom != mainKingdom)
                {
                    return;
                }

                // Apply the chosen policy immediately (equivalent to "approving" it).
                try
                {
                    // Adopts or abolishes the policy as proposed, without waiting for a vote, and
                    // closes the decision. Any exception here, including one from building the
                    // message, is swallowed by the empty catch below.
                    if (policyDecision.IsInvertedDecision)
                    {
                        policyDecision.Kingdom.RemovePolicy(policyDecision.Policy);
                    }
                    else
                    {
                        policyDecision.Kingdom.AddPolicy(policyDecision.Policy);
                    }
                    policyDecision.Kingdom.RemoveDecision(policyDecision);
                    InformationManager.DisplayMessage(new InformationMessage(
                        $"[DRADATO] Dictator: Policy '{policyDecision.Policy.Name}' approved automatically",
                        Colors.Green));
                }
                catch
                {
                    // Ignore if not applicable in current game version.
                }
            }
            catch
            {
                // Ignore errors silently to avoid spam
            }
        }

        private void OnDailyTickClan(Clan clan)
        {
            // This event fires once for every clan each day. Only the player's clan triggers the
            // unlock, which adds just the missing entries and so can run repeatedly.
            if (clan == Clan.PlayerClan)
            {
				if (Settings.LearnAllSmithing)
				{
					UnlockAllSmithingParts();
				}
            }
        }

        private void OnSettlementLeft(MobileParty party, Settlement settlement)
        {
            if (party == MobileParty.MainParty)
            {
				_ = Settings.PlayerGovernorBonus;
            }
        }

        #region Feature Implementations

        /// <summary>
        /// Called once per session from OnSessionLaunched. The number in the message comes from
        /// GetActiveFeatureCount.
        /// </summary>
        private void ApplySessionStartEffects()
        {
            try
            {
				if (Settings.LearnAllSmithing)
				{
					UnlockAllSmithingParts();
				}

				InformationManager.DisplayMessage(new InformationMessage(
					$"[DRADATO] Extended Game Settings loaded - {GetActiveFeatureCount()} features active",
					Colors.Cyan));
            }
            catch (Exception ex)
            {
                InformationManager.DisplayMessage(new InformationMessage($"[DRADATO] Error in session start: {ex.Message}", Colors.Red));
            }
        }

        private void HealPlayerPartyFully()
        {
            if (MobileParty.MainParty?.MemberRoster == null) return;

            int healedCount = 0;
            // ToList takes a snapshot, so the live roster can be changed inside the loop without
            // breaking the enumeration.
            var troopRoster = MobileParty.MainParty.MemberRoster.GetTroopRoster().ToList();

            foreach (var troopElement in troopRoster)
            {
                // Only entries with wounded members are touched. Each entry adds its whole wounded
                // number to the count, so 12 wounded spearmen add 12.
                if (troopElement.Character != null && troopElement.WoundedNumber > 0)
                {
                    int troopIndex = MobileParty.MainParty.MemberRoster.FindIndexOfTroop(troopElement.Character);
                    if (troopIndex >= 0)
                    {
                        MobileParty.MainParty.MemberRoster.AddToCountsAtIndex(troopIndex, 0, -troopElement.WoundedNumber, 0);
                        healedCount += troopElement.WoundedNumber;
                    }
                }
            }

            // Heroes are handled separately by raising HitPoints. This query reads the live roster
            // again after the loop above has run.
            var heroes = MobileParty.MainParty.MemberRoster.GetTroopRoster()
                .Where(t => t.Character?.IsHero == true)
                .Select(t => t.Character.HeroObject)
                .Where(h => h != null);

            foreach (var hero in heroes)
            {
                // Only heroes below their maximum are raised and counted, so a fully healthy party
                // produces no message.
                if (hero.HitPoints < hero.CharacterObject.MaxHitPoints())
                {
                    hero.HitPoints = hero.CharacterObject.MaxHitPoints();
                    healedCount++;
                }
            }

            if (healedCount > 0)
            {
                InformationManager.DisplayMessage(new InformationMessage(
                    $"[DRADATO] Dr Feel Good healed {healedCount} units",
                    Colors.Green));
            }
        }

        private void ApplySettlementDailyBonuses()
        {
            if (Hero.MainHero?.Clan == null) return;

			// Covers every settlement the clan owns. Settlements without a Town component are
			// skipped.
			foreach (var settlement in Hero.MainHero.Clan.Settlements)
			{
				if (settlement?.Town == null) continue;

                // Each settlement gets its own try, so a failure in one town does not stop the
                // bonuses for the rest.
                try
                {
                    bool anyChange = false;

					if (Settings.ProsperityBonus)
					{
						// Prosperity is capped at 10000 and loyalty at 100. For example,
						// prosperity 9950 with a bonus of 100 becomes 10000, not 10050. Food
						// stocks get no cap here.
						settlement.Town.Prosperity = Math.Min(settlement.Town.Prosperity + Settings.ProsperityBonusAmount, 10000f);
						anyChange = true;
					}

					if (Settings.LoyaltyBonus)
					{
						settlement.Town.Loyalty = Math.Min(settlement.Town.Loyalty + Settings.LoyaltyBonusAmount, 100f);
						anyChange = true;
					}

					if (Settings.FoodBonus)
					{
						settlement.Town.FoodStocks += Settings.FoodBonusAmount;
						anyChange = true;
					}

					if (Settings.MaxSecurity)
					{
						settlement.Town.Security = 100f;
					}

					if (Settings.MilitiaBonus)
					{
						try
						{
							// Militia is read and written through a private field found by name.
							// If the field is missing, nothing happens. If it does not hold a
							// float, the cast throws and the empty catch swallows it.
							var militiaField = settlement.Town.GetType().GetField("_militia", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
							if (militiaField != null)
							{
								float currentMilitia = (float)militiaField.GetValue(settlement.Town);
								militiaField.SetValue(settlement.Town, currentMilitia + Settings.MilitiaBonusAmount);
								anyChange = true;
							}
						}
						catch { }
					}

					if (Settings.MaxConstruction)
					{
						// ToList copies the in-progress list before each building's progress is
						// set to 1.0.
						foreach (var building in settlement.Town.BuildingsInProgress.ToList())
						{
							building.BuildingProgress = 1.0f;
						}
						anyChange = true;
					}

					// At most one message per day: only for the clan's first listed settlement,
					// and only once that town has no buildings left in progress.
					if (anyChange && settlement.Town.BuildingsInProgress.Count == 0 && settlement == Hero.MainHero.Clan.Settlements.FirstOrDefault())
					{
						InformationManager.DisplayMessage(new InformationMessage(
							$"[DRADATO] Applied settlement bonuses to {settlement.Name}",
							Colors.Green));
					}
                }
                catch
                {
                    continue;
                }
            }
		}

		/// <summary>
		/// The target level comes from KnowItAllSkillLevel. Skills are only raised, never
		/// lowered, so a skill of 500 stays 500 with a target of 450.
		/// </summary>
		private void SetAllSkillsToKnowItAllLevel()
		{
			if (Hero.MainHero == null) return;

			// Set main hero skills
			var allSkills = Campaign.Current.ObjectManager.GetObjectTypeList<SkillObject>();
			foreach (var skill in allSkills)
			{
				int currentValue = Hero.MainHero.GetSkillValue(skill);
				if (currentValue < Settings.KnowItAllSkillLevel)
				{
					Hero.MainHero.SetSkillValue(skill, Settings.KnowItAllSkillLevel);
				}
			}

			// Set player clan members skills
			var playerClanMembers = Hero.MainHero.Clan.Heroes.Where(h => h != Hero.MainHero && h.IsAlive);
			// The main hero, already handled above, and dead members are excluded. Each remaining
			// member gets the same raise-only pass over every skill.
			foreach (var member in playerClanMembers)
			{
				foreach (var skill in allSkills)
				{
					int currentValue = member.GetSkillValue(skill);
					if (currentValue < Settings.KnowItAllSkillLevel)
					{
						member.SetSkillValue(skill, Settings.KnowItAllSkillLevel);
					}
				}
			}
		}

        private void SetMaxReputationWithAll()
        {
            if (Hero.MainHero == null) return;

			int updatedCount = 0;
			foreach (var hero in Hero.AllAliveHeroes)
			{
				// Heroes whose relation change throws are skipped by the empty catch below, so the
				// count only includes changes that returned normally.
				if (hero == null || hero == Hero.MainHero || hero.IsDead) continue;
				try
				{
					int currentRelation = Hero.MainHero.GetRelation(hero);
					if (currentRelation < 100)
					{
						// The change is the gap to 100. A relation of 35 receives +65, and a
						// relation already at 100 or above is left alone and not counted.
						ChangeRelationAction.ApplyRelationChangeBetweenHeroes(Hero.MainHero, hero, 100 - currentRelation, false);
						updatedCount++;
					}
				}
				catch { }
			}

			if (updatedCount > 0)
			{
				InformationManager.DisplayMessage(new InformationMessage(
					$"[DRADATO] You Know You Love Me: Updated {updatedCount} relationships to 100",
					Colors.Green));
			}
		}

        private void UnlockAllSmithingParts()
        {
            if (Hero.MainHero == null) return;

			try
			{
				// Use the crafting campaign behavior to grant all unlockable parts
				var craftingBehavior = Campaign.Current?.GetCampaignBehavior<ICraftingCampaignBehavior>() as CraftingCampaignBehavior;
				if (craftingBehavior == null) return;

				// Access private field for openedParts dictionary via reflection
				var openedPartsField = craftingBehavior.GetType().GetField("_openedPartsDictionary", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				if (openedPartsField == null) return;

				// The pattern match checks the field's type before any change. GetValue returns a
				// reference to the behavior's own dictionary, so the additions below change it in
				// place.
				if (!(openedPartsField.GetValue(craftingBehavior) is Dictionary<CraftingTemplate, List<CraftingPiece>> openedPartsDict))
				{
					return;
				}

				int totalAdded = 0;
				var templates = CraftingTemplate.All;
				var pieces = CraftingPiece.All;

				// Templates missing from the dictionary get an empty list first. Every non-default
				// piece is then added under every template. With 5 templates and 300 such pieces,
				// the first run can add up to 1500 entries, and later runs add 0.
				foreach (var template in templates)
				{
					if (!openedPartsDict.ContainsKey(template))
					{
						openedPartsDict[template] = new List<CraftingPiece>();
					}

					foreach (var piece in pieces)
					{
						if (piece.IsGivenByDefault) continue; // already unlocked
						if (!openedPartsDict[template].Contains(piece))
						{
							openedPartsDict[template].Add(piece);
							totalAdded++;
						}
					}
				}

				if (totalAdded > 0)
				{
					InformationManager.DisplayMessage(new InformationMessage(
						$"[DRADATO] Smithing: unlocked {totalAdded} crafting piece entries",
						Colors.Green));
				}
			}
			catch (Exception ex)
			{
				InformationManager.DisplayMessage(new InformationMessage($"[DRADATO] Error unlocking smithing parts: {ex.Message}", Colors.Red));
			}
        }

        /// <summary>
        /// First counts the perks the hero holds, so the message reports the number from before
        /// clearing. It then tries three reflective routes in order and stops at the first one
        /// found: ClearPerks on Hero, private SetPerkValueInternal on Hero, then private
        /// ChangePerkValue on the hero developer.
        /// </summary>
        private void ResetPlayerPerks()
        {
            if (Hero.MainHero == null) return;

            try
            {
                int removedCount = 0;
                foreach (var perk in PerkObject.All)
                {
                    if (Hero.MainHero.GetPerkValue(perk))
                    {
                        removedCount++;
                    }
                }

                // Records that a route was found and invoked, not that any perk was actually
                // removed.
                bool resetExecuted = false;

                // Try known methods if available
                try
                {
                    var methodInfo = typeof(Hero).GetMethod("ClearPerks", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    if (methodInfo != null)
                    {
                        // If this invoke throws, the empty catch leaves resetExecuted false, so
                        // the next route is tried.
                        methodInfo.Invoke(Hero.MainHero, null);
                        resetExecuted = true;
                    }
                }
                catch { }

                if (!resetExecuted)
                {
                    var setPerkMethod = typeof(Hero).GetMethod("SetPerkValueInternal", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    if (setPerkMethod != null)
                    {
                        foreach (var perk in PerkObject.All)
                        {
                            if (Hero.MainHero.GetPerkValue(perk))
                            {
                                // Called with the perk and false only for perks the hero currently
                                // holds.
                                setPerkMethod.Invoke(Hero.MainHero, new object[] { perk, false });
                            }
                        }
                        // Set as soon as the method exists, even when the hero held no perks.
                        resetExecuted = true;
                    }
                }

                if (!resetExecuted)
                {
                    var heroDeveloper = Hero.MainHero.HeroDeveloper;
                    var perkResetMethod = heroDeveloper?.GetType().GetMethod("ChangePerkValue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    if (perkResetMethod != null)
                    {
                        foreach (var perk in PerkObject.All)
                        {
                            if (Hero.MainHero.GetPerkValue(perk))
                            {
                                // The call targets the hero developer instance, not the hero,
                                // because the method is looked up on the developer's type.
                                perkResetMethod.Invoke(heroDeveloper, new object[] { perk, false });
                            }
                        }
                        resetExecuted = true;
                    }
                }

                if (resetExecuted)
                {
                    InformationManager.DisplayMessage(new InformationMessage(
                        $"[DRADATO] Reset {removedCount} player perks - reselect your perks now!",
                        Colors.Cyan));
                }
                else
                {
                    InformationManager.DisplayMessage(new InformationMessage(
                        "[DRADATO] Unable to reset perks on this game version.",
                        Colors.Yellow));
                }
            }
            catch (Exception ex)
            {
                InformationManager.DisplayMessage(new InformationMessage($"[DRADATO] Error resetting perks: {ex.Message}", Colors.Red));
            }
        }

        private void CheckUpcomingWars()
        {
            var kingdom = Hero.MainHero?.Clan?.Kingdom;
        }

        /// <summary>
        /// Counts every public bool property of Settings that is currently true, inherited ones
        /// included. Numeric settings such as the bonus amounts are ignored.
        /// </summary>
        private int GetActiveFeatureCount()
        {
            int count = 0;
            var properties = typeof(Settings).GetProperties();
            foreach (var prop in properties)
            {
                if (prop.PropertyType == typeof(bool))
                {
                    if ((bool)prop.GetValue(this.Settings))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        #endregion
    }
}
