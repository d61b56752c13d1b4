/*
 * Stand-in for the game engine's module host and battles, written from the add-on's callers. The
 * Module runs each submodule's lifecycle as the game does. A Mission holds agents in teams; a blow
 * registered on an agent lowers its health and kills it at zero, a knock-back or knock-down that is
 * not shrugged off puts it into a struck action, and weapon slots hold an amount and a maximum
 * that shooting and the ammo callbacks change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    /// <summary>
    /// A module's entry class; the game calls these hooks through its Module.
    /// </summary>
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnSubModuleLoad() { }

        protected internal virtual void OnSubModuleUnloaded() { }

        protected internal virtual void OnBeforeInitialModuleScreenSetAsRoot() { }

        protected internal virtual void OnGameStart(Game game, IGameStarter gameStarterObject) { }
    }

    /// <summary>
    /// The game's side of the modules: it loads them, shows the main menu, starts games and
    /// unloads them, calling each submodule's hook in load order.
    /// </summary>
    public class Module
    {
        private readonly List<MBSubModuleBase> _subModules = new List<MBSubModuleBase>();

        public void LoadSubModule(MBSubModuleBase subModule)
        {
            _subModules.Add(subModule);
            subModule.OnSubModuleLoad();
        }

        public void SetInitialModuleScreenAsRoot() => _subModules.ForEach(s => s.OnBeforeInitialModuleScreenSetAsRoot());

        public void StartGame(Game game, IGameStarter gameStarter) => _subModules.ForEach(s => s.OnGameStart(game, gameStarter));

        public void UnloadSubModules()
        {
            _subModules.ForEach(s => s.OnSubModuleUnloaded());
            _subModules.Clear();
        }
    }

    public enum MissionMode
    {
        StartUp,
        Battle,
        Stealth
    }

    public enum EquipmentIndex
    {
        None = -1,
        Weapon0,
        Weapon1,
        Weapon2,
        Weapon3,
        ExtraWeaponSlot
    }

    [Flags]
    public enum BlowFlags
    {
        None = 0,
        KnockBack = 1,
        KnockDown = 2,
        ShrugOff = 4
    }

    [Flags]
    public enum AnimFlags
    {
        None = 0,
        amf_priority_striked = 1 << 20
    }

    public struct Blow
    {
        public Blow(int ownerId)
        {
            OwnerId = ownerId;
            InflictedDamage = 0;
            DefenderStunPeriod = 0f;
            BlowFlag = BlowFlags.None;
            IsFallDamage = false;
        }

        /// <summary>
        /// The index of the agent that dealt the blow, or below zero for none.
        /// </summary>
        public int OwnerId;
        public int InflictedDamage;
        public float DefenderStunPeriod;
        public BlowFlags BlowFlag;
        public bool IsFallDamage;
    }

    public struct AttackCollisionData
    {
        public bool IsMissile;
        public Vec3 CollisionGlobalPosition;
    }

    public class WeaponComponentData
    {
        public WeaponComponentData(bool isRangedWeapon, bool isAmmo)
        {
            IsRangedWeapon = isRangedWeapon;
            IsAmmo = isAmmo;
        }

        public bool IsRangedWeapon { get; }
        public bool IsAmmo { get; }
    }

    public struct MissionWeapon
    {
        public MissionWeapon(WeaponComponentData weaponData, short amount, short maxAmount)
        {
            CurrentUsageItem = weaponData;
            Amount = amount;
            ModifiedMaxAmount = maxAmount;
        }

        public WeaponComponentData CurrentUsageItem { get; }
        public short Amount { get; internal set; }
        public short ModifiedMaxAmount { get; }
        public bool IsEmpty => CurrentUsageItem == null;
    }

    /// <summary>
    /// An agent's five weapon slots.
    /// </summary>
    public class MissionEquipment
    {
        private readonly MissionWeapon[] _weaponSlots = new MissionWeapon[5];

        public MissionWeapon this[EquipmentIndex index]
        {
            get => _weaponSlots[(int)index];
            set => _weaponSlots[(int)index] = value;
        }

        internal void SetAmountOfSlot(EquipmentIndex index, short amount) => _weaponSlots[(int)index].Amount = amount;
    }

    public class Team
    {
        public Team(bool isPlayerTeam)
        {
            IsPlayerTeam = isPlayerTeam;
        }

        public bool IsPlayerTeam { get; }
    }

    /// <summary>
    /// A battle or scene in progress, with its agents in the order they joined.
    /// </summary>
    public class Mission
    {
        public static Mission Current { get; set; }

        public List<Agent> Agents { get; } = new List<Agent>();
        public MissionMode Mode { get; private set; }

        public Agent FindAgentWithIndex(int agentIndex) => Agents.FirstOrDefault(a => a.Index == agentIndex);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMissionMode(MissionMode newMode, bool atStart) => Mode = newMode;

        /// <summary>
        /// One piece of ammunition leaves the shooter: from the weapon's own slot when it is
        /// thrown ammunition, else from the first ammunition slot that has some left.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnAgentShootMissile(Agent shooterAgent, EquipmentIndex weaponIndex, Vec3 position, Vec3 velocity, Mat3 orientation, bool hasRigidBody, int forcedMissileIndex)
        {
            var slot = weaponIndex;
            if (shooterAgent.Equipment[weaponIndex].CurrentUsageItem?.IsAmmo != true)
            {
                slot = Enumerable.Range(0, 5).Cast<EquipmentIndex>()
                    .Where(i => shooterAgent.Equipment[i].CurrentUsageItem?.IsAmmo == true && shooterAgent.Equipment[i].Amount > 0)
                    .DefaultIfEmpty(EquipmentIndex.None).First();
            }
            if (slot != EquipmentIndex.None)
            {
                shooterAgent.SetWeaponAmountInSlot(slot, (short)(shooterAgent.Equipment[slot].Amount - 1), false);
            }
        }
    }

    public class Agent
    {
        private readonly AnimFlags[] _actionChannelFlags = new AnimFlags[2];
        private float _stunPeriod;
        private bool _isActive = true;

        /// <summary>
        /// The agent joins the mission with the next free index and its health at its limit.
        /// </summary>
        public Agent(Mission mission, Team team, Vec3 position, float healthLimit, bool isHuman = true)
        {
            Index = mission.Agents.Count;
            mission.Agents.Add(this);
            Team = team;
            Position = position;
            Health = HealthLimit = healthLimit;
            IsHuman = isHuman;
        }

        public int Index { get; }
        public Team Team { get; }
        public Vec3 Position { get; set; }
        public bool IsHuman { get; }
        public bool IsPlayerControlled { get; set; }
        public float Health { get; set; }
        public float HealthLimit { get; set; }
        public MissionEquipment Equipment { get; } = new MissionEquipment();
        public bool IsAIPerformingRetreatBehavior { get; private set; }

        public bool IsInBeingStruckAction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _stunPeriod > 0f || _actionChannelFlags.Any(f => (f & AnimFlags.amf_priority_striked) != 0);
        }

        public bool IsActive() => _isActive;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterBlow(Blow blow, AttackCollisionData collisionData) => HandleBlow(blow, collisionData);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandleBlow(Blow b, AttackCollisionData collisionData)
        {
            if ((b.BlowFlag & BlowFlags.ShrugOff) == 0)
            {
                _stunPeriod = b.DefenderStunPeriod;
                if ((b.BlowFlag & (BlowFlags.KnockBack | BlowFlags.KnockDown)) != 0)
                {
                    SetActionChannel(0, AnimFlags.amf_priority_striked);
                }
            }
            Health -= b.InflictedDamage;
            if (Health <= 0f && _isActive)
            {
                Die(b);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Die(Blow b)
        {
            Health = 0f;
            _isActive = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetAgentAIPerformingRetreatBehavior(bool isAgentAIPerformingRetreatBehavior)
            => IsAIPerformingRetreatBehavior = isAgentAIPerformingRetreatBehavior;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetActionChannel(int channelNo, AnimFlags additionalFlags) => _actionChannelFlags[channelNo] = additionalFlags;

        public void SetWeaponAmountInSlot(EquipmentIndex equipmentSlot, short amount, bool enforcePrimaryItem)
            => Equipment.SetAmountOfSlot(equipmentSlot, amount);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnWeaponAmmoConsume(EquipmentIndex slotIndex, short totalAmmo) => SetWeaponAmountInSlot(slotIndex, totalAmmo, false);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnWeaponAmmoRemoved(EquipmentIndex slotIndex) => SetWeaponAmountInSlot(slotIndex, 0, false);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnWeaponAmmoReload(EquipmentIndex slotIndex, EquipmentIndex ammoSlotIndex, short totalAmmo)
            => SetWeaponAmountInSlot(ammoSlotIndex, totalAmmo, false);
    }
}
