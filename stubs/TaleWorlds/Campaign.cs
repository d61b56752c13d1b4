/*
 * Stand-in for the game engine's campaign: the running campaign with its player, behaviors, events
 * and models, and the heroes, clans, kingdoms and cultures of its world. Written from the add-on's
 * callers; every value is kept on the objects the caller builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    /// <summary>
    /// The running campaign. Making one makes a new, empty world and makes it the current one.
    /// </summary>
    public class Campaign : GameType
    {
        private readonly List<CampaignBehaviorBase> _behaviors = new List<CampaignBehaviorBase>();

        public Campaign()
        {
            Current = this;
            DefaultSkills.Initialize();
        }

        public static Campaign Current { get; set; }

        public Hero MainHero { get; set; }
        public Clan PlayerClan { get; set; }
        public MobileParty MainParty { get; set; }
        public GameModels Models { get; } = new GameModels();
        internal CampaignEvents Events { get; } = new CampaignEvents();
        internal List<(IFaction, IFaction)> Wars { get; } = new List<(IFaction, IFaction)>();

        public T GetCampaignBehavior<T>()
        {
            return _behaviors.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The behaviors that the starter holds join the campaign and register their events; then
        /// the session-launched event is raised.
        /// </summary>
        public void OnSessionLaunched(CampaignGameStarter starter)
        {
            foreach (var behavior in starter.CampaignBehaviors)
            {
                _behaviors.Add(behavior);
                behavior.RegisterEvents();
            }
            CampaignEvents.OnSessionLaunchedEvent.Invoke(starter);
        }
    }

    /// <summary>
    /// The starter of a campaign; it comes holding the game's own behaviors, and modules add theirs.
    /// </summary>
    public class CampaignGameStarter : IGameStarter
    {
        private readonly List<CampaignBehaviorBase> _campaignBehaviors = new List<CampaignBehaviorBase>
        {
            new CraftingCampaignBehavior(),
            new PregnancyCampaignBehavior(),
            new MarriageOfferCampaignBehavior()
        };

        public IReadOnlyList<CampaignBehaviorBase> CampaignBehaviors => _campaignBehaviors;

        public void AddBehavior(CampaignBehaviorBase campaignBehavior)
        {
            _campaignBehaviors.Add(campaignBehavior);
        }
    }

    public class GameModels
    {
        public DefaultHeroCreationModel HeroCreationModel { get; } = new DefaultHeroCreationModel();
        public DefaultAgeModel AgeModel { get; } = new DefaultAgeModel();
    }

    public interface IDataStore
    {
    }

    public abstract class CampaignBehaviorBase
    {
        public abstract void RegisterEvents();

        public abstract void SyncData(IDataStore dataStore);
    }

    /// <summary>
    /// An event of the campaign: raising it calls every listener added to it, in order.
    /// </summary>
    public abstract class MbEventBase<TAction> where TAction : Delegate
    {
        protected readonly List<TAction> Listeners = new List<TAction>();

        public void AddNonSerializedListener(object owner, TAction action)
        {
            Listeners.Add(action);
        }
    }

    public class MbEvent : MbEventBase<Action>
    {
        public void Invoke() => Listeners.ToList().ForEach(a => a());
    }

    public class MbEvent<T> : MbEventBase<Action<T>>
    {
        public void Invoke(T t) => Listeners.ToList().ForEach(a => a(t));
    }

    public class MbEvent<T1, T2> : MbEventBase<Action<T1, T2>>
    {
        public void Invoke(T1 t1, T2 t2) => Listeners.ToList().ForEach(a => a(t1, t2));
    }

    public class MbEvent<T1, T2, T3> : MbEventBase<Action<T1, T2, T3>>
    {
        public void Invoke(T1 t1, T2 t2, T3 t3) => Listeners.ToList().ForEach(a => a(t1, t2, t3));
    }

    /// <summary>
    /// The current campaign's events; the host raises each one through its Invoke.
    /// </summary>
    public class CampaignEvents
    {
        private readonly MbEvent _dailyTickEvent = new MbEvent();
        private readonly MbEvent _hourlyTickEvent = new MbEvent();
        private readonly MbEvent<CampaignGameStarter> _onSessionLaunchedEvent = new MbEvent<CampaignGameStarter>();
        private readonly MbEvent<Clan> _dailyTickClanEvent = new MbEvent<Clan>();
        private readonly MbEvent<MobileParty, Settlement> _onSettlementLeftEvent = new MbEvent<MobileParty, Settlement>();
        private readonly MbEvent<MobileParty, Settlement, Hero> _settlementEntered = new MbEvent<MobileParty, Settlement, Hero>();
        private readonly MbEvent<KingdomDecision, bool> _kingdomDecisionAdded = new MbEvent<KingdomDecision, bool>();

        private static CampaignEvents Instance => Campaign.Current.Events;

        public static MbEvent DailyTickEvent => Instance._dailyTickEvent;
        public static MbEvent HourlyTickEvent => Instance._hourlyTickEvent;
        public static MbEvent<CampaignGameStarter> OnSessionLaunchedEvent => Instance._onSessionLaunchedEvent;
        public static MbEvent<Clan> DailyTickClanEvent => Instance._dailyTickClanEvent;
        public static MbEvent<MobileParty, Settlement> OnSettlementLeftEvent => Instance._onSettlementLeftEvent;
        public static MbEvent<MobileParty, Settlement, Hero> SettlementEntered => Instance._settlementEntered;
        public static MbEvent<KingdomDecision, bool> KingdomDecisionAdded => Instance._kingdomDecisionAdded;
    }

    /// <summary>
    /// A number together with the lines that explain how it was reached.
    /// </summary>
    public struct ExplainedNumber
    {
        private List<(string Name, float Value)> _lines;

        public ExplainedNumber(float baseNumber = 0f, bool includeDescriptions = false, TextObject baseText = null)
        {
            ResultNumber = baseNumber;
            IncludeDescriptions = includeDescriptions;
            _lines = new List<(string, float)> { (baseText?.ToString() ?? "Base", baseNumber) };
        }

        public float ResultNumber { get; private set; }
        public bool IncludeDescriptions { get; }

        public void Add(float value, TextObject description = null)
        {
            ResultNumber += value;
            (_lines ??= new List<(string, float)>()).Add((description?.ToString() ?? "", value));
        }

        public string GetExplanations()
        {
            return string.Join("\n", (_lines ?? new List<(string, float)>()).Select(l => $"{l.Name}: {l.Value:+0.##;-0.##;0}"));
        }
    }

    public enum Occupation
    {
        NotAssigned,
        Lord,
        Wanderer,
        Soldier
    }

    public enum PartyRole
    {
        None,
        Governor
    }

    public interface IFaction
    {
        TextObject Name { get; }

        bool IsAtWarWith(IFaction other);
    }

    /// <summary>
    /// Keeps which factions of the current campaign are at war with each other.
    /// </summary>
    public static class FactionManager
    {
        public static void DeclareWar(IFaction faction1, IFaction faction2)
        {
            if (!IsAtWarAgainstFaction(faction1, faction2))
            {
                Campaign.Current.Wars.Add((faction1, faction2));
            }
        }

        public static bool IsAtWarAgainstFaction(IFaction faction1, IFaction faction2)
        {
            return Campaign.Current.Wars.Contains((faction1, faction2)) || Campaign.Current.Wars.Contains((faction2, faction1));
        }
    }

    public class CultureObject : MBObjectBase
    {
        public CultureObject(string stringId, params string[] names) : base(stringId)
        {
            Names = names;
        }

        /// <summary>
        /// The first names given to heroes of this culture.
        /// </summary>
        public IReadOnlyList<string> Names { get; }

        /// <summary>
        /// One of the realms' cultures, not a bandit or neutral one.
        /// </summary>
        public bool IsMainCulture { get; set; }
    }

    /// <summary>
    /// A kind of character: a registered template such as a wanderer, or a hero's own character.
    /// </summary>
    public class CharacterObject : MBObjectBase
    {
        public CharacterObject(string stringId, string name, CultureObject culture, bool isFemale, Occupation occupation)
            : this(stringId, name, culture, isFemale, occupation, null)
        {
        }

        internal CharacterObject(string stringId, string name, CultureObject culture, bool isFemale, Occupation occupation, Hero heroObject)
            : base(stringId)
        {
            Name = new TextObject(name);
            Culture = culture;
            IsFemale = isFemale;
            Occupation = occupation;
            HeroObject = heroObject;
        }

        public TextObject Name { get; }
        public CultureObject Culture { get; set; }
        public bool IsFemale { get; }
        public Occupation Occupation { get; set; }
        public Hero HeroObject { get; }
        public bool IsHero => HeroObject != null;
        public int HitPointsLimit { get; set; } = 100;
        public int TroopWage { get; set; }

        /// <summary>
        /// The item a party must hold to upgrade troops into this character, or null.
        /// </summary>
        public string UpgradeRequiresItem { get; set; }

        public int MaxHitPoints() => HitPointsLimit;
    }

    public class Hero : MBObjectBase
    {
        private readonly Dictionary<SkillObject, int> _skills = new Dictionary<SkillObject, int>();
        private readonly Dictionary<Hero, int> _relations = new Dictionary<Hero, int>();

        public Hero(string stringId, string name, CultureObject culture, bool isFemale, Occupation occupation, float age) : base(stringId)
        {
            CharacterObject = new CharacterObject(stringId, name, culture, isFemale, occupation, this);
            Name = FirstName = new TextObject(name);
            Age = age;
            HitPoints = CharacterObject.MaxHitPoints();
            HeroDeveloper = new HeroDeveloper(this);
        }

        public static Hero MainHero => Campaign.Current?.MainHero;

        public static List<Hero> AllAliveHeroes => MBObjectManager.Instance.GetObjectTypeList<Hero>().Where(h => h.IsAlive).ToList();

        public CharacterObject CharacterObject { get; }
        public HeroDeveloper HeroDeveloper { get; }
        public TextObject Name { get; private set; }
        public TextObject FirstName { get; private set; }
        public CultureObject Culture { get => CharacterObject.Culture; set => CharacterObject.Culture = value; }
        public bool IsFemale => CharacterObject.IsFemale;
        public bool IsWanderer => CharacterObject.Occupation == Occupation.Wanderer;
        public float Age { get; set; }
        public bool IsChild => Age < Campaign.Current.Models.AgeModel.HeroComesOfAge;
        public bool IsAlive { get; internal set; } = true;
        public bool IsDead => !IsAlive;
        public bool IsActive { get; set; } = true;
        public bool IsPrisoner { get; set; }
        public bool IsPregnant { get; set; }
        public int Gold { get; private set; }
        public int HitPoints { get; set; }
        public float Power { get; private set; }
        public Clan Clan { get; set; }
        public Clan CompanionOf { get; set; }
        public Clan SupporterOf { get; set; }
        public Hero Spouse { get; set; }
        public MobileParty PartyBelongedTo { get; set; }
        public Settlement StayingInSettlement { get; set; }
        public Settlement CurrentSettlement { get; set; }
        public IFaction MapFaction => Clan?.MapFaction;
        public bool IsHumanPlayerCharacter => this == MainHero;
        public bool IsMinorFactionHero => Clan?.IsMinorFaction == true;
        internal HashSet<PerkObject> Perks { get; } = new HashSet<PerkObject>();

        public void ChangeHeroGold(int changeAmount) => Gold += changeAmount;

        public int GetSkillValue(SkillObject skill) => _skills.TryGetValue(skill, out var value) ? value : 0;

        public void SetSkillValue(SkillObject skill, int value) => _skills[skill] = value;

        public void AddSkillXp(SkillObject skill, float xpAmount) => HeroDeveloper.AddSkillXp(skill, xpAmount);

        public int GetRelation(Hero otherHero) => _relations.TryGetValue(otherHero, out var value) ? value : 0;

        public void SetPersonalRelation(Hero otherHero, int value)
        {
            _relations[otherHero] = value;
            otherHero._relations[this] = value;
        }

        public bool GetPerkValue(PerkObject perk) => Perks.Contains(perk);

        private void SetPerkValueInternal(PerkObject perk, bool value)
        {
            if (value) Perks.Add(perk);
            else Perks.Remove(perk);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddPower(float value) => Power += value;

        public void SetName(TextObject fullName, TextObject firstName)
        {
            Name = fullName;
            FirstName = firstName;
        }

        public void SetNewOccupation(Occupation occupation) => CharacterObject.Occupation = occupation;
    }

    public class Clan : MBObjectBase, IFaction
    {
        public Clan(string stringId, string name) : base(stringId)
        {
            Name = new TextObject(name);
        }

        public static Clan PlayerClan => Campaign.Current?.PlayerClan;

        public TextObject Name { get; }
        public Kingdom Kingdom { get; set; }
        public bool IsMinorFaction { get; set; }
        public int Tier { get; set; }
        public IFaction MapFaction => (IFaction)Kingdom ?? this;
        public List<Hero> Heroes => MBObjectManager.Instance.GetObjectTypeList<Hero>().Where(h => h.Clan == this).ToList();
        public List<Settlement> Settlements => Settlement.All.Where(s => s.OwnerClan == this).ToList();

        /// <summary>
        /// How many companions the clan may have: three, and one more for each tier.
        /// </summary>
        public int CompanionLimit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => 3 + Tier;
        }

        public bool IsAtWarWith(IFaction other) => FactionManager.IsAtWarAgainstFaction(this, other);
    }

    public class Kingdom : MBObjectBase, IFaction
    {
        public Kingdom(string stringId, string name) : base(stringId)
        {
            Name = new TextObject(name);
        }

        public TextObject Name { get; }
        public List<PolicyObject> ActivePolicies { get; } = new List<PolicyObject>();
        public List<KingdomDecision> UnresolvedDecisions { get; } = new List<KingdomDecision>();
        public List<Clan> Clans => MBObjectManager.Instance.GetObjectTypeList<Clan>().Where(c => c.Kingdom == this).ToList();

        public void AddPolicy(PolicyObject policy) => ActivePolicies.Add(policy);

        public void RemovePolicy(PolicyObject policy) => ActivePolicies.Remove(policy);

        public void RemoveDecision(KingdomDecision kingdomDecision) => UnresolvedDecisions.Remove(kingdomDecision);

        public bool IsAtWarWith(IFaction other) => FactionManager.IsAtWarAgainstFaction(this, other);
    }

    public class PolicyObject : MBObjectBase
    {
        public PolicyObject(string stringId, string name) : base(stringId)
        {
            Name = new TextObject(name);
        }

        public TextObject Name { get; }
    }

    public class Army
    {
        public Army(MobileParty leaderParty)
        {
            LeaderParty = leaderParty;
        }

        public MobileParty LeaderParty { get; }
    }

    public static class HeroCreator
    {
        /// <summary>
        /// A new hero from a template: its culture, gender, occupation and name, born in the given
        /// settlement at the given age (coming of age when none is given).
        /// </summary>
        public static Hero CreateSpecialHero(CharacterObject template, Settlement bornSettlement = null, Clan faction = null, Clan supporterOfClan = null, int age = -1)
        {
            var hero = new Hero($"{template.StringId}_{MBObjectManager.Instance.GetObjectTypeList<Hero>().Count}",
                template.Name.ToString(), template.Culture, template.IsFemale, template.Occupation,
                age >= 0 ? age : Campaign.Current.Models.AgeModel.HeroComesOfAge);
            hero.Clan = faction;
            hero.SupporterOf = supporterOfClan;
            hero.StayingInSettlement = bornSettlement;
            return hero;
        }
    }
}
