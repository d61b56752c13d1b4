/*
 * Sets up each test with the add-on loaded once per process, settings reset to their defaults and
 * console output captured. Construction loads the SubModule into a shared Module only while no
 * Harmony patch exists under the add-on's id. It then copies every writable property of a fresh
 * Settings onto the global instance and sends Console output to a StringWriter, which Messages
 * reads. StartCampaign builds the player's hero, clan and party and two towns, then runs StartGame
 * and OnSessionLaunched in that order.
 */
using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using MCM.Abstractions.Base.Global;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using Xunit;

// Patches, settings and the message log are global to the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DRADATO.ExtendedGameSettings.Tests
{
    /// <summary>
    /// Each test starts with the add-on loaded through the game's module host, its settings at
    /// their defaults and the message log empty; StartCampaign builds a small world around the
    /// player and starts a campaign session on it, as the game does.
    /// </summary>
    public abstract class AddonTest : IDisposable
    {
        protected const string HarmonyId = "com.dradato.extendedgamesettings";
        /// <summary>
        /// Static, so every test class shares one module host and the sub-module is loaded into it
        /// only once.
        /// </summary>
        protected static readonly Module Module = new Module();
        private static readonly Settings Defaults = new Settings();
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _log = new StringWriter();

        protected Campaign Campaign;
        protected CampaignGameStarter Starter;
        protected Hero MainHero;
        protected Clan PlayerClan;
        protected MobileParty MainParty;
        protected Settlement Home;
        protected Settlement Away;
        protected CultureObject Empire;

        protected AddonTest()
        {
            // Harmony patches stay applied for the life of the process, so the first test instance
            // to find none loads the sub-module and later instances reuse those patches.
            if (!Harmony.HasAnyPatches(HarmonyId))
            {
                Module.LoadSubModule(new SubModule());
            }
            // Puts each writable property back to its default on the global instance the add-on
            // reads, so a setting changed by one test doesn't carry into the next; read-only
            // properties are left alone.
            foreach (var property in typeof(Settings).GetProperties().Where(p => p.CanWrite))
            {
                property.SetValue(Settings, property.GetValue(Defaults));
            }
            // The redirect comes after loading, so anything the loading writes to the console
            // stays out of Messages.
            Console.SetOut(_log);
        }

        protected static Settings Settings => GlobalSettings<Settings>.Instance;

        protected string Messages => _log.ToString();

        /// <summary>
        /// The campaign gets its main hero, clan and party before StartGame and OnSessionLaunched
        /// run. Home is owned by the player clan and Away by no clan, which lets tests tell
        /// player-only effects apart.
        /// </summary>
        protected void StartCampaign()
        {
            Campaign = new Campaign();
            Empire = new CultureObject("empire", "Lucon", "Arenicos") { IsMainCulture = true };
            PlayerClan = new Clan("player_clan", "Player Clan");
            MainHero = new Hero("main_hero", "Player", Empire, false, Occupation.Lord, 30) { Clan = PlayerClan };
            MainParty = new MobileParty("main_party") { LeaderHero = MainHero, Owner = MainHero, ActualClan = PlayerClan };
            Campaign.MainHero = MainHero;
            Campaign.PlayerClan = PlayerClan;
            Campaign.MainParty = MainParty;
            Home = new Settlement("town_home", "Home", new Town()) { OwnerClan = PlayerClan };
            Away = new Settlement("town_away", "Away", new Town());
            Starter = new CampaignGameStarter();
            Module.StartGame(new Game(Campaign), Starter);
            Campaign.OnSessionLaunched(Starter);
        }

        /// <summary>
        /// xUnit disposes each test class instance after its test, and Dispose puts back the
        /// console writer saved at construction.
        /// </summary>
        public void Dispose() => Console.SetOut(_console);
    }
}
