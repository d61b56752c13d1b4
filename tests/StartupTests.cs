/*
 * Checks the addon's startup path: loading the submodule applies every class carrying a
 * HarmonyPatch attribute under the addon's Harmony id, and unloading removes those patches again.
 * It also checks that the initial module screen posts the ready message. Starting a campaign must
 * register the two campaign behaviors, while another game type gets none. Each test reads the
 * shared message log that the base test class provides.
 */
using System.Linq;
using System.Reflection;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace DRADATO.ExtendedGameSettings.Tests
{
    public class StartupTests : AddonTest
    {
        /// <summary>
        /// A game type that is not a campaign, used to show that behaviors are added only for
        /// campaigns.
        /// </summary>
        private class CustomGame : GameType { }

        private static Assembly Addon => typeof(SubModule).Assembly;

        /// <summary>
        /// Gathers every prefix and postfix on any patched method whose owner is the addon's
        /// Harmony id, so patches owned by others are not counted.
        /// </summary>
        private static Patch[] AppliedPatches() => Harmony.GetAllPatchedMethods()
            .Select(Harmony.GetPatchInfo)
            .SelectMany(info => info.Prefixes.Concat(info.Postfixes))
            .Where(p => p.owner == HarmonyId)
            .ToArray();

        [Fact]
        public void LoadingAppliesEveryPatchAndUnloadingRemovesThem()
        {
            // Unloading first gives an empty starting point, whatever an earlier setup left
            // applied.
            Module.UnloadSubModules();
            Assert.Empty(AppliedPatches());

            Module.LoadSubModule(new SubModule());

            Assert.Contains("Harmony patches applied successfully", Messages);
            Assert.DoesNotContain("ERROR loading mod", Messages);
            var patchClasses = Addon.GetTypes().Where(t => t.GetCustomAttributes<HarmonyPatch>().Any()).ToList();
            var applied = AppliedPatches().Select(p => p.PatchMethod.DeclaringType).ToList();
            Assert.All(patchClasses, t => Assert.Contains(t, applied));
            // Counts patch entries rather than classes, so eight prefixes and postfixes declared
            // by types named PreventWarPatch must all be applied.
            Assert.Equal(8, applied.Count(t => t.Name == "PreventWarPatch"));

            Module.UnloadSubModules();
            Assert.Empty(AppliedPatches());
        }

        [Fact]
        public void MainMenuShowsTheReadyMessage()
        {
            Module.SetInitialModuleScreenAsRoot();

            Assert.Contains("Extended Game Settings v1.0.4 ready", Messages);
        }

        [Fact]
        public void CampaignStartRegistersBothBehaviors()
        {
            StartCampaign();

            Assert.NotNull(Campaign.GetCampaignBehavior<ExtendedGameSettingsBehavior>());
            Assert.NotNull(Campaign.GetCampaignBehavior<WandererControlBehavior>());
            Assert.Contains("[DRADATO] Campaign behaviors loaded", Messages);
        }

        [Fact]
        public void OtherGameTypeGetsNoBehaviors()
        {
            var starter = new CampaignGameStarter();
            // The count is taken before the game starts so the comparison holds whatever the
            // starter already holds.
            int before = starter.CampaignBehaviors.Count;

            Module.StartGame(new Game(new CustomGame()), starter);

            Assert.Equal(before, starter.CampaignBehaviors.Count);
            Assert.DoesNotContain("Campaign behaviors loaded", Messages);
        }
    }
}
