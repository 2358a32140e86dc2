/*
 * Models one amoeba cell: a body drawn as per-frame textures, a list of inner circles that move
 * inside the body's outline, and the cell's movement, splitting and halving state.
 * GenerateComplexAmoebaTakeTwo picks size and colour from the seeded Random, fills Animation
 * through GenerateTextures (which shares frames through Animations.Textures) and can seed the body
 * with circles. Each frame Update moves the cell, ages hostile poisons, eases toward
 * MovingPosition and, when asked, runs UpdateCircles, which keeps circles inside the outline given
 * by FetchY and FetchX. Adding, removing or consuming body circles recomputes Size from area, and
 * the Size setter can start halving or splitting or raise RemoveEvent. Most walks over Circles
 * lock the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Amoeba
{
    class GeneratedAmoeba
    {
        #region Variables

        /// <summary>
        /// Raised on each Update while halving, with the number of frames spent halving so far.
        /// </summary>
        public delegate void Shrink(int count);

        /// <summary>
        /// Raised once when the split animation ends, with the cell's circles divided into two
        /// lists, one per daughter.
        /// </summary>
        public delegate void Split(GeneratedAmoeba Sender, List<Circle>[] c);

        /// <summary>
        /// Raised by the Size setter whenever a value leaves the raw size below 15.
        /// </summary>
        public delegate void Remove(GeneratedAmoeba Sender);

        /// <summary>
        /// Each hostile poison adds this to AccelAdjustmentPercent, and movement is scaled by (1 -
        /// AccelAdjustmentPercent); for example two poisons give 0.6, so the cell moves at 40% of
        /// its velocity that frame.
        /// </summary>
        private const float AccelAdjustmentStep = 0.3f;

        public float Health;
        /// <summary>
        /// Multiplies Acceleration, but only in the PursueAndDestroy stage.
        /// </summary>
        public float Speed;
        public float Atkstrength;
        public float Defense;
        public bool Ranged;
        public float AtkRange;
        /// <summary>
        /// FinalStageShoot fires only once FireFrames exceeds this frame count.
        /// </summary>
        public float AtkSpeed;
        /// <summary>
        /// Length given to each FinalStageShoot bullet's velocity, applied to a normalised
        /// direction.
        /// </summary>
        public float AtkFiringPower;

        public GeneratedAmoeba PursuingAmoeba;
        public bool IsAttackingCirc;
        public GeneratedCircle AttackingColonyCirc;
        public GeneratedCircle ClosestG;
        public bool Passive;
        public bool NotDoingAnything;
        /// <summary>
        /// For non-player cells Update adds this to the velocity and then clears it, so each push
        /// lasts one frame.
        /// </summary>
        public Vector2 ChangedVelocity;

        /// <summary>
        /// Counts Update calls since the animation frame last advanced.
        /// </summary>
        int Frame;

        /// <summary>
        /// Raw size set at generation. The Size setter compares against it, and
        /// GenerateBinaryFission draws its frames as if splitting starts at twice this size.
        /// </summary>
        public float StartingSize;
        /// <summary>
        /// Split animation frames, built on first entry into Splitting and reused afterwards.
        /// </summary>
        public Texture2D[] SplitAnimations;
        public Texture2D[] Animation;
        public int currentAnim;
        /// <summary>
        /// Cleared while GenerateTextures runs and set again when GenerateComplexAmoebaTakeTwo
        /// finishes; the Texture getter waits on it.
        /// </summary>
        bool DoneGenerating = true;

        /// <summary>
        /// Local target that Update eases toward while it is non-zero.
        /// </summary>
        public Vector2 MovingPosition;
        /// <summary>
        /// Local position; the world Position adds ParentPos to it.
        /// </summary>
        private Vector2 position;
        protected Vector2 Velocity;
        public Vector2 ParentPos;
        /// <summary>
        /// Movement slowdown collected during a frame and reset at the end of Update.
        /// </summary>
        public float AccelAdjustmentPercent;
        /// <summary>
        /// Set by the velocity setter so that the next Update with ChangeVelocity advances the
        /// animation frame.
        /// </summary>
        bool Accelerating;
        /// <summary>
        /// Radians, with 0 meaning the cell faces negative Y and PI/2 meaning it faces positive X
        /// (see the velocity setter).
        /// </summary>
        public float Rotation;
        public bool Player;

        /// <summary>
        /// Setting this passes the same value to every circle, so the circles shrink along with the
        /// body while halving.
        /// </summary>
        public float Scale
        {
            get { return scale; }
            set
            {
                scale = value;
                foreach (Circle c in Circles)
                    c.Scale = value;
            }
        }

        protected float scale = 1f;

        /// <summary>
        /// Treats the body as an ellipse with semi-axes Size/2 + h/2 and Size/2 - 0.85h, where h =
        /// growth/12 + 1 - growth/2. Example: Size 60 and growth 20 give h = -7.33, semi-axes 36.23
        /// and 26.33, and an area of about 2997.
        /// </summary>
        public float TotalArea
        {
            get
            {
                var heighthypotenuse = ((growth / 12f + 1f) - (float)Math.Sin(Math.PI / 2f) * (growth / 2f));
                return (Size / 2f - heighthypotenuse * 0.85f) * (Size / 2f + heighthypotenuse / 2f) * (float)Math.PI;
            }
        }

        /// <summary>
        /// The getter includes scale, but the setter stores the raw value. Non-positive values are
        /// ignored. When the whole-number part changes and the raw size exceeds twice StartingSize,
        /// a player cell starts halving or splitting, depending on the game mode. For example, with
        /// StartingSize 50, going from 100.4 to 101.2 triggers it. Any value that leaves the raw
        /// size under 15 raises RemoveEvent.
        /// </summary>
        public float Size
        {
            get { return size * scale; }
            set
            {
                if (value > 0)
                {
                    if ((int)size != (int)value)
                    {
                        size = value;
                        if (size / StartingSize > 2)
                        {
                            if (Animations.Mode == GameMode.Halving && Player)
                                Halving = true;
                            else if (Animations.Mode == GameMode.Splitting && Player)
                                Splitting = true;
                        }
                    }
                    else size = value;
                    if (size < 15)
                        if (RemoveEvent != null)RemoveEvent(this);
                }
            }
        }

        /// <summary>
        /// Outside splitting, it spins until DoneGenerating is true and the current frame is not
        /// null, and retries if reading the frame throws. While splitting it returns the split
        /// frame directly.
        /// </summary>
        public Texture2D Texture
        {
            get
            {
                if (!Splitting)
                {
                    Texture2D t = null;
                    while (true)
                    {
                        try
                        {
                            while (!DoneGenerating) { }
                            t = Animation[currentAnim];
                            while (t == null) { t = Animation[currentAnim]; }
                            break;
                        }
                        catch { continue; }
                    }
                    return t;
                }
                else return SplitAnimations[currentAnim];
            }
        }

        /// <summary>
        /// The getter returns the world point, but the setter stores its value as the local
        /// position without subtracting ParentPos, so callers pass local coordinates.
        /// </summary>
        public Vector2 Position
        {
            get { return position + ParentPos; }
            // A MovingPosition that sits on the cell moves with it; a target set apart from the
            // cell (the cluster's) is kept, so the easing in Update goes on toward it.
            set { if (MovingPosition == position) MovingPosition = value; position = value; }
        }

        /// <summary>
        /// The getter returns the stored Velocity, which the setter has already multiplied by
        /// Acceleration. If the product is not shorter than MaxVelocity (outside PursueAndDestroy),
        /// it is dropped and the old velocity stays. For example, setting (2,0) with acceleration
        /// 0.1 stores (0.2,0). Rotation follows the stored direction: (0,-1) gives 0, (1,0) gives
        /// PI/2, (0,1) gives PI and (-1,0) gives -PI/2.
        /// </summary>
        public Vector2 velocity
        {
            get { return Velocity; }
            set
            {
                Accelerating = true;
                value *= Acceleration;
                if (value.Length() < MaxVelocity || Animations.Stage == GameStage.PursueAndDestroy)
                {
                    Velocity = value;
                    if (Velocity.Y != 0)
                    {
                        if (Velocity.Y > 0)
                        Rotation = (float)Math.Atan(-Velocity.X / Velocity.Y) + (float)Math.PI;
                        else Rotation = (float)Math.Atan(-Velocity.X / Velocity.Y);
                    }
                    else
                    {
                        if (Velocity.X > 0)
                            Rotation = (float)Math.PI / 2f;
                        else Rotation = -(float)Math.PI / 2f;
                    }
                }
            }
        }

        public float Acceleration
        {
            get
            {
                if (Animations.Stage == GameStage.PursueAndDestroy) return acceleration * Speed;
                else return acceleration;
            }
            set
            {
                acceleration = value;
            }
        }

        /// <summary>
        /// The limit of v = v*d + a, which is a/(1 - d); the defaults give 0.1/(1 - 0.98) = 5.
        /// </summary>
        public float MaxObtainableVelocity
        {
            get
            {
                return Acceleration / (1f - VelocityDecrease);
            }
        }
        public event Shrink ShrinkEvent;
        public event Split SplitEvent;
        public event Remove RemoveEvent;

        /// <summary>
        /// Orbit radius for held poisons: (Size + 7*growth/6 + 1)/2 + GravityStrength. For example,
        /// Size 60 and growth 20 give 42 plus GravityStrength.
        /// </summary>
        int GravityRing
        {
            get
            {
                return (int)(((Size + 7f * growth / 6f + 1f)) / 2f) + GravityStrength;
            }
        }

        /// <summary>
        /// Bounding box of the body at the current animation frame. The half width narrows by
        /// 0.85h, and h changes with the sine of the frame's angle, so the box changes with the
        /// frame.
        /// </summary>
        public Rectangle SizeRect
        {
            get
            {
                var angle = (float)(currentAnim * ((Math.PI * 2) / Animation.Length));
                var heighthypotenuse = ((growth / 12f + 1f) - (float)Math.Sin(angle) * (growth / 2f));
                var tw = (int)(Size / 2f - heighthypotenuse * 0.85f);
                var th = (int)(Size / 2f);
                return new Rectangle((int)(Position.X - tw),
                    (int)(Position.Y - th),
                    tw * 2,
                    th * 2);
            }
        }

        /// <summary>
        /// Normally a Size-wide square centred on Position. While splitting it is sized from the
        /// split texture and scale.
        /// </summary>
        public Rectangle Rect
        {
            get
            {
                if (!splitting)
                    return new Rectangle((int)(Position.X - Size / 2f),
                   (int)(Position.Y - Size / 2f),
                   (int)Size, (int)Size);
                else
                {
                    return new Rectangle((int)(Position.X - Texture.Width / 2 * scale),
                   (int)((Position.Y - Texture.Height / 2) * scale),
                   (int)((Texture.Width) * scale),
                   (int)((Texture.Height) * scale));
                }
            }
        }

        /// <summary>
        /// The reason that both return the same thing is because you could customize the collision rect for other game modes
        /// </summary>
        public Rectangle CollideRect
        {
            // X and Y are Position itself, which is also the point Draw uses as the sprite's
            // centre.
            get
            {
                if (Animations.Mode == GameMode.Grow && Player)
                    return new Rectangle((int)(Position.X),
                   (int)(Position.Y),
                   (int)(Size), (int)(Size));
                else
                return new Rectangle((int)(Position.X),
               (int)(Position.Y),
               (int)Size, (int)Size);
            }
        }

        /// <summary>
        /// Shared orbit phase for held poisons. It advances 0.1 rad per circle update and wraps
        /// back by 2*PI once it passes 2*PI.
        /// </summary>
        float GravityRotation;
        /// <summary>
        /// Added to the orbit radius and used to offset the orbit against the cell's movement.
        /// </summary>
        int GravityStrength;

        /// <summary>
        /// Random.Next treats the upper bound as exclusive, so these bounds (0,1) make
        /// GravityStrength 0.
        /// </summary>
        OddsNEnds.DualAnswer GravityStrengthBounds = new OddsNEnds.DualAnswer(0, 1);

        /// <summary>
        /// Range for a non-player's random starting size, which is picked in steps of 10.
        /// </summary>
        public OddsNEnds.DualAnswer SizeBounds = new OddsNEnds.DualAnswer(16, 80);

        /// <summary>
        /// Seeded from Seed, so generation repeats for the same seed and the same order of calls.
        /// </summary>
        Random random;

        int seed;
        public int Seed
        {
            get { return seed; }
        }

        /// <summary>
        /// Holds both GeneratedCircle body circles and PoisonCircle poisons. The types are tested
        /// with GetType() ==, which matches only those exact classes.
        /// </summary>
        public List<Circle> Circles = new List<Circle>();

        /// <summary>
        /// Last CircleUpdate flag passed to Update; Draw draws the circles only when it is true.
        /// </summary>
        bool CircleUpdate;

        #endregion

        /// <summary>
        /// Bullets made by FinalStageShoot; Draw shows them only in PursueAndDestroy.
        /// </summary>
        public List<PoisonCircle> ShotPoisons = new List<PoisonCircle>();

        public List<PoisonCircle> IncomingPoisons = new List<PoisonCircle>();

        #region Splitting/halving

        /// <summary>
        /// Texture size requested for a player in Grow mode, and the divisor in growth.
        /// </summary>
        public int TextureSizeForGrowth = 250;

        /// <summary>
        /// Diameter of a circle holding half of TotalArea, which is the size of each daughter. For
        /// example, an area of 2997 gives about 43.7.
        /// </summary>
        public float CompletedSize
        {
            get
            {
                return (float)Math.Sqrt((TotalArea / 2) / Math.PI) * 2;
            }
        }

        bool splitting;

        /// <summary>
        /// Counts Updates since splitting began. Update shows frame SplittingFrame/2, so each split
        /// frame lasts two updates.
        /// </summary>
        int SplittingFrame;

        /// <summary>
        /// Only a false-to-true change resets the frame counter, builds the split frames if they
        /// are missing, and picks a rotation from 0 to 6.26 rad. That rotation comes from an
        /// unseeded Random, so it does not follow Seed.
        /// </summary>
        public bool Splitting
        {
            get { return splitting; }
            set {
                if (value && !splitting)
                {
                    SplittingFrame = 0;
                    if (SplitAnimations == null) GenerateBinaryFission();
                    Rotation = new Random().Next(0, 314) / 50f; }
                splitting = value; }
        }

        private float size;

        /// <summary>
        /// Set at generation to Size/3, truncated; it sets how far the body outline bulges.
        /// </summary>
        public float StartingGrowth;

        /// <summary>
        /// For a player in Grow mode it scales with the raw size; for example, StartingGrowth 16 at
        /// size 125 gives 8. Otherwise it stays at StartingGrowth.
        /// </summary>
        public float growth
        {
            get
            {
                if (Animations.Mode == GameMode.Grow && Player)
                {
                    return StartingGrowth * (size / TextureSizeForGrowth);
                }
                else return StartingGrowth;
            }
        }


        #endregion

        public GraphicsDevice graphics;

        /// <summary>
        /// Random light tint used when drawing the body and as the fill colour of the split frames.
        /// </summary>
        public Color FillColor;

        /// <summary>
        /// fade darkens the fill toward the edge, outline draws a graded border, and fill paints
        /// the interior; generation sets all three to true.
        /// </summary>
        public bool fade;
        public bool outline;
        /// <summary>
        /// Darkest brightness of the border ramp, from 0.40 to 0.79.
        /// </summary>
        float borderPercent;
        public bool fill;

        private bool halving;
        /// <summary>
        /// Reading this property has side effects. Once halving has run for 30 or more frames, a
        /// read clears the flag and calls Half. Setting it resets the frame count. Update reads it
        /// each frame, so that is where halving usually completes.
        /// </summary>
        public bool Halving
        {
            get
            {
                if (halving && HalvedFrames >= 30)
                {
                    halving = false;
                    Half();
                }
                return halving;
            }
            set { halving = value; HalvedFrames = 0; }
        }

        /// <summary>
        /// Base acceleration; Half cuts it in half.
        /// </summary>
        private float acceleration = .1f;

        /// <summary>
        /// Compared against the velocity after it has been multiplied by Acceleration.
        /// </summary>
        public float MaxVelocity = 10;

        public float VelocityDecrease = .98f;

        /// <summary>
        /// Number of frames over which scale falls from 1 to 0.5; with 30, scale is 0.5 at frame
        /// 30.
        /// </summary>
        public float HalfSpeed = 30;

        /// <summary>
        /// The number of frames that the amoeba spends halving
        /// </summary>
        int HalvedFrames;

 


        /// <summary>
        /// Counts held (non-hostile) poisons. It caps pickups in CircularCollide and shows in
        /// RemoveGeneratedCircle whether any other circles remain.
        /// </summary>
        public int Poisons
        {
            get
            {
                int p = 0;
                lock (Circles)
                {
                    for (int i = 0; i < Circles.Count; i++)
                    {
                        if (Circles[i] != null && Circles[i].GetType() == typeof(PoisonCircle))
                        {
                            if (!((PoisonCircle)Circles[i]).Hostile)
                            {
                                p++;
                            }
                        }
                    }
                }
                return p;
            }
        }

        /// <summary>
        /// Number of body circles dropped for each hostile poison that hits.
        /// </summary>
        public int CirclesRemovedWithPoison = 4;

        /// <summary>
        /// Most held poisons CircularCollide lets the cell carry.
        /// </summary>
        int MaxPoisons = 10;

        /// <summary>
        /// Shoot needs more than 30/FiringSpeed frames since the last shot; 3 means more than 10.
        /// </summary>
        float FiringSpeed = 3;

        /// <summary>
        /// Multiplies the direction passed to Shoot to give the bullet's velocity.
        /// </summary>
        float FiringPower = 15;

        int Reds, Greens, Blues;

        //Weapons
        int FireFrames;
        Microsoft.Xna.Framework.Content.ContentManager Content;
        /// <summary>
        /// Animation stays null until GenerateComplexAmoebaTakeTwo runs, so Texture, SizeRect and
        /// FetchY need that call first.
        /// </summary>
        public GeneratedAmoeba(Vector2 Position, int Seed, GraphicsDevice graphics, int AnimationLength, ContentManager Content)
        {
            this.Content = Content;
            this.Position = Position;
            this.graphics = graphics;
            seed = Seed;
            random = new Random(seed);
        }

        /// <summary>
        /// Moves at most two body circles into amoeba a per call. Each body circle steps 2 px
        /// toward AbsorbedPosition, and if its pixels overlap a's body it is taken from this cell
        /// and given to a, which shrinks this cell and grows a. If the walk meets no
        /// GeneratedCircle, Size becomes 1, which raises RemoveEvent.
        /// </summary>
        public void GetAbsorbed(Vector2 AbsorbedPosition, ref GeneratedAmoeba a)
        {
            int circlesremoved = 0;
            bool hassize = false;
            for (int i = 0; i < Circles.Count && circlesremoved < 2; i++)
            {
                Circle c = Circles[i];
                if (c.GetType() == typeof(GeneratedCircle))
                {
                    hassize = true;
                    Vector2 v = Position - c.Position;
                    // A circle that has drifted beyond 0.85*size from the centre is pulled most of
                    // the way back and dropped from this cell, which shrinks it. The loop carries
                    // on using c after that, and the index steps back to the circle that took its
                    // place.
                    if (v.Length() > size * .85f)
                    {
                        c.Position += v * .9f;
                        RemoveGeneratedCircle((GeneratedCircle)c);
                        i--;
                    }
                    Vector2 change = OddsNEnds.NormalizeWithoutNA(AbsorbedPosition - c.Position);
                    c.Position += change * 2;
                    if (OddsNEnds.IsColiidingPerPixel(a.Texture, a.CollideRect, a.Rotation, c.Texture, c.CollideRect, c.Rotation))
                    {
                        // A dropped circle has already shrunk this cell.
                        if (Circles.Contains(c))
                        {
                            RemoveGeneratedCircle((GeneratedCircle)c);
                            i--;
                        }
                        a.AddGeneratedCircle((GeneratedCircle)c);
                        circlesremoved++;
                    }
                }
            }
            if (!hassize)
                Size = 1;
        }

        /// <summary>
        /// Builds one texture per body frame showing the cell pinching into two circles. The
        /// squares are StartingSize*4 + 1 wide. In frame i each circle's centre sits
        /// completedsize/2*(i+2)/frames from the middle, and the diameter shrinks linearly from
        /// 2*StartingSize toward completedsize. For example, StartingSize 50 and StartingGrowth 16
        /// give completedsize of about 71.9.
        /// </summary>
        public void GenerateBinaryFission()
        {
            OddsNEnds.DualAnswer high = new OddsNEnds.DualAnswer();
            Vector2[] Translation = new Vector2[2];
            // The same area and daughter-size formulas as TotalArea and CompletedSize, evaluated
            // at twice StartingSize.
            var heighthypotenuse = ((StartingGrowth / 12f + 1f) - (float)Math.Sin(Math.PI / 2f) * (StartingGrowth / 2f));
            var totalarea = (StartingSize * 2 / 2f - heighthypotenuse * 0.85f) * (StartingSize * 2 / 2f + heighthypotenuse / 2f) * (float)Math.PI;
            var completedsize = (float)Math.Sqrt((totalarea / 2) / Math.PI) * 2;
            SplitAnimations = new Texture2D[Animation.Length];
            for (int i = 0; i < Animation.Length; i++)
            {
                SplitAnimations[i] = new Texture2D(graphics, (int)(StartingSize * 2 * 2) + 1, (int)(StartingSize * 2 * 2) + 1);
                var colors = new Color[SplitAnimations[i].Width * SplitAnimations[i].Height];
                // Offsets to the two circle centres, first relative to the middle of the texture
                // and then moved into pixel coordinates by adding v.
                Translation[1] = new Vector2(completedsize / 2f * (i + 2) / Animation.Length, 0);
                Translation[0] = -Translation[1];
                Vector2 v = new Vector2(SplitAnimations[i].Width / 2, SplitAnimations[i].Height / 2);
                Translation[1] += v;
                Translation[0] += v;
                var CurrentSize = StartingSize * 2 - (StartingSize * 2 - completedsize) * ((float)i / Animation.Length);
                for (int j = 0; j < Translation.Length; j++)
                {



                    for (int x = -(int)(CurrentSize / 2); x <= CurrentSize / 2; x++)
                    {
                        // Each circle is drawn only on its own side of the centre line, so the
                        // halves meet at the middle.
                        if (j == 1 && x + Translation[j].X - v.X > 0 || j == 0 && x + Translation[j].X - v.X < 0)
                        {
                            // Border thickness in pixels: CurrentSize/30, but at least 2.
                            var Steps = (int)((CurrentSize) / 30);
                            if (Steps < 2) Steps = 2;
                            // Half-chord height of the circle at column x, sqrt(r² - x²).
                            high.High = (int)Math.Sqrt((Math.Pow(CurrentSize / 2, 2) - Math.Pow(x, 2)));
                            colors[(int)(x + Translation[j].X + (high.High + Translation[j].Y) * SplitAnimations[i].Width)] = FillColor;

                            // Walks inward from the edge for Steps pixels. Brightness rises from
                            // borderPercent, and alpha rises from 0 to (Steps-1)/Steps. The edge
                            // pixel was just set to FillColor, so the first step leaves it as is.
                            if (outline)
                            {
                                for (int y = 0; y < Steps; y++)
                                {
                                    if (colors[(int)(x + Translation[j].X + (high.High + Translation[j].Y) * SplitAnimations[i].Width)] != FillColor)
                                        colors[(int)(x + Translation[j].X + (high.High + Translation[j].Y) * SplitAnimations[i].Width)] =
                                        new Color((255f * (borderPercent + (1 - borderPercent) / Steps * y)) / 255f,
                                    (255f * (borderPercent + (1 - borderPercent) / Steps * y)) / 255f, (255f * (borderPercent + (1 - borderPercent) / Steps * y)) / 255f, (255f * ((float)y / Steps)) / 255f);
                                    high.High--;
                                }
                            }
                            else
                            {
                                colors[(int)(x + Translation[j].X + (high.High + Translation[j].Y) * SplitAnimations[i].Width)] = FillColor;
                            }

                            // The same edge and border pass for the lower half of the column,
                            // walking upward.
                            high.Low = (int)-Math.Sqrt((Math.Pow(CurrentSize / 2, 2) - Math.Pow(x, 2)));
                            colors[(int)(x + Translation[j].X + (high.Low + Translation[j].Y) * SplitAnimations[i].Width)] = FillColor;

                            if (outline)
                            {
                                for (int y = 0; y < Steps; y++)
                                {
                                    if (colors[(int)(x + Translation[j].X + (high.Low + Translation[j].Y) * SplitAnimations[i].Width)] != FillColor)
                                    {
                                        colors[(int)(x + Translation[j].X + (high.Low + Translation[j].Y) * SplitAnimations[i].Width)] =
                                        new Color((255f * (borderPercent + (1 - borderPercent) / Steps * y)) / 255f,
                                    (255f * (borderPercent + (1 - borderPercent) / Steps * y)) / 255f, (255f * (borderPercent + (1 - borderPercent) / Steps * y)) / 255f, (255f * ((float)y / Steps)) / 255f);
                                    }
                                    high.Low++;
                                }
                            }
                            else
                            {
                                colors[(int)(x + Translation[j].X + (high.High + Translation[j].Y) * SplitAnimations[i].Width)] = FillColor;
                            }
                            // Paints between the two edges, which the border loops have already
                            // moved inward. With fade, brightness is hyp/distance, which is 1 at
                            // the centre and 0 at the radius.
                            if (fill)
                            {
                                for (float y = high.High; y >= high.Low; y--)
                                {
                                    Color c = FillColor;
                                    if (fade)
                                    {
                                        Vector2 vector = new Vector2(x, y);
                                        float angle = OddsNEnds.ATan(vector);
                                        float xweight = (float)Math.Abs((Math.Cos(angle) / (Math.Abs(Math.Cos(angle)) + Math.Abs(Math.Sin(angle)))));
                                        float yweight = (float)Math.Abs((Math.Sin(angle) / (Math.Abs(Math.Cos(angle)) + Math.Abs(Math.Sin(angle)))));
                                        var distance = CurrentSize / 2f;
                                        var hyp = distance - vector.Length();


                                        c = new Color((255f * (hyp / distance)) / 255f,
                                    (255f * (hyp / distance)) / 255f, (255f * (hyp / distance)) / 255f, 1);
                                    }

                                    colors[(int)(x + Translation[j].X + (y + Translation[j].Y) * SplitAnimations[i].Width)] = c;
                                }
                            }
                        }

                    }

                    // colors is shared by both halves, so the second upload of each frame holds
                    // the whole picture.
                    SplitAnimations[i].SetData(colors);
                }
            }
        }

        /// <summary>
        /// Order within an Update: velocity, hostile poison decay when circles are not fully
        /// updated, movement and animation, easing, circle update, halving, splitting, and finally
        /// the slowdown reset.
        /// </summary>
        public void Update(Vector2 ParentPos, Vector2 ParentVelocity, bool ChangeVelocity, bool CircleUpdate)
        {
            #region Velocity

            Vector2 prevPos = Position;

            if (!Player)
            {
                // Divides by Acceleration to undo the setter's multiply before adding the push,
                // and the setter then multiplies again. For example, stored (0.5,0) with 0.1 and a
                // push of (1,0) becomes (6,0) and is stored as (0.6,0).
                velocity = velocity / Acceleration + ChangedVelocity;
                // Outside PursueAndDestroy, for Size under 400, speed is clamped so that after the
                // setter's multiply the stored length is MaxObtainableVelocity - 0.4, which is 4.6
                // with the defaults.
                if (Animations.Stage != GameStage.PursueAndDestroy && velocity.Length() > MaxObtainableVelocity - .4f && Size < 400)
                    velocity = OddsNEnds.NormalizeWithoutNA(velocity) * ((MaxObtainableVelocity - .4f) / acceleration);
                ChangedVelocity = Vector2.Zero;
            }

            #endregion

            #region Circles

            // Without a full circle update, hostile poisons still shrink by 0.1 per frame and drop
            // out below 4, and every circle is moved with the cell so it keeps up.
            if (!CircleUpdate)
                lock (Circles)
                {
                    for (int i = 0; i < Circles.Count; i++)
                    {
                        Circle c = Circles[i];
                        if (c.GetType() == typeof(PoisonCircle))
                        {
                            PoisonCircle pc = (PoisonCircle)c;
                            if (pc.Hostile)
                            {
                                pc.Size -= .1f;
                                if (pc.Size < 4)
                                {
                                    Circles.Remove(pc);
                                    i--;
                                }
                                AccelAdjustmentPercent += AccelAdjustmentStep;
                            }
                        }
                    }
                    for (int i = 0; i < Circles.Count; i++)
                    {
                        Circles[i].Position += Velocity * (1f - AccelAdjustmentPercent);
                    }
                }

            #endregion

            // Moves by the velocity reduced by this frame's slowdown. The animation frame advances
            // whenever the cell accelerated, and every second update once it is past frame 0, so a
            // started cycle runs back to frame 0.
            if (ChangeVelocity)
            {
                Position = position + Velocity * (1f - AccelAdjustmentPercent);
                if (Accelerating || (Frame > 1 && currentAnim != 0))
                {
                    Frame = 0;
                    currentAnim++;
                    if (currentAnim > Animation.Length - 1)
                        currentAnim = 0;
                }

                Frame++;
                Accelerating = false;
            }

            FireFrames++;

            this.ParentPos = ParentPos;

            // A non-zero target closes 10% of the gap each update (100, 90, 81...).
            if (MovingPosition != Vector2.Zero)
            {
                Position = position + (MovingPosition - position) * .1f;
            }
            else
            {
                // With no target, the cell creeps 0.01 per update (0.02 in PursueAndDestroy)
                // toward the local origin, which is ParentPos in world terms.
                Vector2 v = MovingPosition - position;
                v = OddsNEnds.NormalizeWithoutNA(v);
                if (Animations.Stage == GameStage.PursueAndDestroy)
                    v *= 2;
                Position = position + v * .01f;
            }

            this.CircleUpdate = CircleUpdate;

            // Body circles get the parent's plus the cell's scaled velocity. Held poisons get the
            // cell's actual displacement this frame.
            if (CircleUpdate)
            {
                UpdateCircles(ParentVelocity + velocity * (1f - AccelAdjustmentPercent),
                    Position - prevPos);

                GravityRotation += .1f;
                if (GravityRotation > Math.PI * 2)
                    GravityRotation -= MathHelper.TwoPi;
            }
            // Reading Halving may finish the halving first. Otherwise scale falls linearly, 1 -
            // 0.5*HalvedFrames/HalfSpeed.
            if (Halving)
            {
                HalvedFrames++;
                Scale = 1 - (.5f / HalfSpeed) * HalvedFrames;
                if (ShrinkEvent != null) ShrinkEvent(HalvedFrames);
            }

            // At the last frame the flag is cleared on the field, without the setter, and each
            // circle goes to a list by its side of the centre X. The sides swap when Rotation lies
            // between PI/2 and 3PI/2.
            if (Splitting)
            {
                currentAnim = SplittingFrame / 2;
                SplittingFrame++;

                if (currentAnim >= Animation.Length - 1)
                {
                    splitting = false;
                    if (SplitEvent != null)
                    {
                        List<Circle>[] c = new List<Circle>[2];
                        c[0] = new List<Circle>();
                        c[1] = new List<Circle>();
                        lock (Circles)
                            foreach (Circle circle in Circles)
                            {
                                if (circle.Position.X < Position.X)
                                {
                                    if (Rotation < Math.PI / 2 || Rotation > Math.PI * 1.5)
                                        c[0].Add(circle);
                                    else c[1].Add(circle);
                                }
                                else
                                {
                                    if (Rotation < Math.PI / 2 || Rotation > Math.PI * 1.5)
                                        c[1].Add(circle);
                                    else c[0].Add(circle);
                                }
                            }
                        SplitEvent(this, c);
                    }
                }
            }
            // The slowdown applies only to the frame in which it was collected.
            AccelAdjustmentPercent = 0;
        }

        /// <summary>
        /// Runs under the list lock in two passes: collisions first, then per-circle update and
        /// keeping circles inside the outline. The parameter Velocity hides the field. The
        /// lowercase velocity used in the crowded branch is the cell's own property.
        /// </summary>
        void UpdateCircles(Vector2 Velocity, Vector2 PoisonVelocity)
        {
            lock (Circles)
            {
                for (int i = 0; i < Circles.Count; i++)
                {
                    Circle c = Circles[i];
                    if (c.GetType() == typeof(PoisonCircle))
                    {
                        PoisonCircle pc = (PoisonCircle)c;
                        if (pc.Hostile)
                            c.CollideWithCircle(ref Circles);
                    }
                    else if (c.GetType() == typeof(GeneratedCircle))
                    {
                        // With fewer than 110 circles, body circles collide. From 110 up,
                        // collision is skipped and each circle takes the cell's direction plus
                        // jitter of up to ±0.05 per axis, normalised.
                        if (Circles.Count < 110)
                            c.CollideWithCircle(ref Circles);
                        else
                            c.velocity = OddsNEnds.NormalizeWithoutNA(velocity +
                            new Vector2(random.Next(-50, 50) / 1000f, random.Next(-50, 50) / 1000f));
                    }
                }

                #region Updating

                for (int i = 0; i < Circles.Count; i++)
                {
                    Circle c = Circles[i];
                    if (c.GetType() == typeof(PoisonCircle))
                    {
                        // Held poisons follow the cell. Hostile poisons, and held poisons while
                        // splitting, shrink by 0.1 per frame, drop out below 4, and slow the cell
                        // while they remain.
                        if (!((PoisonCircle)c).Hostile && !splitting)
                            ((PoisonCircle)c).Update(
                                Position, PoisonVelocity);
                        else
                        {
                            c.Size -= .1f;
                            if (c.Size < 4)
                            {
                                Circles.Remove(c);
                                i--;
                            }
                            else AccelAdjustmentPercent += AccelAdjustmentStep;
                        }


                    }
                    else if (c.GetType() == typeof(GeneratedCircle))
                    {
                        ((GeneratedCircle)c).Update(Position, Velocity);
                    }
                    // Each circle is pulled 20% per frame toward a point Size/3 from the centre
                    // along Rotation, on whichever side's end point, ±CompletedSize along the
                    // axis, it is nearer to. This gathers the circles into the two daughters.
                    if (splitting)
                    {
                        Vector2[] v = new Vector2[2];
                        v[0] = new Vector2(Position.X - CompletedSize*(float)Math.Cos(Rotation), Position.Y - CompletedSize*(float)Math.Sin(Rotation));
                        v[1] = new Vector2(Position.X + CompletedSize*(float)Math.Cos(Rotation), Position.Y + CompletedSize*(float)Math.Sin(Rotation));
                        if ((c.Position - v[0]).Length() >
                            (c.Position - v[1]).Length())
                        {
                            c.Position.Y += .2f*(Rect.Center.Y - (c.Position.Y - (Size/3 * (float)Math.Sin(Rotation))));
                            c.Position.X += .2f*(Rect.Center.X - (c.Position.X - (Size/3 * (float)Math.Cos(Rotation))));
                        }
                        else
                        {
                            c.Position.Y +=  .2f*(Rect.Center.Y - (c.Position.Y - (Size/3*(float)Math.Sin(Rotation + Math.PI))));
                            c.Position.X +=  .2f*(Rect.Center.X - (c.Position.X - (Size/3*(float)Math.Cos(Rotation + Math.PI))));
                        }
                    }

                    // Offset of the circle from the body's centre.
                    Vector2 v1 = c.Position;
                    v1 -= new Vector2(Rect.Center.X, Rect.Center.Y);

                    // A held poison is placed on the orbit at angle Forward*(GravityRotation + its
                    // Rotation), with 0 pointing to negative Y. It is shifted against the frame's
                    // displacement by displacement/MaxObtainableVelocity*GravityStrength.
                    if (c.GetType() == typeof(PoisonCircle) && !((PoisonCircle)c).Hostile)
                    {


                        float Ring = GravityRing;

                        v1.X = (float)(Math.Sin(c.Forward * (GravityRotation + c.Rotation))) * Ring + Rect.Center.X - PoisonVelocity.X / MaxObtainableVelocity * GravityStrength;
                        v1.Y = -(float)(Math.Cos(c.Forward * (GravityRotation + c.Rotation))) * Ring + Rect.Center.Y - PoisonVelocity.Y / MaxObtainableVelocity * GravityStrength;

                        c.Position = v1;
                    }
                    else
                    {
                        // While a player is halving, body circles are pulled 1.5 px per frame
                        // toward the centre and are not held inside the outline.
                        if (Player && halving)
                        {
                            c.Position += OddsNEnds.NormalizeWithoutNA(Position - c.Position) * 1.5f;
                            continue;
                        }

                        // Turns the offset by -Rotation into the unrotated body frame that FetchY
                        // and FetchX describe, keeping its length Ring.
                        float Ring = v1.Length();

                        float radianangle = -(float)Math.Atan(v1.X / v1.Y);
                        if (v1.Y > 0) radianangle += (float)Math.PI;

                        v1.X = (float)(Math.Sin(-Rotation + radianangle)) * Ring + Rect.Center.X;
                        v1.Y = -(float)(Math.Cos(-Rotation + radianangle)) * Ring + Rect.Center.Y;

                        // Pushes the test point outward by 1.6 radii per axis (1.1 and 1.0 while
                        // splitting), so the circle's edge rather than its centre is tested
                        // against the outline.
                        Vector2 Translation = Vector2.Zero;

                        {
                            if (!splitting)
                            {
                                if (v1.X < Rect.Center.X) Translation.X = -c.Radius * (1.6f);
                                else Translation.X = c.Radius * (1.6f);
                                if (v1.Y < Rect.Center.Y) Translation.Y = -c.Radius * (1.6f);
                                else Translation.Y = c.Radius * (1.6f);
                            }
                            else
                            {
                                if (v1.X < Rect.Center.X) Translation.X = -c.Radius * (1.1f);
                                else Translation.X = c.Radius * (1.1f);
                                if (v1.Y < Rect.Center.Y) Translation.Y = -c.Radius;
                                else Translation.Y = c.Radius;
                            }
                        }

                        v1 += Translation;

                        //verify within amoeba

                        bool Flipped = false;

                        // A point beyond the top or bottom edge at its x is set just inside it. A
                        // bound equal to exactly 0 skips that test.
                        var yMinMax = FetchY((int)v1.X, currentAnim);

                        if (v1.Y < yMinMax.Low + 2 && yMinMax.Low != 0)
                        {
                            v1.Y = yMinMax.Low + 3;
                            Flipped = true;
                        }
                        else if (v1.Y > yMinMax.High - 1 && yMinMax.High != 0)
                        {
                            v1.Y = yMinMax.High - 2;
                            Flipped = true;
                        }

                        // Horizontal test at the possibly adjusted y, using the same margins.
                        OddsNEnds.DualAnswer xMinMax = FetchX((int)v1.Y, v1.X, currentAnim);

                        if (v1.X < xMinMax.Low + 1 && xMinMax.Low != 0)
                        {
                            v1.X = xMinMax.Low + 2;
                            Flipped = true;
                        }
                        else if (v1.X > xMinMax.High - 1 && xMinMax.High != 0)
                        {
                            v1.X = xMinMax.High - 2;
                            Flipped = true;
                        }
                        // The circle keeps its direction from the centre but takes the adjusted
                        // point's distance. Rotation does not change length, so the unrotated v1
                        // gives the right radius. Both velocity components are then reversed so
                        // the circle bounces inward.
                        if (Flipped)
                        {
                            v1 -= new Vector2(Rect.Center.X, Rect.Center.Y);
                            v1 -= Translation;

                            c.Position -= new Vector2(Rect.Center.X, Rect.Center.Y);

                            c.Position = OddsNEnds.NormalizeWithoutNA(c.Position);
                            c.Position = c.Position * v1.Length() + new Vector2(Rect.Center.X, Rect.Center.Y);

                            c.ReverseX();
                            c.ReverseY();
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// The body is drawn centred on Position minus the camera Offset, sized to Rect, tinted
        /// FillColor and rotated about the texture centre.
        /// </summary>
        public void Draw(SpriteBatch sb, Vector2 Offset)
        {
            sb.Draw(Texture, new Rectangle((int)(Position.X - Offset.X),
                (int)(Position.Y - Offset.Y), Rect.Width, Rect.Height),
                null, FillColor,
                Rotation, new Vector2(Texture.Width / 2f, Texture.Height / 2f), SpriteEffects.None, 0);

            // Circles are drawn only when the last Update ran the full circle update; null entries
            // are skipped.
            if (CircleUpdate)
                lock (Circles)
                {
                    for (int i = 0; i < Circles.Count; i++)
                    {
                        Circle c = Circles[i];
                        if (c != null)
                            c.Draw(sb, Offset);
                    }
                }

            if (Animations.Stage == GameStage.PursueAndDestroy)
            {
                for (int i = 0; i < ShotPoisons.Count; i++)
                {
                    ShotPoisons[i].Draw(sb, Offset);
                }
            }
        }

        #region Generation

        #region HalvingMethods

        /// <summary>
        /// Completes halving. At this point the body has been drawn at scale 0.5. Scale goes back
        /// to 1 while the body and each circle halve their sizes, so the visible size stays the
        /// same. Acceleration is halved too. Size goes through its setter, so a result under 15
        /// raises RemoveEvent.
        /// </summary>
        public void Half()
        {
            Acceleration /= 2;
            scale = 1;
            lock (Circles)
                for (int i = 0; i < Circles.Count; i++)
                {
                    Circle c = Circles[i];
                    c.Scale = 1;
                    c.Size /= 2;
                    // Offset of each circle from the body centre after the resize.
                    c.SavedPosition = c.Position - new Vector2(Rect.Center.X, Rect.Center.Y);
                }
            Size /= 2;

        }

        #endregion

        /// <summary>
        /// The Size argument is only the texture size. The cache row is (raw size/20) - 1; for
        /// example, size 60 uses row 2. A filled row is copied. Otherwise a raw size of 100 or more
        /// loads frames from content, picking frame (int)(30/frames*i), so with 10 frames it loads
        /// 0, 3, 6 and so on. Smaller cells are drawn here.
        /// </summary>
        public Texture2D[] GenerateTextures(int Size, ContentManager Content)
            {
            DoneGenerating = false;
            Texture2D[] tempanimations = new Texture2D[Animation.Length];
            if (Animations.Textures[(int)((size / 20) - 1), 0] != null)
            {
                for (int i = 0; i < tempanimations.Length; i++)
                {
                    tempanimations[i] = Animations.Textures[(int)((size / 20) - 1), i];
                }
            }
            else if (size >= 100)
            {
                for (int i = 0; i < tempanimations.Length; i++)
                {
                    // Content path built from the texture size and the mapped frame number.
                    var s = "Amoeba\\Amoeba" + Size.ToString() + "\\" + (int)(30f / tempanimations.Length * i);
                    tempanimations[i] = Content.Load<Texture2D>(s);
                    Animations.Textures[(int)((size / 20) - 1), i] = tempanimations[i];
                }

            }
            else
            {
                for (int i = 0; i < tempanimations.Length; i++)
                {
                    if (!splitting)
                    {
                        // Width and height leave room for the outline's bulge of
                        // 7*StartingGrowth/6; the width is reduced further by the factor 0.85.
                        Texture2D t = new Texture2D(graphics, (int)(Size + 7 * StartingGrowth / 6 * .85 + 1), (int)(Size + 7 * StartingGrowth / 6 + 1)); Color[] colors = new Color[t.Width * t.Height];
                        // Each frame's angle changes h through its sine, so the outline swells and
                        // narrows over the cycle. For example, Size 60 and growth 20 give h = 2.67
                        // at angle 0 and -7.33 at PI/2.
                        float angle = i * (MathHelper.TwoPi / Animation.Length);
                        var heighthypotenuse = ((StartingGrowth / 12f + 1f) - (float)Math.Sin(angle) * (StartingGrowth / 2f));
                        var tw = (int)(Size / 2 - heighthypotenuse * 0.85f);
                        var th = Size / 2;
                        //Length = radius
                        for (int x = -tw; x <= tw; x++)
                        {
                            th = Size / 2;
                            var Steps = Size / 24;
                            if (Steps < 2) Steps = 2;
                            // Edge of an ellipse with semi-axes tw and th at column x, th*sqrt(tw²
                            // - x²)/tw. The 0.0001 keeps tw = 0 from dividing by zero.
                            int high = (int)(Math.Sqrt(Math.Pow(tw, 2) * Math.Pow(th, 2) * (Math.Pow(tw, 2) - Math.Pow(x, 2))) /
                #region OtherClass

                    Math.Pow((tw + .0001f), 2));

                            // Border ramp walking inward from the lower-half edge, like the split
                            // frames: brightness rises from borderPercent and alpha from 0.
                            if (outline)
                            {
                                for (int y = 0; y < Steps; y++)
                                {
                                    colors[(int)(x + t.Width / 2 + (high + t.Height / 2) * t.Width)] =
                                        new Color((Color.White.R * (borderPercent + (1 - borderPercent) / Steps * y)) / 255,
                                    (Color.White.G * (borderPercent + (1 - borderPercent) / Steps * y)) / 255,
                                    (Color.White.B * (borderPercent + (1 - borderPercent) / Steps * y)) / 255, (Color.White.A * ((float)y / Steps)) / 255);
                                    high--;
                                }
                            }
                            else
                            {
                                colors[(int)(x + t.Width / 2 + (high + t.Height / 2) * t.Width)] = Color.White;
                            }
                            // Fills from the edge to the centre row. With fade, distance blends th
                            // and tw by the pixel's angle to approximate the edge, and brightness
                            // is (distance - |v|)/distance.
                            if (fill)
                            {
                                for (int y = high; y >= 0; y--)
                                {
                                    Color c = Color.White;
                                    if (fade)
                                    {
                                        Vector2 v = new Vector2(x, y);
                                        float angle2 = OddsNEnds.ATan(v);
                                        float xweight = (float)Math.Abs((Math.Cos(angle2) / (Math.Abs(Math.Cos(angle2)) + Math.Abs(Math.Sin(angle2)))));
                                        float yweight = (float)Math.Abs((Math.Sin(angle2) / (Math.Abs(Math.Cos(angle2)) + Math.Abs(Math.Sin(angle2)))));
                                        float distance = th * xweight + tw * yweight;
                                        float hyp = distance - v.Length();


                                        c = new Color((Color.White.R * (hyp / distance)) / 255,
                                    (Color.White.G * (hyp / distance)) / 255, (Color.White.B * (hyp / distance)) / 255, Color.White.A);
                                    }
                                    colors[(int)(x + t.Width / 2 + (y + t.Height / 2) * t.Width)] = c;
                                }
                            }
                            // The upper half uses height Size/2 + h, so a negative h flattens it.
                            // For example, Size 60 at angle 0 reaches 30 px down and 32 px up.
                            th = Size / 2;
                            th += (int)heighthypotenuse;
                            high = -(int)(Math.Sqrt(Math.Pow(tw, 2) * Math.Pow(th, 2) * (Math.Pow(tw, 2) - Math.Pow(x, 2))) /
                                Math.Pow((tw + .0001f), 2));

                            if (outline)
                            {
                                for (int y = 0; y < Steps; y++)
                                {
                                    colors[(int)(x + t.Width / 2 + (high + t.Height / 2) * t.Width)] =
                                        new Color((Color.White.R * (borderPercent + (1 - borderPercent) / Steps * y)) / 255,
                                    (Color.White.G * (borderPercent + (1 - borderPercent) / Steps * y)) / 255, (Color.White.B * (borderPercent + (1 - borderPercent) / Steps * y)) / 255,
                                    (Color.White.A * ((float)y / Steps)) / 255);
                                    high++;
                                }
                            }
                            else
                            {
                                colors[(int)(x + t.Width / 2 + (high + t.Height / 2) * t.Width)] = Color.White;
                            }
                            if (fill)
                            {
                                // Fills from the upper edge down to row -1, which meets the lower
                                // half's fill from row 0.
                                for (int y = high; y < 0; y++)
                                {
                                    Color c = Color.White;
                                    if (fade)
                                    {
                                        Vector2 v = new Vector2(x, y);
                                        float angle2 = OddsNEnds.ATan(v);
                                        float xweight = (float)Math.Abs((Math.Cos(angle2) / (Math.Abs(Math.Cos(angle2)) + Math.Abs(Math.Sin(angle2)))));
                                        float yweight = (float)Math.Abs((Math.Sin(angle2) / (Math.Abs(Math.Cos(angle2)) + Math.Abs(Math.Sin(angle2)))));
                                        float distance = th * xweight + tw * yweight;
                                        float hyp = distance - v.Length();


                                        c = new Color((Color.White.R * (hyp / distance)) / 255,
                                    (Color.White.G * (hyp / distance)) / 255, (Color.White.B * (hyp / distance)) / 255, Color.White.A);
                                    }
                                    colors[(int)(x + t.Width / 2 + (y + t.Height / 2) * t.Width)] = c;
                                }
                            }
                        }
                        // The pixel array is kept in OddsNEnds.Pixels under the texture, and the
                        // frame goes into the shared cache row.
                        t.SetData(colors);
                        OddsNEnds.Pixels.AddOrUpdate(t, colors);
                        tempanimations[i] = t;
                        Animations.Textures[(int)((size / 20) - 1), i] = tempanimations[i];
                    }

                    #endregion
                }
            }
            return tempanimations;
        }

        #region TwoTakes

        /// <summary>
        /// On first call the raw size is still 0, so appearance is chosen from the seeded Random.
        /// Player cells start at 50. Other cells start at Next(1,8)*10 with the default bounds, so
        /// 10 to 70. A non-null s overrides either. Textures are then built and, if asked and the
        /// list is empty, circles are generated.
        /// </summary>
        public void GenerateComplexAmoebaTakeTwo(GraphicsDevice graphics, int AnimationLength, float? s, bool GenerateCircles)
        {
            this.graphics = graphics;

            if (Size == 0)
            {
                if (Player)
                    size = 50;
                else size = random.Next((int)(SizeBounds.Low / 10), (int)(SizeBounds.High / 10)) * 10;
                if (s != null)
                    size = (float)s;
                StartingSize = size;
                // For example, size 50 gives 16.
                StartingGrowth = (int)(Size / 3);
                GravityStrength = random.Next((int)GravityStrengthBounds.Low, (int)GravityStrengthBounds.High);

                borderPercent = random.Next(40, 80) / 100f;

                // Each colour channel is 128 to 255 and alpha is 196 to 255.
                FillColor = new Color(random.Next(128, 256) / 255f, random.Next(128, 256) / 255f,
                                    random.Next(128, 256) / 255f, (float)random.Next(196, 256) / 255);

                fade = true;
                outline = true;
                fill = true;
            }
            if (Animation == null)
                Animation = new Texture2D[AnimationLength];
            // For a player in Grow mode the cache row is cleared first (except on game over), so
            // the frames are rebuilt at TextureSizeForGrowth.
            if (Animations.Mode == GameMode.Grow && Player)
            {
                if (Animations.gameMenu != GameMenu.GameOver)
                    for (int i = 0; i < AnimationLength; i++)
                    {

                        Animations.Textures[(int)((size / 20) - 1), i] = null;
                    }
                Animation = GenerateTextures(TextureSizeForGrowth, Content);
            }
            else if (Size < 30)
            {
                // Small cells are built and cached as if size 30, at a 60 px texture, and then get
                // their real size back.
                float realSize = size;
                size = 30;
                Animation = GenerateTextures(60, Content);
                size = realSize;
            }
            else Animation = GenerateTextures((int)Size * 2, Content);
            // Lets the Texture getter stop waiting.
            DoneGenerating = true;

            if (Circles.Count == 0 && GenerateCircles)
                GenerateRandomCircles();

        }

        /// <summary>
        /// One circle per 150 units of body area; for example, an area of 2997 gives 19. Afterwards
        /// Size is set so the body's area matches the circles.
        /// </summary>
        void GenerateRandomCircles()
        {
            int count;
            var circleArea = 0f;

            count = (int)(TotalArea / 150f);
            var CircleSize = Animations.SizeBounds;
            // Circle sizes are set to 4..12 while circles are generated, and the old bounds are
            // restored after the loop.
            Animations.SizeBounds = new OddsNEnds.DualAnswer(4, 12);

            for (int i = 0; i < count; i++)
            {
                GeneratedCircle g = new GeneratedCircle();
                g.Generate(FillColor, random, SizeRect, graphics);
                OddsNEnds.DualAnswer MinMax = FetchY((int)g.Position.X, 0);
                // Each circle is moved toward the cell's centre line one pixel at a time until it
                // fits at least 3 pixels inside the outline. Within a pixel of it, it is generated
                // again.
                while (!(g.Top >= MinMax.Low + 3 && g.Bottom <= MinMax.High - 3))
                {
                    if (Math.Abs(g.Position.Y - Position.Y) >= 1)
                        g.Position.Y -= 1 * Math.Abs(g.Position.Y - Position.Y) / (g.Position.Y - Position.Y);
                    else
                    {
                        g.Generate(FillColor, random, Rect, graphics);
                        MinMax = FetchY((int)g.Position.X, 0);
                    }
                }

                Circles.Add(g);
                circleArea += (float)(Math.Pow((g.Size / 2), 2) * Math.PI);
            }
            Animations.SizeBounds = CircleSize;

            // This local is the h term of TotalArea, not the growth property.
            var growth = (this.growth / 12f + 1f) - (float)Math.Sin(Math.PI / 2f) * (this.growth / 2f);
            // Solves TotalArea for Size with circleArea*3+10 as the target area. The factor 3 makes the
            // body about three times the summed circle area, so the inner circles cover roughly a
            // third of it.
            Size = (float)(0.63662 * (2.12058 * Math.Sqrt(Math.Pow(growth, 2) + 0.698623 * (circleArea * 3f + 10)) + 0.549779 * growth));
        }

        #endregion

        /// <summary>
        /// For raw size over 34, walks the circles from a random index with wraparound. It passes
        /// over the first body circle it meets and shrinks the next one wider than 6 by 0.1, then
        /// lowers the body area by three times the area lost and returns true. For example, a
        /// diameter of 10 going to 9.9 loses about 1.56 and the body loses about 4.69. It returns
        /// false if no circle shrinks.
        /// </summary>
        public bool ConsumeInternalCircles()
        {
            if (size > 34)
            {
                bool skippedFirst = false;
                int first = random.Next(0, Circles.Count);
                int step = 0;
                bool done = false;
                while (!done)
                {
                    if (Circles[first + step].GetType() == typeof(GeneratedCircle))
                    {
                        if (!skippedFirst)
                            skippedFirst = true;
                        else if (Circles[first + step].Size > 6)
                        {

                            var s = (float)(Math.Pow(Circles[first + step].Size / 2, 2) * Math.PI -
                                Math.Pow((Circles[first + step].Size - .1f) / 2, 2) * Math.PI);
                            Circles[first + step].Size -= .1f;

                            //Recalc size
                            var growth = (this.growth / 12f + 1f) - (float)Math.Sin(Math.PI / 2f) * (this.growth / 2f);
                            Size = (float)(0.63662 * (2.12058 * Math.Sqrt(Math.Pow(growth, 2) + 0.698623 * (TotalArea - s * 3f)) + 0.549779 * growth));

                            return true;
                        }
                    }
                    // Stops once the walk reaches the index just before the starting one.
                    if (step + first == first - 1)
                    {
                        done = true;
                        continue;
                    }
                    step++;
                    // Past the end of the list, step wraps so first + step is 0. Starting at 0
                    // means the whole list has been seen.
                    if (first + step > Circles.Count - 1)
                    {
                        step = -first;
                        if (first == 0) done = true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region Poisonbullets

        /// <summary>
        /// Adds the incoming poison and then drops up to CirclesRemovedWithPoison body circles from
        /// the front of the list, each of which shrinks Size. It also slows the cell this frame and
        /// makes it non-passive.
        /// </summary>
        public void AddHostilePoison(PoisonCircle p)
        {
            lock (Circles)
                Circles.Add(p);
            int removed = 0;
            for (int i = 0; i < Circles.Count; i++)
            {

                if (Circles[i].GetType() == typeof(GeneratedCircle))
                {
                    RemoveGeneratedCircle((GeneratedCircle)Circles[i]);
                    removed++;
                    if (removed == CirclesRemovedWithPoison)
                        break;
                }

            }

            AccelAdjustmentPercent += AccelAdjustmentStep;
            Passive = false;
        }

        public void AddNonHostilePoison(PoisonCircle pc)
        {
            float angle = OddsNEnds.ATan(pc.Position - new Vector2(Rect.Center.X, Rect.Center.Y));
            // Stored relative to the current orbit phase, so the placement in UpdateCircles
            // (GravityRotation + Rotation, with Forward 1) starts at the angle where the poison
            // was caught.
            pc.Rotation = angle - GravityRotation;
            Circles.Add(pc);
        }

        #endregion

        #region GeneratedCircleMethods

        /// <summary>
        /// The body grows by three times the added circle's area; for example, a diameter of 8 adds
        /// about 150.8. The Size setter may then start halving or splitting.
        /// </summary>
        public void AddGeneratedCircle(GeneratedCircle c)
        {
            var growth = (this.growth / 12f + 1f) - (float)Math.Sin(Math.PI / 2f) * (this.growth / 2f);
            Size = (float)(0.63662 * (2.12058 * Math.Sqrt(Math.Pow(growth, 2) + 0.698623 * (TotalArea + Math.Pow(c.Size / 2, 2) * Math.PI * 3)) + 0.549779 * growth));
            Circles.Add(c);
        }

        public void RemoveGeneratedCircle(GeneratedCircle c)
        {
            lock (Circles)
                Circles.Remove(c);
            var growth = (this.growth / 12f + 1f) - (float)Math.Sin(Math.PI / 2f) * (this.growth / 2f);
            // The body shrinks by 2.9 times the removed circle's area.
            Size = (float)(0.63662 * (2.12058 * Math.Sqrt(Math.Pow(growth, 2) + 0.698623 * (TotalArea - Math.Pow(c.Size / 2, 2) * Math.PI * 2.9f)) + 0.549779 * growth));
            // When every remaining circle is a held poison, or none remain, Size becomes 1, which
            // raises RemoveEvent.
            if (Circles.Count - Poisons == 0) Size = 1;
        }

        #endregion

        #region Weapons

        /// <summary>
        /// A poison within the orbit radius of the centre is caught as a held poison if fewer than
        /// MaxPoisons are held. Returns whether it was caught.
        /// </summary>
        public bool CircularCollide(PoisonCircle p)
        {
            if ((p.Position - new Vector2(Rect.Center.X, Rect.Center.Y)).Length() < GravityRing && Poisons < MaxPoisons)
            {
                AddNonHostilePoison(p);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Creates a hostile size-10 poison at Position moving along the normalised direction at
        /// AtkFiringPower, owned by this cell and kept in ShotPoisons. Returns null until
        /// FireFrames exceeds AtkSpeed.
        /// </summary>
        public PoisonCircle FinalStageShoot(Vector2 Direction)
        {
            Direction = OddsNEnds.NormalizeWithoutNA(Direction);
            if (FireFrames > AtkSpeed)
            {
                PoisonCircle c = new PoisonCircle();
                c.velocity = Direction * AtkFiringPower;
                c.Generate(random, Position, graphics);
                c.Fill = true;
                c.Size = 10;
                c.Sender = this;
                c.Hostile = true;
                ShotPoisons.Add(c);
                FireFrames = 0;
                return c;
            }
            return null;
        }

        /// <summary>
        /// Fires the first held poison in list order. It is placed on the orbit along Direction and
        /// moves at Direction*FiringPower. Direction is not normalised here, so its length scales
        /// both. The poison leaves Circles and takes this cell's Seed.
        /// </summary>
        public PoisonCircle Shoot(Vector2 Direction)
        {
            // FireFrames resets only when a poison is found, so a try with none held does not
            // start a new wait.
            if (FireFrames > 30 / FiringSpeed)
            {
                float angle = OddsNEnds.ATan(Direction);

                Direction *= FiringPower;

                lock (Circles)
                    for (int i = 0; i < Circles.Count; i++)
                    {
                        Circle c = Circles[i];
                        if (c.GetType() == typeof(PoisonCircle) && !((PoisonCircle)c).Hostile)
                        {
                            FireFrames = 0;
                            ((PoisonCircle)c).Hostile = true;

                            c.Position = ((GravityRing * (Direction / FiringPower))) + Position;
                            c.velocity = Direction;
                            Circles.Remove(c);
                            ((PoisonCircle)c).Seed = Seed;
                            return (PoisonCircle)c;
                        }
                    }
                return null;
            }
            else return null;
        }

        #endregion

        #region Collision areas

        /// <summary>
        /// Gives the top (Low) and bottom (High) of the outline at world x for the given frame.
        /// Half width is Size/2 - 0.85h. Height is Size/2 below the centre and Size/2 + h above it.
        /// For example, Size 60 with growth 20 at frame 0 gives High = Y+30 and Low = Y-32.67 at
        /// the centre column.
        /// </summary>
        public OddsNEnds.DualAnswer FetchY(float x, int Frame)
        {
            x -= Position.X;
            OddsNEnds.DualAnswer MinMax;
            if (!splitting)
            {
                float angle = Frame * (MathHelper.TwoPi / Animation.Length);

                var heighthypotenuse = ((StartingGrowth / 12f + 1f) - (float)Math.Sin(angle) * (StartingGrowth / 2f));
                var th = Size / 2 - heighthypotenuse * 0.85f;
                var tw = Size / 2;
                // Beyond the half width the square root is of a negative number and gives NaN, so
                // the comparisons in UpdateCircles are false and no adjustment happens.
                MinMax.High = (float)(Position.Y + Math.Sqrt(Math.Pow(th, 2) * Math.Pow(tw, 2) * (Math.Pow(th, 2) - Math.Pow(x, 2))) /
            Math.Pow((th + .0001f), 2));

                tw += heighthypotenuse;
                MinMax.Low = (float)(Position.Y - Math.Sqrt(Math.Pow(th, 2) * Math.Pow(tw, 2) * (Math.Pow(th, 2) - Math.Pow(x, 2))) /
            Math.Pow((th + .0001f), 2));
            }
            else
            {
                // While splitting, the daughter on x's side is used. x is measured from that
                // daughter's centre and limited to its radius so the root stays real, and the
                // chord bounds are truncated to whole numbers. Only this branch ignores Frame and
                // uses currentAnim.
                var j = 0;
                if (x > 0) j = 1;
                Vector2[] Translation = new Vector2[2];
                var completedsize = (float)Math.Sqrt((TotalArea / 2) / Math.PI) * 2;
                Translation[1] = new Vector2(completedsize / 2f * (currentAnim + 2) / Animation.Length, 0);
                Translation[0] = -Translation[1];
                var CurrentSize = size - (size - completedsize) * ((float)currentAnim / Animation.Length);
                x -= Translation[j].X;
                if (Math.Abs(x) > CurrentSize / 2)
                    x = Math.Abs(x) / x * (CurrentSize / 2);
                MinMax.High = (int)(Position.Y + Math.Sqrt((Math.Pow(CurrentSize / 2, 2) - Math.Pow(x, 2))));
                MinMax.Low = (int)(Position.Y - Math.Sqrt((Math.Pow(CurrentSize / 2, 2) - Math.Pow(x, 2))));
            }
            return MinMax;
        }

        /// <summary>
        /// Gives the left (Low) and right (High) edges at world y. Half width is Size/2 - 0.85h.
        /// Above the centre the height is Size/2 + h, matching FetchY. CurrentX only chooses the
        /// daughter while splitting.
        /// </summary>
        public OddsNEnds.DualAnswer FetchX(float y, float CurrentX, int Frame)
        {
            y -= Position.Y;
            OddsNEnds.DualAnswer MinMax;
            if (!splitting)
            {
                float angle = Frame * (MathHelper.TwoPi / Animation.Length);

                var heighthypotenuse = ((StartingGrowth / 12f + 1f) - (float)Math.Sin(angle) * (StartingGrowth / 2f));
                var th = Size / 2 - heighthypotenuse * 0.85f;
                var tw = Size / 2;

                if (y < 0) tw += heighthypotenuse;

                // Ellipse edge at height y: th*sqrt(tw² - y²)/tw from the centre.
                MinMax.High = (float)(Position.X + Math.Sqrt(Math.Pow(th, 2) * Math.Pow(tw, 2) - Math.Pow(th, 2) * Math.Pow(y, 2)) / tw);

                MinMax.Low = (float)(Position.X - Math.Sqrt(Math.Pow(th, 2) * Math.Pow(tw, 2) -
                    Math.Pow(th, 2) * Math.Pow(y, 2)) / tw);
            }
            else
            {
                var j = 0;
                if (CurrentX - Position.X > 0) j = 1;
                Vector2[] Translation = new Vector2[2];
                var completedsize = (float)Math.Sqrt((TotalArea / 2) / Math.PI) * 2;
                Translation[1] = new Vector2(completedsize / 2f * (currentAnim + 2) / Animation.Length, 0);
                Translation[0] = -Translation[1];
                var CurrentSize = size - (size - completedsize) * ((float)currentAnim / Animation.Length);
                y -= Translation[j].Y;
                // Limits y to the daughter's radius so the root stays real. The daughter's
                // horizontal offset is then added to both edges.
                if (Math.Abs(y) > CurrentSize / 2)
                    y = Math.Abs(y) / y * (CurrentSize / 2);
                MinMax.High = (int)(Position.X + Math.Sqrt((Math.Pow(CurrentSize / 2, 2) - Math.Pow(y, 2))) + Translation[j].X);
                MinMax.Low = (int)(Position.X - Math.Sqrt((Math.Pow(CurrentSize / 2, 2) - Math.Pow(y, 2))) + Translation[j].X);
            }
            return MinMax;
        }

        #endregion
    }
}
