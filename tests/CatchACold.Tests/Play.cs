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

        // Game.Run's loop runs the GL work that loading threads hand to the main thread after each
        // frame; RunOneFrame alone does not.
        static MethodInfo RunQueuedWork = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);

        public static void Frames(Game game, int count)
        {
            for (int i = 0; i < count; i++)
            {
                game.RunOneFrame();
                RunQueuedWork.Invoke(null, null);
            }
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
