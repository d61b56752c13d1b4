/*
 * Stand-in for the game engine's core types, written from the add-on's callers: the game and its
 * type, the starter handed to each module, skills, randomness and smithing parts.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    /// <summary>
    /// The kind of game being played; each game type has its own object registry.
    /// </summary>
    public abstract class GameType
    {
        protected GameType()
        {
            ObjectManager = MBObjectManager.Init();
        }

        public MBObjectManager ObjectManager { get; }
    }

    public class Game
    {
        public Game(GameType gameType)
        {
            GameType = gameType;
        }

        public GameType GameType { get; }
    }

    /// <summary>
    /// Handed to every module when a game starts, so that it can add its parts to the game.
    /// </summary>
    public interface IGameStarter
    {
    }

    public class SkillObject : MBObjectBase
    {
        public SkillObject(string stringId) : base(stringId) { }
    }

    /// <summary>
    /// The skills that the game itself refers to; made by each new campaign.
    /// </summary>
    public static class DefaultSkills
    {
        public static SkillObject Trade { get; private set; }

        public static void Initialize()
        {
            Trade = new SkillObject("Trade");
        }
    }

    public static class MBRandom
    {
        private static readonly Random Random = new Random();

        /// <summary>
        /// From 0 up to, but not including, 1.
        /// </summary>
        public static float RandomFloat => (float)Random.NextDouble();

        /// <summary>
        /// From 0 up to, but not including, maxValue.
        /// </summary>
        public static int RandomInt(int maxValue) => Random.Next(maxValue);
    }

    public static class Extensions
    {
        /// <summary>
        /// A random element of the list, or the default value when it is empty.
        /// </summary>
        public static T GetRandomElement<T>(this IReadOnlyList<T> list)
        {
            return list.Count == 0 ? default : list[MBRandom.RandomInt(list.Count)];
        }
    }

    public class CraftingPiece : MBObjectBase
    {
        public CraftingPiece(string stringId, bool isGivenByDefault) : base(stringId)
        {
            IsGivenByDefault = isGivenByDefault;
        }

        public static List<CraftingPiece> All => MBObjectManager.Instance.GetObjectTypeList<CraftingPiece>();

        public bool IsGivenByDefault { get; }
    }

    public class CraftingTemplate : MBObjectBase
    {
        public CraftingTemplate(string stringId) : base(stringId) { }

        public static List<CraftingTemplate> All => MBObjectManager.Instance.GetObjectTypeList<CraftingTemplate>();
    }
}
