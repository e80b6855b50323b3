// Test helpers: a fresh start of the game's static state, and a game run through the Player's session.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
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
        /// <summary>
        /// Tests share these statics and reset them between runs, so the assembly turns off
        /// parallel test runs.
        /// </summary>
        static readonly Assembly[] s_assemblies = { typeof(SaveSystem.SaveVariable).Assembly, typeof(UIWidget).Assembly };

        public static void Statics()
        {
            var types = new HashSet<Type>();
            foreach (var assembly in s_assemblies)
            {
                foreach (var type in assembly.GetTypes())
                {
                    // Open generic types hold no static values of their own.
                    if (type.ContainsGenericParameters)
                    {
                        continue;
                    }
                    types.Add(type);
                    for (Type b = type.BaseType; b != null; b = b.BaseType)
                    {
                        // Closed generic bases such as a singleton of a concrete type carry their
                        // own statics but are not listed by GetTypes.
                        if (b.IsConstructedGenericType && !b.ContainsGenericParameters)
                        {
                            types.Add(b);
                        }
                    }
                }
            }
            foreach (var type in types)
            {
                // DeclaredOnly resets each field once, through the type that declares it.
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Constants cannot be set. Readonly fields get their start values only from
                    // the initializer rerun below.
                    if (!field.IsLiteral && !field.IsInitOnly)
                    {
                        // Clearing everything first leaves fields that have no initializer at
                        // their default.
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                    }
                }
            }
            foreach (var type in types)
            {
                if (type.TypeInitializer != null)
                {
                    // Reflection runs a type initializer only once; a call in IL runs it again.
                    var rerun = new DynamicMethod("Rerun", null, Type.EmptyTypes, typeof(Fresh).Module, true);
                    ILGenerator il = rerun.GetILGenerator();
                    il.Emit(OpCodes.Call, type.TypeInitializer);
                    il.Emit(OpCodes.Ret);
                    rerun.Invoke(null, null);
                }
            }
            Host.Reset();
            // the same dice each run, so a test that passes once passes always
            UnityEngine.Random.Seed(20261210);
        }

        /// <summary>Runs the action as on a device that writes decimals with a comma.</summary>
        public static void CommaDecimals(Action i_action)
        {
            CultureInfo previous = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            // The group separator is changed too, so a dot cannot be read as the decimal point.
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = comma;
            try
            {
                i_action();
            }
            finally
            {
                // This is restored in finally, so a throwing action cannot leave later tests in
                // the comma culture.
                CultureInfo.CurrentCulture = previous;
            }
        }

        /// <summary>A text table as Resources.Load gives it.</summary>
        public static TextAsset Text(string i_text)
        {
            return new TextAsset { m_text = i_text, m_bytes = Encoding.UTF8.GetBytes(i_text) };
        }
    }

    /// <summary>One launch of the game through the Player's session, on a save folder of its own.</summary>
    internal sealed class GameRun
    {
        readonly StringBuilder m_log = new StringBuilder();

        public GameRun(string i_dataPath = null, Action<string> i_beforeStart = null)
        {
            // Statics are reset before the save folder is set, so nothing from an earlier run
            // reaches the new one.
            Fresh.Statics();
            // A new folder for each run keeps tests from reading each other's saves. Relaunch
            // passes the old one in.
            DataPath = i_dataPath ?? Path.Combine(Path.GetTempPath(), "hamugora-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("HAMUGORA_DATA", DataPath);
            // This reads PlayerPrefs from the folder just chosen.
            PlayerPrefs.Reload();
            // This runs before the session starts, so the game reads the prepared save on its
            // first frame.
            i_beforeStart?.Invoke(DataPath);
            Session = new Session(line => m_log.AppendLine(line));
            Session.Start();
        }

        public string DataPath { get; }
        public Session Session { get; }
        public string Log => m_log.ToString();

        /// <summary>Runs Player commands and gives what they printed.</summary>
        public string Do(params string[] i_commands)
        {
            // Only the output of these commands is returned, not the whole log.
            int start = m_log.Length;
            foreach (string command in i_commands)
            {
                Session.Command(command);
            }
            return m_log.ToString(start, m_log.Length - start);
        }

        public string Show() => Session.Show();

        public T Find<T>(string i_name) where T : Component
        {
            GameObject go = Session.Find(i_name);
            // A missing object fails here instead of as a null reference later.
            Assert.NotNull(go);
            return go.GetComponent<T>();
        }

        /// <summary>Quits this launch and starts the next one on the same save.</summary>
        public GameRun Relaunch(Action<string> i_beforeStart = null)
        {
            // The save folder carries over; the new run resets the statics again.
            Do("quit");
            return new GameRun(DataPath, i_beforeStart);
        }

        /// <summary>A save of a player who has done the tutorial, with hamsters.</summary>
        public static GameRun AfterTutorial(ulong i_hamsters = 200, Action i_save = null)
        {
            return new GameRun(null, path =>
            {
                PlayerPrefs.SetInt("TutorialStep", -1);
                PlayerPrefs.SetInt("HamsterCountTop", 0);
                // Top stays 0, so the count must fit in an int. The largest used in these tests is
                // 100,000,000.
                PlayerPrefs.SetInt("HamsterCountBottom", (int)i_hamsters);
                PlayerPrefs.SetString("SaveVersionString", "1.0");
                i_save?.Invoke();
                // Saving and reloading makes the game read the values back from disk as on a real
                // launch.
                PlayerPrefs.Save();
                PlayerPrefs.Reload();
            });
        }

        /// <summary>From the title through the terms to the Field.</summary>
        public string ToField()
        {
            return Do("wait 2", "tap Start(Clone)", "wait 1.5", "tap Agree", "wait 2.5");
        }
    }
}
