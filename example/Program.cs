/*
 * Does the game's part for the add-on and no more: reads the module's SubModule.xml, loads the
 * class that it names from the built DLL, and runs that submodule's lifecycle on a tiny world with
 * a few settings switched on. The add-on's messages appear on standard output.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

var folder = AppContext.BaseDirectory;
var entry = XDocument.Load(Path.Combine(folder, "SubModule.xml")).Descendants("SubModule").First();
string Value(string name) => entry.Element(name).Attribute("value").Value;
var assembly = Assembly.LoadFrom(Path.Combine(folder, Value("DLLName")));
var subModule = (MBSubModuleBase)Activator.CreateInstance(assembly.GetType(Value("SubModuleClassType"), true));

var module = new TaleWorlds.MountAndBlade.Module();
module.LoadSubModule(subModule);
module.SetInitialModuleScreenAsRoot();

// The player switches a few settings on in the settings menu.
var settingsType = assembly.GetType("DRADATO.ExtendedGameSettings.Settings", true);
var settings = settingsType.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
foreach (var name in new[] { "UnlimitedCash", "InstantHealing", "EnableWandererControl" })
{
    settingsType.GetProperty(name).SetValue(settings, true);
}

// A tiny world: the player's hero, clan and party, two towns and a few wanderers.
var campaign = new Campaign();
var empire = new CultureObject("empire", "Lucon", "Arenicos", "Ira") { IsMainCulture = true };
var sturgia = new CultureObject("sturgia", "Ulfar", "Svana") { IsMainCulture = true };
var clan = new Clan("player_clan", "Player Clan");
var hero = new Hero("main_hero", "Player", empire, false, Occupation.Lord, 25) { Clan = clan };
var party = new MobileParty("main_party") { LeaderHero = hero, Owner = hero, ActualClan = clan };
party.MemberRoster.AddToCounts(hero.CharacterObject, 1);
party.MemberRoster.AddToCounts(new CharacterObject("recruit", "Recruit", empire, false, Occupation.Soldier), 10, 3);
campaign.MainHero = hero;
campaign.PlayerClan = clan;
campaign.MainParty = party;
var home = new Settlement("town_home", "Home", new Town()) { OwnerClan = clan };
var away = new Settlement("town_away", "Away", new Town());
new CharacterObject("wanderer_template", "Wanderer", sturgia, true, Occupation.Wanderer);
for (int i = 0; i < 3; i++)
{
    new Hero($"wanderer_{i}", $"Wanderer {i}", i == 0 ? empire : sturgia, i == 1, Occupation.Wanderer, 22 + i) { StayingInSettlement = home };
}

var starter = new CampaignGameStarter();
module.StartGame(new Game(campaign), starter);
campaign.OnSessionLaunched(starter);
CampaignEvents.DailyTickEvent.Invoke();
CampaignEvents.SettlementEntered.Invoke(party, away, hero);

module.UnloadSubModules();
