/*
 * Plays a timed logo splash: a counter advanced once per Update reveals three logo layers from the
 * left between two fixed header layers, shows a line of text near the bottom late in the sequence,
 * and then raises Finish. Update owns all timing state (Frames and Move) and Draw only reads it,
 * so the timing follows the number of updates run, not elapsed time. LoadContent must run first,
 * since Update reads HeaderEdges.Width and Draw uses every texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

namespace Catch_A_Cold
{
    public class Awakening: DrawableGameComponent
    {
        public Awakening(Game game) : base(game)
        {
        }

        /// <summary>
        /// Raised from Update on every call once Frames passes 210, not just once, so handlers
        /// receive it again on each later update.
        /// </summary>
        public event OnFinish Finish;

        public delegate void OnFinish();
        int Frames = 0;
        /// <summary>
        /// Width in pixels of the revealed part of the cropped layers; it stays 0 until frame 46,
        /// so none of them shows before then.
        /// </summary>
        float Move = 0;
        Texture2D HeaderEdges, HeaderMiddle, LogoMiddle, LogoSecondPortion, LogoWaves;
        SpriteFont sf;
        SpriteBatch sb;

        protected override void LoadContent()
        {
            HeaderEdges = Game.Content.Load<Texture2D>("Splash\\Logo Header Edges");
            HeaderMiddle = Game.Content.Load<Texture2D>("Splash\\Logo Header Middle");
            LogoMiddle = Game.Content.Load<Texture2D>("Splash\\Logo Middle");
            LogoSecondPortion = Game.Content.Load<Texture2D>("Splash\\Logo Second Portion");
            LogoWaves = Game.Content.Load<Texture2D>("Splash\\Logo Waves");
            sf = Game.Content.Load<SpriteFont>("MessageFont");
            sb = new SpriteBatch(Game.GraphicsDevice);
        }

        public override void Update(GameTime gameTime)
        {
            if (Frames > 70 * 3)
            {
                if (Finish != null)
                    Finish();
            }
            if (Frames > 45 && Frames < 95)
            {
                // Runs for frames 46 through 94, 49 steps of 2% of the header width, so Move stops
                // at 98% of it; a 500-pixel header adds 10 per step and ends at 490.
                Move += .02f * (HeaderEdges.Width);
            }
            Frames++;
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            // Immediate sorting submits each sprite as it is drawn, so the order of the calls
            // below is the layering, later ones covering earlier ones.
            sb.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            // Each layer is centred on the title-safe area by its full size, but the cropped ones
            // take only the leftmost Move pixels for both source and destination, so they are
            // wiped in from their left edge without stretching.
            sb.Draw(LogoMiddle, new Rectangle(sb.GraphicsDevice.Viewport.TitleSafeArea.X + (sb.GraphicsDevice.Viewport.TitleSafeArea.Width / 2 - LogoMiddle.Width / 2), sb.GraphicsDevice.Viewport.TitleSafeArea.Y + (sb.GraphicsDevice.Viewport.TitleSafeArea.Height / 2 - LogoMiddle.Height/ 2), (int)Move, LogoMiddle.Height), new Rectangle(0, 0, (int)Move, LogoMiddle.Height), Color.White);            
            sb.Draw(HeaderMiddle, new Rectangle(sb.GraphicsDevice.Viewport.TitleSafeArea.X + (sb.GraphicsDevice.Viewport.TitleSafeArea.Width / 2 - HeaderMiddle.Width / 2), sb.GraphicsDevice.Viewport.TitleSafeArea.Y + (sb.GraphicsDevice.Viewport.TitleSafeArea.Height / 2 - HeaderMiddle.Height / 2), HeaderMiddle.Width, HeaderMiddle.Height), Color.White);
            sb.Draw(LogoWaves, new Rectangle(sb.GraphicsDevice.Viewport.TitleSafeArea.X + (sb.GraphicsDevice.Viewport.TitleSafeArea.Width / 2 - LogoWaves.Width / 2), sb.GraphicsDevice.Viewport.TitleSafeArea.Y + (sb.GraphicsDevice.Viewport.TitleSafeArea.Height / 2 - LogoWaves.Height / 2), (int)Move, LogoWaves.Height), new Rectangle(0, 0, (int)Move, LogoWaves.Height), Color.White);
            sb.Draw(HeaderEdges, new Rectangle(sb.GraphicsDevice.Viewport.TitleSafeArea.X + (sb.GraphicsDevice.Viewport.TitleSafeArea.Width / 2 - HeaderEdges.Width / 2), sb.GraphicsDevice.Viewport.TitleSafeArea.Y + (sb.GraphicsDevice.Viewport.TitleSafeArea.Height / 2 - HeaderEdges.Height / 2), HeaderEdges.Width, HeaderEdges.Height), Color.White);
            sb.Draw(LogoSecondPortion, new Rectangle(sb.GraphicsDevice.Viewport.TitleSafeArea.X + (sb.GraphicsDevice.Viewport.TitleSafeArea.Width / 2 - LogoSecondPortion.Width / 2), sb.GraphicsDevice.Viewport.TitleSafeArea.Y + (sb.GraphicsDevice.Viewport.TitleSafeArea.Height / 2 - LogoSecondPortion.Height / 2), (int)Move, LogoSecondPortion.Height), new Rectangle(0, 0, (int)Move, LogoSecondPortion.Height), Color.White);
            // The text appears from frame 126 on, centred horizontally and lifted two line heights
            // above the bottom of the title-safe area.
            if (Frames > 125)
            {
                string website = "http://splashstudio.example";
                sb.DrawString(sf, website, new Vector2(sb.GraphicsDevice.Viewport.TitleSafeArea.X + (sb.GraphicsDevice.Viewport.TitleSafeArea.Width / 2) - (sf.MeasureString(website).X / 2), sb.GraphicsDevice.Viewport.TitleSafeArea.Y + (sb.GraphicsDevice.Viewport.TitleSafeArea.Height) - 2 * sf.MeasureString(website).Y), Color.White);
            }
            sb.End();
            base.Draw(gameTime);
        }
    }
}
