/*
 * Groups GeneratedAmoeba bodies into one moving cluster. Stat setters push each value down to the
 * members, and the velocity setter scales input by Acceleration, caps it and derives Rotation.
 * Update moves the cluster, steps a shared animation index, pushes overlapping members apart,
 * updates each member, then recentres the cluster on the members' mean position before updating
 * any Colony. Collision, shooting and consumption try members one at a time and stop at the first
 * that succeeds. Members join through AddAmoeba, which hooks their split and remove events; a
 * split replaces the sender with two half-area members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;

namespace Amoeba
{
    internal class AmoebaCluster
    {
        public Color FillColor;
        public bool HasRanged;
        public bool HasHealingAura;
        public bool Aggressive;
        public AmoebaCluster PursuingCluster;
        public bool IsUnderAttack;
        float speed;
        float attack;
        float range;
        float firingSpeed;
        float firingPower;
        float defense;
        public bool IndividualVelocity;
        public AmoebaColony Colony;
        public AmoebaColony PursuingColony;
        public bool IsPursuingColony;
        public float ColonyHealingRate = .05f;
        public float HalfSpeed = 30;
        /// <summary>
        /// Setting a stat writes it to every member now in Amoebas and then stores it. Members
        /// added later through AddAmoeba are not given it, so stats must be set after the members
        /// exist. Attack, Range, FiringSpeed, FiringPower and Defense follow the same pattern.
        /// </summary>
        public float Speed
        {
            get { return speed; }
            set
            {
                for (int i = 0; i < Amoebas.Count; i++)
                {
                    Amoebas[i].Speed = value;
                }
                speed = value;
            }
        }
        public float Attack
        {
            get { return attack; }
            set
            {
                for (int i = 0; i < Amoebas.Count; i++)
                {
                    Amoebas[i].Atkstrength = value;
                }
                attack = value;
            }
        }
        public float Range
        {
            get { return range; }
            set
            {
                for (int i = 0; i < Amoebas.Count; i++)
                {
                    Amoebas[i].AtkRange = value;
                }
                range = value;
            }
        }
        public float FiringSpeed
        {
            get { return firingSpeed; }
            set
            {
                for (int i = 0; i < Amoebas.Count; i++)
                {
                    Amoebas[i].AtkSpeed = value;
                }
                firingSpeed = value;
            }
        }
        public float FiringPower
        {
            get { return firingPower; }
            set
            {
                for (int i = 0; i < Amoebas.Count; i++)
                {
                    Amoebas[i].AtkFiringPower = value;
                }
                firingPower = value;
            }
        }
        public float Defense
        {
            get { return defense; }
            set
            {
                for (int i = 0; i < Amoebas.Count; i++)
                {
                    Amoebas[i].Defense = value;
                }
                defense = value;
            }
        }
        bool isplayer;
        /// <summary>
        /// The flag is stored and also copied to each current member's Player; Update, Draw and
        /// RemoveAmoeba branch on it.
        /// </summary>
        public bool isPlayer
        {
            get { return isplayer; }
            set
            {
                isplayer = value;
                for (int i = 0; i < Amoebas.Count; i++)
                {
                    Amoebas[i].Player = value;
                }
            }
        }
        public Vector2 PlayerOffset;
        public float Rotation;

        public List<GeneratedAmoeba> Amoebas = new List<GeneratedAmoeba>();
        public Vector2 Position;
        protected Vector2 Velocity;
        int Frame;
        int currentAnim;
        /// <summary>
        /// Reads the first member, so it is only valid while at least one member exists; Update
        /// checks Count before using it.
        /// </summary>
        private int AnimationLength
        {
            get { return Amoebas[0].Animation.Length; }
        }
        float VelocityDecrease = .98f;
        /// <summary>
        /// The incoming value is multiplied by Acceleration and kept only if the result is shorter
        /// than MaxVelocity, a cap skipped during PursueAndDestroy. Accelerating is set even when
        /// the value is rejected, so the animation still steps on the next Update.
        /// </summary>
        public Vector2 velocity
        {
            get
            {
                return Velocity;
            }
            set
            {
                Accelerating = true;
                value *= Acceleration;
                if (value.Length() < MaxVelocity || Animations.Stage == GameStage.PursueAndDestroy)
                {
                    Velocity = value;

                    // Rotation 0 faces negative Y: (0,-1) gives atan(0) = 0, (0,1) gives atan(0)+π
                    // = π, and a horizontal velocity gives ±π/2. A zero velocity falls through to
                    // -π/2.
                    if (Velocity.Y != 0)
                        if (Velocity.Y > 0)
                            Rotation = (float)Math.Atan(-Velocity.X / Velocity.Y) + (float)Math.PI;
                        else
                            Rotation = (float)(Math.Atan(-Velocity.X / Velocity.Y));
                    else
                        if (Velocity.X > 0)
                            Rotation = (float)Math.PI / 2;
                        else
                            Rotation = -(float)Math.PI / 2;
                }
            }
        }
        public float AccelAdjustmentPercent;
        bool Accelerating;
        public System.Random random;

        float MaxVelocity = 10;
        float acceleration = .1f;
        /// <summary>
        /// During PursueAndDestroy the base rate is multiplied by Speed, so Speed 3 turns 0.1 into
        /// 0.3.
        /// </summary>
        public float Acceleration
        {
            get
            {
                if (Animations.Stage == GameStage.PursueAndDestroy)
                    return acceleration * Speed;
                else
                    return acceleration;
            }
            set { acceleration = value; }
        }
        public bool CircleUpdate = true;

        /// <summary>
        /// Starts at a random member and walks forward, wrapping to index 0 after the end, until
        /// one member consumes. Once every member has been tried, it returns false. With four
        /// members and a start of 2, the order is 2, 3, 0, 1.
        /// </summary>
        public bool ConsumeInternalCircles()
        {
            int i = random.Next(0, Amoebas.Count);
            int x = 0;
            while (!Amoebas[i + x].ConsumeInternalCircles())
            {
                if (x + i == i - 1)
                    return false;
                x++;

                if (i + x > Amoebas.Count - 1)
                {
                    x = -i;
                    if (i == 0)
                        return false;
                }
            }
            return true;
        }
        public int Seed;
        Microsoft.Xna.Framework.Content.ContentManager Content;
        /// <summary>
        /// The seed feeds random, which picks the starting member for shooting and consumption, so
        /// one seed replays the same choices. Content is kept for building members during splits.
        /// </summary>
        public AmoebaCluster(int Seed, ContentManager Content)
        {
            this.Content = Content;
            this.Seed = Seed;
            random = new System.Random(Seed);
        }

        public void Update()
        {
            if (!IndividualVelocity)
            {
                // AccelAdjustmentPercent damps only this frame's movement: 0.25 moves the cluster
                // by 75% of Velocity. It is reset to 0 at the end of Update.
                Position += Velocity * (1 - AccelAdjustmentPercent);
                // The animation steps on any frame where velocity was set. Otherwise it keeps
                // stepping every second Update until the cycle is back at index 0, so a stopped
                // cluster finishes its cycle.
                if (Accelerating || (Frame > 1 && currentAnim != 0))
                {
                    Frame = 0;
                    currentAnim++;
                    if (Amoebas.Count > 0 && currentAnim > AnimationLength - 1)
                        currentAnim = 0;
                }
                Frame++;
                Accelerating = false;
            }
            Vector2 mean = Vector2.Zero;
            lock (Amoebas)
            {
                for (int i = 0; i < Amoebas.Count; i++)
                {
                    GeneratedAmoeba amoeba = Amoebas[i];
                    // Positions are compared relative to each member's ParentPos. A member closer
                    // to another than the summed Sizes divided by 1.3 gets a MovingPosition
                    // exactly the summed Sizes from that neighbour, and only the first such
                    // neighbour counts. Sizes 10 and 10 trigger below about 15.4 and target 20.
                    // Without an overlap, MovingPosition stays zero.
                    amoeba.MovingPosition = Vector2.Zero;
                    for (int x = 0; x < Amoebas.Count; x++)
                    {
                        if (x != i)
                        {
                            GeneratedAmoeba g = Amoebas[x];
                            Vector2 pos = amoeba.Position - amoeba.ParentPos;
                            Vector2 center = g.Position - g.ParentPos;
                            if (((pos - center).Length() < (amoeba.Size + g.Size) / 1.3f))
                            {
                                // Identical positions give no direction, so pos is nudged by (1,1)
                                // and the push runs along the diagonal.
                                if (pos - center == Vector2.Zero)
                                    pos = center + new Vector2(1, 1);
                                Vector2 apart = pos - center;
                                apart = OddsNEnds.NormalizeWithoutNA(apart);
                                amoeba.MovingPosition = center + apart * (g.Size + amoeba.Size);

                                break;
                            }
                        }
                    }
                    // In shared mode each member takes the cluster's animation index and, unless
                    // splitting, the cluster's heading.
                    if (!IndividualVelocity)
                    {
                        amoeba.currentAnim = currentAnim;
                        amoeba.Update(Position, Velocity * (1 - AccelAdjustmentPercent), false, CircleUpdate);
                        if (!amoeba.Splitting)
                            amoeba.Rotation = this.Rotation;
                    }
                    else
                    {
                        // A member chasing a target more than 200 units away moves 10% of the way
                        // toward its MovingPosition each frame, in coordinates relative to the
                        // cluster Position.
                        if (amoeba.PursuingAmoeba != null && (amoeba.PursuingAmoeba.Position - amoeba.Position).Length() > 200)
                            if (amoeba.MovingPosition != Vector2.Zero)
                                amoeba.Position = amoeba.Position - Position + ((amoeba.MovingPosition - (amoeba.Position - Position)) * .1f);
                        amoeba.Update(Position, Vector2.Zero, true, CircleUpdate);
                    }
                    mean += Amoebas[i].Position;

                }
                // Each member's ParentPos becomes the mean. Its Position becomes its old Position
                // minus twice the mean plus the old cluster Position, and the cluster Position
                // becomes the mean.
                mean /= Amoebas.Count;
                for (int i = 0; i < Amoebas.Count; i++)
                {
                    Amoebas[i].ParentPos = mean;
                    Amoebas[i].Position = Amoebas[i].Position - mean - (mean - Position);
                }
                Position = mean;
            }
            AccelAdjustmentPercent = 0;
            // Only the player's cluster slows down here: Velocity shrinks by 2% per Update, to
            // about half after 35 updates.
            if (isPlayer)
                Velocity *= VelocityDecrease;


            if (Colony != null)
                Colony.Update();
        }

        public void Draw(SpriteBatch sb, Vector2 Offset)
        {
            if (isPlayer)
            {
                // The player's cluster centres the camera on itself: at (1000,500) in a 1280x720
                // viewport the offset is (360,140), so it draws mid-screen.
                Viewport v = sb.GraphicsDevice.Viewport;
                PlayerOffset = new Vector2();
                PlayerOffset = Position;
                PlayerOffset.X -= v.Width / 2f;
                PlayerOffset.Y -= v.Height / 2f;
                Offset = PlayerOffset;

            }
            // Same lock as Update and RemoveAmoeba, so members are not added or removed mid-draw
            // through those paths.
            lock (Amoebas)
            {
                for (int i = 0; i < Amoebas.Count; i++)
                {
                    Amoebas[i].Draw(sb, Offset);
                }
            }
            if (Colony != null)
            {
                Colony.Draw(sb, Offset);
            }
        }
        /// <summary>
        /// Splitting or halving members are skipped, and the first member reporting contact ends
        /// the search with true.
        /// </summary>
        public bool CircularCollide(PoisonCircle p)
        {
            for (int i = 0; i < Amoebas.Count; i++)
            {
                GeneratedAmoeba amoeba = Amoebas[i];
                if (!amoeba.Splitting && !this.Amoebas[i].Halving && amoeba.CircularCollide(p))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The circle's exact runtime type picks the branch, so subclasses of GeneratedCircle or
        /// PoisonCircle match neither. A cheap distance test (centres closer than twice the member
        /// Size) gates the per-pixel test. The first member that hits takes the circle, as food or
        /// as hostile poison.
        /// </summary>
        public bool CircleCollision(Circle g)
        {
            int i;
            GeneratedAmoeba amoeba;
            if (g.GetType() == typeof(GeneratedCircle))
            {
                for (i = 0; i < Amoebas.Count; i++)
                {
                    amoeba = Amoebas[i];
                    if (!amoeba.Splitting && !this.Amoebas[i].Halving && (((amoeba.Position - g.Position).Length() < amoeba.Size * 2)) && OddsNEnds.IsColiidingPerPixel(amoeba.Texture, amoeba.CollideRect, amoeba.Rotation, g.Texture, g.CollideRect, 0))
                    {
                        amoeba.AddGeneratedCircle((GeneratedCircle)g);
                        return true;
                    }
                }
            }
            else
                if (g.GetType() == typeof(PoisonCircle))
                {
                    for (i = 0; i < Amoebas.Count; i++)
                    {
                        amoeba = Amoebas[i];
                        if (!amoeba.Splitting && !this.Amoebas[i].Halving && (((amoeba.Position - g.Position).Length() < amoeba.Size * 2)) && OddsNEnds.IsColiidingPerPixel(amoeba.Texture, amoeba.CollideRect, amoeba.Rotation, g.Texture, g.CollideRect, 0))
                        {
                            amoeba.AddHostilePoison((PoisonCircle)g);
                            return true;
                        }
                    }
                }
            return false;
        }
        /// <summary>
        /// Tries each member once, starting at a random index and wrapping. With three members and
        /// a start of 1, the order is 1, 2, 0. When x comes back to 0, the walk has returned to the
        /// start. Returns null if there are no members or none yields a shot.
        /// </summary>
        public PoisonCircle Shoot(Vector2 direction)
        {
            if (Amoebas.Count > 0)
            {
                int i = random.Next(0, Amoebas.Count);
                int x = 0;
                PoisonCircle p = Amoebas[i].Shoot(direction);
                if (p != null)
                    return p;
                x++;
                while (x != 0)
                {
                    if (x + i < Amoebas.Count)
                    {
                        p = Amoebas[i + x].Shoot(direction);
                        if (p != null)
                            return p;
                        x++;
                    }
                    else
                        x = -i;
                }
            }
            return null;
        }
        /// <summary>
        /// ParentPos is set to the cluster Position before the member joins. The event hooks let
        /// the member later replace itself with two halves or drop out of the list.
        /// </summary>
        public void AddAmoeba(GeneratedAmoeba a)
        {
            a.ParentPos = Position;
            Amoebas.Add(a);
            a.SplitEvent += new GeneratedAmoeba.Split(a_SplitEvent);
            a.RemoveEvent += new GeneratedAmoeba.Remove(RemoveAmoeba);
        }
        public void RemoveAmoeba(GeneratedAmoeba a)
        {
            lock (Amoebas)
            {
                Amoebas.Remove(a);
                // Losing the last member of the player's cluster switches the game menu to
                // GameOver.
                if (isPlayer)
                    if (Amoebas.Count == 0)
                        Animations.gameMenu = GameMenu.GameOver;
            }
        }
        void a_SplitEvent(GeneratedAmoeba Sender, List<Circle>[] c)
        {
            Vector2[] Pos = new Vector2[2];
            // Each child gets half the sender's area: diameter = sqrt(TotalArea/2/π)·2, so
            // TotalArea 200π gives size 20. AnimationLength reads the first member, and the sender
            // is still listed at this point.
            float size = ((float)Math.Sqrt(Sender.TotalArea / 2 / Math.PI) * 2);
            // Children sit at ±size/2·(L+1)/L along the sender's heading, where L is
            // AnimationLength; with size 20 and L = 4 that is ±12.5.
            Pos[1] = new Vector2(size / 2 * (AnimationLength - 1 + 2) / AnimationLength, 0);
            Pos[0] = -Pos[1];
            for (int i = 0; i < 2; i++)
            {
                GeneratedAmoeba g = new GeneratedAmoeba(Pos[i], Sender.Seed, Sender.graphics, AnimationLength, Content);
                // The offset is rotated by the sender's Rotation and made relative to the cluster
                // Position, the frame member Positions use.
                g.Position = new Vector2(Pos[i].X * (float)Math.Cos(Sender.Rotation), Pos[i].X * (float)Math.Sin(Sender.Rotation)) + Sender.Position - Position;
                g.Player = isPlayer;
                g.Animation = Sender.Animation;
                g.SplitAnimations = Sender.SplitAnimations;
                g.Update(Position, Vector2.Zero, false, true);
                AddAmoeba(g);
                // Size and Circles are assigned after the body is generated, so each child ends
                // with the split size and its own half c[i] of the sender's circles.
                g.GenerateComplexAmoebaTakeTwo(g.graphics, g.Animation.Length, null, true);
                g.FillColor = this.FillColor;
                g.Size = size;
                g.Circles = c[i];
            }
            // The sender leaves the list directly rather than through RemoveAmoeba, so no GameOver
            // check runs here.
            Amoebas.Remove(Sender);

        }
    }
}
