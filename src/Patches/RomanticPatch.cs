/*
 * Two campaign patches change marriage and childbirth for the player, and each one is switched by
 * its own setting. One prefix reorders the heroes passed to MarriageAction.Apply. The other skips
 * the pregnancy delivery check for the main hero and the main hero's spouse.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using HarmonyLib;
using MCM.Abstractions.Base.Global;

namespace DRADATO.ExtendedGameSettings.Patches {
    // Keep female members inside your clan when they marry into another clan.
    // When the first hero is a female member of the player clan and the second
    // hero belongs to another clan, the two heroes are swapped before
    // MarriageAction.Apply runs, so the marriage keeps her in the player clan.
    [HarmonyPatch(typeof(MarriageAction), nameof(MarriageAction.Apply))]
    public class KeepFemaleMembersPatch {
        static void Prefix(ref Hero firstHero, ref Hero secondHero) {
            if (!GlobalSettings<Settings>.Instance.KeepFemaleClanMembers) return;
            // Both parameters are ref, so swapping them changes the arguments the original Apply
            // receives.
            if (firstHero.Clan == Clan.PlayerClan && firstHero.IsFemale &&
                secondHero.Clan != Clan.PlayerClan) {
                // Swap so the female stays in the player clan
                (firstHero, secondHero) = (secondHero, firstHero);
            }
        }
    }

    // No childbirths. Skip delivery check for the player (main hero) and their spouse.
    [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.CampaignBehaviors.PregnancyCampaignBehavior), "CheckOffspringsToDeliver",
        new System.Type[] {typeof(Hero)})]
    public class BirthControlPatch {
        static bool Prefix(Hero hero) {
            if (!GlobalSettings<Settings>.Instance.BirthControl) return true;
            if (hero == Hero.MainHero || hero == Hero.MainHero?.Spouse) {
                // Returning false skips CheckOffspringsToDeliver for this hero on this call, so no
                // delivery happens for them. The Type array picks the overload that takes a single
                // Hero.
                return false;
            }
            return true;
        }
    }
}
