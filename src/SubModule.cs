/*
 * Entry point of the add-on: loading applies every Harmony patch in this assembly under one
 * identifier, unloading removes patches by that same identifier, and starting a campaign registers
 * the two campaign behaviors. Each hook reports success or failure as an in-game message, so
 * exceptions are caught and shown instead of being allowed to escape into the game.
 */
using HarmonyLib;
using MCM.Abstractions.Base.Global;
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace DRADATO.ExtendedGameSettings
{
    public class SubModule : MBSubModuleBase
    {
        /// <summary>
        /// Kept so that unloading can undo the patches; it stays null when loading failed before
        /// assignment, which the null-conditional call at unload allows for.
        /// </summary>
        private Harmony _harmony;

        protected override void OnSubModuleLoad()
        {
            base.OnSubModuleLoad();

            try
            {
                // Initialize Harmony
                _harmony = new Harmony("com.dradato.extendedgamesettings");
                // Patches every Harmony-annotated class in this assembly; any exception here is
                // reported by the catch below and loading continues.
                _harmony.PatchAll();

                InformationManager.DisplayMessage(new InformationMessage(
                    "[DRADATO] Extended Game Settings - Harmony patches applied successfully",
                    Colors.Green));
            }
            catch (Exception ex)
            {
                InformationManager.DisplayMessage(new InformationMessage(
                    "[DRADATO] ERROR loading mod: " + ex.Message,
                    Colors.Red));
                // Shows at most the first 200 characters of the stack trace; when StackTrace is
                // null the expression yields null and the message ends after its label.
                InformationManager.DisplayMessage(new InformationMessage(
                    "[DRADATO] Stack trace: " + ex.StackTrace?.Substring(0, Math.Min(200, ex.StackTrace?.Length ?? 0)),
                    Colors.Red));
            }
        }

        protected override void OnSubModuleUnloaded()
        {
            base.OnSubModuleUnloaded();

            try
            {
                // The identifier must match the one passed to the constructor, because UnpatchAll
                // with an owner identifier removes only the patches registered under it.
                _harmony?.UnpatchAll("com.dradato.extendedgamesettings");
            }
            catch (Exception ex)
            {
                InformationManager.DisplayMessage(new InformationMessage(
                    "[DRADATO] Error unloading: " + ex.Message,
                    Colors.Red));
            }
        }

        protected override void OnBeforeInitialModuleScreenSetAsRoot()
        {
            base.OnBeforeInitialModuleScreenSetAsRoot();

            try
            {
                InformationManager.DisplayMessage(new InformationMessage(
                    "[DRADATO] Extended Game Settings v1.0.4 ready - Press ALT+X for MCM",
                    Colors.Cyan));
            }
            catch
            {
            }
        }

        protected override void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
            base.OnGameStart(game, gameStarterObject);

            try
            {
                // Behaviors are added only for campaigns, so other game types get neither of them.
                if (game.GameType is Campaign)
                {
                    // Add the Extended Game Settings campaign behavior
                    var campaignStarter = gameStarterObject as CampaignGameStarter;
                    // The cast yields null for any other starter type, in which case nothing is
                    // registered and no message is shown.
                    if (campaignStarter != null)
                    {
                        campaignStarter.AddBehavior(new ExtendedGameSettingsBehavior());
                        campaignStarter.AddBehavior(new WandererControlBehavior());

                        InformationManager.DisplayMessage(new InformationMessage(
                            "[DRADATO] Campaign behaviors loaded",
                            Colors.Green));
                    }
                }
            }
            catch (Exception ex)
            {
                InformationManager.DisplayMessage(new InformationMessage(
                    "[DRADATO] Error starting campaign behaviors: " + ex.Message,
                    Colors.Red));
            }
        }
    }
}
