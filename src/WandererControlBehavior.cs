/*
 * Keeps a configured number of unhired wanderers in each town the player's party enters by
 * rebuilding that town's wanderer roster on every entry. A refresh first moves the current
 * occupants to random other towns. It then gathers idle wanderers from elsewhere, filters them by
 * culture, gender and age, and picks up to the target count, optionally spreading the picks across
 * cultures. If too few are found, it creates new heroes from wanderer templates. All state lives
 * on the game's heroes and the MCM settings object, so nothing is saved with the campaign.
 */
using HarmonyLib;
using MCM.Abstractions.Base.Global;
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Localization;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;

namespace DRADATO.ExtendedGameSettings
{
    public class WandererControlBehavior : CampaignBehaviorBase
    {
        /// <summary>
        /// Looked up on every access; it can be null, and the event handlers check for that before
        /// any refresh runs.
        /// </summary>
        private Settings Settings => GlobalSettings<Settings>.Instance;

        public override void RegisterEvents()
        {
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(
                this,
                OnSessionLaunched);

            CampaignEvents.SettlementEntered.AddNonSerializedListener(
                this,
                OnSettlementEntered);
        }

        /// <summary>
        /// Nothing is stored, so each refresh works only from the current hero data and settings.
        /// </summary>
        public override void SyncData(IDataStore dataStore)
        {
            // No persistent data needed
        }

        private void OnSessionLaunched(CampaignGameStarter starter)
        {
            if (Settings == null || !Settings.EnableWandererControl)
                return;

            // A count of zero means the handler below never refreshes and the game's own wanderer
            // handling is left alone.
            string mode = Settings.WCWandererCount > 0
                ? $"{Settings.WCWandererCount} wanderers per town"
                : "default game behavior";

            InformationManager.DisplayMessage(new InformationMessage(
                $"[DRADATO] Wanderer Control active: {mode}",
                Colors.Cyan));
        }

        private void OnSettlementEntered(MobileParty mobileParty, Settlement settlement, Hero hero)
        {
            // Only the player's own party triggers a refresh, and only on entering a town, so
            // villages and castles are ignored.
            if (mobileParty != MobileParty.MainParty)
                return;

            if (settlement == null || !settlement.IsTown)
                return;

            // These checks are what let RefreshWanderersInSettlement use Settings without a null
            // check of its own.
            if (Settings == null || !Settings.EnableWandererControl || Settings.WCWandererCount == 0 || !Settings.WCRefreshOnVisit)
                return;

            // Refresh wanderers for this settlement when player visits
            RefreshWanderersInSettlement(settlement);
        }

        private void RefreshWanderersInSettlement(Settlement settlement)
        {
            try
            {
                int targetCount = Settings.WCWandererCount;
                int minAge = Settings.WCMinWandererAge;
                // Raises a maximum set below the minimum; with a minimum of 30 and a maximum of
                // 25, only heroes aged exactly 30 pass the age filter.
                int maxAge = Math.Max(minAge, Settings.WCMaxWandererAge);

                // Get wanderers currently in this settlement
                var currentWanderers = Hero.AllAliveHeroes
                    .Where(h => h.IsWanderer
                        && h.CharacterObject is { Occupation: Occupation.Wanderer }
                        && h.StayingInSettlement == settlement)
                    .ToList();

                // Step 1: Send current occupants to other towns
                var otherTowns = Settlement.All
                    .Where(s => s.IsTown && s != settlement)
                    .ToList();

                // Current occupants are moved without any age, culture or gender check, and when
                // no other town exists they stay where they are.
                foreach (var wanderer in currentWanderers)
                {
                    if (otherTowns.Count > 0)
                        wanderer.StayingInSettlement = otherTowns.GetRandomElement();
                }

                // Step 2: Find candidate wanderers from OTHER settlements
                var candidates = Hero.AllAliveHeroes
                    .Where(h => h.IsWanderer
                        && h.CharacterObject is { Occupation: Occupation.Wanderer }
                        && h.StayingInSettlement != settlement
                        && !h.IsPrisoner
                        && h.PartyBelongedTo == null
                        && h.Clan == null
                        && h.CompanionOf == null
                        && h.Age >= minAge
                        && h.Age <= maxAge
                        && h.IsActive
                        && !h.IsChild)
                    .ToList();

                // This filter runs after Step 1, so heroes just moved out of this town count as
                // candidates again and can be picked straight back.
                candidates = candidates
                    .Where(h => h.Culture != null && IsCultureAllowed(h.Culture.StringId))
                    .ToList();

                candidates = ApplyGenderFilter(candidates);

                // Step 3: Pick who comes to this settlement
                List<Hero> selected;
                // When this is on, the picks are spread across cultures first. For example, with a
                // target of 4 and candidates from only two cultures, one random hero is taken from
                // each culture and the other two slots are filled at random from everyone left.
                if (Settings.WCOneCulturePerWanderer)
                {
                    selected = new List<Hero>();

                    var cultureGroups = candidates
                        .Where(h => h.Culture != null)
                        .GroupBy(h => h.Culture)
                        .OrderBy(_ => MBRandom.RandomFloat)
                        .ToList();

                    // Groups are already shuffled, so when there are more cultures than slots, the
                    // cultures that get a pick are chosen at random.
                    foreach (var group in cultureGroups)
                    {
                        if (selected.Count >= targetCount)
                            break;

                        var pick = group
                            .OrderBy(_ => MBRandom.RandomFloat)
                            .FirstOrDefault();

                        if (pick != null)
                            selected.Add(pick);
                    }

                    if (selected.Count < targetCount)
                    {
                        var extra = candidates
                            .Where(w => !selected.Contains(w))
                            .OrderBy(_ => MBRandom.RandomFloat)
                            .Take(targetCount - selected.Count);

                        selected.AddRange(extra);
                    }
                }
                else
                {
                    selected = candidates
                        .OrderBy(_ => MBRandom.RandomFloat)
                        .Take(targetCount)
                        .ToList();
                }

                // Step 4: Create new wanderers if not enough were found
                if (selected.Count < targetCount)
                {
                    // Only the shortfall is created, so a target of 5 with 3 selected creates 2;
                    // fewer can come back if creation stops early.
                    var created = CreateNewWanderers(targetCount - selected.Count, settlement);
                    selected.AddRange(created);
                }

                // Step 5: Move them in
                foreach (var wanderer in selected)
                {
                    // Created heroes are already placed here; the assignment matters for the
                    // heroes taken from other towns.
                    wanderer.StayingInSettlement = settlement;
                }

                // The reported figure counts only wanderers in this town that also pass the age
                // and status checks, so it can differ from the target.
                int finalTotal = Hero.AllAliveHeroes
                    .Count(h => h.IsWanderer
                        && h.CharacterObject is { Occupation: Occupation.Wanderer }
                        && h.StayingInSettlement == settlement
                        && !h.IsPrisoner
                        && h.Clan == null
                        && h.CompanionOf == null
                        && h.Age >= minAge
                        && h.Age <= maxAge
                        && h.IsActive);

                InformationManager.DisplayMessage(new InformationMessage(
                    $"[DRADATO] Wanderers refreshed in {settlement.Name}: {finalTotal}",
                    Colors.Cyan));
            }
            catch (Exception ex)
            {
                InformationManager.DisplayMessage(new InformationMessage(
                    "[DRADATO] Wanderer Control: Error refreshing wanderers: " + ex.Message,
                    Colors.Red));
            }
        }

        /// <summary>
        /// Returns as many heroes as were made before any failure, which means an exception midway
        /// still returns the partial list instead of an empty one.
        /// </summary>
        private List<Hero> CreateNewWanderers(int count, Settlement settlement)
        {
            var newWanderers = new List<Hero>();

            try
            {
                // Get allowed cultures
                var allowedCultures = Campaign.Current.ObjectManager.GetObjectTypeList<CultureObject>()
                    .Where(c => c != null && c.IsMainCulture && IsCultureAllowed(c.StringId))
                    .ToList();

                // With every culture disabled, or with both genders disabled just below, nothing
                // is created at all.
                if (allowedCultures.Count == 0)
                    return newWanderers;

                // Get allowed genders
                if (!Settings.WCAllowMale && !Settings.WCAllowFemale)
                    return newWanderers;

                // Get templates
                var templates = Campaign.Current.ObjectManager.GetObjectTypeList<CharacterObject>()
                    .Where(t => t.Occupation == Occupation.Wanderer && t.Culture != null && !t.IsHero)
                    .ToList();

                if (templates.Count == 0)
                    return newWanderers;

                for (int i = 0; i < count; i++)
                {
                    var culture = allowedCultures.GetRandomElement();
                    // With both genders allowed the choice is a coin flip; otherwise the gender is
                    // the single one allowed, because the early return above rules out neither.
                    bool isFemale = Settings.WCAllowFemale && Settings.WCAllowMale
                        ? MBRandom.RandomFloat < 0.5f
                        : Settings.WCAllowFemale;

                    var matching = templates
                        .Where(t => t.Culture == culture && t.IsFemale == isFemale)
                        .ToList();

                    // The first fallback keeps the gender and drops the culture; the second
                    // accepts any wanderer template. A hero is therefore always made once
                    // templates exist, even when it has to be re-cultured below.
                    if (matching.Count == 0)
                    {
                        matching = templates.Where(t => t.IsFemale == isFemale).ToList();
                    }

                    if (matching.Count == 0)
                    {
                        matching = templates;
                    }

                    var template = matching.GetRandomElement();

                    if (template != null)
                    {
                        // Create new hero with configured age range
                        int age = GetRandomAgeBetween(Settings.WCMinWandererAge, Settings.WCMaxWandererAge);
                        // The hero is created in this settlement at the chosen age;
                        // GetRandomAgeBetween also enforces the coming-of-age floor.
                        var hero = HeroCreator.CreateSpecialHero(template, settlement, null, null, age);

                        // Apply the chosen culture and regenerate the name to match
                        if (template.Culture != culture)
                        {
                            // The culture is replaced only when the template came from a fallback,
                            // and the name is regenerated so that it fits the new culture.
                            hero.Culture = culture;
                            var (first, full) = Campaign.Current.Models.HeroCreationModel.GenerateFirstAndFullName(hero);
                            hero.SetName(full, first);
                        }

                        // Resetting occupation, clan and supporter leaves the new hero matching
                        // the unhired-wanderer checks used in the refresh query.
                        hero.SetNewOccupation(Occupation.Wanderer);
                        hero.Clan = null;
                        hero.SupporterOf = null;
                        hero.StayingInSettlement = settlement;
                        newWanderers.Add(hero);
                    }
                }
            }
            catch (Exception ex)
            {
                InformationManager.DisplayMessage(new InformationMessage(
                    "[DRADATO] Wanderer Control: Error creating wanderers: " + ex.Message,
                    Colors.Red));
            }

            return newWanderers;
        }

        /// <summary>
        /// The match is on substrings of the lower-cased identifier and the first hit wins, so the
        /// order of these checks decides any identifier containing more than one of the keys.
        /// </summary>
        private bool IsCultureAllowed(string cultureStringId)
        {
            string id = cultureStringId.ToLower();
            if (id.Contains("empire")) return Settings.WCAllowEmpire;
            if (id.Contains("sturgia")) return Settings.WCAllowSturgia;
            if (id.Contains("aserai")) return Settings.WCAllowAserai;
            if (id.Contains("vlandia")) return Settings.WCAllowVlandia;
            if (id.Contains("khuzait")) return Settings.WCAllowKhuzait;
            if (id.Contains("battania")) return Settings.WCAllowBattania;
            if (id.Contains("nord")) return Settings.WCAllowNord;
            // Any culture whose identifier contains none of the keys is always allowed, so the
            // culture toggles never exclude it.
            return true; // Unknown culture, allow
        }

        /// <summary>
        /// A hero passes only when the toggle for their own gender is on; with both toggles off the
        /// result is empty.
        /// </summary>
        private List<Hero> ApplyGenderFilter(List<Hero> wanderers)
        {
            return wanderers.Where(h =>
                (h.IsFemale && Settings.WCAllowFemale) ||
                (!h.IsFemale && Settings.WCAllowMale)
            ).ToList();
        }

        /// <summary>
        /// The lower bound is the larger of minAge and the model's coming-of-age value truncated to
        /// an int. The upper bound is never below that, so a range that is inverted or too young
        /// collapses to the single adult age.
        /// </summary>
        private int GetRandomAgeBetween(int minAge, int maxAge)
        {
            // Ensure min age doesn't go below adulthood
            int adultAge = Math.Max(minAge, (int)Campaign.Current.Models.AgeModel.HeroComesOfAge);
            // Ensure max age is not below the minimum
            int maxAgeActual = Math.Max(adultAge, maxAge);
            int ageRange = maxAgeActual - adultAge;

            if (ageRange <= 0)
                return adultAge;

            // With bounds of 20 and 40, ageRange is 20 and RandomInt receives 21, so the offset
            // added to 20 is drawn with the top age included.
            return adultAge + MBRandom.RandomInt(ageRange + 1);
        }
    }
}
