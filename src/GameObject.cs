/*
 * Holds base state for game objects. Each instance takes the next number from a static counter as
 * its ID, starting at 0. Scale returns the stored scale multiplied by Animations.ScaleFactor.
 * Setting Frozen from false to true plays sound, and so does setting Collectible to false, on
 * every such assignment; sound must therefore be assigned first. Clearing Collectible also sets
 * shrinking.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
namespace Catch_A_Cold
{
    class GameObject
    {
        public int ID = IDCount++;
        private static int IDCount;
        public Vector2 Position;
        public Vector2 Velocity;
        protected GraphicsDevice graphics;
        public float Rotation;
        protected bool forward;
        protected bool shrinking;
        protected Random random;
        protected SoundEffect sound;
        public float scale = 1f;
        private bool frozen;
        protected float Scale
        {
            get { return scale * Animations.ScaleFactor; }
            set { scale = value; }
        }
        protected bool collectible = true;
        public bool Frozen
        {
            get { return frozen; }
            set { 
                if(!frozen && value)
                {
                    sound.Play();
                }
                frozen = value; 
            }
        }
        public bool Collectible 
        {
            get { return collectible; }
            set 
            {
                if (!value)
                {
                    shrinking = true;
                    sound.Play();
                }
                collectible = value;
            }
        }
    }
}
