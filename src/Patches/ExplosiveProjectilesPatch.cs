/*
 * A prefix and a postfix on Agent.HandleBlow make the player's missiles hit harder and damage an
 * area. The prefix raises the blow's damage before the original applies it. The postfix then
 * spreads falloff damage onto nearby enemies. Each phase repeats the setting, missile and
 * player-attacker checks, so each one decides on its own.
 */
using HarmonyLib;
using MCM.Abstractions.Base.Global;
using TaleWorlds.MountAndBlade;
using TaleWorlds.Library;

namespace DRADATO.ExtendedGameSettings.Patches {
    // Explosive projectiles: When a player's missile hits a target, it deals
    // double damage (at least 50 more) and damages nearby enemies around the
    // impact point.
    [HarmonyPatch(typeof(Agent), nameof(Agent.HandleBlow))]
    public class ExplosiveProjectilesPatch {
        // Explosion radius in meters applied on missile impact after damage.
        private const float ExplosionRadius = 7f;
        // Splash damage at the impact point; it falls off linearly to zero
        // at the explosion radius.
        private const float ExplosionBaseDamage = 100f;

        // Phase 1 (Prefix): Double damage (at least +50) IF the attacker is the
        // player and the blow comes from a missile (bow, crossbow, thrown weapon).
        static void Prefix(Agent __instance,
                           [HarmonyArgument(0)] ref Blow blow,
                           ref AttackCollisionData collisionData) {
            if (!GlobalSettings<Settings>.Instance.ExplosiveProjectiles) return;
            if (!collisionData.IsMissile) return;
            Agent attacker;
            if (!PatchHelpers.TryGetPlayerAttacker(blow, out attacker)) return;
            // From 50 damage upward the doubling is larger: 30 becomes max(60, 80) = 80, while 120
            // becomes max(240, 170) = 240.
            blow.InflictedDamage = System.Math.Max(blow.InflictedDamage * 2, blow.InflictedDamage + 50);
        }

        // Phase 2 (Postfix): After normal damage, deal area damage to nearby
        // agents around the impact point.
        static void Postfix(Agent __instance,
                            [HarmonyArgument(0)] ref Blow blow,
                            ref AttackCollisionData collisionData) {
            if (!GlobalSettings<Settings>.Instance.ExplosiveProjectiles) return;
            if (!collisionData.IsMissile) return;
            Agent attacker;
            if (!PatchHelpers.TryGetPlayerAttacker(blow, out attacker)) return;

            var mission = Mission.Current;
            if (mission == null) return;

            Vec3 explosionCenter = collisionData.CollisionGlobalPosition;
            // When the collision point is not valid, the blast is centred on the struck agent's
            // position instead.
            if (!explosionCenter.IsValid) explosionCenter = __instance.Position;

            // Damage nearby enemy agents in the blast radius
            foreach (var agent in mission.Agents) {
                if (!agent.IsActive() || !agent.IsHuman) continue;
                if (agent.IsPlayerControlled) continue;
                // When the attacker has no team, this filter never applies, so every non-player
                // human in range is hit. The struck agent is also in mission.Agents and can take
                // splash damage on top of the blow.
                if (attacker.Team != null && agent.Team == attacker.Team) continue;

                float dist = agent.Position.Distance(explosionCenter);
                if (dist >= ExplosionRadius) continue;
                // Worked example with linear falloff: at 0 m this is 100, at 3.5 m it is 100 × 0.5
                // = 50, and at 6.9 m it is about 1.4, which the int cast truncates to 1.
                int splashDamage = (int)(ExplosionBaseDamage * (1.0f - dist / ExplosionRadius));
                if (splashDamage > 0) {
                    agent.Health -= splashDamage;
                    if (agent.Health <= 0f) agent.Die(blow);
                }
            }
        }
    }
}
