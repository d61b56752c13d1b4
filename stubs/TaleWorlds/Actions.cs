/*
 * Stand-in for the game engine's campaign actions, written from the add-on's callers: hiring a
 * companion, marriage, war declarations, relation changes and removing a hero from the world.
 */
using System.Runtime.CompilerServices;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class AddCompanionAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Apply(Clan clan, Hero companion)
        {
            companion.CompanionOf = clan;
            companion.Clan = clan;
        }
    }

    public static class MarriageAction
    {
        /// <summary>
        /// The two heroes become spouses, and the first hero moves into the second hero's clan.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Apply(Hero firstHero, Hero secondHero, bool showNotification = true)
        {
            firstHero.Spouse = secondHero;
            secondHero.Spouse = firstHero;
            firstHero.Clan = secondHero.Clan;
        }
    }

    /// <summary>
    /// Each way of going to war ends the same here: the two factions are at war.
    /// </summary>
    public static class DeclareWarAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyByKingdomDecision(IFaction faction1, IFaction faction2) => FactionManager.DeclareWar(faction1, faction2);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyByDefault(IFaction faction1, IFaction faction2) => FactionManager.DeclareWar(faction1, faction2);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyByPlayerHostility(IFaction faction1, IFaction faction2) => FactionManager.DeclareWar(faction1, faction2);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyByRebellion(IFaction faction1, IFaction faction2) => FactionManager.DeclareWar(faction1, faction2);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyByCrimeRatingChange(IFaction faction1, IFaction faction2) => FactionManager.DeclareWar(faction1, faction2);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyByKingdomCreation(IFaction faction1, IFaction faction2) => FactionManager.DeclareWar(faction1, faction2);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyByClaimOnThrone(IFaction faction1, IFaction faction2) => FactionManager.DeclareWar(faction1, faction2);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyByCallToWarAgreement(IFaction faction1, IFaction faction2) => FactionManager.DeclareWar(faction1, faction2);
    }

    public static class ChangeRelationAction
    {
        public static void ApplyRelationChangeBetweenHeroes(Hero hero, Hero gainedRelationWith, int relationChange, bool showQuickNotification = true)
        {
            hero.SetPersonalRelation(gainedRelationWith, hero.GetRelation(gainedRelationWith) + relationChange);
        }
    }

    public static class KillCharacterAction
    {
        /// <summary>
        /// The hero leaves the world: no longer alive, active, or staying anywhere.
        /// </summary>
        public static void ApplyByRemove(Hero victim, bool showNotification = false, bool isForced = true)
        {
            victim.IsAlive = false;
            victim.IsActive = false;
            victim.StayingInSettlement = null;
        }
    }
}
