/*
 * Defines the mod's global MCM settings object. MCM reads the attributes on each public property
 * to build grouped checkboxes, sliders and one button in its menu, and it stores the chosen values
 * as JSON under the folder named below. Gameplay code elsewhere reads these properties from the
 * single global instance that the AttributeGlobalSettings base supplies, so each property is both
 * a menu control and the value its consumers check. Many features come as pairs: a bool that
 * switches the feature on and a numeric slider that sets its amount, with both sharing one Order
 * value so they sit together in the menu. Placeholder entries always read false and ignore writes,
 * and the purge entry holds an Action that MCM invokes when its button is pressed.
 */
using MCM.Abstractions.Attributes;
using MCM.Abstractions.Attributes.v2;
using MCM.Abstractions.Base.Global;

namespace DRADATO.ExtendedGameSettings
{
    /// <summary>
    /// Main MCM settings for DRADATO Extended Game Settings (WPSEGS).
    /// </summary>
    public class Settings : AttributeGlobalSettings<Settings>
    {
        // ─── Display Name Suffix Constant ─────────────────────────────────────

        private const string NotYetImplementedSuffix = " (Not Yet Implemented)";
        /// <summary>
        /// Both strings are const because attribute arguments must be compile-time constants.
        /// Joining a const to a literal, as in "Fire Arrows" + NotYetImplementedSuffix, is itself a
        /// constant expression and folds into one string at compile time. A static readonly field
        /// could not be used inside the attributes below.
        /// </summary>
        private const string NotYetImplementedHint = " Not yet implemented in this version.";

        // ─── MCM Settings Identity ─────────────────────────────────────────────

        /// <summary>
        /// Unique settings ID. Used by MCM to persist settings across sessions.
        /// This value MUST remain constant between all versions unless a deliberate break is intended.
        /// </summary>
        public override string Id => "PrileTec";

        /// <summary>
        /// Display name for the mod shown in the MCM settings menu header.
        /// </summary>
        public override string DisplayName => "DRADATO Extended Game Settings v1.0.4";

        /// <summary>
        /// Folder name under Modules/ where settings are saved.
        /// </summary>
        public override string FolderName => "PrileTec";

        /// <summary>
        /// Settings file format.
        /// </summary>
        public override string FormatType => "json";

        // ─── Training & Progression ─────────────────────────────────────────────

        [SettingPropertyBool("Disable Horse Requirements for Troop Training",
            Order = 0,
            RequireRestart = false,
            HintText = "Remove the need for cavalry units to have a horse in inventory to train")]
        [SettingPropertyGroup("Training & Progression")]
        public bool DisableHorseRequirements { get; set; } = false;

        /// <summary>
        /// Each bool here is an auto-property initialized to false, so a new settings object starts
        /// with the feature off. Order sets the entry's position inside its own group and is
        /// counted separately for each group name.
        /// </summary>
        [SettingPropertyBool("Grant Both Skill Perks",
            Order = 1,
            RequireRestart = false,
            HintText = "Player and clan members get both skill perks when trained instead of choosing between two")]
        [SettingPropertyGroup("Training & Progression")]
        public bool GrantBothPerks { get; set; } = false;

        /// <summary>
        /// RequireRestart = false, repeated on every entry in this class, tells MCM that a change
        /// takes effect without restarting the game. Whatever reads the flag sees the new value the
        /// next time it reads the property.
        /// </summary>
        [SettingPropertyBool("Learn All Smithing Unlocks",
            Order = 2,
            RequireRestart = false,
            HintText = "Unlock all weapon parts for smithing immediately.")]
        [SettingPropertyGroup("Training & Progression")]
        public bool LearnAllSmithing { get; set; } = false;

        /// <summary>
        /// Sections are formed by matching the group-name string, so every property meant for
        /// Training &amp; Progression must spell that name exactly the same way. A different
        /// spelling would put the entry in a separate group.
        /// </summary>
        [SettingPropertyBool("Easy Trade XP",
            Order = 3,
            RequireRestart = false,
            HintText = "Grant trade XP for selling looted trade goods, gear, and smithing materials")]
        [SettingPropertyGroup("Training & Progression")]
        public bool EasyTradeXP { get; set; } = false;

        /// <summary>
        /// The target level is stored in KnowItAllSkillLevel, not here. The toggle and its slider
        /// both use Order 4, so they are ranked together in the group.
        /// </summary>
        [SettingPropertyBool("Know It All",
            Order = 4,
            RequireRestart = false,
            HintText = "Set player and clan member skills to a configured level. Use the slider below to set the target.")]
        [SettingPropertyGroup("Training & Progression")]
        public bool KnowItAll { get; set; } = false;

        /// <summary>
        /// SettingPropertyInteger takes the minimum and maximum as its second and third arguments,
        /// so this slider runs from 1 to 1023. The default of 450 lies inside that range and above
        /// the natural cap of about 300 that the hint mentions.
        /// </summary>
        [SettingPropertyInteger("Know It All - Target Skill Level", 1, 1023,
            Order = 4, RequireRestart = false,
            HintText = "The skill level Know It All will set all player and clan member skills to. Vanilla natural cap is ~300; absolute maximum is 1023.")]
        [SettingPropertyGroup("Training & Progression")]
        public int KnowItAllSkillLevel { get; set; } = 450;

        /// <summary>
        /// Order 5 comes after the Order 4 shared by the Know It All toggle and slider, so this
        /// entry follows that pair in the menu.
        /// </summary>
        [SettingPropertyBool("Reset Companion Perks on Hire",
            Order = 5,
            RequireRestart = false,
            HintText = "Reset companion perks when they join your clan, refunding their focus points for you to reassign.")]
        [SettingPropertyGroup("Training & Progression")]
        public bool ResetCompanionPerks { get; set; } = false;

        // ─── Marriage & Family ─────────────────────────────────────────────────

        [SettingPropertyBool("Allow Player to Keep Female Clan Members After Marriage",
            Order = 0,
            RequireRestart = false,
            HintText = "Female clan members stay with player's clan when married. Husband joins player's clan instead")]
        [SettingPropertyGroup("Marriage & Family")]
        public bool KeepFemaleClanMembers { get; set; } = false;

        /// <summary>
        /// The marriage options are independent bools. Enabling one does not change the state of
        /// the others.
        /// </summary>
        [SettingPropertyBool("Player Receives Marriage Proposals",
            Order = 1,
            RequireRestart = false,
            HintText = "Player hero is considered a valid marriage candidate by NPC clans when unmarried.")]
        [SettingPropertyGroup("Marriage & Family")]
        public bool PlayerMarriageProposals { get; set; } = false;

        /// <summary>
        /// Defaults to false like the other family options, so nothing about pregnancy changes
        /// until the player checks it.
        /// </summary>
        [SettingPropertyBool("Birth Control",
            Order = 2,
            RequireRestart = false,
            HintText = "Player or their wife cannot get pregnant")]
        [SettingPropertyGroup("Marriage & Family")]
        public bool BirthControl { get; set; } = false;

        // ─── Kingdom & Politics ─────────────────────────────────────────────────

        [SettingPropertyBool("Player's Culture Effects Loyalty",
            Order = 0,
            RequireRestart = false,
            HintText = "Remove -3 loyalty penalty from player's starting culture choice",
            IsToggle = true)]
        [SettingPropertyGroup("Kingdom & Politics")]
        public bool PlayerCultureAffectsLoyalty { get; set; } = true;

        /// <summary>
        /// The Order values in Kingdom &amp; Politics run from 0 to 5 with no gaps, and the two
        /// placeholder entries hold slots 2 and 5.
        /// </summary>
        [SettingPropertyBool("Player Always Included in Settlement Votes",
            Order = 1,
            RequireRestart = false,
            HintText = "Player is always selectable when kingdom votes on castle/city ownership")]
        [SettingPropertyGroup("Kingdom & Politics")]
        public bool PlayerInVotes { get; set; } = false;

        /// <summary>
        /// Placeholder pattern: the getter always returns false, and the empty setter discards
        /// whatever value MCM or the JSON loader assigns. The checkbox can be clicked, but the
        /// property never reads true and a true value is never saved. The label and hint have the
        /// suffix and hint constants appended at compile time.
        /// </summary>
        [SettingPropertyBool("Player Fixed Election" + NotYetImplementedSuffix,
            Order = 2,
            RequireRestart = false,
            HintText = "Rig property votes - all AI clans vote for player." + NotYetImplementedHint)]
        [SettingPropertyGroup("Kingdom & Politics")]
        public bool FixedElection { get => false; set { } }

        /// <summary>
        /// Plain auto-property toggle. It defaults to false and keeps whatever value the player
        /// picks across sessions.
        /// </summary>
        [SettingPropertyBool("Dictator",
            Order = 3,
            RequireRestart = false,
            HintText = "Any policy the player votes on will be voted yes by all")]
        [SettingPropertyGroup("Kingdom & Politics")]
        public bool Dictator { get; set; } = false;

        /// <summary>
        /// Defaults to false, so the setting has no effect until the player enables it.
        /// </summary>
        [SettingPropertyBool("Peace and Security",
            Order = 4,
            RequireRestart = false,
            HintText = "AI will not declare war on player's kingdom")]
        [SettingPropertyGroup("Kingdom & Politics")]
        public bool PeaceAndSecurity { get; set; } = false;

        /// <summary>
        /// Same always-false placeholder as FixedElection. The hint ends with the shared sentence,
        /// which begins with a space so it reads as a separate sentence after the period of the
        /// main hint.
        /// </summary>
        [SettingPropertyBool("Early Warning" + NotYetImplementedSuffix,
            Order = 5,
            RequireRestart = false,
            HintText = "Receive notice a day before kingdom declares war on player's kingdom." + NotYetImplementedHint)]
        [SettingPropertyGroup("Kingdom & Politics")]
        public bool EarlyWarning { get => false; set { } }

        // ─── Combat ──────────────────────────────────────────────────────────────

        [SettingPropertyBool("Make Thrusts Unblockable" + NotYetImplementedSuffix,
            Order = 0,
            RequireRestart = false,
            HintText = "Thrusts cannot be blocked or defended against." + NotYetImplementedHint)]
        [SettingPropertyGroup("Combat")]
        public bool UnblockableThrusts { get => false; set { } }

        /// <summary>
        /// Because the suffix starts with a space, the label here becomes "Fire Arrows (Not Yet
        /// Implemented)". This property is one of the always-false placeholders.
        /// </summary>
        [SettingPropertyBool("Fire Arrows" + NotYetImplementedSuffix,
            Order = 1,
            RequireRestart = false,
            HintText = "Night battles show flaming arrows/bolts visual effect." + NotYetImplementedHint)]
        [SettingPropertyGroup("Combat")]
        public bool FireArrows { get => false; set { } }

        /// <summary>
        /// Always-false placeholder. Reading it returns false whatever the menu shows, and
        /// assigning it has no effect.
        /// </summary>
        [SettingPropertyBool("Auto Battle Delegate Command" + NotYetImplementedSuffix,
            Order = 2,
            RequireRestart = false,
            HintText = "Formations are delegated to sergeants automatically before battles." + NotYetImplementedHint)]
        [SettingPropertyGroup("Combat")]
        public bool AutoDelegate { get => false; set { } }

        /// <summary>
        /// Combat's first usable toggle takes Order 3, after the placeholders at 0 to 2.
        /// </summary>
        [SettingPropertyBool("One-Hit Kills",
            Order = 3,
            RequireRestart = false,
            HintText = "Player and party kill targets with one hit")]
        [SettingPropertyGroup("Combat")]
        public bool OneHitKills { get; set; } = false;

        /// <summary>
        /// Independent of One-Hit Kills and Untouched. Each combat flag is read on its own.
        /// </summary>
        [SettingPropertyBool("Invulnerable",
            Order = 4,
            RequireRestart = false,
            HintText = "Player cannot take damage")]
        [SettingPropertyGroup("Combat")]
        public bool Invulnerable { get; set; } = false;

        /// <summary>
        /// Always-false placeholder at Order 5, placed between Invulnerable (4) and Unlimited Ammo
        /// (6).
        /// </summary>
        [SettingPropertyBool("Easy Siege Aim" + NotYetImplementedSuffix,
            Order = 5,
            RequireRestart = false,
            HintText = "Birds eye view with crosshair showing where catapult/trebuchet projectile will land." + NotYetImplementedHint)]
        [SettingPropertyGroup("Combat")]
        public bool EasySiegeAim { get => false; set { } }

        /// <summary>
        /// Defaults to false. While it is off, the property reads false and ammunition is left to
        /// the game.
        /// </summary>
        [SettingPropertyBool("Unlimited Ammo",
            Order = 6,
            RequireRestart = false,
            HintText = "Projectiles are replaced when taken, keeping container full")]
        [SettingPropertyGroup("Combat")]
        public bool UnlimitedAmmo { get; set; } = false;

        /// <summary>
        /// Separate from Invulnerable: the two flags are stored and read independently.
        /// </summary>
        [SettingPropertyBool("Untouched",
            Order = 7,
            RequireRestart = false,
            HintText = "Player does not get interrupted by melee or ranged damage")]
        [SettingPropertyGroup("Combat")]
        public bool Untouched { get; set; } = false;

        /// <summary>
        /// Defaults to false like the other combat bonuses.
        /// </summary>
        [SettingPropertyBool("Vampire",
            Order = 8,
            RequireRestart = false,
            HintText = "Player is healed when killing enemy NPCs")]
        [SettingPropertyGroup("Combat")]
        public bool Vampire { get; set; } = false;

        /// <summary>
        /// The property name NoRetreat differs from the menu label, and other code reads it by the
        /// property name.
        /// </summary>
        [SettingPropertyBool("Don't Stop Believing",
            Order = 9,
            RequireRestart = false,
            HintText = "Player troops will not retreat")]
        [SettingPropertyGroup("Combat")]
        public bool NoRetreat { get; set; } = false;

        /// <summary>
        /// Always-false placeholder at Order 10.
        /// </summary>
        [SettingPropertyBool("Archer Siege Defense" + NotYetImplementedSuffix,
            Order = 10,
            RequireRestart = false,
            HintText = "AI ranged units always go to castle walls instead of staying in reserve." + NotYetImplementedHint)]
        [SettingPropertyGroup("Combat")]
        public bool ArcherSiegeDefense { get => false; set { } }

        /// <summary>
        /// Order 11 places it after the Archer Siege Defense placeholder and before the fall-damage
        /// entry.
        /// </summary>
        [SettingPropertyBool("Explosive Projectiles",
            Order = 11,
            RequireRestart = false,
            HintText = "Player projectiles have trebuchet area damage on impact")]
        [SettingPropertyGroup("Combat")]
        public bool ExplosiveProjectiles { get; set; } = false;

        /// <summary>
        /// Unlike the other combat entries, this one defaults to true and sets IsToggle, the same
        /// option that the Wanderer Control master switch uses.
        /// </summary>
        [SettingPropertyBool("Humpty Dumpty Fall Damage",
            Order = 12,
            RequireRestart = false,
            HintText = "Disable fall damage to player",
            IsToggle = true)]
        [SettingPropertyGroup("Combat")]
        public bool FallDamageEnabled { get; set; } = true;

        // ─── Stealth & Missions ──────────────────────────────────────────────────

        [SettingPropertyBool("Easy Stealth",
            Order = 0,
            RequireRestart = false,
            HintText = "Player maintains cloaked status at all times during stealth missions")]
        [SettingPropertyGroup("Stealth & Missions")]
        public bool EasyStealth { get; set; } = false;

        /// <summary>
        /// Always-false placeholder. It is the only entry in Stealth &amp; Missions besides Easy
        /// Stealth.
        /// </summary>
        [SettingPropertyBool("Manual Labor Mission Accepts All Prisoners" + NotYetImplementedSuffix,
            Order = 1,
            RequireRestart = false,
            HintText = "Quest giver accepts any prisoner type, not just bandits." + NotYetImplementedHint)]
        [SettingPropertyGroup("Stealth & Missions")]
        public bool AllPrisonersAccepted { get => false; set { } }

        // ─── Siege ────────────────────────────────────────────────────────────────

        [SettingPropertyBool("Player Always Leads Siege",
            Order = 0,
            RequireRestart = false,
            HintText = "Player controls siege equipment construction and attack timing")]
        [SettingPropertyGroup("Siege")]
        public bool PlayerLeadsSiege { get; set; } = false;

        // ─── Economy ─────────────────────────────────────────────────────────────

        [SettingPropertyBool("Free Workshops",
            Order = 0,
            RequireRestart = false,
            HintText = "Workshop purchase cost is 1 gold")]
        [SettingPropertyGroup("Economy")]
        public bool FreeWorkshops { get; set; } = false;

        /// <summary>
        /// Economy toggles are independent bools. This one has no slider, unlike Unlimited Cash
        /// Flow and Wasted Potential.
        /// </summary>
        [SettingPropertyBool("Free Followers",
            Order = 1,
            RequireRestart = false,
            HintText = "100% wage reduction for troops, garrisons, caravans, parties, companions")]
        [SettingPropertyGroup("Economy")]
        public bool FreeFollowers { get; set; } = false;

        /// <summary>
        /// Defaults to false, so smithing stamina is unchanged until the player enables it.
        /// </summary>
        [SettingPropertyBool("Unlimited Smithing Energy",
            Order = 2,
            RequireRestart = false,
            HintText = "Player doesn't use smithing stamina")]
        [SettingPropertyGroup("Economy")]
        public bool UnlimitedSmithingEnergy { get; set; } = false;

        /// <summary>
        /// Plain auto-property toggle that keeps its value across sessions through the JSON file.
        /// </summary>
        [SettingPropertyBool("AI Barter Deal Agree",
            Order = 3,
            RequireRestart = false,
            HintText = "AI always agrees to any barter deal")]
        [SettingPropertyGroup("Economy")]
        public bool AIAcceptsBarter { get; set; } = false;

        /// <summary>
        /// This toggle and its amount slider DailyCashAmount both use Order 4. The slider is
        /// declared further down, after the Order 6 placeholder, but the Order value, not the order
        /// of declaration, decides where MCM places it.
        /// </summary>
        [SettingPropertyBool("Unlimited Cash Flow",
            Order = 4,
            RequireRestart = false,
            HintText = "Adds daily gold income. Configure the amount with the slider below.")]
        [SettingPropertyGroup("Economy")]
        public bool UnlimitedCash { get; set; } = false;

        /// <summary>
        /// Paired with WastedPotentialProfit, which also uses Order 5. The toggle enables the
        /// feature and the slider sets the amount.
        /// </summary>
        [SettingPropertyBool("Wasted Potential",
            Order = 5,
            RequireRestart = false,
            HintText = "Workshops earn a minimum profit per day even when halted. Configure the minimum with the slider below.")]
        [SettingPropertyGroup("Economy")]
        public bool WastedPotential { get; set; } = false;

        /// <summary>
        /// Always-false placeholder. The "x5" is part of the label text only, and no multiplier is
        /// stored.
        /// </summary>
        [SettingPropertyBool("Betting Cap Increase x5" + NotYetImplementedSuffix,
            Order = 6,
            RequireRestart = false,
            HintText = "Max betting amount increased 5x vanilla." + NotYetImplementedHint)]
        [SettingPropertyGroup("Economy")]
        public bool BettingCapIncrease { get => false; set { } }

        /// <summary>
        /// The slider runs from 1000 to 999999, and the default of 99999 lies inside that range.
        /// Because the floor is 1000, the slider cannot pick a smaller daily amount.
        /// </summary>
        [SettingPropertyInteger("Daily Gold Amount", 1000, 999999,
            Order = 4, RequireRestart = false, HintText = "Amount of gold added to the player each day when Unlimited Cash Flow is enabled.")]
        [SettingPropertyGroup("Economy")]
        public int DailyCashAmount { get; set; } = 99999;

        /// <summary>
        /// The slider runs from 10 to 10000 gold, with a default of 250. As the hint describes, the
        /// amount applies to each workshop, so three halted workshops at the default would yield 3
        /// × 250 = 750 gold a day.
        /// </summary>
        [SettingPropertyInteger("Wasted Potential - Min Workshop Profit", 10, 10000,
            Order = 5, RequireRestart = false, HintText = "Minimum gold per day per workshop when Wasted Potential is enabled and workshop profit would be zero or negative.")]
        [SettingPropertyGroup("Economy")]
        public int WastedPotentialProfit { get; set; } = 250;

        // ─── Party Management ────────────────────────────────────────────────────

        [SettingPropertyBool("1k Companions",
            Order = 0,
            RequireRestart = false,
            HintText = "Set the clan companion limit. Configure the limit with the slider below.")]
        [SettingPropertyGroup("Party Management")]
        public bool ThousandCompanions { get; set; } = false;

        /// <summary>
        /// The slider runs from 1 to 999, and the default of 999 is the top of that range. Enabling
        /// 1k Companions without touching the slider applies the highest limit the slider allows.
        /// Despite the label, 999 is the largest value that can be set here.
        /// </summary>
        [SettingPropertyInteger("Companion Limit", 1, 999,
            Order = 0, RequireRestart = false, HintText = "The companion limit applied when 1k Companions is enabled.")]
        [SettingPropertyGroup("Party Management")]
        public int CompanionLimitValue { get; set; } = 999;

        /// <summary>
        /// Separate from the ship-cargo entry below. Each one is stored and read on its own.
        /// </summary>
        [SettingPropertyBool("Unlimited Cargo Capacity",
            Order = 1,
            RequireRestart = false,
            HintText = "Party never becomes overburdened")]
        [SettingPropertyGroup("Party Management")]
        public bool UnlimitedCargo { get; set; } = false;

        /// <summary>
        /// Independent of Unlimited Cargo Capacity. Enabling one does not enable the other.
        /// </summary>
        [SettingPropertyBool("Unlimited Ship Cargo Capacity",
            Order = 2,
            RequireRestart = false,
            HintText = "Party inventory capacity is uncapped while at sea.")]
        [SettingPropertyGroup("Party Management")]
        public bool UnlimitedShipCargo { get; set; } = false;

        /// <summary>
        /// Defaults to false, so AI behaviour toward the main party is unchanged until the player
        /// enables it.
        /// </summary>
        [SettingPropertyBool("Leave Me Alone",
            Order = 3,
            RequireRestart = false,
            HintText = "AI parties ignore your main party on the world map and will not consider attacking it")]
        [SettingPropertyGroup("Party Management")]
        public bool LeaveMeAlone { get; set; } = false;

        /// <summary>
        /// Paired with SuperSpeedValue, which also uses Order 4. The toggle enables the feature and
        /// the float slider sets the speed.
        /// </summary>
        [SettingPropertyBool("SuperSpeed",
            Order = 4,
            RequireRestart = false,
            HintText = "Sets the player party's movement speed. Configure the speed with the slider below.")]
        [SettingPropertyGroup("Party Management")]
        public bool SuperSpeed { get; set; } = false;

        /// <summary>
        /// SettingPropertyFloatingInteger shows a float slider from 1 to 50. The format string
        /// "#0.0" displays one decimal place, so the default 10f appears as 10.0 and the minimum as
        /// 1.0.
        /// </summary>
        [SettingPropertyFloatingInteger("Party Speed Value", 1f, 50f, "#0.0",
            Order = 4, RequireRestart = false, HintText = "The movement speed value applied to the player party when SuperSpeed is enabled. Vanilla is around 5–6.")]
        [SettingPropertyGroup("Party Management")]
        public float SuperSpeedValue { get; set; } = 10f;

        /// <summary>
        /// Paired with ArmyOfOneSize, which also uses Order 5. The toggle alone does not set the
        /// size.
        /// </summary>
        [SettingPropertyBool("Army of One",
            Order = 5,
            RequireRestart = false,
            HintText = "Sets a large party size limit. Configure the limit with the slider below.")]
        [SettingPropertyGroup("Party Management")]
        public bool ArmyOfOne { get; set; } = false;

        /// <summary>
        /// The slider runs from 100 to 10000, with a default of 2500. Because this is an integer
        /// property, it moves in whole steps.
        /// </summary>
        [SettingPropertyInteger("Party Size Limit", 100, 10000,
            Order = 5, RequireRestart = false, HintText = "The maximum party size applied when Army of One is enabled.")]
        [SettingPropertyGroup("Party Management")]
        public int ArmyOfOneSize { get; set; } = 2500;

        /// <summary>
        /// Plain toggle with no amount slider. It defaults to false.
        /// </summary>
        [SettingPropertyBool("Never Hungry",
            Order = 6,
            RequireRestart = false,
            HintText = "Party does not consume food")]
        [SettingPropertyGroup("Party Management")]
        public bool NeverHungry { get; set; } = false;

        /// <summary>
        /// The property name InstantHealing differs from the label "Dr Feel Good", and other code
        /// reads it by the property name.
        /// </summary>
        [SettingPropertyBool("Dr Feel Good",
            Order = 7,
            RequireRestart = false,
            HintText = "Player, companions, and troops heal instantly on world map")]
        [SettingPropertyGroup("Party Management")]
        public bool InstantHealing { get; set; } = false;

        /// <summary>
        /// Always-false placeholder. Its getter ignores anything stored by the setter.
        /// </summary>
        [SettingPropertyBool("Shepherds We Shall Be" + NotYetImplementedSuffix,
            Order = 8,
            RequireRestart = false,
            HintText = "Player party scares off AI groups and armies." + NotYetImplementedHint)]
        [SettingPropertyGroup("Party Management")]
        public bool ScareAIParties { get => false; set { } }

        /// <summary>
        /// Always-false placeholder at Order 9.
        /// </summary>
        [SettingPropertyBool("Punching Bag Party Aggression" + NotYetImplementedSuffix,
            Order = 9,
            RequireRestart = false,
            HintText = "Hostile parties attack player regardless of chances of winning." + NotYetImplementedHint)]
        [SettingPropertyGroup("Party Management")]
        public bool HostileAggression { get => false; set { } }

        /// <summary>
        /// Always-false placeholder at Order 10, the last slot in Party Management.
        /// </summary>
        [SettingPropertyBool("Catch and Release" + NotYetImplementedSuffix,
            Order = 10,
            RequireRestart = false,
            HintText = "Captor parties won't attack until next day after ransom payment." + NotYetImplementedHint)]
        [SettingPropertyGroup("Party Management")]
        public bool CatchAndRelease { get => false; set { } }

        // ─── Map & Vision ────────────────────────────────────────────────────────

        [SettingPropertyBool("Remove Fog of War from Map",
            Order = 0,
            RequireRestart = false,
            HintText = "See entire map with all NPC movements, hideouts, ships, everything")]
        [SettingPropertyGroup("Map & Vision")]
        public bool RemoveFogOfWar { get; set; } = false;

        /// <summary>
        /// Always-false placeholder in Map &amp; Vision. It sits between the fog-of-war toggle and
        /// the quest-icon placeholder.
        /// </summary>
        [SettingPropertyBool("Always Show Tournament Icon" + NotYetImplementedSuffix,
            Order = 1,
            RequireRestart = false,
            HintText = "Tournament icons visible regardless of distance." + NotYetImplementedHint)]
        [SettingPropertyGroup("Map & Vision")]
        public bool AlwaysShowTournaments { get => false; set { } }

        /// <summary>
        /// Always-false placeholder. Its suffixed label is the longest in the group.
        /// </summary>
        [SettingPropertyBool("Always Show Mission Icon for Towns and Settlements" + NotYetImplementedSuffix,
            Order = 2,
            RequireRestart = false,
            HintText = "Quest icons visible regardless of distance." + NotYetImplementedHint)]
        [SettingPropertyGroup("Map & Vision")]
        public bool AlwaysShowQuests { get => false; set { } }

        /// <summary>
        /// Order 3, after the two placeholders. Defaults to false.
        /// </summary>
        [SettingPropertyBool("Spy Network",
            Order = 3,
            RequireRestart = false,
            HintText = "See city and castle defender data from any distance")]
        [SettingPropertyGroup("Map & Vision")]
        public bool SpyNetwork { get; set; } = false;

        // ─── Reputation & Relations ──────────────────────────────────────────────

        [SettingPropertyBool("Conversation Success",
            Order = 0,
            RequireRestart = false,
            HintText = "Any conversation is always a critical success")]
        [SettingPropertyGroup("Reputation & Relations")]
        public bool ConversationSuccess { get; set; } = false;

        /// <summary>
        /// The property name NoJudgment differs from the label "Don't Judge Me", and code reads it
        /// by the property name.
        /// </summary>
        [SettingPropertyBool("Don't Judge Me",
            Order = 1,
            RequireRestart = false,
            HintText = "No reputation modifiers or relationship drops for any actions")]
        [SettingPropertyGroup("Reputation & Relations")]
        public bool NoJudgment { get; set; } = false;

        /// <summary>
        /// Always-false placeholder. The label text appears exactly as written.
        /// </summary>
        [SettingPropertyBool("Raids Are Apart of War" + NotYetImplementedSuffix,
            Order = 2,
            RequireRestart = false,
            HintText = "No companion opinion/morale penalty for raiding enemy villages, attacking caravans/citizens." + NotYetImplementedHint)]
        [SettingPropertyGroup("Reputation & Relations")]
        public bool RaidsAreWar { get => false; set { } }

        /// <summary>
        /// The reputation value of 100 comes only from the hint text. No slider for it exists in
        /// this class.
        /// </summary>
        [SettingPropertyBool("You Know You Love Me",
            Order = 3,
            RequireRestart = false,
            HintText = "Set player reputation to 100 for all characters")]
        [SettingPropertyGroup("Reputation & Relations")]
        public bool MaxReputation { get; set; } = false;

        // ─── Perks & Reset ───────────────────────────────────────────────────────

        [SettingPropertyBool("Reset Player Perks",
            Order = 0,
            RequireRestart = false,
            HintText = "Click to reset all player perks, allowing you to choose them again")]
        [SettingPropertyGroup("Perks & Reset")]
        public bool ResetPlayerPerks { get; set; } = false;

        // ─── Settlement Management ───────────────────────────────────────────────

        [SettingPropertyBool("Ello Govena",
            Order = 0,
            RequireRestart = false,
            HintText = "While visiting your own castle or city, your hero's governor perks apply as if you were the governor.")]
        [SettingPropertyGroup("Settlement Management")]
        public bool PlayerGovernorBonus { get; set; } = false;

        /// <summary>
        /// The Settlement Management toggles without sliders (this one and Jedi Defenders) come
        /// before the four toggle-and-slider pairs that follow.
        /// </summary>
        [SettingPropertyBool("Bob the Builder",
            Order = 1,
            RequireRestart = false,
            HintText = "Set construction value to maximum in player-owned settlements")]
        [SettingPropertyGroup("Settlement Management")]
        public bool MaxConstruction { get; set; } = false;

        /// <summary>
        /// Defaults to false and has no amount slider.
        /// </summary>
        [SettingPropertyBool("Jedi Defenders",
            Order = 2,
            RequireRestart = false,
            HintText = "Player settlements have maximum security that never decreases")]
        [SettingPropertyGroup("Settlement Management")]
        public bool MaxSecurity { get; set; } = false;

        /// <summary>
        /// Paired with ProsperityBonusAmount, which also uses Order 3.
        /// </summary>
        [SettingPropertyBool("Prosperity",
            Order = 3,
            RequireRestart = false,
            HintText = "Player settlements gain prosperity per day. Configure the amount with the slider below.")]
        [SettingPropertyGroup("Settlement Management")]
        public bool ProsperityBonus { get; set; } = false;

        /// <summary>
        /// The slider runs from 0 to 10000, the same upper bound the hint gives as the prosperity
        /// cap, so one day's gain at the maximum equals the whole cap. The default is 1000, and
        /// unlike Daily Gold Amount, the range includes 0.
        /// </summary>
        [SettingPropertyInteger("Daily Prosperity Gain", 0, 10000,
            Order = 3, RequireRestart = false, HintText = "Prosperity added per day to each player-owned settlement when Prosperity is enabled. Max prosperity cap is 10000.")]
        [SettingPropertyGroup("Settlement Management")]
        public int ProsperityBonusAmount { get; set; } = 1000;

        /// <summary>
        /// Paired with LoyaltyBonusAmount, which also uses Order 4.
        /// </summary>
        [SettingPropertyBool("Loyal and True",
            Order = 4,
            RequireRestart = false,
            HintText = "Player settlements gain loyalty per day. Configure the amount with the slider below.")]
        [SettingPropertyGroup("Settlement Management")]
        public bool LoyaltyBonus { get; set; } = false;

        /// <summary>
        /// The slider runs from 0 to 100, matching the loyalty cap of 100 stated in the hint. The
        /// default of 100 is already at the top of the range.
        /// </summary>
        [SettingPropertyInteger("Daily Loyalty Gain", 0, 100,
            Order = 4, RequireRestart = false, HintText = "Loyalty added per day to each player-owned settlement when Loyal and True is enabled. Loyalty is capped at 100.")]
        [SettingPropertyGroup("Settlement Management")]
        public int LoyaltyBonusAmount { get; set; } = 100;

        /// <summary>
        /// Paired with MilitiaBonusAmount, which also uses Order 5.
        /// </summary>
        [SettingPropertyBool("National Guard",
            Order = 5,
            RequireRestart = false,
            HintText = "Player settlements gain militia per day. Configure the amount with the slider below.")]
        [SettingPropertyGroup("Settlement Management")]
        public bool MilitiaBonus { get; set; } = false;

        /// <summary>
        /// The slider runs from 0 to 2000, with a default of 100.
        /// </summary>
        [SettingPropertyInteger("Daily Militia Gain", 0, 2000,
            Order = 5, RequireRestart = false, HintText = "Militia added per day to each player-owned settlement when National Guard is enabled.")]
        [SettingPropertyGroup("Settlement Management")]
        public int MilitiaBonusAmount { get; set; } = 100;

        /// <summary>
        /// Paired with FoodBonusAmount, which also uses Order 6, the last pair in the group.
        /// </summary>
        [SettingPropertyBool("Grocery Store",
            Order = 6,
            RequireRestart = false,
            HintText = "Player settlements gain food stocks per day. Configure the amount with the slider below.")]
        [SettingPropertyGroup("Settlement Management")]
        public bool FoodBonus { get; set; } = false;

        /// <summary>
        /// The slider runs from 0 to 5000, with a default of 500.
        /// </summary>
        [SettingPropertyInteger("Daily Food Gain", 0, 5000,
            Order = 6, RequireRestart = false, HintText = "Food stocks added per day to each player-owned settlement when Grocery Store is enabled.")]
        [SettingPropertyGroup("Settlement Management")]
        public int FoodBonusAmount { get; set; } = 500;

        // ─── Wanderer Control ─────────────────────────────────────────────────────

        [SettingPropertyBool("Enable Wanderer Control",
            Order = 0,
            RequireRestart = false,
            IsToggle = true,
            HintText = "Master toggle for Wanderer Control. When enabled, controls how many wanderers appear in each town and how they are filtered.")]
        [SettingPropertyGroup("Wanderer Control", GroupOrder = 10)]
        public bool EnableWandererControl { get; set; } = false;

        /// <summary>
        /// The slider runs from 0 to 10, with a default of 3. Because 0 keeps the game's own
        /// behaviour, the default enforces three wanderers per town as soon as the master toggle is
        /// on. Order 1 places it directly under the master switch.
        /// </summary>
        [SettingPropertyInteger("Wanderers Per Town", 0, 10,
            Order = 1, RequireRestart = false,
            HintText = "Number of wanderers placed in each town. 0 = default game behavior (no changes). 1-10 = fixed count enforced on town visit.")]
        [SettingPropertyGroup("Wanderer Control", GroupOrder = 10)]
        public int WCWandererCount { get; set; } = 3;

        /// <summary>
        /// Unlike most entries, this defaults to true, so reshuffling is active as soon as Wanderer
        /// Control is enabled.
        /// </summary>
        [SettingPropertyBool("Refresh On Town Visit",
            Order = 2, RequireRestart = false,
            HintText = "Reshuffle wanderer locations every time the player enters a town, pulling wanderers from other towns to fill the target count.")]
        [SettingPropertyGroup("Wanderer Control", GroupOrder = 10)]
        public bool WCRefreshOnVisit { get; set; } = true;

        /// <summary>
        /// Defaults to false. When enabled, the number of distinct cultures is capped by Wanderers
        /// Per Town, as the hint states.
        /// </summary>
        [SettingPropertyBool("One Wanderer Per Culture",
            Order = 3, RequireRestart = false,
            HintText = "Ensure each wanderer in the visited town is from a different culture, up to the Wanderers Per Town limit.")]
        [SettingPropertyGroup("Wanderer Control", GroupOrder = 10)]
        public bool WCOneCulturePerWanderer { get; set; } = false;

        /// <summary>
        /// The slash in the group name nests Age Filters under Wanderer Control. GroupOrder 0 ranks
        /// it first among the subgroups, ahead of Culture Filters (1) and Gender Filters (2). Its
        /// Order values, 30 and 31, do not overlap the 10–16 and 20–21 used by the other subgroups.
        /// </summary>
        [SettingPropertyInteger("Minimum Wanderer Age", 18, 80,
            Order = 30, RequireRestart = false,
            HintText = "Minimum age for wanderers to appear or be created. Game default is 18.")]
        [SettingPropertyGroup("Wanderer Control/Age Filters", GroupOrder = 0)]
        public int WCMinWandererAge { get; set; } = 18;

        /// <summary>
        /// Uses the same 18–80 range as the minimum slider. With the defaults of 18 and 45, the
        /// allowed span is 27 years.
        /// </summary>
        [SettingPropertyInteger("Maximum Wanderer Age", 18, 80,
            Order = 31, RequireRestart = false,
            HintText = "Maximum age for wanderers to appear or be created. Game default is around 45.")]
        [SettingPropertyGroup("Wanderer Control/Age Filters", GroupOrder = 0)]
        public int WCMaxWandererAge { get; set; } = 45;

        /// <summary>
        /// The culture filters are seven separate bools, one for each culture. They all default to
        /// true, so every culture is allowed until the player unchecks one.
        /// </summary>
        [SettingPropertyBool("Allow Empire",
            Order = 10, RequireRestart = false,
            HintText = "Allow Empire wanderers to spawn.")]
        [SettingPropertyGroup("Wanderer Control/Culture Filters", GroupOrder = 1)]
        public bool WCAllowEmpire { get; set; } = true;

        /// <summary>
        /// Orders 10 to 16 run in declaration order, so the cultures appear in the menu in the
        /// order listed here.
        /// </summary>
        [SettingPropertyBool("Allow Sturgia",
            Order = 11, RequireRestart = false,
            HintText = "Allow Sturgian wanderers to spawn.")]
        [SettingPropertyGroup("Wanderer Control/Culture Filters", GroupOrder = 1)]
        public bool WCAllowSturgia { get; set; } = true;

        /// <summary>
        /// Defaults to true like the other culture filters.
        /// </summary>
        [SettingPropertyBool("Allow Aserai",
            Order = 12, RequireRestart = false,
            HintText = "Allow Aserai wanderers to spawn.")]
        [SettingPropertyGroup("Wanderer Control/Culture Filters", GroupOrder = 1)]
        public bool WCAllowAserai { get; set; } = true;

        /// <summary>
        /// Stored and read independently of the other culture filters.
        /// </summary>
        [SettingPropertyBool("Allow Vlandia",
            Order = 13, RequireRestart = false,
            HintText = "Allow Vlandian wanderers to spawn.")]
        [SettingPropertyGroup("Wanderer Control/Culture Filters", GroupOrder = 1)]
        public bool WCAllowVlandia { get; set; } = true;

        /// <summary>
        /// Defaults to true. Unchecking it excludes this one culture only.
        /// </summary>
        [SettingPropertyBool("Allow Khuzait",
            Order = 14, RequireRestart = false,
            HintText = "Allow Khuzait wanderers to spawn.")]
        [SettingPropertyGroup("Wanderer Control/Culture Filters", GroupOrder = 1)]
        public bool WCAllowKhuzait { get; set; } = true;

        /// <summary>
        /// Defaults to true like its siblings.
        /// </summary>
        [SettingPropertyBool("Allow Battania",
            Order = 15, RequireRestart = false,
            HintText = "Allow Battanian wanderers to spawn.")]
        [SettingPropertyGroup("Wanderer Control/Culture Filters", GroupOrder = 1)]
        public bool WCAllowBattania { get; set; } = true;

        /// <summary>
        /// Order 16, the last slot in the culture subgroup.
        /// </summary>
        [SettingPropertyBool("Allow Nord",
            Order = 16, RequireRestart = false,
            HintText = "Allow Nord wanderers to spawn.")]
        [SettingPropertyGroup("Wanderer Control/Culture Filters", GroupOrder = 1)]
        public bool WCAllowNord { get; set; } = true;

        /// <summary>
        /// The gender filters are two bools that both default to true, so both genders are allowed
        /// at first.
        /// </summary>
        [SettingPropertyBool("Allow Male Wanderers",
            Order = 20, RequireRestart = false,
            HintText = "Allow male wanderers to spawn.")]
        [SettingPropertyGroup("Wanderer Control/Gender Filters", GroupOrder = 2)]
        public bool WCAllowMale { get; set; } = true;

        /// <summary>
        /// Independent of the male filter. Each bool is read on its own.
        /// </summary>
        [SettingPropertyBool("Allow Female Wanderers",
            Order = 21, RequireRestart = false,
            HintText = "Allow female wanderers to spawn.")]
        [SettingPropertyGroup("Wanderer Control/Gender Filters", GroupOrder = 2)]
        public bool WCAllowFemale { get; set; } = true;

        /// <summary>
        /// SettingPropertyButton shows a button labelled by Content, and MCM invokes the stored
        /// Action when the button is clicked. The default value is the method group
        /// WandererPurgeHelper.Execute converted to System.Action, so Execute must take no
        /// arguments and return void. Order 4 places the button after the three Wanderer Control
        /// entries at Orders 1 to 3.
        /// </summary>
        [SettingPropertyButton("Purge Wanderers", Content = "Purge",
            Order = 4, RequireRestart = false,
            HintText = "Immediately remove all unhired wanderers from the world and the encyclopedia. A confirmation dialog will appear. Town taverns will repopulate on your next visit.")]
        [SettingPropertyGroup("Wanderer Control", GroupOrder = 10)]
        public System.Action WCPurgeWanderers { get; set; } = WandererPurgeHelper.Execute;
    }
}
