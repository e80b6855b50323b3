// Test helpers: a fresh start of the game's static state, and a game run through the Player's session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Hamugora.Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hamugora.Tests
{
    /// <summary>Puts every static of the game and of NGUI back to its start value, as a new launch has it.</summary>
    internal static class Fresh
    {
        static readonly Assembly[] s_assemblies = { typeof(SaveSystem.SaveVariable).Assembly, typeof(UIWidget).Assembly };

        public static void Statics()
        {
            var types = new HashSet<Type>();
            foreach (var assembly in s_assemblies)
            {
                foreach (var type in assembly.GetTypes())
                {
                    if (type.ContainsGenericParameters)
                    {
                        continue;
                    }
                    types.Add(type);
                    for (Type b = type.BaseType; b != null; b = b.BaseType)
                    {
                        if (b.IsConstructedGenericType && !b.ContainsGenericParameters)
                        {
                            types.Add(b);
                        }
                    }
                }
            }
            foreach (var type in types)
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsLiteral && !field.IsInitOnly)
                    {
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                    }
                }
            }
            foreach (var type in types)
            {
                type.TypeInitializer?.Invoke(null, null);
            }
            Host.Reset();
        }

        /// <summary>A text table as Resources.Load gives it.</summary>
        public static TextAsset Text(string i_text)
        {
            return new TextAsset { m_text = i_text, m_bytes = Encoding.UTF8.GetBytes(i_text) };
        }

        /// <summary>Runs frames for the time given, as the Player's wait does.</summary>
        public static void Frames(float i_seconds)
        {
            for (float t = 0; t < i_seconds; t += Host.FrameTime)
            {
                Host.Step();
            }
        }
    }
}
