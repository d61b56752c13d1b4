/*
 * Stand-in for the game engine's settlements, written from the add-on's callers: towns with their
 * stats, buildings and private militia field, workshops, and the locations of a settlement scene.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TaleWorlds.CampaignSystem.Settlements.Buildings;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem.Settlements
{
    public class Settlement : MBObjectBase
    {
        public Settlement(string stringId, string name, Town town) : base(stringId)
        {
            Name = new TextObject(name);
            Town = town;
            if (town != null) town.Settlement = this;
        }

        public static List<Settlement> All => MBObjectManager.Instance.GetObjectTypeList<Settlement>();

        public TextObject Name { get; }
        public Town Town { get; }
        public bool IsTown => Town != null;
        public Clan OwnerClan { get; set; }

        public bool IsInspected { [MethodImpl(MethodImplOptions.NoInlining)] get; set; }
    }

    public class Town
    {
        private float _militia = 0f;
        private float _security;

        public Settlement Settlement { get; internal set; }
        public Clan OwnerClan => Settlement.OwnerClan;
        public Hero Governor { get; set; }
        public float Prosperity { get; set; }
        public float Loyalty { get; set; }
        public float FoodStocks { get; set; }
        public float Militia => _militia;
        public List<Building> BuildingsInProgress { get; } = new List<Building>();

        public float Security
        {
            get => _security;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _security = value;
        }
    }
}

namespace TaleWorlds.CampaignSystem.Settlements.Buildings
{
    /// <summary>
    /// A building under construction in its town; when its progress reaches 1 it goes up a level
    /// and leaves the town's list of buildings in progress.
    /// </summary>
    public class Building
    {
        private float _buildingProgress;

        public Building(Town town)
        {
            Town = town;
            town.BuildingsInProgress.Add(this);
        }

        public Town Town { get; }
        public int CurrentLevel { get; private set; }

        public float BuildingProgress
        {
            get => _buildingProgress;
            set
            {
                _buildingProgress = value;
                if (value >= 1f && Town.BuildingsInProgress.Remove(this))
                {
                    CurrentLevel++;
                    _buildingProgress = 0f;
                }
            }
        }
    }
}

namespace TaleWorlds.CampaignSystem.Settlements.Workshops
{
    public class Workshop
    {
        public Workshop(Settlement settlement, Hero owner)
        {
            Settlement = settlement;
            Owner = owner;
        }

        public Settlement Settlement { get; }
        public Hero Owner { get; set; }

        public int ProfitMade { [MethodImpl(MethodImplOptions.NoInlining)] get; set; }
    }
}

namespace TaleWorlds.CampaignSystem.Settlements.Locations
{
    public class LocationCharacter
    {
        public LocationCharacter(CharacterObject character)
        {
            Character = character;
        }

        public CharacterObject Character { get; }
    }

    public class Location
    {
        private readonly List<LocationCharacter> _characters = new List<LocationCharacter>();

        public Location(string stringId)
        {
            StringId = stringId;
        }

        public string StringId { get; }

        public IReadOnlyList<LocationCharacter> GetCharacterList() => _characters;

        public void AddCharacter(LocationCharacter locationCharacter) => _characters.Add(locationCharacter);

        public void RemoveAllCharacters(Predicate<LocationCharacter> predicate) => _characters.RemoveAll(predicate);
    }

    /// <summary>
    /// The locations of the settlement scene that is loaded, if any.
    /// </summary>
    public class LocationComplex
    {
        private readonly List<Location> _locations;

        public LocationComplex(params Location[] locations)
        {
            _locations = new List<Location>(locations);
        }

        public static LocationComplex Current { get; set; }

        public IEnumerable<Location> GetListOfLocations() => _locations;
    }
}
