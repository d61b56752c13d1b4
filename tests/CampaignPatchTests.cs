/*
 * Checks each campaign-side setting against the game's own answer while that setting is off. The
 * constructor starts a campaign and adds a lord with a clan and party outside the player's, so
 * tests can show an effect reaches only the player's side. Most tests read a model method or a
 * property before and after switching a setting on. Others run actions, such as marriage, adding a
 * companion or declaring war, or fire the daily tick, and check the outcome.
 */
using System.Linq;
using Helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.BarterSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.Conversation.Persuasion;
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements.Workshops;
using TaleWorlds.Core;
using Xunit;

namespace DRADATO.ExtendedGameSettings.Tests
{
    /// <summary>
    /// The campaign patches: each setting's effect on the game's member, against the game's own
    /// answer while the setting is off.
    /// </summary>
    public class CampaignPatchTests : AddonTest
    {
        private readonly MobileParty _lordParty;
        private readonly Hero _lord;
        private readonly Clan _lordClan;

        public CampaignPatchTests()
        {
            StartCampaign();
            _lordClan = new Clan("lord_clan", "Lord Clan");
            _lord = new Hero("lord", "Lord", Empire, false, Occupation.Lord, 40) { Clan = _lordClan };
            _lordParty = new MobileParty("lord_party") { LeaderHero = _lord, Owner = _lord, ActualClan = _lordClan };
        }

        /// <summary>
        /// Each call creates a new soldier with the given wage, so every roster entry comes from a
        /// distinct object sharing the id "troop".
        /// </summary>
        private CharacterObject Troop(int wage) => new CharacterObject("troop", "Troop", Empire, false, Occupation.Soldier) { TroopWage = wage };

        [Fact]
        public void SuperSpeedSetsTheMainPartysSpeed()
        {
            Assert.Equal(5f, MainParty.Speed);

            Settings.SuperSpeed = true;
            Settings.SuperSpeedValue = 20f;

            // Only the main party takes the configured speed; the lord's party keeps the game's 5.
            Assert.Equal((20f, 5f), (MainParty.Speed, _lordParty.Speed));
        }

        [Fact]
        public void ArmyOfOneSetsEveryPartySizeLimit()
        {
            var model = new DefaultPartySizeLimitModel();
            // Reads the limit four ways: the party's property, its explainer, the model's member
            // size limit and the model's mobile-party calculation. All four must agree.
            float[] Limits(MobileParty p) => new[] { p.Party.PartySizeLimit, p.Party.PartySizeLimitExplainer.ResultNumber,
                model.GetPartyMemberSizeLimit(p.Party).ResultNumber, model.CalculateMobilePartyMemberSizeLimit(p).ResultNumber };
            Assert.All(Limits(MainParty), l => Assert.Equal(20f, l));

            Settings.ArmyOfOne = true;
            Settings.ArmyOfOneSize = 500;

            Assert.All(Limits(MainParty), l => Assert.Equal(500f, l));
            Assert.All(Limits(_lordParty), l => Assert.Equal(20f, l));
        }

        [Fact]
        public void NeverHungryStopsFoodConsumption()
        {
            MainParty.MemberRoster.AddToCounts(Troop(1), 40);
            // The game's own answer for a roster of 40 troops is a food change of -2.
            Assert.Equal(-2f, MainParty.FoodChange);

            Settings.NeverHungry = true;

            Assert.Equal(0f, MainParty.FoodChange);
        }

        [Fact]
        public void UnlimitedCargoEverywhereOrOnlyAtSea()
        {
            Assert.Equal(100, MainParty.InventoryCapacity);

            // UnlimitedShipCargo alone raises capacity only while the party is at sea.
            Settings.UnlimitedShipCargo = true;
            Assert.Equal(100, MainParty.InventoryCapacity);
            MainParty.IsCurrentlyAtSea = true;
            Assert.Equal(999999, MainParty.InventoryCapacity);

            MainParty.IsCurrentlyAtSea = false;
            // UnlimitedCargo raises the main party's capacity on land as well, while the lord's
            // party keeps 100.
            Settings.UnlimitedCargo = true;
            Assert.Equal((999999, 100), (MainParty.InventoryCapacity, _lordParty.InventoryCapacity));
        }

        [Fact]
        public void LeaveMeAloneHidesTheMainPartyFromAttackers()
        {
            var model = new DefaultMobilePartyAIModel();
            _lordParty.MemberRoster.AddToCounts(Troop(1), 50);
            // With the setting off, the lord's 50 troops would consider attacking the main party,
            // which is visible.
            Assert.True(MainParty.IsVisible && model.ShouldConsiderAttacking(_lordParty, MainParty));

            Settings.LeaveMeAlone = true;

            // The main party is hidden and no longer a target. The lord's party stays visible and
            // can still target another party, so only attacks on the main party are stopped.
            Assert.False(MainParty.IsVisible || model.ShouldConsiderAttacking(_lordParty, MainParty));
            Assert.True(_lordParty.IsVisible && model.ShouldConsiderAttacking(_lordParty, new MobileParty("small")));
        }

        [Fact]
        public void FreeFollowersZeroesEveryWageOfTheMainParty()
        {
            MainParty.MemberRoster.AddToCounts(Troop(3), 10);
            // Reads the wage three ways, through the party, the wage model and the clan finance
            // model; 10 troops at 3 each give 30 for all three.
            int[] Wages(MobileParty p) => new[] { p.TotalWage, (int)new DefaultPartyWageModel().GetTotalWage(p).ResultNumber,
                new DefaultClanFinanceModel().CalculatePartyWage(p) };
            Assert.All(Wages(MainParty), w => Assert.Equal(30, w));

            Settings.FreeFollowers = true;

            Assert.All(Wages(MainParty), w => Assert.Equal(0, w));
        }

        [Fact]
        public void FreeFollowersCoversPartiesOfThePlayerClanByClanOwnerOrLeader()
        {
            var member = new Hero("member", "Member", Empire, false, Occupation.Lord, 30) { Clan = PlayerClan };
            // Each party is tied to the player clan differently: by its clan, by an owner in the
            // clan, or by a leader in the clan. All three pay nothing, while the lord's party
            // still pays 5 × 2 = 10.
            var byClan = new MobileParty("by_clan") { ActualClan = PlayerClan };
            var byOwner = new MobileParty("by_owner") { Owner = member };
            var byLeader = new MobileParty("by_leader") { LeaderHero = member };
            foreach (var party in new[] { byClan, byOwner, byLeader, _lordParty })
            {
                party.MemberRoster.AddToCounts(Troop(2), 5);
            }
            Settings.FreeFollowers = true;

            Assert.Equal(new[] { 0, 0, 0, 10 }, new[] { byClan, byOwner, byLeader, _lordParty }.Select(p => p.TotalWage));
        }

        [Fact]
        public void FreeWorkshopsCostOne()
        {
            var model = new DefaultWorkshopModel();
            // The workshop belongs to the lord. The cost is what the player would pay for it,
            // 13000 by the game's model at prosperity 3000.
            var workshop = new Workshop(Home, _lord);
            Home.Town.Prosperity = 3000;
            Assert.Equal(13000, model.GetCostForPlayer(workshop));

            Settings.FreeWorkshops = true;

            Assert.Equal(1, model.GetCostForPlayer(workshop));
        }

        [Fact]
        public void WastedPotentialRaisesOnlyTheMainHerosLosses()
        {
            var losing = new Workshop(Home, MainHero) { ProfitMade = -40 };
            var earning = new Workshop(Home, MainHero) { ProfitMade = 120 };
            var others = new Workshop(Home, _lord) { ProfitMade = -40 };
            Settings.WastedPotential = true;
            Settings.WastedPotentialProfit = 500;

            // Only the main hero's losing workshop is raised to 500. The main hero's earning
            // workshop keeps 120, and the lord's losing one keeps -40.
            Assert.Equal((500, 120, -40), (losing.ProfitMade, earning.ProfitMade, others.ProfitMade));
        }

        [Fact]
        public void AIAcceptsTheMainHerosBarterOffers()
        {
            var barter = new BarterManager();
            var offer = new BarterData(MainHero, _lord, -500);
            Assert.False(barter.IsOfferAcceptable(offer));

            Settings.AIAcceptsBarter = true;

            Assert.True(barter.IsOfferAcceptable(offer));
            // The lord's offer to the main hero is still refused, so only offers made by the main
            // hero are accepted.
            Assert.False(barter.IsOfferAcceptable(new BarterData(_lord, MainHero, -500)));
        }

        [Fact]
        public void UnlimitedSmithingEnergyStoresTheMaximum()
        {
            var crafting = Campaign.GetCampaignBehavior<CraftingCampaignBehavior>();
            Settings.UnlimitedSmithingEnergy = true;

            crafting.SetHeroCraftingStamina(MainHero, 10);
            crafting.SetHeroCraftingStamina(_lord, 10);

            // Storing 10 for the main hero keeps 100 instead, while the lord's 10 is stored as
            // given.
            Assert.Equal((100, 10), (crafting.GetHeroCraftingStamina(MainHero), crafting.GetHeroCraftingStamina(_lord)));
        }

        [Fact]
        public void EasyTradeXPAddsTheProfitOnTopOfTheGamesXP()
        {
            SkillLevelingManager.OnTradeProfitMade(PartyBase.MainParty, 150);
            // The game itself gives 75 Trade XP for a profit of 150.
            Assert.Equal(75f, MainHero.HeroDeveloper.GetSkillXp(DefaultSkills.Trade));

            Settings.EasyTradeXP = true;
            SkillLevelingManager.OnTradeProfitMade(PartyBase.MainParty, 150);
            SkillLevelingManager.OnTradeProfitMade(PartyBase.MainParty, -80);

            // With the setting on, the profit of 150 adds 75 + 150 = 225 more, for a total of 75 +
            // 225 = 300. The loss of 80 adds nothing.
            Assert.Equal(300f, MainHero.HeroDeveloper.GetSkillXp(DefaultSkills.Trade));
        }

        [Fact]
        public void DisableHorseRequirementsLetsAnyPartyUpgrade()
        {
            var model = new DefaultPartyTroopUpgradeModel();
            // The rider needs an item the main party doesn't carry, so the game refuses the
            // upgrade.
            var rider = new CharacterObject("rider", "Rider", Empire, false, Occupation.Soldier) { UpgradeRequiresItem = "horse" };
            Assert.False(model.DoesPartyHaveRequiredItemsForUpgrade(MainParty.Party, rider));

            Settings.DisableHorseRequirements = true;

            Assert.True(model.DoesPartyHaveRequiredItemsForUpgrade(MainParty.Party, rider));
        }

        [Fact]
        public void GrantBothPerksGivesThePlayerClanTheOtherPerkOfTheLevel()
        {
            var left = new PerkObject("left", DefaultSkills.Trade, 50);
            var right = new PerkObject("right", DefaultSkills.Trade, 50);
            var higher = new PerkObject("higher", DefaultSkills.Trade, 75);
            Settings.GrantBothPerks = true;

            MainHero.HeroDeveloper.AddPerk(left);
            _lord.HeroDeveloper.AddPerk(left);

            // Adding "left" to the main hero also gives "right", the other perk at the same level
            // of 50, but not "higher" at 75. The lord, outside the player clan, gets only "left".
            Assert.Equal((true, true, false), (MainHero.GetPerkValue(left), MainHero.GetPerkValue(right), MainHero.GetPerkValue(higher)));
            Assert.Equal((true, false), (_lord.GetPerkValue(left), _lord.GetPerkValue(right)));
        }

        [Fact]
        public void ResetCompanionPerksTradesEachPerkForAFocusPoint()
        {
            var companion = new Hero("companion", "Companion", Empire, true, Occupation.Wanderer, 25);
            var perks = new[] { new PerkObject("a", DefaultSkills.Trade, 25), new PerkObject("b", DefaultSkills.Trade, 50) };
            foreach (var perk in perks) companion.HeroDeveloper.AddPerk(perk);
            Settings.ResetCompanionPerks = true;

            AddCompanionAction.Apply(PlayerClan, companion);

            // Joining the player clan strips both perks and leaves 2 unspent focus points, one per
            // perk. The companion still joins the clan.
            Assert.DoesNotContain(perks, companion.GetPerkValue);
            Assert.Equal(2, companion.HeroDeveloper.UnspentFocusPoints);
            Assert.Equal(PlayerClan, companion.CompanionOf);
        }

        [Fact]
        public void ThousandCompanionsSetsThePlayerClansLimit()
        {
            PlayerClan.Tier = 2;
            Assert.Equal(5, PlayerClan.CompanionLimit);

            Settings.ThousandCompanions = true;
            Settings.CompanionLimitValue = 999;

            // Only the player clan takes the configured 999; the lord's clan keeps the game's
            // limit of 3.
            Assert.Equal((999, 3), (PlayerClan.CompanionLimit, _lordClan.CompanionLimit));
        }

        [Fact]
        public void PlayerInVotesAddsThePlayerClanOnce()
        {
            var kingdom = new Kingdom("kingdom", "Kingdom");
            _lordClan.Kingdom = kingdom;
            var decision = new SettlementClaimantDecision(_lordClan, Home);
            Clan[] Candidates() => decision.DetermineInitialCandidates()
                .Cast<SettlementClaimantDecision.ClanAsDecisionOutcome>().Select(o => o.Clan).ToArray();
            Assert.Equal(new[] { _lordClan }, Candidates());

            Settings.PlayerInVotes = true;
            // The player clan is added after the game's own candidates.
            Assert.Equal(new[] { _lordClan, PlayerClan }, Candidates());

            // Once the player clan belongs to the kingdom, the game lists it itself, and it still
            // appears only once.
            PlayerClan.Kingdom = kingdom;
            Assert.Single(Candidates(), PlayerClan);
        }

        [Fact]
        public void PlayerCultureAffectsLoyaltyAddsThreeToPlayerTowns()
        {
            var model = new DefaultSettlementLoyaltyModel();
            Home.Town.Security = Away.Town.Security = 25;
            // This setting is on by default.
            Assert.True(Settings.PlayerCultureAffectsLoyalty);

            var home = model.CalculateLoyaltyChange(Home.Town, true);

            // The two towns have the same security, but Home's change is 2 against Away's -1. The
            // difference is the +3 explanation line, and it goes away when the setting is switched
            // off.
            Assert.Equal((2f, -1f), (home.ResultNumber, model.CalculateLoyaltyChange(Away.Town).ResultNumber));
            Assert.Contains("DRADATO: Culture Effect Removed: +3", home.GetExplanations());
            Settings.PlayerCultureAffectsLoyalty = false;
            Assert.Equal(-1f, model.CalculateLoyaltyChange(Home.Town).ResultNumber);
        }

        [Fact]
        public void PeaceAndSecurityPreventsEveryWarOfThePlayer()
        {
            var kingdom = new Kingdom("kingdom", "Kingdom");
            PlayerClan.Kingdom = kingdom;
            // Each ApplyBy method is called in both directions with the player's kingdom and the
            // lord's clan. The count of 8 fails if a method is added or removed.
            var methods = typeof(DeclareWarAction).GetMethods().Where(m => m.Name.StartsWith("ApplyBy")).ToList();
            Settings.PeaceAndSecurity = true;

            foreach (var method in methods)
            {
                method.Invoke(null, new object[] { kingdom, _lordClan });
                method.Invoke(null, new object[] { _lordClan, kingdom });
            }

            Assert.Equal(8, methods.Count);
            Assert.False(kingdom.IsAtWarWith(_lordClan));
            Assert.Contains("Peace & Security prevented war declaration", Messages);
            var rival = new Clan("rival", "Rival");
            // A war between two clans that don't involve the player still goes ahead.
            DeclareWarAction.ApplyByDefault(_lordClan, rival);
            Assert.True(_lordClan.IsAtWarWith(rival));
        }

        [Fact]
        public void KeepFemaleClanMembersBringsTheHusbandIn()
        {
            var daughter = new Hero("daughter", "Daughter", Empire, true, Occupation.Lord, 20) { Clan = PlayerClan };
            var sister = new Hero("sister", "Sister", Empire, true, Occupation.Lord, 22) { Clan = PlayerClan };
            var groom = new Hero("groom", "Groom", Empire, false, Occupation.Lord, 24) { Clan = _lordClan };

            // A marriage made before the setting is on still moves the sister to the lord's clan.
            // The daughter, married after, stays in the player clan and the groom joins it.
            MarriageAction.Apply(sister, _lord);
            Settings.KeepFemaleClanMembers = true;
            MarriageAction.Apply(daughter, groom);

            Assert.Equal((_lordClan, PlayerClan, PlayerClan), (sister.Clan, daughter.Clan, groom.Clan));
            Assert.Equal(groom, daughter.Spouse);
        }

        [Fact]
        public void BirthControlStopsDeliveriesOfThePlayersFamilyOnly()
        {
            var spouse = new Hero("spouse", "Spouse", Empire, true, Occupation.Lord, 28) { Clan = PlayerClan, IsPregnant = true };
            MainHero.Spouse = spouse;
            var mother = new Hero("mother", "Mother", Empire, true, Occupation.Lord, 28) { Clan = _lordClan, IsPregnant = true };
            Settings.BirthControl = true;

            // Only the lord's clan sees a birth: the mother is no longer pregnant and a hero of
            // age 0 appears in her clan. The player's spouse stays pregnant and nothing is born
            // into the player clan.
            CampaignEvents.DailyTickEvent.Invoke();

            Assert.Equal((true, false), (spouse.IsPregnant, mother.IsPregnant));
            Assert.DoesNotContain(PlayerClan.Heroes, h => h.Age == 0);
            Assert.Contains(_lordClan.Heroes, h => h.Age == 0);
            // The pregnancy is only held back, not ended: with the setting off, the next tick
            // delivers and the spouse is no longer pregnant.
            Settings.BirthControl = false;
            CampaignEvents.DailyTickEvent.Invoke();
            Assert.False(spouse.IsPregnant);
        }

        [Fact]
        public void RemoveFogOfWarSpotsEverythingFromAfar()
        {
            var model = new DefaultMapVisibilityModel();
            // The game's own distances are 4 for hideouts and 12 for party spotting; the setting
            // raises both to 999999.
            Assert.Equal((4f, 12f), (model.GetHideoutSpottingDistance(), model.GetPartySpottingRange(MainParty).ResultNumber));

            Settings.RemoveFogOfWar = true;

            Assert.Equal((999999f, 999999f), (model.GetHideoutSpottingDistance(), model.GetPartySpottingRange(MainParty).ResultNumber));
        }

        [Fact]
        public void SpyNetworkInspectsEverySettlement()
        {
            // Away is not the player's, yet it reads as inspected once the setting is on.
            Assert.False(Away.IsInspected);

            Settings.SpyNetwork = true;

            Assert.True(Away.IsInspected);
        }

        [Fact]
        public void ConversationSuccessMakesBothChancesCertain()
        {
            var task = new PersuasionTask();
            // With zero chances and the setting off, the task stays at stage 0 and the random
            // option is not blocked.
            task.ApplyEffects(0f, 0f);
            Assert.Equal((0, false), (task.Stage, task.IsRandomOptionBlocked));

            Settings.ConversationSuccess = true;
            // The same zero chances with the setting on move the task to stage 1 and block the
            // random option.
            task.ApplyEffects(0f, 0f);

            Assert.Equal((1, true), (task.Stage, task.IsRandomOptionBlocked));
        }

        [Fact]
        public void NoJudgmentKeepsTheMainHerosPower()
        {
            Settings.NoJudgment = true;

            // The main hero's gain of 10 power is dropped, while the lord's goes through.
            MainHero.AddPower(10f);
            _lord.AddPower(10f);

            Assert.Equal((0f, 10f), (MainHero.Power, _lord.Power));
        }

        [Fact]
        public void PlayerLeadsSiegeOpensTheSiegeMenuInAnotherLordsArmy()
        {
            var model = new DefaultEncounterGameMenuModel();
            var enemy = new MobileParty("enemy");
            _lordParty.BesiegedSettlement = Away;
            // The main party is in the lord's army while the lord's party besieges Away.
            MainParty.Army = new Army(_lordParty);
            Assert.Equal("encounter", model.GetEncounterMenu(MainParty.Party, enemy.Party));

            Settings.PlayerLeadsSiege = true;

            Assert.Equal("continue_siege_after_attack", model.GetEncounterMenu(MainParty.Party, enemy.Party));
            // Without a siege, the menu falls back to "encounter" even with the setting on.
            _lordParty.BesiegedSettlement = null;
            Assert.Equal("encounter", model.GetEncounterMenu(MainParty.Party, enemy.Party));
        }

        [Fact]
        public void ElloGovenaAppliesThePlayersGovernorPerksInAGovernedTown()
        {
            // A governor perk worth 10, held by the main hero while the lord governs Home.
            var perk = new PerkObject("taxman", DefaultSkills.Trade, 50, PartyRole.Governor, 10f);
            MainHero.HeroDeveloper.AddPerk(perk);
            MainHero.CurrentSettlement = Home;
            Home.Town.Governor = _lord;
            ExplainedNumber Bonus()
            {
                var bonuses = new ExplainedNumber();
                PerkHelper.AddPerkBonusForTown(perk, Home.Town, ref bonuses);
                return bonuses;
            }
            Assert.Equal((0f, false), (Bonus().ResultNumber, PerkHelper.GetPerkValueForTown(perk, Home.Town)));

            Settings.PlayerGovernorBonus = true;

            // The bonus and the perk apply while the main hero is in Home; once the hero moves to
            // Away, Home gets 0.
            Assert.Equal((10f, true), (Bonus().ResultNumber, PerkHelper.GetPerkValueForTown(perk, Home.Town)));
            MainHero.CurrentSettlement = Away;
            Assert.Equal(0f, Bonus().ResultNumber);
        }

        [Fact]
        public void PlayerMarriageProposalsMakeTheUnengagedPlayerSuitable()
        {
            var model = new DefaultMarriageModel();
            // The game itself doesn't count the main hero as suitable for marriage.
            Assert.False(model.IsSuitableForMarriage(MainHero));

            Settings.PlayerMarriageProposals = true;
            Assert.True(model.IsSuitableForMarriage(MainHero));

            // Once engaged, the main hero is unsuitable again even with the setting on.
            Campaign.GetCampaignBehavior<MarriageOfferCampaignBehavior>().Engage(MainHero, _lord);
            Assert.False(model.IsSuitableForMarriage(MainHero));
        }

        [Fact]
        public void MaxSecurityStoresFullSecurityInPlayerTowns()
        {
            Settings.MaxSecurity = true;

            // Storing 20 gives 100 in Home, the player's town, while Away keeps the 20.
            Home.Town.Security = 20;
            Away.Town.Security = 20;

            Assert.Equal((100f, 20f), (Home.Town.Security, Away.Town.Security));
        }
    }
}
