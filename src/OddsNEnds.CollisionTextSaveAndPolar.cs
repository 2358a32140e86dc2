/*
 * Tests two rotated, scaled sprites for overlap down to single opaque pixels, word-wraps and draws
 * text inside a rectangle, saves and loads one XML-serialized object per storage container, and
 * supplies small angle and vector helpers. The collision test first compares the axis-aligned
 * bounds of both transformed sprites. It reads pixel arrays only when those bounds meet, through a
 * per-texture cache that persists across calls. LoadData must be given the IAsyncResult from a
 * storage device selector, and it hands the chosen device back through its ref parameter so that
 * SaveData can be called with it later.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.CompilerServices;

namespace Amoeba
{
    public partial struct OddsNEnds // (F) a bunch of functions i couldve fit in other files; didnt have time to do that, so im sorry
    {
        /// <summary>
        /// Returns true when at least one texel with nonzero alpha in SpriteB lands on a texel with
        /// nonzero alpha in SpriteA, after each sprite is scaled, rotated about its centre and
        /// placed. A rectangle's X and Y are where the sprite's centre ends up, and its Height is
        /// not read.
        /// </summary>
        public static bool IsColiidingPerPixel(Texture2D SpriteA, Rectangle RectA, float RotationA, Texture2D SpriteB,Rectangle RectB, float RotationB)
        {
            // Only the width ratio is used, and it scales both axes: a 64-pixel-wide texture drawn
            // into a 32-wide rectangle gets scale 0.5 horizontally and vertically.
            float ScaleAx = (float)RectA.Width / SpriteA.Width;
            float ScaleBx = (float)RectB.Width / SpriteB.Width;

            // Maps B's texel coordinates to world space: the centre is moved to the origin, then
            // scaled, rotated about it, and moved to (RectB.X, RectB.Y).
            Matrix TransformB =
                 Matrix.CreateTranslation(-SpriteB.Width / 2, -SpriteB.Height / 2, 0f) // Original Position
                 * Matrix.CreateScale(ScaleBx) // Scale
                 * Matrix.CreateRotationZ(RotationB) // Rotation
                 * Matrix.CreateTranslation(RectB.X, RectB.Y, 0f); // to Position

            Vector2 originB = Vector2.Transform(new Vector2(0, 0), TransformB);
            Vector2 originCornerB = Vector2.Transform(new Vector2(SpriteB.Width, 0), TransformB);
            Vector2 originCorner2B = Vector2.Transform(new Vector2(0, SpriteB.Height), TransformB);
            Vector2 originCorner3B = Vector2.Transform(
                                                           new Vector2(SpriteB.Width,SpriteB.Height),
                                                           TransformB);

            // The four transformed corners give an axis-aligned box around the rotated sprite,
            // used only for the cheap rejection test further down.
            Vector2 minB = Vector2.Min(Vector2.Min(originB, originCornerB),Vector2.Min(originCorner2B, originCorner3B));
            Vector2 maxB = Vector2.Max(Vector2.Max(originB, originCornerB), Vector2.Max(originCorner2B, originCorner3B));
            Rectangle newRectB = new Rectangle((int)minB.X,(int)minB.Y,
                                (int)(maxB.X - minB.X),
                                (int)(maxB.Y - minB.Y));


            Matrix TransformA =
                 Matrix.CreateTranslation(-SpriteA.Width / 2, -SpriteA.Height / 2, 0f) // Original Position
                 * Matrix.CreateScale(ScaleAx) // Scale
                 * Matrix.CreateRotationZ(RotationA) // Rotation
                 * Matrix.CreateTranslation(RectA.X, RectA.Y, 0f); // to Position
            
            Vector2 originA = Vector2.Transform(new Vector2(0,0), TransformA);
            Vector2 originCornerA = Vector2.Transform(new Vector2(SpriteA.Width, 0), TransformA);
            Vector2 originCorner2A = Vector2.Transform(new Vector2(0, SpriteA.Height), TransformA);
            Vector2 originCorner3A = Vector2.Transform(
                                                           new Vector2(SpriteA.Width,SpriteA.Height),
                                                           TransformA);

            Vector2 minA = Vector2.Min(Vector2.Min(originA, originCornerA),Vector2.Min(originCorner2A, originCorner3A));
            Vector2 maxA = Vector2.Max(Vector2.Max(originA, originCornerA), Vector2.Max(originCorner2A, originCorner3A));
            Rectangle newRectA = new Rectangle((int)minA.X,(int)minA.Y,
                                (int)(maxA.X - minA.X),
                                (int)(maxA.Y - minA.Y));


            // When the boxes miss, no pixel data is read at all.
            if (newRectA.Intersects(newRectB))
            {
                Color[] bitsB = GetPixels(SpriteB);
                Color[] bitsA = GetPixels(SpriteA);
                // This matrix takes a texel of B to world space and then into A's texel space.
                // Stepping one texel along B's row or column therefore moves by stepX or stepY in
                // A, so no matrix multiply is needed per pixel.
                Matrix mat = TransformB * Matrix.Invert(TransformA);
                Vector2 stepX = Vector2.TransformNormal(Vector2.UnitX, mat);
                Vector2 stepY = Vector2.TransformNormal(Vector2.UnitY, mat);
                Vector2 yPos = Vector2.Transform(Vector2.Zero,mat);
                for (int y = 0; y < SpriteB.Height; y++)
                {
                    Vector2 pos = yPos;
                    for (int x = 0; x < SpriteB.Width; x++)
                    {
                        // Each B texel is rounded to the nearest A texel. Positions outside A's
                        // texture are skipped rather than counted as hits.
                        int xPos = (int)Math.Round(pos.X);
                        int yPosA = (int)Math.Round(pos.Y);

                        if (xPos >= 0 && xPos < SpriteA.Width &&
                            yPosA >= 0 && yPosA < SpriteA.Height)
                        {
                            // Get the colors of the overlapping pixels
                            Color ColorB = bitsB[x + y * SpriteB.Width];
                            Color ColorA = bitsA[xPos + yPosA * SpriteA.Width];

                            // Returns at the first overlapping pair in which both texels have
                            // nonzero alpha. Fully transparent texels never collide.
                            if (ColorA.A != 0 && ColorB.A != 0)
                            {
                                return true;
                            }
                        }

                        pos += stepX;
                    }
                    yPos += stepY;
                }
                return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Pixel data of the sprites that collide, kept when they are made, since the collision
        /// threads may not read a texture back from the device while the game thread waits on
        /// their locks.
        /// </summary>
        public static readonly ConditionalWeakTable<Texture2D, Color[]> Pixels = new ConditionalWeakTable<Texture2D, Color[]>();

        /// <summary>
        /// Reads the texture with GetData only on its first request. Later calls return the same
        /// cached array, which the table keeps only as long as the texture itself is alive.
        /// </summary>
        static Color[] GetPixels(Texture2D sprite)
        {
            return Pixels.GetValue(sprite, t =>
            {
                Color[] bits = new Color[t.Width * t.Height];
                t.GetData(bits);
                return bits;
            });
        }

        /// <summary>
        /// Draws Text line by line inside DrawRect and returns the number of lines drawn. Line n is
        /// drawn n line-heights below the top. Words are kept whole where they fit, and NewLine,
        /// when given, forces a break and is not drawn.
        /// </summary>
        public static int WordWrap(SpriteFont sf, SpriteBatch sb, string Text, Rectangle DrawRect,int OffsetX,int OffsetY, Color FontColor,char? NewLine)
        {
            int AddedChar=0;
            int LinesDone = 0;
            int i = 0;
            while (i < Text.Length)
            {

                string TempsToAdd = "";
                string ToDisplay = "";
                bool IsWordWrapped=false;
                // Adds characters until the text ends, the NewLine character is reached, or the
                // measured text plus OffsetX no longer stays under the width minus OffsetX. The
                // offset is therefore subtracted on both sides.
                while (i < Text.Length&&(NewLine==null||Text.Substring(i,1)!=NewLine.ToString()) && sf.MeasureString(ToDisplay+TempsToAdd).X + OffsetX < DrawRect.Width - OffsetX)
                {
                    TempsToAdd += Text.Substring(i, 1);
                    // A word is committed to the line at a space, at the last character, or just
                    // before a NewLine. Characters after the last commit stay in TempsToAdd and
                    // are dropped when the line ends.
                    if (NewLine!=null&&i == Text.Replace(NewLine.ToString(), "").Length-1 || i == Text.Length - 1 || Text.Substring(i, 1) == " " ||
                        (NewLine!=null&&i != 0 && i != Text.Length - 1 && Text.Substring(i + 1, 1) == NewLine.ToString()))
                    {
                        IsWordWrapped=true;
                        AddedChar += TempsToAdd.Length;
                        if (NewLine != null && i < Text.Length - 1 && Text.Substring(i + 1, 1) == NewLine.ToString())
                            ToDisplay += TempsToAdd.TrimEnd(NewLine.Value);
                        else 
                            ToDisplay += TempsToAdd;
                        TempsToAdd = "";
                    }
                    i++;
                }
                // Stops when no word was committed, so a single word wider than the rectangle ends
                // the drawing instead of looping forever.
                if (IsWordWrapped||( NewLine!=null&&i < Text.Length && Text.Substring(i,1)==NewLine.ToString()))
                {
                    if (NewLine != null && i < Text.Length && Text.Substring(i, 1) == NewLine.ToString())
                        AddedChar++;
                    // Rewinds to just after the last committed word. For "ab cd", if "ab c" is too
                    // wide, "ab " is drawn and the next line restarts at 'c'. When the loop
                    // stopped on a NewLine, AddedChar was raised by one so that the next line
                    // starts after it.
                    i = AddedChar;

                    // The line height comes from measuring the line being drawn, multiplied by the
                    // number of lines already drawn.
                    sb.DrawString(sf, ToDisplay, new Vector2(DrawRect.X+OffsetX,
                        DrawRect.Y +OffsetY + sf.MeasureString(ToDisplay).Y * LinesDone), FontColor);
                    ToDisplay = "";
                    LinesDone++;
                }
                else
                    break;
            }
            return LinesDone;
        }
        #region "Those save functions are discouraged by the compiler that they dont work but they do"
        /// <summary>
        /// Serializes saveData as XML of type StructType into Save.ta in the named container. It
        /// does nothing when the device is null or disconnected, and any exception is swallowed, so
        /// the caller is never told whether the save failed.
        /// </summary>
        public static void SaveData(StorageDevice Storage, System.Type StructType, object saveData,string ContainerName) // (F) [SAVE DATA METHODS] from msdn lol
        {
            try
            {

                if (Storage != null && Storage.IsConnected)
                {
                    XmlSerializer xml = new XmlSerializer(StructType);
                    using StorageContainer cont = Storage.OpenContainer(ContainerName);
                    string fullName = Path.Combine(cont.Path, "Save.ta");
                    // The old file is deleted first because FileMode.OpenOrCreate does not
                    // truncate, so a shorter save would otherwise keep the tail of the previous
                    // one.
                    if (File.Exists(fullName))
                        File.Delete(fullName);

                    FileStream fsk = File.Open(fullName, FileMode.OpenOrCreate);
                    xml.Serialize(fsk, saveData);
                    fsk.Close();
                }
            }
            catch { }
        }
        #region From MSDN
        /// <summary>
        /// Finishes the device selector started elsewhere and returns the deserialized object,
        /// which the caller must cast to StructType. It returns null when no device was chosen, the
        /// file is absent, or reading or parsing fails.
        /// </summary>
        public static object LoadData(IAsyncResult result,ref StorageDevice Storage,System.Type StructType, string ContainerName)
        {
            object returns = null;
            try
            {

                // Written through the ref parameter, so the caller keeps the selected device even
                // when loading fails.
                Storage = Guide.EndShowStorageDeviceSelector(result);
                if (Storage != null && Storage.IsConnected)
                {
                    using StorageContainer cont = Storage.OpenContainer(ContainerName);
                    string fullName = Path.Combine(cont.Path, "Save.ta");
                    if (File.Exists(fullName))
                    {
                        FileStream fsl = File.Open(fullName, FileMode.Open);
                        try
                        {
                            XmlSerializer xml = new XmlSerializer(StructType);
                            returns = xml.Deserialize(fsl);
                            fsl.Close();
                        }
                        catch
                        {
                            // Closes the stream when deserialization throws; returns stays null.
                            if (fsl != null)
                                fsl.Close();
                        }
                    }
                }
            }
            catch
            {
            }
            return returns;
        }
        #endregion
        #endregion

        #region PolarStuff
        #region atan
        /// <summary>
        /// Holds a Low and High pair whose Middle is their average; for example, Low 2 and High 6
        /// give Middle 4.
        /// </summary>
        public struct DualAnswer
        {
            public float Middle
            {
                get { return (High + Low) / 2; }
            }


            public float High;
            public float Low;
            /// <summary>
            /// Scales both bounds by the same factor. The struct is passed by value, so the
            /// caller's operand is left unchanged.
            /// </summary>
            public static DualAnswer operator *(DualAnswer d,float x)
            {
                d.Low = d.Low * x;
                d.High = d.High * x;
                return d;
            }
            public static DualAnswer operator /(DualAnswer d, float x)
            {
                d.Low = d.Low / x;
                d.High = d.High / x;
                return d;
            }
            public DualAnswer(float Low,float High)
            {
                this.Low=Low;
                this.High = High;
            }
        }
        /// <summary>
        /// Point with a colour. The arithmetic operators change only x, y and z, and the result
        /// keeps the left operand's Color.
        /// </summary>
        public struct Pixel3D
        {
            public float x;
            public float y;
            public float z;
            public Color Color;
            public static Pixel3D operator *(Pixel3D d, float m)
            {
                d.x *=  m;
                d.y *= m;
                d.z *=  m;
                return d;
            }
            public static Pixel3D operator /(Pixel3D d, float m)
            {
                d.x /= m;
                d.y /= m;
                d.z /= m;
                return d;
            }
            public static Pixel3D operator +(Pixel3D d, float m)
            {
                d.x += m;
                d.y += m;
                d.z += m;
                return d;
            }
            public static Pixel3D operator -(Pixel3D d, float m)
            {
                d.x -= m;
                d.y -= m;
                d.z -= m;
                return d;
            }
            public static Pixel3D operator -(Pixel3D d, Pixel3D m)
            {
                d.x -= m.x;
                d.y -= m.y;
                d.z -= m.z;
                return d;
            }
            public static Pixel3D operator +(Pixel3D d, Pixel3D m)
            {
                d.x += m.x;
                d.y += m.y;
                d.z += m.z;
                return d;
            }
        }
        /// <summary>
        /// Returns an angle in radians within 0 to 2π, measured from (0,-1) and growing toward +X.
        /// Traced: (0,-1) gives 0, (1,0) gives π/2, (0,1) gives π, (-1,0) gives 3π/2, and (1,1)
        /// gives -π/4 + π = 3π/4.
        /// </summary>
        public static float ATan(Vector2 xy)
        {
            float output=-(float)Math.Atan(xy.X/xy.Y); // (F) tan(theta)=opposite/adjacent=sin(theta)/cos(theta) theta=radians; atan(x/y)=(radians)
            // With Y at 0 the division above gives infinity or NaN, so it is replaced here: -π/2,
            // plus π when X is positive. (0,0) ends up at 3π/2.
            if (xy.Y == 0)// (F) compensation
            {
                output = -(float)(Math.PI / 2);
                if (xy.X > 0)
                    output += (float)Math.PI;
            }
            if (xy.Y > 0) // (F) we want this result from 1 to 360 instead of -180 to 180
                output += (float)Math.PI;
            if (output < 0) // (F) tan(-) is flipped, we make it go 1 to 360
                output += (float)Math.PI * 2;
            if (output > Math.PI * 2) // (F) in unity it adds like 6.28 or -6.28 endless, so we reset the degrees to 0-6.28 (0-360)
                output -= (float)Math.PI * 2; // (F) it isnt necessary for my game unless your equations have math.3.14 to calculate it
            return output;
        }
        /// <summary>
        /// Returns a unit vector when Y is nonzero. When Y is 0, it returns (0,0) unchanged or
        /// (±1,0) keeping the sign of X.
        /// </summary>
        public static Vector2 NormalizeWithoutNA(Vector2 xy)
        {
            if (xy.Y != 0)
            {
                xy.Normalize();
                return xy;
            }
            else
            {
                if (xy == Vector2.Zero)
                    return xy;
                else
                {
                    // Abs(X)/X yields the sign of X: (-5,0) becomes (-1,0).
                    xy.X = Math.Abs(xy.X)/xy.X;
                    xy.Y = 0;
                    return xy;
                }
            }
        }

        /// <summary> Fills the transparent pixels around (x, y) with FillColor, fading out over the given size. </summary>
        public static void ThickenBoarder(ref Color[] c,int x,int y,Color FillColor,Texture2D t,float alpha,int size)
        {
            // Distance i runs from 1 to size along the four axis directions from (x,y), giving
            // alpha/i. With alpha 1 and size 3, the alphas are 1, 0.5 and about 0.33. Only pixels
            // that were fully transparent are written, and c is indexed row by row with t.Width as
            // its stride.
            for (int i = 1; i <= size; i++)
            {
                // Each direction is checked against the texture edge so that the index never wraps
                // into a neighbouring row or leaves the array.
                if (x < t.Width - i)
                    if (c[x + i + y * t.Width].A == 0)
                    {
                        c[x + i + y * t.Width] = new Color(FillColor, alpha/i);
                    }
                if (x >= i)
                    if (c[x - i + y * t.Width].A == 0)
                    {
                        c[x - i + y * t.Width] = new Color(FillColor, alpha / i);
                    }
                if (y < t.Height - i)
                    if (c[x + (y + i) * t.Width].A == 0)
                    {
                        c[x + (y + i) * t.Width] = new Color(FillColor, alpha / i);
                    }
                if (y >= i)
                    if (c[x + (y - i) * t.Width].A == 0)
                    {
                        c[x + (y - i) * t.Width] = new Color(FillColor, alpha / i);
                    }
            }
        }
        #endregion

        #endregion
    }
}
