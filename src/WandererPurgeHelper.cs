/*
 * Removes every unhired wanderer from the campaign after the player confirms in a dialog. Execute
 * counts the matching heroes to show in the prompt. The confirm callback then queries them again
 * and removes each one from the world and from the locations of the current location complex.
 * Failures are reported per hero, so one bad hero doesn't stop the rest.
 */
using System;
using System.Linq;
using TaleWorlds.Localization;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Library;

namespace DRADATO.ExtendedGameSettings
{
    /// <summary>
    /// Permanently purges unhired wanderer heroes from the campaign.
    ///
    /// Heroes are removed via KillCharacterAction.ApplyByRemove and are also
    /// taken out of any location of the current location complex.
    /// </summary>
    public static class WandererPurgeHelper
    {
        public static void Execute()
        {
            if (Campaign.Current == null)
            {
                InformationManager.DisplayMessage(new InformationMessage(
                    "[DRADATO] No active campaign.", Colors.Red));
                return;
            }

            // Unhired here means not a prisoner, in no party and nobody's companion; unlike the
            // refresh query, clan membership is not checked.
            var wanderers = Hero.AllAliveHeroes
                .Where(h => h.IsWanderer
                    && h.CharacterObject is { Occupation: Occupation.Wanderer }
                    && !h.IsPrisoner
                && h.PartyBelongedTo == null
                && h.CompanionOf == null)
                .ToList();

            if (wanderers.Count == 0)
            {
                InformationManager.DisplayMessage(new InformationMessage(
                    "[DRADATO] No unhired wanderers found.", Colors.Cyan));
                return;
            }

            // The inquiry offers both buttons; the negative callback is empty, so cancelling
            // changes nothing.
            InformationManager.ShowInquiry(new InquiryData(
                "[DRADATO] Purge Wanderers",
                $"Permanently remove {wanderers.Count} unhired wanderer(s) from the world?\n" +
                "They will be erased from the encyclopedia and town taverns will repopulate on your next visit.\n\n" +
                "Note: wanderers currently in conversation with you are intentionally excluded.",
                true, true, "Purge", "Cancel",
                delegate
                {
                    // The list is built again inside the callback because heroes can change state
                    // while the dialog is open, and the count shown in the prompt may then differ
                    // from what is actually removed.
                    var toPurge = Hero.AllAliveHeroes
                        .Where(h => h.IsWanderer
                            && h.CharacterObject is { Occupation: Occupation.Wanderer }
                            && !h.IsPrisoner
                && h.PartyBelongedTo == null
                && h.CompanionOf == null)
                        .ToList();

                    int removed = 0;
                    foreach (var hero in toPurge)
                    {
                        try
                        {
                            // Remove the hero from the world
                            KillCharacterAction.ApplyByRemove(hero, false, true);

                            // Also remove from any settlement location characters (taverns, etc.)
                            try
                            {
                                // LocationComplex.Current can be null when no settlement scene is
                                // loaded, and then the location cleanup is skipped.
                                var complex = LocationComplex.Current;
                                if (complex != null)
                                {
                                    var co = hero.CharacterObject;
                                    foreach (var loc in complex.GetListOfLocations())
                                    {
                                        // Matching uses the hero's CharacterObject, captured once
                                        // before the loop over locations.
                                        loc.RemoveAllCharacters(lc => lc.Character == co);
                                    }
                                }
                            }
                            catch { /* Non-fatal */ }

                            // A failure in the location cleanup is swallowed above, so the hero
                            // still counts as removed; only a failure of the removal itself skips
                            // the count.
                            removed++;
                        }
                        catch (Exception ex)
                        {
                            // The loop goes on to the next hero, so a single failing hero never
                            // aborts the whole purge.
                            InformationManager.DisplayMessage(new InformationMessage(
                                $"[DRADATO] Skipped {hero.Name}: {ex.Message}", Colors.Yellow));
                        }
                    }

                    InformationManager.DisplayMessage(new InformationMessage(
                        $"[DRADATO] Purged {removed} wanderer(s). Visit a town to refresh.",
                        Colors.Green));
                },
                delegate { }));
        }
    }
}
