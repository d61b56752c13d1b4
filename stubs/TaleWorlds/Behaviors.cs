/*
 * Stand-in for the game engine's campaign systems that the add-on patches or calls, written from
 * its callers: the game's own campaign behaviors, perks and skill XP, kingdom decisions, barter,
 * persuasion, the default game models and the perk helper. Each member does the game's part
 * plainly from the objects' own state, so that a patch's change shows against it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Workshops;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public interface ICraftingCampaignBehavior
    {
        int GetMaxHeroCraftingStamina(Hero hero);
    }

    /// <summary>
    /// Smithing: each hero's stamina, and which crafting pieces are opened under each template.
    /// </summary>
    public class CraftingCampaignBehavior : CampaignBehaviorBase, ICraftingCampaignBehavior
    {
        private const int MaxStamina = 100;
        private readonly Dictionary<CraftingTemplate, List<CraftingPiece>> _openedPartsDictionary = new Dictionary<CraftingTemplate, List<CraftingPiece>>();
        private readonly Dictionary<Hero, int> _heroCraftingStamina = new Dictionary<Hero, int>();

        public override void RegisterEvents() { }

        public override void SyncData(IDataStore dataStore) { }

        public int GetMaxHeroCraftingStamina(Hero hero) => MaxStamina;

        public int GetHeroCraftingStamina(Hero hero) => _heroCraftingStamina.TryGetValue(hero, out var value) ? value : MaxStamina;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetHeroCraftingStamina(Hero hero, int value) => _heroCraftingStamina[hero] = value;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsOpened(CraftingPiece craftingPiece, CraftingTemplate craftingTemplate)
        {
            return craftingPiece.IsGivenByDefault
                || (_openedPartsDictionary.TryGetValue(craftingTemplate, out var pieces) && pieces.Contains(craftingPiece));
        }
    }

    /// <summary>
    /// Each day, every pregnant hero delivers a child into her clan.
    /// </summary>
    public class PregnancyCampaignBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, OnDailyTick);
        }

        public override void SyncData(IDataStore dataStore) { }

        private void OnDailyTick()
        {
            foreach (var hero in Hero.AllAliveHeroes.Where(h => h.IsPregnant))
            {
                CheckOffspringsToDeliver(hero);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckOffspringsToDeliver(Hero hero)
        {
            hero.IsPregnant = false;
            var child = new Hero(hero.StringId + "_child", "Child", hero.Culture, MBRandom.RandomFloat < 0.5f, Occupation.Lord, 0f);
            child.Clan = hero.Clan;
        }
    }

    public interface IMarriageOfferCampaignBehavior
    {
        bool IsHeroEngaged(Hero hero);
    }

    public class MarriageOfferCampaignBehavior : CampaignBehaviorBase, IMarriageOfferCampaignBehavior
    {
        private readonly HashSet<Hero> _engagedHeroes = new HashSet<Hero>();

        public override void RegisterEvents() { }

        public override void SyncData(IDataStore dataStore) { }

        public void Engage(Hero hero1, Hero hero2)
        {
            _engagedHeroes.Add(hero1);
            _engagedHeroes.Add(hero2);
        }

        public bool IsHeroEngaged(Hero hero) => _engagedHeroes.Contains(hero);
    }
}

namespace TaleWorlds.CampaignSystem.CharacterDevelopment
{
    public class PerkObject : MBObjectBase
    {
        public PerkObject(string stringId, SkillObject skill, float requiredSkillValue,
            PartyRole primaryRole = PartyRole.None, float primaryBonus = 0f,
            PartyRole secondaryRole = PartyRole.None, float secondaryBonus = 0f) : base(stringId)
        {
            Name = new TextObject(stringId);
            Skill = skill;
            RequiredSkillValue = requiredSkillValue;
            PrimaryRole = primaryRole;
            PrimaryBonus = primaryBonus;
            SecondaryRole = secondaryRole;
            SecondaryBonus = secondaryBonus;
        }

        public static List<PerkObject> All => MBObjectManager.Instance.GetObjectTypeList<PerkObject>();

        public TextObject Name { get; }
        public SkillObject Skill { get; }
        public float RequiredSkillValue { get; }
        public PartyRole PrimaryRole { get; }
        public float PrimaryBonus { get; }
        public PartyRole SecondaryRole { get; }
        public float SecondaryBonus { get; }
    }

    /// <summary>
    /// A hero's development: perks taken, focus points to spend and skill XP gained.
    /// </summary>
    public class HeroDeveloper
    {
        private readonly Dictionary<SkillObject, float> _skillXp = new Dictionary<SkillObject, float>();

        internal HeroDeveloper(Hero hero)
        {
            Hero = hero;
        }

        public Hero Hero { get; }
        public int UnspentFocusPoints { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddPerk(PerkObject perk) => Hero.Perks.Add(perk);

        public void AddSkillXp(SkillObject skill, float rawXp) => _skillXp[skill] = GetSkillXp(skill) + rawXp;

        public float GetSkillXp(SkillObject skill) => _skillXp.TryGetValue(skill, out var value) ? value : 0f;
    }

    public static class SkillLevelingManager
    {
        /// <summary>
        /// The party's leader gains Trade XP of half the profit; a loss gives none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OnTradeProfitMade(PartyBase party, int tradeProfit)
        {
            if (tradeProfit > 0)
            {
                party.LeaderHero?.AddSkillXp(DefaultSkills.Trade, tradeProfit / 2f);
            }
        }
    }
}

namespace TaleWorlds.CampaignSystem.Election
{
    public abstract class DecisionOutcome
    {
    }

    /// <summary>
    /// A proposal put to the proposer clan's kingdom.
    /// </summary>
    public abstract class KingdomDecision
    {
        protected KingdomDecision(Clan proposerClan)
        {
            ProposerClan = proposerClan;
        }

        public Clan ProposerClan { get; }
        public Kingdom Kingdom => ProposerClan.Kingdom;
    }

    public class KingdomPolicyDecision : KingdomDecision
    {
        public KingdomPolicyDecision(Clan proposerClan, PolicyObject policy, bool isInvertedDecision = false) : base(proposerClan)
        {
            Policy = policy;
            IsInvertedDecision = isInvertedDecision;
        }

        public PolicyObject Policy { get; }

        /// <summary>
        /// The proposal is to abolish the policy rather than to adopt it.
        /// </summary>
        public bool IsInvertedDecision { get; }
    }

    /// <summary>
    /// Who should own a settlement: the clans of the kingdom stand as candidates.
    /// </summary>
    public class SettlementClaimantDecision : KingdomDecision
    {
        public SettlementClaimantDecision(Clan proposerClan, Settlement settlement) : base(proposerClan)
        {
            Settlement = settlement;
        }

        public Settlement Settlement { get; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<DecisionOutcome> DetermineInitialCandidates()
        {
            return Kingdom.Clans.Select(c => new ClanAsDecisionOutcome(c)).ToList();
        }

        public class ClanAsDecisionOutcome : DecisionOutcome
        {
            public ClanAsDecisionOutcome(Clan clan)
            {
                Clan = clan;
            }

            public Clan Clan { get; }
        }
    }
}

namespace TaleWorlds.CampaignSystem.BarterSystem
{
    public class BarterData
    {
        public BarterData(Hero offererHero, Hero otherHero, int offerValue)
        {
            OffererHero = offererHero;
            OtherHero = otherHero;
            OfferValue = offerValue;
        }

        public Hero OffererHero { get; }
        public Hero OtherHero { get; }

        /// <summary>
        /// What the offer is worth to the other side; below zero it loses by the deal.
        /// </summary>
        public int OfferValue { get; }
    }

    public class BarterManager
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsOfferAcceptable(BarterData args) => args.OfferValue >= 0;
    }
}

namespace TaleWorlds.CampaignSystem.Conversation.Persuasion
{
    /// <summary>
    /// One persuasion attempt: applying its effects may move it to its next stage and may block
    /// one of the options at random.
    /// </summary>
    public class PersuasionTask
    {
        public int Stage { get; private set; }
        public bool IsRandomOptionBlocked { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyEffects(float moveToNextStageChance, float blockRandomOptionChance)
        {
            if (MBRandom.RandomFloat < moveToNextStageChance) Stage++;
            if (MBRandom.RandomFloat < blockRandomOptionChance) IsRandomOptionBlocked = true;
        }
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultPartySizeLimitModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExplainedNumber GetPartyMemberSizeLimit(PartyBase party, bool includeDescriptions = false)
            => new ExplainedNumber(party.BaseSizeLimit, includeDescriptions);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExplainedNumber CalculateMobilePartyMemberSizeLimit(MobileParty party, bool includeDescriptions = false)
            => new ExplainedNumber(party.Party.BaseSizeLimit, includeDescriptions);
    }

    public class DefaultMobilePartyAIModel
    {
        /// <summary>
        /// A party considers attacking one that has fewer troops than it has.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldConsiderAttacking(MobileParty party, MobileParty targetParty)
            => party.MemberRoster.TotalManCount > targetParty.MemberRoster.TotalManCount;
    }

    public class DefaultPartyWageModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExplainedNumber GetTotalWage(MobileParty mobileParty, bool includeDescriptions = false)
            => new ExplainedNumber(mobileParty.MemberRoster.TotalWage, includeDescriptions);
    }

    public class DefaultClanFinanceModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CalculatePartyWage(MobileParty mobileParty) => mobileParty.MemberRoster.TotalWage;
    }

    public class DefaultWorkshopModel
    {
        /// <summary>
        /// Ten thousand, and one more for each point of the town's prosperity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetCostForPlayer(Workshop workshop) => (int)(10000 + workshop.Settlement.Town.Prosperity);
    }

    public class DefaultPartyTroopUpgradeModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DoesPartyHaveRequiredItemsForUpgrade(PartyBase party, CharacterObject upgradeTarget)
            => upgradeTarget.UpgradeRequiresItem == null || party.Items.Contains(upgradeTarget.UpgradeRequiresItem);
    }

    public class DefaultSettlementLoyaltyModel
    {
        /// <summary>
        /// Loyalty rises with security above 50 and falls below it, by one for each 25 points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExplainedNumber CalculateLoyaltyChange(Town town, bool includeDescriptions = false)
        {
            var result = new ExplainedNumber(0f, includeDescriptions);
            result.Add((town.Security - 50f) / 25f, new TextObject("Security"));
            return result;
        }
    }

    public class DefaultMapVisibilityModel
    {
        private const float BaseHideoutSpottingDistance = 4f;
        private const float BasePartySpottingRange = 12f;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float GetHideoutSpottingDistance() => BaseHideoutSpottingDistance;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExplainedNumber GetPartySpottingRange(MobileParty party, bool includeDescriptions = false)
            => new ExplainedNumber(BasePartySpottingRange, includeDescriptions);
    }

    public class DefaultEncounterGameMenuModel
    {
        /// <summary>
        /// A party that besieges a settlement gets the siege menu; any other gets the encounter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetEncounterMenu(PartyBase attackerParty, PartyBase defenderParty)
            => attackerParty.MobileParty.BesiegedSettlement != null ? "menu_siege_strategies" : "encounter";
    }

    public class DefaultMarriageModel
    {
        /// <summary>
        /// Active, unmarried heroes of no minor faction; the player's hero is left to choose for
        /// itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSuitableForMarriage(Hero maidenOrSuitor)
            => maidenOrSuitor.IsActive && maidenOrSuitor.Spouse == null && !maidenOrSuitor.IsMinorFactionHero && !maidenOrSuitor.IsHumanPlayerCharacter;
    }

    public class DefaultAgeModel
    {
        public int HeroComesOfAge => 18;
    }

    public class DefaultHeroCreationModel
    {
        /// <summary>
        /// A first name from the hero's culture (its current one when the culture has none); the
        /// full name is the first name.
        /// </summary>
        public (TextObject firstName, TextObject fullName) GenerateFirstAndFullName(Hero hero)
        {
            var names = hero.Culture.Names;
            var name = names.Count > 0 ? new TextObject(names.GetRandomElement()) : hero.FirstName;
            return (name, name);
        }
    }
}

namespace Helpers
{
    /// <summary>
    /// A town gets the governor perks that its governor holds.
    /// </summary>
    public static class PerkHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddPerkBonusForTown(PerkObject perk, Town town, ref ExplainedNumber bonuses)
        {
            if (town.Governor != null && town.Governor.GetPerkValue(perk))
            {
                bonuses.Add(perk.PrimaryRole == PartyRole.Governor ? perk.PrimaryBonus : perk.SecondaryBonus, perk.Name);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetPerkValueForTown(PerkObject perk, Town town)
            => town.Governor != null && town.Governor.GetPerkValue(perk);
    }
}
