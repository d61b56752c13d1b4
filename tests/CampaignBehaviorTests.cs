/*
 * Runs the campaign behaviour's features by firing the campaign events it listens to: the daily
 * tick, the clan daily tick, an added kingdom decision and session launch. Each test starts a
 * campaign in its constructor, switches features on and fires the event. It then checks what
 * changed and what the behaviour wrote to the console. Many checks compare Home, which the player
 * clan owns, with Away, which has no owner clan.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Buildings;
using TaleWorlds.Core;
using Xunit;

namespace DRADATO.ExtendedGameSettings.Tests
{
    /// <summary>
    /// The features of ExtendedGameSettingsBehavior, run by the campaign events it listens to.
    /// </summary>
    public class CampaignBehaviorTests : AddonTest
    {
        public CampaignBehaviorTests()
        {
            StartCampaign();
        }

        /// <summary>
        /// Fires the campaign-wide daily tick directly, which runs every daily feature whose
        /// setting is on.
        /// </summary>
        private static void DailyTick() => CampaignEvents.DailyTickEvent.Invoke();

        [Fact]
        public void UnlimitedCashAddsTheAmountEachDay()
        {
            // With the setting off, a tick adds nothing.
            DailyTick();
            Assert.Equal(0, MainHero.Gold);

            Settings.UnlimitedCash = true;
            Settings.DailyCashAmount = 5000;
            DailyTick();
            DailyTick();

            // Two ticks of 5000 each give 10000.
            Assert.Equal(10000, MainHero.Gold);
            Assert.Contains("gold from Unlimited Cash Flow", Messages);
        }

        [Fact]
        public void DrFeelGoodHealsWoundedTroopsAndHeroes()
        {
            // The roster holds the main hero at index 0 and 10 recruits at index 1, 4 of them
            // wounded. The hero is down to 40 hit points.
            var recruit = new CharacterObject("recruit", "Recruit", Empire, false, Occupation.Soldier);
            MainParty.MemberRoster.AddToCounts(MainHero.CharacterObject, 1);
            MainParty.MemberRoster.AddToCounts(recruit, 10, 4);
            MainHero.HitPoints = 40;
            Settings.InstantHealing = true;

            DailyTick();

            // Every recruit ends up unwounded and the hero back at 100. The message counts 4
            // troops plus 1 hero, giving 5 units.
            var element = MainParty.MemberRoster.GetTroopRoster()[1];
            Assert.Equal((10, 0, 0), (element.Number, element.WoundedNumber, element.Xp));
            Assert.Equal(100, MainHero.HitPoints);
            Assert.Contains("Dr Feel Good healed 5 units", Messages);
        }

        [Fact]
        public void DrFeelGoodIsSilentWhenNoOneIsHurt()
        {
            MainParty.MemberRoster.AddToCounts(MainHero.CharacterObject, 1);
            Settings.InstantHealing = true;

            DailyTick();

            // With no one wounded, the behaviour writes no Dr Feel Good message at all.
            Assert.DoesNotContain("Dr Feel Good", Messages);
        }

        [Fact]
        public void ProsperityGrowsUpToItsCap()
        {
            Home.Town.Prosperity = 9950;
            Away.Town.Prosperity = 9950;
            Settings.ProsperityBonus = true;
            Settings.ProsperityBonusAmount = 100;

            // Home goes from 9950 to 10050, which is held at the cap of 10000. Away has no owner
            // clan and keeps its 9950.
            DailyTick();

            Assert.Equal(10000, Home.Town.Prosperity);
            Assert.Equal(9950, Away.Town.Prosperity);
            Assert.Contains("Applied settlement bonuses to Home", Messages);
        }

        [Fact]
        public void LoyaltyGrowsUpToItsCap()
        {
            Home.Town.Loyalty = 95;
            Settings.LoyaltyBonus = true;
            Settings.LoyaltyBonusAmount = 20;

            // 95 + 20 = 115 is held at 100.
            DailyTick();

            Assert.Equal(100, Home.Town.Loyalty);
        }

        [Fact]
        public void FoodStocksGrowByTheAmount()
        {
            Home.Town.FoodStocks = 10;
            Settings.FoodBonus = true;
            Settings.FoodBonusAmount = 50;

            DailyTick();

            // 10 + 50 = 60, well under any cap.
            Assert.Equal(60, Home.Town.FoodStocks);
        }

        [Fact]
        public void MilitiaGrowsByTheAmount()
        {
            Settings.MilitiaBonus = true;
            Settings.MilitiaBonusAmount = 30;

            // Two ticks of 30 each give Home 60 militia, while Away stays at 0.
            DailyTick();
            DailyTick();

            Assert.Equal(60, Home.Town.Militia);
            Assert.Equal(0, Away.Town.Militia);
        }

        [Fact]
        public void SecurityIsSetToItsMaximum()
        {
            Home.Town.Security = 20;
            Settings.MaxSecurity = true;

            // Security is set straight to 100 rather than raised by an amount.
            DailyTick();

            Assert.Equal(100, Home.Town.Security);
        }

        [Fact]
        public void BuildingsInProgressAreFinished()
        {
            var building = new Building(Home.Town);
            // The village belongs to the player clan but has no Town; the test checks it doesn't
            // stop the bonuses for Home.
            new Settlement("village", "Village", null) { OwnerClan = PlayerClan };
            Settings.MaxConstruction = true;

            DailyTick();

            // Finishing the building raises it to level 1 and takes it off the in-progress list,
            // which Building does once its progress reaches 1.
            Assert.Empty(Home.Town.BuildingsInProgress);
            Assert.Equal(1, building.CurrentLevel);
            Assert.Contains("Applied settlement bonuses to Home", Messages);
        }

        [Fact]
        public void KnowItAllRaisesSkillsOfTheClanOnly()
        {
            var riding = new SkillObject("Riding");
            var bow = new SkillObject("Bow");
            MainHero.SetSkillValue(bow, 500);
            var member = new Hero("member", "Member", Empire, true, Occupation.Lord, 20) { Clan = PlayerClan };
            var outsider = new Hero("outsider", "Outsider", Empire, true, Occupation.Lord, 20);
            Settings.KnowItAll = true;
            Settings.KnowItAllSkillLevel = 300;

            // Skills below 300 are raised to 300 and none is lowered. The main hero's Bow stays at
            // 500, and Trade, never set, comes out at 300. A clan member gets the same treatment;
            // a hero outside the clan keeps 0.
            DailyTick();

            Assert.Equal((300, 500, 300), (MainHero.GetSkillValue(riding), MainHero.GetSkillValue(bow), MainHero.GetSkillValue(DefaultSkills.Trade)));
            Assert.Equal((300, 300), (member.GetSkillValue(riding), member.GetSkillValue(bow)));
            Assert.Equal(0, outsider.GetSkillValue(riding));
        }

        [Fact]
        public void MaxReputationRaisesRelationsTo100()
        {
            var friend = new Hero("friend", "Friend", Empire, false, Occupation.Lord, 40);
            var stranger = new Hero("stranger", "Stranger", Empire, false, Occupation.Lord, 40);
            MainHero.SetPersonalRelation(friend, 100);
            MainHero.SetPersonalRelation(stranger, 35);
            Settings.MaxReputation = true;

            DailyTick();

            // Both relations end at 100, but only the stranger's changed, from 35, so the message
            // counts 1.
            Assert.Equal((100, 100), (MainHero.GetRelation(friend), MainHero.GetRelation(stranger)));
            Assert.Contains("Updated 1 relationships to 100", Messages);
        }

        [Fact]
        public void ResetPlayerPerksRunsOnceAndSwitchesItselfOff()
        {
            var trade = DefaultSkills.Trade;
            var first = new PerkObject("first", trade, 25);
            var second = new PerkObject("second", trade, 50);
            MainHero.HeroDeveloper.AddPerk(first);
            MainHero.HeroDeveloper.AddPerk(second);
            Settings.ResetPlayerPerks = true;

            // Both perks are removed, the message counts 2, and the setting switches itself back
            // off.
            DailyTick();

            Assert.False(MainHero.GetPerkValue(first) || MainHero.GetPerkValue(second));
            Assert.Contains("Reset 2 player perks", Messages);
            Assert.False(Settings.ResetPlayerPerks);

            // Switched on again in the same session, the reset doesn't run: the perk added after
            // it survives the next tick.
            MainHero.HeroDeveloper.AddPerk(first);
            Settings.ResetPlayerPerks = true;
            DailyTick();

            Assert.True(MainHero.GetPerkValue(first));
        }

        [Fact]
        public void DictatorApprovesPolicyDecisionsOfThePlayersKingdomOnly()
        {
            var kingdom = new Kingdom("kingdom", "Kingdom");
            var otherKingdom = new Kingdom("other_kingdom", "Other Kingdom");
            PlayerClan.Kingdom = kingdom;
            var otherClan = new Clan("other_clan", "Other Clan") { Kingdom = otherKingdom };
            var policy = new PolicyObject("policy", "Land Tax");
            Settings.Dictator = true;

            // Neither of these is acted on. One is a policy decision of a clan in another kingdom;
            // the other involves the player but is not a policy decision.
            CampaignEvents.KingdomDecisionAdded.Invoke(new KingdomPolicyDecision(otherClan, policy), false);
            CampaignEvents.KingdomDecisionAdded.Invoke(new SettlementClaimantDecision(PlayerClan, Home), true);
            Assert.Empty(otherKingdom.ActivePolicies);
            Assert.Empty(kingdom.ActivePolicies);

            // The decision must sit in the kingdom's unresolved list; approving it adopts the
            // policy and removes it from that list.
            var adopt = new KingdomPolicyDecision(PlayerClan, policy);
            kingdom.UnresolvedDecisions.Add(adopt);
            CampaignEvents.KingdomDecisionAdded.Invoke(adopt, true);

            Assert.Equal(new[] { policy }, kingdom.ActivePolicies);
            Assert.Empty(kingdom.UnresolvedDecisions);
            Assert.Contains("Policy 'Land Tax' approved automatically", Messages);

            // A policy decision built with the third argument true, once approved, leaves no
            // active policy: the one adopted above is removed.
            CampaignEvents.KingdomDecisionAdded.Invoke(new KingdomPolicyDecision(PlayerClan, policy, true), true);
            Assert.Empty(kingdom.ActivePolicies);
        }

        [Fact]
        public void LearnAllSmithingOpensEveryPieceUnderEveryTemplate()
        {
            var sword = new CraftingTemplate("sword");
            var axe = new CraftingTemplate("axe");
            // basic_blade is created with true and is never counted in the unlock messages.
            var basic = new CraftingPiece("basic_blade", true);
            var blade = new CraftingPiece("fine_blade", false);
            var guard = new CraftingPiece("fine_guard", false);
            var crafting = Campaign.GetCampaignBehavior<CraftingCampaignBehavior>();
            Settings.LearnAllSmithing = true;

            // A daily tick for a clan other than the player's unlocks nothing and writes no
            // message. Even so, IsOpened already answers true for the blade under the sword while
            // the setting is on.
            CampaignEvents.DailyTickClanEvent.Invoke(new Clan("other_clan", "Other Clan"));
            Assert.DoesNotContain("Smithing: unlocked", Messages);
            Assert.True(crafting.IsOpened(blade, sword));

            // At session launch, 2 templates times 2 counted pieces gives 4 entries.
            CampaignEvents.OnSessionLaunchedEvent.Invoke(Starter);
            Assert.Contains("Smithing: unlocked 4 crafting piece entries", Messages);
            var bow = new CraftingTemplate("bow");
            // The bow template, created after launch, gets its 2 entries on the first player-clan
            // tick. The second tick finds nothing new and writes nothing, so the log holds exactly
            // two unlock messages.
            CampaignEvents.DailyTickClanEvent.Invoke(PlayerClan);
            CampaignEvents.DailyTickClanEvent.Invoke(PlayerClan);
            Assert.Contains("Smithing: unlocked 2 crafting piece entries", Messages);
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(Messages, "Smithing: unlocked").Count);

            // With the setting off, entries already unlocked stay open. The mace, created after
            // the last unlock, is not open.
            Settings.LearnAllSmithing = false;
            Assert.True(crafting.IsOpened(guard, axe) && crafting.IsOpened(blade, bow) && crafting.IsOpened(basic, axe));
            Assert.False(crafting.IsOpened(guard, new CraftingTemplate("mace")));
        }

        [Fact]
        public void SessionLaunchCountsTheActiveFeatures()
        {
            Settings.UnlimitedCash = true;
            Settings.KnowItAll = true;

            CampaignEvents.OnSessionLaunchedEvent.Invoke(Starter);

            // The count of 14 includes the two features switched on here and every feature that is
            // on by default.
            Assert.Contains("Extended Game Settings loaded - 14 features active", Messages);
        }
    }
}
