using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using System.IO;

namespace Catch_A_Cold
{
//Small things that don't require their own file

    public struct OddsNEnds
    {

        /// <summary>
        /// Pixel per pixel collisions
        /// </summary>
        /// <param name="SpriteA"></param>
        /// <param name="RectA"></param>
        /// <param name="RotationA"></param>
        /// <param name="SpriteB"></param>
        /// <param name="RectB"></param>
        /// <param name="RotationB"></param>
        /// <param name="RectCollide"></param>
        /// <returns></returns>
        public static bool IsCollidingPerPixel(Texture2D SpriteA, Rectangle RectA, float RotationA, Texture2D SpriteB, Rectangle RectB, float RotationB, bool RectCollide)
        {
#region Init
            // Only the horizontal ratio is used, so both sprites are scaled uniformly and the
            // height of each rectangle is ignored. A 32 px sprite drawn into a 64 px wide
            // rectangle gets a scale of 2.
            float ScaleX_A = (float)RectA.Width / SpriteA.Width;
            float ScaleX_B = (float)RectB.Width / SpriteB.Width;

            // The order is centre on the origin, scale, rotate, then move to the rectangle's X/Y,
            // so RectB.X/Y is the sprite's centre, not its top-left corner. This matches a draw
            // call whose origin is the texture centre.
            Matrix Transform_B =
                Matrix.CreateTranslation(-SpriteB.Width / 2, -SpriteB.Height / 2, 0) *
                Matrix.CreateScale(ScaleX_B) *
                Matrix.CreateRotationZ(RotationB) *
                Matrix.CreateTranslation(RectB.X, RectB.Y, 0);

            Matrix Transform_A =
                Matrix.CreateTranslation(-SpriteA.Width / 2, -SpriteA.Height / 2, 0) *
                Matrix.CreateScale(ScaleX_A) *
                Matrix.CreateRotationZ(RotationA) *
                Matrix.CreateTranslation(RectA.X, RectA.Y, 0);

            // The four texture corners are transformed into world space, and their min/max give an
            // axis-aligned box that encloses the rotated sprite.
            Vector2[] V =
            {
                Vector2.Transform(new Vector2(0, 0), Transform_B),
                Vector2.Transform(new Vector2(SpriteB.Width, 0), Transform_B),
                Vector2.Transform(new Vector2(0, SpriteB.Height), Transform_B),
                Vector2.Transform(new Vector2(SpriteB.Width, SpriteB.Height), Transform_B),
            };

            Vector2 Min = Vector2.Min(Vector2.Min(V[0], V[1]), Vector2.Min(V[2], V[3]));
            Vector2 Max = Vector2.Max(Vector2.Max(V[0], V[1]), Vector2.Max(V[2], V[3]));

            // Despite the name, this box is built from sprite B's corners. The check below is
            // symmetric, so the swapped names do not change the result.
            Rectangle RotatedRectA = new Rectangle((int)Min.X, (int)Min.Y, (int)(Max.X - Min.X), (int)(Max.Y - Min.Y));
#endregion Init

            V = new Vector2[]
            {
                Vector2.Transform(new Vector2(0, 0), Transform_A),
                Vector2.Transform(new Vector2(SpriteA.Width, 0), Transform_A),
                Vector2.Transform(new Vector2(0, SpriteA.Height), Transform_A),
                Vector2.Transform(new Vector2(SpriteA.Width, SpriteA.Height), Transform_A),
            };

            Min = Vector2.Min(Vector2.Min(V[0], V[1]), Vector2.Min(V[2], V[3]));
            Max = Vector2.Max(Vector2.Max(V[0], V[1]), Vector2.Max(V[2], V[3]));

            Rectangle RotatedRectB = new Rectangle((int)Min.X, (int)Min.Y, (int)(Max.X - Min.X), (int)(Max.Y - Min.Y));

            // This cheap box test rejects most pairs before any pixel data is read from the GPU.
            if (RotatedRectA.Intersects(RotatedRectB))
            {
                // With RectCollide true, overlapping bounding boxes are enough, and the pixel pass
                // is skipped.
                if (RectCollide)
                    return true;
                else
                {
                    // GetData copies the whole texture on every call that reaches this point, so
                    // the pixel pass is the expensive path.
                    Color[] ImageDataB = new Color[SpriteB.Width * SpriteB.Height];
                    SpriteB.GetData<Color>(ImageDataB);

                    Color[] ImageDataA = new Color[SpriteA.Width * SpriteA.Height];
                    SpriteA.GetData<Color>(ImageDataA);

                    // This maps a pixel of B's texture into A's texture space, with B's world
                    // transform followed by the inverse of A's. Both sprites can then be compared
                    // without going through world space.
                    Matrix RelativeTransform = Transform_B * Matrix.Invert(Transform_A);

                    // These are the per-pixel steps in A's space for moving one texel right or
                    // down in B. Adding them incrementally avoids a full matrix transform per
                    // pixel.
                    Vector2 StepX = Vector2.TransformNormal(Vector2.UnitX, RelativeTransform);
                    Vector2 StepY = Vector2.TransformNormal(Vector2.UnitY, RelativeTransform);

                    Vector2 YPosInA = Vector2.Transform(Vector2.Zero, RelativeTransform);

                    // Each row starts from the mapped position of that row's first pixel, and the
                    // inner loop then walks along the row.
                    for (int Y = 0; Y < SpriteB.Height; Y++)
                    {
                        Vector2 PosInA = YPosInA;

                        for (int X = 0; X < SpriteB.Width; X++)
                        {
                            int PosAX = (int)Math.Round(PosInA.X);
                            int PosAY = (int)Math.Round(PosInA.Y);

                            // Pixels of B that land outside A's texture cannot overlap A, so they
                            // are skipped.
                            if (0 <= PosAX && PosAX < SpriteA.Width && 0 <= PosAY && PosAY < SpriteA.Height)
                            {
                                // The local names are crossed here: ColorA holds B's pixel and
                                // ColorB holds A's pixel. The test only needs both alphas.
                                Color ColorA = ImageDataB[X + Y * SpriteB.Width];
                                Color ColorB = ImageDataA[PosAX + PosAY * SpriteA.Width];

                                // A pixel counts as solid at an alpha of at least 64 out of 255,
                                // so soft, nearly transparent edges do not collide.
                                if (ColorA.A >= 64 && ColorB.A >= 64)
                                {
                                    // The method returns on the first overlapping solid pixel, so
                                    // the cost depends on where that overlap is found.
                                    return true;
                                }
                            }
                            PosInA += StepX;
                        }
                        YPosInA += StepY;
                    }
                }
            }
            return false;
        }

        struct LineBundling
        {
            public int un;
            public string text;
        }
        /// <summary>
        /// Word wrap and new-line detection text to fit into a specified rectangle
        /// </summary>
        /// <param name="sf"></param>
        /// <param name="sb"></param>
        /// <param name="Text"></param>
        /// <param name="DrawRect"></param>
        /// <param name="OffsetX"></param>
        /// <param name="OffsetY"></param>
        /// <param name="FontColor"></param>
        /// <param name="NewLine">New line character to detect. Set to null if you do not want new lines to be detected</param>
        /// <returns></returns>
        public static int WordWrap(SpriteFont sf, SpriteBatch sb, string Text, Rectangle DrawRect, int OffsetX,
                int OffsetY, Color FontColor, char? NewLine)
        {
            // consumed counts how many characters have been taken across all drawn lines. It becomes
            // the restart index for the next line, so a word cut off by the width is re-read on
            // the next line.
            int consumed = 0;
            int ln = 0;
            for(int i = 0; i < Text.Length; )
            {



                string NewWord = "";
                string DrawString = "";

                bool ForceEnd = false;

                // Characters are gathered until the text ends, a NewLine character is hit, or the
                // measured line plus the offset on both sides no longer fits in DrawRect.Width.
                while (i < Text.Length && ((!NewLine.HasValue) || Text.Substring(i, 1) != NewLine.ToString()) &&  sf.MeasureString(DrawString + NewWord).X + OffsetX < DrawRect.Width - OffsetX)
                {
                    ForceEnd = true;

                    NewWord += Text.Substring(i, 1);

                    // A word is committed at a space, at the end of the text, or just before a
                    // NewLine character. Only committed words count toward consumed, so a partial word
                    // spilling past the width is re-read on the next line.
                    if ((NewLine.HasValue && i == Text.Replace(NewLine.ToString(), "").Length - 1) || (i == Text.Length - 1) || (Text.Substring(i, 1) == " ") || (NewLine.HasValue && i != Text.Length - 1 && Text.Substring(i + 1, 1) == NewLine.ToString()))
                    {
                        consumed += NewWord.Length;

                        // A word that sits right before a line break has the NewLine character
                        // trimmed so it is not drawn.
                        if (NewLine.HasValue && i < Text.Length - 1 && Text.Substring(i + 1, 1) == NewLine.ToString())
                            DrawString += NewWord.TrimEnd(NewLine.Value);
                        else
                            DrawString += NewWord;
                        NewWord = "";
                    }

                    i++;
                }

                // A word wider than the whole line is cut at the width, so the next line goes on
                // after it instead of re-reading it forever.
                if (DrawString == "" && NewWord != "")
                {
                    consumed += NewWord.Length;
                    DrawString = NewWord;
                }

                // When nothing fitted and no line break is pending, the loop stops. This prevents
                // an endless loop when a single character is wider than the rectangle.
                if(ForceEnd || (NewLine.HasValue && i < Text.Length && Text.Substring(i, 1) == NewLine.ToString()))
                {
                    // This steps over the NewLine character itself so the next line starts after
                    // it.
                    if (NewLine.HasValue && i < Text.Length && Text.Substring(i, 1) == NewLine.ToString())
                        consumed += 1;
                    i = consumed;

                    // Each line is placed one line height below the previous one, using the
                    // measured height of the current line.
                    sb.DrawString(sf, DrawString, new Vector2(DrawRect.X + OffsetX, DrawRect.Y + OffsetY + (sf.MeasureString(DrawString).Y*ln)), FontColor);
                    DrawString = "";
                    ln++;
                }
                else
                    break;
            }

            // The number of lines drawn is returned, so callers can size or lay out the following
            // content.
            return ln;
        }

        #region data saving
        /// <summary>
        /// Saves an object's data
        /// </summary>
        /// <param name="saveData"></param>
        /// <param name="ContainerName"></param>
        public static void SaveData(StorageDevice Storage, Type StructType,object saveData, string ContainerName)
        {
            try
            {
                // Nothing is written when no device was chosen or it was unplugged. Every
                // exception is also swallowed, so a failed save happens silently.
                if (Storage != null && Storage.IsConnected)
                {
                    // Open a storage container
                    IAsyncResult result = Storage.BeginOpenContainer(ContainerName, null, null);
                    // Wait for the WaitHandle to become signaled
                    result.AsyncWaitHandle.WaitOne();
                    StorageContainer container = Storage.EndOpenContainer(result);
                    // Close the wait handle
                    result.AsyncWaitHandle.Close();

                    // The file name is fixed, so each container holds exactly one save. The old
                    // file is deleted first so a shorter new save leaves no stale trailing bytes.
                    string filename = "Save.ta";

                    // Check to see if the save exists
                    if (container.FileExists(filename))
                        // Delete it so that we can create one fresh
                        container.DeleteFile(filename);

                    // Create the file
                    Stream stream = container.CreateFile(filename);

                    // The stream is closed in both paths. Serializer errors are swallowed, which
                    // can leave a partially written file.
                    try
                    {
                        // Convert the object to XML data and put
                        // it in the stream
                        XmlSerializer serializer = new
                          XmlSerializer(StructType);
                        // StructType must be public with a parameterless constructor for
                        // XmlSerializer, and it must match the runtime type of saveData.
                        serializer.Serialize(stream, saveData);

                        // Close the file
                        stream.Close();
                    }
                    catch
                    {
                        if (stream != null)
                            stream.Close();
                    }

                    // Dispose the container, to commit changes
                    container.Dispose();
                }
            }
            catch { }
        }

        /// <summary>
        /// Loads previously save data
        /// </summary>
        /// <returns>The object containing the save data</returns>
        public static object LoadData(IAsyncResult result, ref StorageDevice Storage, Type StructType, string ContainerName)
        {
            // null is returned when no device was chosen, when no save exists, or on any
            // exception, so callers must treat null as "no data".
            object returnvalue = null;

            try
            {
                // The IAsyncResult must come from StorageDevice.BeginShowSelector. The chosen
                // device is handed back through ref so the caller can reuse it for saving.
                Storage = StorageDevice.EndShowSelector(result);

                if (Storage != null && Storage.IsConnected)
                {
                    // Open a storage container
                    IAsyncResult containerResult = Storage.BeginOpenContainer(ContainerName, null, null);
                    // Wait for the WaitHandle to become signaled
                    containerResult.AsyncWaitHandle.WaitOne();
                    StorageContainer container = Storage.EndOpenContainer(containerResult);
                    // Close the wait handle
                    containerResult.AsyncWaitHandle.Close();

                    string filename = "Save.ta";

                    // Check to see whether the save exists
                    if (!container.FileExists(filename))
                    {
                        // Dispose the container, for safety
                        container.Dispose();
                        // The container is disposed before this early return, so the container
                        // stays closed on every exit path.
                        return null;
                    }

                    // Open the file
                    Stream stream = container.OpenFile(filename, FileMode.Open);

                    try
                    {
                        // Read the data from the file
                        XmlSerializer serializer =
                          new XmlSerializer(StructType);
                        // The result must be cast by the caller to StructType.
                        returnvalue = serializer.Deserialize(stream);

                        // Close the file
                        stream.Close();
                    }
                    catch
                    {
                        if (stream != null)
                            stream.Close();
                    }

                    // Dispose the container
                    container.Dispose();
                }
            }
            catch { }
            return returnvalue;
        }
        #endregion

        /// <summary>
        /// This returns the direction angle of xy in the range [0, 2π]. Because of the leading
        /// minus, (0, -1) maps to 0 and (1, 0) maps to π/2. Angles grow clockwise on screen with Y
        /// pointing down.
        /// </summary>
        public static float ATan(Vector2 xy)
        {
            // When Y is 0, this division gives ±infinity or NaN, and the value is replaced below.
            float returnvalue = -(float)Math.Atan(xy.X / xy.Y);
            // Horizontal vectors are handled on their own: (-1, 0) gives 3π/2 and (1, 0) gives
            // π/2.
            if (xy.Y == 0)
            {
                returnvalue = -MathHelper.PiOver2;
                if (xy.X > 0)
                    returnvalue += MathHelper.Pi;
            }
            // Atan only covers half a turn, so vectors pointing down (Y > 0) are shifted by π into
            // the other half.
            if (xy.Y > 0)
                returnvalue += MathHelper.Pi;
            if (returnvalue < 0)
                returnvalue += MathHelper.TwoPi;

            if (returnvalue > 2 * Math.PI)
                returnvalue -= MathHelper.TwoPi;

            return returnvalue;
        }

         #region Vector API
        /// <summary>
        /// Normalizes a vector while return the same vector if the vector's length was 0 instead of NA values
        /// </summary>
        /// <param name="xy"></param>
        /// <returns></returns>
        public static Vector2 NormalizeWithoutNA(Vector2 xy)
        {
            // When Y is non-zero, the length is non-zero, so Normalize cannot divide by zero.
            if (xy.Y != 0)
            {
                xy.Normalize();
                return xy;
            }
            else if (xy != Vector2.Zero)
            {
                // A purely horizontal vector becomes (±1, 0) from the sign of X.
                xy.X = 1 * (Math.Abs(xy.X) / xy.X);
                xy.Y = 0;
                return xy;
            }
            else
                return xy;
        }
        #endregion

        /// <summary>
        /// Sets the given portions of a pixel array to a specified color
        /// </summary>
        /// <param name="c"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="FillColor"></param>
        /// <param name="t"></param>
        /// <param name="alpha"></param>
        /// <param name="size"></param>
        public static void ThickenBorder(ref Color[] c, int x, int y, Color FillColor, Texture2D t, float alpha, int size)
        {
            // This paints up to size pixels outward in the four axis directions. Only fully
            // transparent pixels are filled, so existing content is kept. The alpha fades as
            // alpha/dx, so the second ring gets half the alpha of the first.
            for(int dx = 1; dx <= size; dx ++)
            {
                if (x < t.Width - dx)
                    if (c[(x + dx) + y * t.Width].A == 0)
                        c[(x + dx) + y * t.Width] = new Color(FillColor.R / 255f, FillColor.G / 255f, FillColor.B / 255f, (alpha/dx) );
                if (x >= dx)
                    if (c[(x - dx) + y * t.Width].A == 0)
                        c[(x - dx) + y * t.Width] = new Color(FillColor.R / 255f, FillColor.G / 255f, FillColor.B / 255f, (alpha / dx));
                if (y < t.Height - dx)
                    if (c[x + (y + dx) * t.Width].A == 0)
                        c[x + (y + dx) * t.Width] = new Color(FillColor.R / 255f, FillColor.G / 255f, FillColor.B / 255f, (alpha / dx));
                if (y >= dx)
                    if (c[x + (y - dx) * t.Width].A == 0)
                        c[x + (y - dx) * t.Width] = new Color(FillColor.R / 255f, FillColor.G / 255f, FillColor.B / 255f, (alpha / dx));
            }
        }

        /// <summary>
        /// Two possible answers. Low and high. Used in filtering algorithms
        /// </summary>
        public struct DualAnswer
        {
            ///<summary>
            ///Highest answer
            ///</summary>
            public float High;
            ///<summary>
            ///Lowest answer
            ///</summary>
            public float Low;

            /// <summary>
            /// The average answer of the two answers
            /// </summary>
            public float Middle
            {
                get
                {
                    return (High + Low) / 2;
                }
            }

            /// <summary>
            /// Scale
            /// </summary>
            /// <param name="d"></param>
            /// <param name="x"></param>
            /// <returns></returns>
            public static DualAnswer operator *(DualAnswer d, float x)
            {
                d.Low *= x;
                d.High *= x;

                return d;
            }

            /// <summary>
            /// Descale
            /// </summary>
            /// <param name="d"></param>
            /// <param name="x"></param>
            /// <returns></returns>
            public static DualAnswer operator /(DualAnswer d, float x)
            {
                d.Low /= x;
                d.High /= x;

                return d;
            }

            /// <summary>
            /// Creates a pair of high/low values
            /// </summary>
            /// <param name="Low">Low value</param>
            /// <param name="High">High value</param>
            public DualAnswer(float Low, float High)
            {
                this.Low = Low;
                this.High = High;
            }
        }

        public struct Pixel3D
        {
            public float x;
            public float y;
            public float z;

            public Color Color;

            /// <summary>
            /// Scale. Does not scale the color.
            /// </summary>
            /// <param name="d"></param>
            /// <param name="m"></param>
            /// <returns></returns>
            public static Pixel3D operator *(Pixel3D d, float m)
            {
                d.x *= m;
                d.y *= m;
                d.z *= m;

                return d;
            }

            /// <summary>
            /// De-scale. Does not de-scale the color.
            /// </summary>
            /// <param name="d"></param>
            /// <param name="m"></param>
            /// <returns></returns>
            public static Pixel3D operator /(Pixel3D d, float m)
            {
                d.x /= m;
                d.y /= m;
                d.z /= m;

                return d;
            }

            /// <summary>
            /// Add. Does not add the color.
            /// </summary>
            /// <param name="d"></param>
            /// <param name="m"></param>
            /// <returns></returns>
            public static Pixel3D operator +(Pixel3D d, float m)
            {
                d.x += m;
                d.y += m;
                d.z += m;

                return d;
            }

            /// <summary>
            /// Subtract
            /// </summary>
            /// <param name="d"></param>
            /// <param name="m"></param>
            /// <returns></returns>
            public static Pixel3D operator -(Pixel3D d, float m)
            {
                d.x -= m;
                d.y -= m;
                d.z -= m;

                return d;
            }

            /// <summary>
            /// Subtract coordinates catagory
            /// </summary>
            /// <param name="d"></param>
            /// <param name="m"></param>
            /// <returns></returns>
            public static Pixel3D operator -(Pixel3D d, Pixel3D m)
            {
                d.x -= m.x;
                d.y -= m.y;
                d.z -= m.z;

                return d;
            }

            /// <summary>
            /// Add coordinates catagory
            /// </summary>
            /// <param name="d"></param>
            /// <param name="m"></param>
            /// <returns></returns>
            public static Pixel3D operator +(Pixel3D d, Pixel3D m)
            {
                d.x += m.x;
                d.y += m.y;
                d.z += m.z;

                return d;
            }
        }
    }
}
