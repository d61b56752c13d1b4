/*
 * Drives Wanderer Control by raising campaign events directly and then inspecting where wanderer
 * heroes stay. The constructor starts a campaign, adds Sturgia as a second main culture and a
 * third town, and switches the feature on, so each test begins from that state. Small helpers make
 * a wanderer staying in a settlement, list the wanderers in a town, and raise SettlementEntered.
 * The tests cover the session-launch message, refilling a town on entry, the filters on who may be
 * brought, spreading picks over cultures, making wanderers from templates when too few exist, and
 * purging unhired wanderers after confirmation.
 */
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Library;
using Xunit;

namespace DRADATO.ExtendedGameSettings.Tests
{
    /// <summary>
    /// Wanderer Control, run by the campaign's events, and the Purge Wanderers button.
    /// </summary>
    public class WandererTests : AddonTest
    {
        /// <summary>
        /// A main culture other than Empire, so culture filters and one-per-culture picking have a
        /// real choice.
        /// </summary>
        private readonly CultureObject _sturgia;

        public WandererTests()
        {
            StartCampaign();
            _sturgia = new CultureObject("sturgia", "Ulfar") { IsMainCulture = true };
            new Settlement("town_third", "Third", new Town());
            Settings.EnableWandererControl = true;
        }

        /// <summary>
        /// The id serves as both string id and name, and the culture falls back to Empire, so most
        /// test wanderers are imperial men aged 25.
        /// </summary>
        private Hero Wanderer(string id, Settlement stayingIn, CultureObject culture = null, bool isFemale = false, int age = 25)
            => new Hero(id, id, culture ?? Empire, isFemale, Occupation.Wanderer, age) { StayingInSettlement = stayingIn };

        private Hero[] WanderersIn(Settlement settlement)
            => Hero.AllAliveHeroes.Where(h => h.IsWanderer && h.StayingInSettlement == settlement).ToArray();

        /// <summary>
        /// Without a party the main party enters, and the main hero is always the hero passed.
        /// </summary>
        private void Enter(Settlement settlement, MobileParty party = null)
            => CampaignEvents.SettlementEntered.Invoke(party ?? MainParty, settlement, MainHero);

        [Fact]
        public void SessionLaunchNamesTheWanderersPerTown()
        {
            Settings.WCWandererCount = 4;
            CampaignEvents.OnSessionLaunchedEvent.Invoke(Starter);
            // A count of zero with control on must report default behavior, and the launch with
            // control off must post no such line, hence the single match.
            Settings.WCWandererCount = 0;
            CampaignEvents.OnSessionLaunchedEvent.Invoke(Starter);
            Settings.EnableWandererControl = false;
            CampaignEvents.OnSessionLaunchedEvent.Invoke(Starter);

            Assert.Contains("Wanderer Control active: 4 wanderers per town", Messages);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(Messages, "Wanderer Control active: default game behavior"));
        }

        [Fact]
        public void EnteringATownRefillsItWithWanderersFromElsewhere()
        {
            // Home starts with one local and four visitors wait in Away, so a count of 3 needs
            // wanderers brought from elsewhere.
            var local = Wanderer("local", Home);
            var visitors = Enumerable.Range(0, 4).Select(i => Wanderer($"visitor{i}", Away)).ToList();
            Settings.WCWandererCount = 3;

            Enter(Home);

            Assert.Equal(3, WanderersIn(Home).Length);
            // The local wanderer must still be staying somewhere after the refill, not left
            // without a settlement.
            Assert.NotNull(local.StayingInSettlement);
            Assert.Contains("Wanderers refreshed in Home: 3", Messages);
        }

        [Fact]
        public void RefreshHappensOnlyForTheMainPartyEnteringATownWhileSwitchedOn()
        {
            var visitor = Wanderer("visitor", Away);
            var village = new Settlement("village", "Village", null);
            // The visitor never leaving Away and no refresh message both show that the visit was
            // ignored.
            void Check() { Assert.Equal(Away, visitor.StayingInSettlement); Assert.DoesNotContain("refreshed", Messages); }

            // Each visit below breaks exactly one condition: another party, a village with no
            // town, refresh on visit off, a zero count, and control off.
            Enter(Home, new MobileParty("other"));
            Enter(village);
            Check();
            Settings.WCRefreshOnVisit = false;
            Enter(Home);
            Check();
            Settings.WCRefreshOnVisit = true;
            Settings.WCWandererCount = 0;
            Enter(Home);
            Check();
            Settings.WCWandererCount = 3;
            Settings.EnableWandererControl = false;
            Enter(Home);
            Check();
        }

        [Fact]
        public void OnlyUnhiredAdultWanderersOfAllowedCultureGenderAndAgeAreBrought()
        {
            var fit = Wanderer("fit", Away);
            var unfit = new[]
            {
                Wanderer("prisoner", Away), Wanderer("in_party", Away), Wanderer("in_clan", Away),
                Wanderer("companion", Away), Wanderer("inactive", Away), Wanderer("child", Away, age: 12),
                Wanderer("too_old", Away, age: 60), Wanderer("sturgian", Away, _sturgia), Wanderer("woman", Away, isFemale: true)
            };
            // Every unfit wanderer breaks one rule: prisoner, in a party, in the player clan, a
            // companion, inactive, a child, older than the maximum, a disallowed culture or a
            // disallowed gender.
            unfit[0].IsPrisoner = true;
            unfit[1].PartyBelongedTo = MainParty;
            unfit[2].Clan = PlayerClan;
            unfit[3].CompanionOf = PlayerClan;
            unfit[4].IsActive = false;
            // The child's age of 12 lies inside the 10 to 50 range, so it must be excluded by
            // something other than these age settings.
            Settings.WCMinWandererAge = 10;
            Settings.WCMaxWandererAge = 50;
            Settings.WCAllowSturgia = false;
            Settings.WCAllowFemale = false;
            Settings.WCWandererCount = 5;

            Enter(Home);

            // A count of 5 with only one fit candidate leaves Home holding just that one, with no
            // wanderer made to fill the gap.
            Assert.Equal(new[] { fit }, WanderersIn(Home));
        }

        [Fact]
        public void OneWandererPerCultureSpreadsThePicksOverCultures()
        {
            // Six imperials against one Sturgian with a count of 2 means that only one-per-culture
            // picking can guarantee the Sturgian is chosen.
            for (int i = 0; i < 6; i++) Wanderer($"imperial{i}", Away);
            var sturgian = Wanderer("sturgian", Away, _sturgia);
            Settings.WCOneCulturePerWanderer = true;
            Settings.WCWandererCount = 2;

            // Repeating the visit checks that the rule holds on every refresh, not only on the
            // first.
            for (int visit = 0; visit < 5; visit++)
            {
                Enter(Home);
                Assert.Contains(sturgian, WanderersIn(Home));
                Assert.Equal(2, WanderersIn(Home).Length);
            }
        }

        [Fact]
        public void TooFewWanderersAreMadeFromTemplatesInAnAllowedCulture()
        {
            new CharacterObject("imperial_wanderer", "Drifter", Empire, true, Occupation.Wanderer);
            new CharacterObject("imperial_man", "Drifter", Empire, false, Occupation.Wanderer);
            // This Sturgian woman is a hired companion staying nowhere, so she is not a candidate
            // and wanderers must be made instead.
            Wanderer("hired", null, _sturgia, isFemale: true).CompanionOf = PlayerClan;
            // Outlaw and neutral cultures exist but must not be chosen, and Empire is switched
            // off, which leaves Sturgia as the only culture allowed.
            foreach (var id in new[] { "looters", "sea_raiders", "forest_bandits", "mountain_bandits", "desert_bandits", "steppe_bandits", "neutral_culture" })
            {
                new CultureObject(id, "Outlaw");
            }
            Settings.WCAllowEmpire = false;
            Settings.WCAllowMale = false;
            Settings.WCMinWandererAge = 16;
            Settings.WCMaxWandererAge = 18;
            Settings.WCWandererCount = 2;

            Enter(Home);

            var made = WanderersIn(Home);
            Assert.Equal(2, made.Length);
            // Both made wanderers are Sturgian women named Ulfar and aged 18, the top of the 16 to
            // 18 range.
            Assert.All(made, h => Assert.Equal(("sturgia", "Ulfar", true, 18f), (h.Culture.StringId, h.Name.ToString(), h.IsFemale, h.Age)));
            Assert.All(made, h => Assert.Null(h.Clan));
            Assert.Contains("Wanderers refreshed in Home: 2", Messages);
        }

        [Fact]
        public void PurgeRemovesUnhiredWanderersAfterConfirmation()
        {
            var drifters = new[] { Wanderer("drifter1", Home), Wanderer("drifter2", Away) };
            var companion = Wanderer("companion", null);
            companion.CompanionOf = PlayerClan;
            var tavern = new Location("tavern");
            // The tavern holds one drifter and the companion, so the purge must also remove the
            // drifter's location character.
            tavern.AddCharacter(new LocationCharacter(drifters[0].CharacterObject));
            tavern.AddCharacter(new LocationCharacter(companion.CharacterObject));
            LocationComplex.Current = new LocationComplex(tavern);

            Settings.WCPurgeWanderers();
            // Only the two drifters count; the companion is hired and is not offered for removal.
            Assert.Contains("Permanently remove 2 unhired wanderer(s)", InformationManager.CurrentInquiry.Text);
            // Declining the inquiry must leave both drifters alive.
            InformationManager.PressInquiryButton(false);
            Assert.All(drifters, h => Assert.True(h.IsAlive));

            Settings.WCPurgeWanderers();
            InformationManager.PressInquiryButton(true);

            Assert.Equal(new[] { companion }, Hero.AllAliveHeroes.Where(h => h.IsWanderer));
            // After confirming, only the companion's character stays in the tavern.
            Assert.Equal(new[] { companion.CharacterObject }, tavern.GetCharacterList().Select(c => c.Character));
            Assert.Contains("Purged 2 wanderer(s)", Messages);
        }

        [Fact]
        public void PurgeNeedsACampaignAndSomeoneToPurge()
        {
            Settings.WCPurgeWanderers();
            Assert.Contains("No unhired wanderers found.", Messages);

            // Without a campaign, the purge reports that there is none instead of searching for
            // wanderers.
            Campaign.Current = null;
            Settings.WCPurgeWanderers();
            Assert.Contains("No active campaign.", Messages);
        }
    }
}
