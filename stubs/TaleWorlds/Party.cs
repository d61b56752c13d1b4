/*
 * Stand-in for the game engine's parties and troop rosters, written from the add-on's callers.
 * What the game would work out for a party (its speed, food, cargo room, wages and size limit) is
 * worked out here plainly from the party's own troops, leader and settings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Party
{
    public class MobileParty
    {
        public MobileParty(string stringId)
        {
            StringId = stringId;
            Party = new PartyBase(this);
        }

        public static MobileParty MainParty => Campaign.Current?.MainParty;

        public string StringId { get; }
        public PartyBase Party { get; }
        public TroopRoster MemberRoster { get; } = new TroopRoster();
        public Clan ActualClan { get; set; }
        public Hero Owner { get; set; }
        public Hero LeaderHero { get; set; }
        public Army Army { get; set; }
        public Settlement BesiegedSettlement { get; set; }
        public bool IsCurrentlyAtSea { get; set; }
        public float BaseSpeed { get; set; } = 5f;

        public float Speed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => BaseSpeed;
        }

        /// <summary>
        /// Each twenty troops eat one unit of food a day.
        /// </summary>
        public float FoodChange
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => -MemberRoster.TotalManCount / 20f;
        }

        /// <summary>
        /// A hundred, and ten more for each troop.
        /// </summary>
        public int InventoryCapacity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => 100 + 10 * MemberRoster.TotalManCount;
        }

        public bool IsVisible { [MethodImpl(MethodImplOptions.NoInlining)] get; set; } = true;

        public int TotalWage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => MemberRoster.TotalWage;
        }
    }

    public class PartyBase
    {
        internal PartyBase(MobileParty mobileParty)
        {
            MobileParty = mobileParty;
        }

        public static PartyBase MainParty => MobileParty.MainParty?.Party;

        public MobileParty MobileParty { get; }
        public Hero LeaderHero => MobileParty.LeaderHero;

        /// <summary>
        /// The items the party carries, by identifier.
        /// </summary>
        public List<string> Items { get; } = new List<string>();

        /// <summary>
        /// Twenty, and five more for each tier of the leader's clan.
        /// </summary>
        internal int BaseSizeLimit => 20 + 5 * (LeaderHero?.Clan?.Tier ?? 0);

        public int PartySizeLimit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => BaseSizeLimit;
        }

        public ExplainedNumber PartySizeLimitExplainer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => new ExplainedNumber(BaseSizeLimit, true);
        }
    }
}

namespace TaleWorlds.CampaignSystem.Roster
{
    public struct TroopRosterElement
    {
        public CharacterObject Character { get; set; }
        public int Number { get; set; }
        public int WoundedNumber { get; set; }
        public int Xp { get; set; }
    }

    public class TroopRoster
    {
        private readonly List<TroopRosterElement> _elements = new List<TroopRosterElement>();

        public int TotalManCount => _elements.Sum(e => e.Number);

        internal int TotalWage => _elements.Sum(e => e.Number * e.Character.TroopWage);

        public List<TroopRosterElement> GetTroopRoster() => _elements.ToList();

        public int FindIndexOfTroop(CharacterObject character) => _elements.FindIndex(e => e.Character == character);

        public void AddToCounts(CharacterObject character, int count, int woundedCount = 0)
        {
            int index = FindIndexOfTroop(character);
            if (index < 0)
            {
                _elements.Add(new TroopRosterElement { Character = character });
                index = _elements.Count - 1;
            }
            AddToCountsAtIndex(index, count, woundedCount, 0);
        }

        public void AddToCountsAtIndex(int index, int countChange, int woundedCountChange, int xpChange)
        {
            var element = _elements[index];
            element.Number += countChange;
            element.Xp += xpChange;
            element.WoundedNumber += woundedCountChange;
            _elements[index] = element;
        }
    }
}
