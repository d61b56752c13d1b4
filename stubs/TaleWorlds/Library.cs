/*
 * Stand-in for the game engine's base libraries, written from the add-on's callers: the message
 * log and inquiry pop-up, colours, vectors, localised text and the object registry. Messages are
 * written to standard output, which plays the part of the game's message log.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaleWorlds.Library
{
    public struct Color
    {
        public Color(float red, float green, float blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public float Red { get; }
        public float Green { get; }
        public float Blue { get; }
    }

    public static class Colors
    {
        public static readonly Color Red = new Color(1f, 0f, 0f);
        public static readonly Color Green = new Color(0f, 1f, 0f);
        public static readonly Color Cyan = new Color(0f, 1f, 1f);
        public static readonly Color Yellow = new Color(1f, 1f, 0f);
    }

    public class InformationMessage
    {
        public InformationMessage(string information, Color color)
        {
            Information = information;
            Color = color;
        }

        public string Information { get; }
        public Color Color { get; }
    }

    /// <summary>
    /// A pop-up question with up to two buttons; pressing one runs its action.
    /// </summary>
    public class InquiryData
    {
        public InquiryData(string titleText, string text, bool isAffirmativeOptionShown, bool isNegativeOptionShown,
            string affirmativeText, string negativeText, Action affirmativeAction, Action negativeAction)
        {
            TitleText = titleText;
            Text = text;
            IsAffirmativeOptionShown = isAffirmativeOptionShown;
            IsNegativeOptionShown = isNegativeOptionShown;
            AffirmativeText = affirmativeText;
            NegativeText = negativeText;
            AffirmativeAction = affirmativeAction;
            NegativeAction = negativeAction;
        }

        public string TitleText { get; }
        public string Text { get; }
        public bool IsAffirmativeOptionShown { get; }
        public bool IsNegativeOptionShown { get; }
        public string AffirmativeText { get; }
        public string NegativeText { get; }
        public Action AffirmativeAction { get; }
        public Action NegativeAction { get; }
    }

    public static class InformationManager
    {
        /// <summary>
        /// The inquiry on screen, kept until one of its buttons is pressed.
        /// </summary>
        public static InquiryData CurrentInquiry { get; private set; }

        public static void DisplayMessage(InformationMessage message)
        {
            Console.WriteLine(message.Information);
        }

        public static void ShowInquiry(InquiryData data)
        {
            CurrentInquiry = data;
            Console.WriteLine($"{data.TitleText}: {data.Text} [{data.AffirmativeText}] [{data.NegativeText}]");
        }

        public static void PressInquiryButton(bool affirmative)
        {
            var inquiry = CurrentInquiry;
            CurrentInquiry = null;
            (affirmative ? inquiry.AffirmativeAction : inquiry.NegativeAction)?.Invoke();
        }
    }

    public struct Vec3
    {
        public float X;
        public float Y;
        public float Z;

        public Vec3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vec3 Invalid => new Vec3(float.NaN, float.NaN, float.NaN);

        public bool IsValid => !float.IsNaN(X) && !float.IsNaN(Y) && !float.IsNaN(Z);

        public float Distance(Vec3 v)
        {
            float dx = X - v.X, dy = Y - v.Y, dz = Z - v.Z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }

    public struct Mat3
    {
        public Vec3 s;
        public Vec3 f;
        public Vec3 u;

        public static Mat3 Identity => new Mat3 { s = new Vec3(1, 0, 0), f = new Vec3(0, 1, 0), u = new Vec3(0, 0, 1) };
    }
}

namespace TaleWorlds.Localization
{
    public class TextObject
    {
        private readonly string _value;

        public TextObject(string value = "")
        {
            _value = value;
        }

        public override string ToString() => _value;
    }
}

namespace TaleWorlds.ObjectSystem
{
    /// <summary>
    /// A game object with an identifier; making one registers it with the current object manager.
    /// </summary>
    public abstract class MBObjectBase
    {
        protected MBObjectBase(string stringId)
        {
            StringId = stringId;
            MBObjectManager.Instance?.RegisterObject(this);
        }

        public string StringId { get; }
    }

    /// <summary>
    /// Every registered object of the running game, in the order they were made.
    /// </summary>
    public class MBObjectManager
    {
        private readonly List<MBObjectBase> _objects = new List<MBObjectBase>();

        public static MBObjectManager Instance { get; private set; }

        public static MBObjectManager Init()
        {
            return Instance = new MBObjectManager();
        }

        public void RegisterObject(MBObjectBase obj)
        {
            _objects.Add(obj);
        }

        public List<T> GetObjectTypeList<T>() where T : MBObjectBase
        {
            return _objects.OfType<T>().ToList();
        }
    }
}
