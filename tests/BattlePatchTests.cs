/*
 * Checks the battle settings on one mission with four agents. The player (health 100) and an ally
 * at x=11 share one team; an enemy at x=10 and a far enemy at x=13.5, both at 500, are on the
 * other. Each test sets up a case, switches one setting on and reads health, ammo amounts, action
 * state, the retreat flag or the mission mode. Where it can, a test first records the game's own
 * answer with the setting off.
 */
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace DRADATO.ExtendedGameSettings.Tests
{
    /// <summary>
    /// The battle patches, on a small mission: the player and an ally on the player's team, and
    /// two enemies.
    /// </summary>
    public class BattlePatchTests : AddonTest
    {
        private readonly Mission _mission = new Mission();
        private readonly Team _playerTeam = new Team(true);
        private readonly Agent _player;
        private readonly Agent _ally;
        private readonly Agent _enemy;
        private readonly Agent _farEnemy;

        public BattlePatchTests()
        {
            // The positions matter for splash: the far enemy is 3.5 from the enemy, and the ally
            // is 1 from it but on the player's team.
            Mission.Current = _mission;
            _player = new Agent(_mission, _playerTeam, new Vec3(0, 0, 0), 100) { IsPlayerControlled = true };
            _ally = new Agent(_mission, _playerTeam, new Vec3(11, 0, 0), 100);
            var enemyTeam = new Team(false);
            _enemy = new Agent(_mission, enemyTeam, new Vec3(10, 0, 0), 500);
            _farEnemy = new Agent(_mission, enemyTeam, new Vec3(13.5f, 0, 0), 500);
        }

        /// <summary>
        /// A null attacker gives index -1, which means a blow with no attacker. The collision is
        /// placed at the victim's own position, so any splash is centred on the victim.
        /// </summary>
        private static void Hit(Agent victim, Agent attacker, int damage, bool isMissile = false, BlowFlags flags = BlowFlags.None)
        {
            var blow = new Blow(attacker?.Index ?? -1) { InflictedDamage = damage, BlowFlag = flags, DefenderStunPeriod = 1f };
            victim.RegisterBlow(blow, new AttackCollisionData { IsMissile = isMissile, CollisionGlobalPosition = victim.Position });
        }

        [Fact]
        public void OneHitKillsForThePlayerAndTheirTeam()
        {
            // With the setting off, the blow lands as usual: 500 - 30 = 470.
            Hit(_enemy, _player, 30);
            Assert.Equal(470, _enemy.Health);

            Settings.OneHitKills = true;
            // Once the setting is on, a blow from the player or from the player's ally kills
            // outright. A blow against the ally still does its plain 30, leaving 100 - 30 = 70.
            Hit(_enemy, _player, 30);
            Hit(_farEnemy, _ally, 30);
            Hit(_ally, _enemy, 30);

            Assert.False(_enemy.IsActive() || _farEnemy.IsActive());
            Assert.Equal(70, _ally.Health);
        }

        [Fact]
        public void InvulnerableKeepsThePlayersHealth()
        {
            Settings.Invulnerable = true;

            // Only the player is covered: the player stays at 100, while the ally on the same team
            // drops to 70.
            Hit(_player, _enemy, 30);
            Hit(_ally, _enemy, 30);

            Assert.Equal((100f, 70f), (_player.Health, _ally.Health));
        }

        [Fact]
        public void UnlimitedAmmoRefillsThePlayersRangedSlots()
        {
            // Each agent carries Weapon0 to shoot with, 30 of 30 arrows in Weapon1 and a third
            // item at 5 of 10 in Weapon2.
            var arrows = new WeaponComponentData(false, true);
            foreach (var agent in new[] { _player, _enemy })
            {
                agent.Equipment[EquipmentIndex.Weapon0] = new MissionWeapon(new WeaponComponentData(true, false), 0, 0);
                agent.Equipment[EquipmentIndex.Weapon1] = new MissionWeapon(arrows, 30, 30);
                agent.Equipment[EquipmentIndex.Weapon2] = new MissionWeapon(new WeaponComponentData(false, false), 5, 10);
            }
            void Shoot(Agent agent) => _mission.OnAgentShootMissile(agent, EquipmentIndex.Weapon0, default, default, Mat3.Identity, false, -1);
            short Arrows(Agent agent) => agent.Equipment[EquipmentIndex.Weapon1].Amount;
            // With the setting off, one shot uses one arrow: 30 to 29.
            Shoot(_player);
            Assert.Equal(29, Arrows(_player));

            Settings.UnlimitedAmmo = true;
            // With the setting on, the player's arrows stay at 30 while the enemy's drop to 29.
            // The half-full Weapon2 stays at 5, so the refill doesn't reach that slot.
            Shoot(_player);
            Shoot(_enemy);
            Assert.Equal((30, 29), (Arrows(_player), Arrows(_enemy)));
            Assert.Equal(5, _player.Equipment[EquipmentIndex.Weapon2].Amount);
            // Consuming, removing and reloading ammo each leave the player's arrows at their
            // maximum of 30.
            _player.OnWeaponAmmoConsume(EquipmentIndex.Weapon1, 10);
            Assert.Equal(30, Arrows(_player));
            _player.OnWeaponAmmoRemoved(EquipmentIndex.Weapon1);
            Assert.Equal(30, Arrows(_player));
            _player.OnWeaponAmmoReload(EquipmentIndex.Weapon0, EquipmentIndex.Weapon1, 4);
            Assert.Equal(30, Arrows(_player));
        }

        [Fact]
        public void FallDamageSwitchedOffSparesOnlyThePlayer()
        {
            Settings.FallDamageEnabled = false;
            void Fall(Agent agent) => agent.RegisterBlow(new Blow(-1) { InflictedDamage = 20, IsFallDamage = true }, default);

            // Only falls are spared, and only the player's. The player loses nothing to the fall
            // but 30 to the enemy's blow, ending at 70. The ally takes the full 20 from the fall,
            // ending at 80.
            Fall(_player);
            Fall(_ally);
            Hit(_player, _enemy, 30);

            Assert.Equal((70f, 80f), (_player.Health, _ally.Health));
        }

        [Fact]
        public void ExplosiveProjectilesHitHarderAndSplashNearbyEnemies()
        {
            // With the setting off, a missile does its plain 30.
            Hit(_enemy, _player, 30, isMissile: true);
            Assert.Equal(470, _enemy.Health);

            Settings.ExplosiveProjectiles = true;
            // With the setting on, the player's missile takes the enemy from 470 to 290. The
            // splash takes 50 from the far enemy, 3.5 away. The ally, only 1 away, and the player
            // are both untouched.
            Hit(_enemy, _player, 30, isMissile: true);

            Assert.Equal(470 - 80 - 100, _enemy.Health);
            Assert.Equal(500 - 50, _farEnemy.Health);
            Assert.Equal((100f, 100f), (_ally.Health, _player.Health));
            // Neither the player's melee blow nor the enemy team's missile is boosted: each does
            // 30, so 290 - 60 = 230.
            Hit(_enemy, _player, 30);
            Hit(_enemy, _farEnemy, 30, isMissile: true);
            Assert.Equal(290 - 60, _enemy.Health);
            // At 40 health, the far enemy is killed by the 50 of splash.
            _farEnemy.Health = 40;
            Hit(_enemy, _player, 30, isMissile: true);
            Assert.False(_farEnemy.IsActive());
        }

        [Fact]
        public void UntouchedPlayersAreNeverStruck()
        {
            Settings.Untouched = true;

            // Both agents take a knock-down blow, but only the ally goes into a struck action.
            // Forcing the struck priority flag onto the player's action channel doesn't put the
            // player into one either.
            Hit(_player, _enemy, 10, flags: BlowFlags.KnockDown);
            Hit(_ally, _enemy, 10, flags: BlowFlags.KnockDown);
            _player.SetActionChannel(1, AnimFlags.amf_priority_striked);
            Assert.False(_player.IsInBeingStruckAction);

            // The player is still not struck after the setting goes off, so neither the knock-down
            // nor the forced action took hold. The ally's struck action did.
            Settings.Untouched = false;
            Assert.False(_player.IsInBeingStruckAction);
            Assert.True(_ally.IsInBeingStruckAction);
        }

        [Fact]
        public void VampireRestoresThePlayerOnAKill()
        {
            _player.Health = 30;
            Settings.Vampire = true;

            // The ally's death doesn't restore the player, because the player didn't make that
            // kill.
            Hit(_ally, _enemy, 200);
            Assert.Equal(30, _player.Health);
            // The player's 600 kills the enemy at 500, and the player's health goes from 30 back
            // to the full 100.
            Hit(_enemy, _player, 600);

            Assert.Equal(100, _player.Health);
        }

        [Fact]
        public void NoRetreatKeepsThePlayersTeamFighting()
        {
            Settings.NoRetreat = true;

            // The ally's retreat request is dropped, while the enemy's goes through.
            _ally.SetAgentAIPerformingRetreatBehavior(true);
            _enemy.SetAgentAIPerformingRetreatBehavior(true);

            Assert.Equal((false, true), (_ally.IsAIPerformingRetreatBehavior, _enemy.IsAIPerformingRetreatBehavior));
        }

        [Fact]
        public void EasyStealthStaysInStealthWhenBattleStarts()
        {
            Settings.EasyStealth = true;
            _mission.SetMissionMode(MissionMode.Stealth, false);

            // Once the mission is in stealth, a switch to battle is refused and the mode stays
            // Stealth.
            _mission.SetMissionMode(MissionMode.Battle, false);
            Assert.Equal(MissionMode.Stealth, _mission.Mode);

            // From StartUp, the same switch to battle goes through, so only leaving Stealth is
            // blocked.
            _mission.SetMissionMode(MissionMode.StartUp, false);
            _mission.SetMissionMode(MissionMode.Battle, false);
            Assert.Equal(MissionMode.Battle, _mission.Mode);
        }
    }
}
