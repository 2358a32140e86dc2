/*
 * Models a circle that drifts inside a parent or on its own. It carries a position, a velocity
 * scaled up for larger sizes, and a texture built in Generate and cached per size band in
 * Animations.FillCirc or OpenCirc. A parent drives it through Update(ParentPos, ParentVelocity),
 * which records the centre that ReverseX and ReverseY steer toward and clears Reversed.
 * CollideWithCircle uses that flag to decide which of two overlapping circles is pushed out. The
 * parameterless Update instead wanders at random or heads to EndPosition. Changing Size
 * regenerates the texture, which needs random and graphicsDevice already set.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Amoeba
{
    public class Circle
    {
        public Vector2 EndPosition;
        protected Vector2 Center;
        public Vector2 velocity;
        public float Rotation;
        public int Forward;
        public Vector2 Position, SavedPosition;
        float size;
        public Color circleColor;
        public Random random;
        public Texture2D Texture;
        bool Reversed;
        public bool Fill;
        public GraphicsDevice graphicsDevice;
        public float Scale = 1;
        /// <summary>
        /// Upper bound of the roll in the parameterless Update. It starts at 120 and is reset to
        /// 360–719 after each random change, making later changes rarer.
        /// </summary>
        protected int RandomCount = 120;

        public Circle()
        {
        }
        /// <summary>
        /// Centred on Position: size 20, Scale 1 at (100,100) gives (90,90,20,20). CollideRect
        /// below uses Position as its top-left corner with the same size.
        /// </summary>
        public Rectangle Rect
        {
            get
            {
                return new Rectangle((int)(Position.X - size / 2 * Scale), (int)(Position.Y - size / 2 * Scale), (int)(size * Scale), (int)(size * Scale));
            }
        }
        public Rectangle CollideRect
        {
            get
            {
                return new Rectangle((int)(Position.X), (int)(Position.Y), (int)(size * Scale), (int)(size * Scale));
            }
        }
        /// <summary>
        /// The stored velocity is multiplied by 1, 2, 3 or 4 for sizes below 16, below 64, below
        /// 128 and above. A size-40 circle with velocity (1,0) moves 2 units per update.
        /// </summary>
        public Vector2 Velocity
        {
            get
            {
                if (Size < 16)
                    return velocity;
                else
                    if (Size < 64)
                        return velocity * 2;
                    else
                        if (Size < 128)
                            return velocity * 3;
                        else
                            return velocity * 4;
            }
        }
        public float Radius
        {
            get { return Size / 2 * Scale; }
        }
        public float Size
        {
            get { return size; }
            // Only a change in the integer part regenerates, with a fresh seed drawn from random.
            // Going from 20.3 to 20.9 just stores the value; going from 20.9 to 21 rebuilds.
            set
            {
                if ((int)size != (int)value)
                {
                    size = value;
                    Generate(random.Next(), graphicsDevice, circleColor);
                }
                else
                    size = value;
            }
        }
        public int Top
        {
            get { return (int)(Position.Y - Size / 2f); }
            set { Position.Y = value + Size / 2f; }
        }
        public int Bottom
        {
            get { return (int)(Position.Y + Size / 2f); }
            set { Position.Y = value - Size / 2f; }
        }
        public int Left
        {
            get { return (int)(Position.X - Size / 2f); }
            set { Position.X = value + Size / 2f; }
        }
        public int Right
        {
            get { return (int)(Position.X + Size / 2f); }
            set { Position.X = value - Size / 2f; }
        }
        protected virtual void Generate(int Seed, GraphicsDevice graphicsDevice, Color color)
        {
            this.graphicsDevice = graphicsDevice;

            // Reseeding from Seed means the same seed reproduces the same size and fill choice.
            random = new Random(Seed);
            circleColor = color;
            // A zero size means none was chosen yet. An even size is drawn from
            // Animations.SizeBounds and fill is a coin flip. Any size under 40 is then forced to
            // 12, and larger ones are always outlined, so only small circles can be filled.
            if (size == 0)
            {
                size = random.Next((int)(Animations.SizeBounds.Low / 2), (int)(Animations.SizeBounds.High / 2 + 1)) * 2;

                int x = random.Next(0, 2);
                if (x == 0)
                    Fill = true;
                else
                    Fill = false;
                if (size < 40)
                    size = 12;
                else
                    Fill = false;
            }

            if (Texture == null || Texture.Width != Size + 1)

            {
                // Circ is a power-of-two band: the largest power of two not above size, with a
                // minimum of 4. Arr is the cache slot. Size 40 gives Circ 32, slot 3 and a
                // 64-pixel filled texture. Sizes of 512 or more leave Circ and Arr at 0.
                int Circ = 0;
                int Arr = 0;
                if (size < 8)
                {
                    Circ = 4;
                    Arr = 0;
                }
                else
                    if (size < 16)
                    {
                        Circ = 8;
                        Arr = 1;
                    }
                    else
                        if (size < 32)
                        {
                            Circ = 16;
                            Arr = 2;
                        }
                        else
                            if (size < 64)
                            {
                                Circ = 32;
                                Arr = 3;
                            }
                            else
                                if (size < 128)
                                {
                                    Circ = 64;
                                    Arr = 4;
                                }
                                else
                                    if (size < 256)
                                    {
                                        Circ = 128;
                                        Arr = 5;
                                    }
                                    else
                                        if (size < 512)
                                        {
                                            Circ = 256;
                                            Arr = 6;
                                        }

                if (Fill)
                {
                    // The first circle to need a band builds its texture and caches it, storing
                    // its pixel array in OddsNEnds.Pixels. Later circles in that band reuse the
                    // same Texture2D and ignore their own random.
                    if (Animations.FillCirc[Arr] == null)
                    {
                        int Range = 224;//256-32

                        Texture = new Texture2D(graphicsDevice, Circ * 2, Circ * 2);
                        Color[] colors = new Color[Texture.Width * Texture.Height];
                        for (int x = -Circ; x <= Circ; x++)
                        {
                            // The bound sqrt(C⁴(C²−x²))/(C+0.0001)² is just under sqrt(C²−x²).
                            // With Circ 8 at x = 0 it yields 7.9998, which truncates to 7, so the
                            // row stays inside the 2·Circ texture.
                            for (int y = (int)(Math.Sqrt((Math.Pow(Circ, 2) * Math.Pow(Circ, 2)) * ((Math.Pow(Circ, 2) - (Math.Pow(x, 2))))) / Math.Pow(Circ + .0001f, 2)); y >= 0; y--)
                            {
                                Vector2 offset = new Vector2(x, y);
                                // Each random.Next call has equal bounds, so it returns that
                                // bound. Every channel is (256 − 224·distance/Circ)/256, fading
                                // from 1 at the centre to 0.125 at the rim; halfway out it is
                                // 144/256.
                                colors[x + Texture.Width / 2 + (y + Texture.Width / 2) * Texture.Width] = new Color(random.Next((int)(256 - Range * (offset.Length() / Circ)), (int)(256 - Range * (offset.Length() / Circ))) / (256f), random.Next((int)(256 - Range * (offset.Length() / Circ)), (int)(256 - Range * (offset.Length() / Circ))) / (256f), random.Next((int)(256 - Range * (offset.Length() / Circ)), (int)(256 - Range * (offset.Length() / Circ))) / (256f), random.Next((int)(256 - Range * (offset.Length() / Circ)), (int)(256 - Range * (offset.Length() / Circ))) / (256f));
                            }
                            // The same column is filled again for negative y.
                            for (int y = -(int)(Math.Sqrt((Math.Pow(Circ, 2) * Math.Pow(Circ, 2)) * ((Math.Pow(Circ, 2) - (Math.Pow(x, 2))))) / Math.Pow(Circ + .0001f, 2)); y < 0; y++)
                            {
                                Vector2 offset = new Vector2(x, y);
                                colors[x + Texture.Width / 2 + (y + Texture.Width / 2) * Texture.Width] = new Color(random.Next((int)(256 - Range * (offset.Length() / Circ)), (int)(256 - Range * (offset.Length() / Circ))) / (256f), random.Next((int)(256 - Range * (offset.Length() / Circ)), (int)(256 - Range * (offset.Length() / Circ))) / (256f), random.Next((int)(256 - Range * (offset.Length() / Circ)), (int)(256 - Range * (offset.Length() / Circ))) / (256f), random.Next((int)(256 - Range * (offset.Length() / Circ)), (int)(256 - Range * (offset.Length() / Circ))) / (256f));

                            }
                        }
                        Texture.SetData(colors);
                        OddsNEnds.Pixels.AddOrUpdate(Texture, colors);
                        Animations.FillCirc[Arr] = Texture;
                    }
                    else
                        Texture = Animations.FillCirc[Arr];
                }
                else
                {
                    // With Range 0 every outline channel is 256/256, which is full white, so the
                    // visible colour comes from circleColor at draw time. The texture is 2·Circ+4
                    // wide, leaving a margin around the ring drawn at radius Circ.
                    int Range = 0;
                    if (Animations.OpenCirc[Arr] == null)
                    {

                        Texture = new Texture2D(graphicsDevice, Circ * 2 + 4, Circ * 2 + 4);
                        Color[] colors = new Color[Texture.Width * Texture.Height];
                        for (int x = -Circ; x <= Circ; x++)
                        {
                            // Each column sets its top and bottom rim pixels, each widened by
                            // ThickenBoarder. The pixels between them are filled with black at
                            // alpha 1/255, so the interior is almost transparent.
                            int y = (int)(Math.Sqrt((Math.Pow(Circ, 2) * Math.Pow(Circ, 2)) * ((Math.Pow(Circ, 2) - (Math.Pow(x, 2))))) / Math.Pow(Circ + .0001f, 2));
                            Vector2 offset = new Vector2(x, y);
                            OddsNEnds.ThickenBoarder(ref colors, x + Texture.Width / 2, y + Texture.Height / 2, new Color((256 - Range * (offset.Length() / Circ)) / 256f, (256 - Range * (offset.Length() / Circ)) / 256f, (256 - Range * (offset.Length() / Circ)) / 256f, (256 - Range * (offset.Length() / Circ)) / 256f), Texture, .5f, 6);
                            OddsNEnds.ThickenBoarder(ref colors, x + Texture.Width / 2, -y + Texture.Height / 2, new Color((256 - Range * (offset.Length() / Circ)) / 256f, (256 - Range * (offset.Length() / Circ)) / 256f, (256 - Range * (offset.Length() / Circ)) / 256f, (256 - Range * (offset.Length() / Circ)) / 256f), Texture, .5f, 6);

                            colors[x + Texture.Width / 2 + (y + Texture.Width / 2) * Texture.Width] = new Color((256 - Range * (offset.Length() / Circ)) / 256f, (256 - Range * (offset.Length() / Circ)) / 256f, (256 - Range * (offset.Length() / Circ)) / 256f, (256 - Range * (offset.Length() / Circ)) / 256f);
                            colors[x + Texture.Width / 2 + (-y + Texture.Width / 2) * Texture.Width] = new Color((256 - Range * (offset.Length() / Circ)) / 256f, (256 - Range * (offset.Length() / Circ)) / 256f, (256 - Range * (offset.Length() / Circ)) / 256f, (256 - Range * (offset.Length() / Circ)) / 256f);
                            for (int y2 = -y + 1; y2 < y; y2++)
                            {
                                colors[x + Texture.Width / 2 + (y2 + Texture.Width / 2) * Texture.Width] = new Color(Color.Black, 1 / 255f);
                            }

                        }
                        Texture.SetData(colors);
                        OddsNEnds.Pixels.AddOrUpdate(Texture, colors);
                        Animations.OpenCirc[Arr] = Texture;
                    }
                    else
                        Texture = Animations.OpenCirc[Arr];
                }
            }
        }
        /// <summary>
        /// Records the parent centre for ReverseX and ReverseY and clears Reversed, then moves by
        /// the size-scaled Velocity plus the parent's velocity.
        /// </summary>
        public virtual void Update(Vector2 ParentPos, Vector2 ParentVelocity)
        {

            Center = ParentPos;
            Reversed = false;

            Position += Velocity + ParentVelocity;
        }
        public void Update()
        {

            // A zero EndPosition means no target, so the origin itself cannot serve as one.
            if (EndPosition == Vector2.Zero)
            {

                // A roll of 0 reverses the velocity; 1 or 2 nudges X by +1 or −1, but only while
                // the circle is moving. Each of these resets RandomCount. At the initial 120, an
                // update has a 3 in 120 chance of a change; after a reset it is roughly 3 in 540.
                int x = random.Next(0, RandomCount);
                if (x == 0)
                {
                    velocity *= -1;
                    RandomCount = random.Next(360, 720);
                }
                else
                    if (x == 1 && velocity.Length() != 0)
                    {
                        velocity.X += 1;
                        RandomCount = random.Next(360, 720);
                    }
                    else
                        if (x == 2 && velocity.Length() != 0)
                        {
                            velocity.X += -1;
                            RandomCount = random.Next(360, 720);
                        }
            }
            else
            {
                // Within one Size of the target the circle stops; nothing in this branch restores
                // its velocity.
                if ((Position - EndPosition).Length() < size)
                    velocity = Vector2.Zero;
            }

            Position += Velocity;
        }
        public virtual void Draw(SpriteBatch sb, Vector2 Offset)
        {
            // The destination size comes from Rect, not from the texture, so a shared band texture
            // is stretched to this circle's Size·Scale. The origin at the texture centre makes
            // Position the drawn centre.
            Viewport v = sb.GraphicsDevice.Viewport;
            // The size is scaled by the viewport's share of 1280x720.
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X), (int)(Position.Y - Offset.Y), (int)(Rect.Width * (v.Width / 1280f)), (int)(Rect.Height * (v.Height / 720f))), null, circleColor, 0, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 0);
        }
        /// <summary>
        /// Sets a unit Y velocity toward the recorded parent centre and leaves it unchanged when
        /// level with it. Marking Reversed makes CollideWithCircle push the other circle instead of
        /// this one. ReverseX does the same on X.
        /// </summary>
        public void ReverseY()
        {
            if (Position.Y < Center.Y)
                velocity.Y = 1;
            else
                if (Position.Y > Center.Y)
                    velocity.Y = -1;
            Reversed = true;
        }
        public void ReverseX()
        {
            if (Position.X < Center.X)
                velocity.X = 1;
            else
                if (Position.X > Center.X)
                    velocity.X = -1;
            Reversed = true;
        }
        /// <summary>
        /// Compares this circle against every other circle in the list, skipping itself and
        /// non-hostile PoisonCircles (exact type match).
        /// </summary>
        public void CollideWithCircle(ref List<Circle> Circles)
        {
            lock (Circles)
            {
                for (int i = 0; i < Circles.Count; i++)
                {
                    Circle c = Circles[i];
                    // An exception while handling one circle is caught and ignored, so the pass
                    // continues with the next circle.
                    try
                    {
                        if (this != c && !(c.GetType() == typeof(PoisonCircle) && !((PoisonCircle)c).Hostile))
                        {
                            // Overlap means the centres are closer than the summed radii. Radii 5
                            // and 5 with centres 6 apart are separated to exactly 10.
                            if ((c.Position - Position).Length() < c.Radius + Radius)
                            {
                                // A circle not yet reversed this frame moves itself out and takes
                                // the unit direction away as its velocity. A reversed one pushes
                                // the other circle instead, if that circle is not reversed. When
                                // both are reversed, neither moves.
                                if (!Reversed)
                                {
                                    Vector2 apart = Position - c.Position;
                                    apart = OddsNEnds.NormalizeWithoutNA(apart);
                                    velocity = apart;
                                    apart *= c.Radius + Radius;
                                    Position = apart + c.Position;
                                }
                                else
                                    if (!c.Reversed)
                                    {
                                        Vector2 apart = c.Position - Position;
                                        apart = OddsNEnds.NormalizeWithoutNA(apart);
                                        c.velocity = apart;
                                        apart *= c.Radius + Radius;
                                        c.Position = apart + Position;
                                    }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
