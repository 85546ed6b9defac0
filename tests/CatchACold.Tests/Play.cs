using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Catch_A_Cold.Tests
{
    /// <summary>
    /// Steps a game frame by frame and presses keys through MonoGame's own keyboard list, the one
    /// that SDL's key events fill.
    /// </summary>
    static class Play
    {
        static List<Keys> PressedKeys
        {
            get { return (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        public static void Frames(Game game, int count)
        {
            for (int i = 0; i < count; i++)
                game.RunOneFrame();
        }

        public static void Press(Game game, Keys key)
        {
            PressedKeys.Add(key);
            Frames(game, 2);
            PressedKeys.Remove(key);
            Frames(game, 2);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
        }
    }
}
