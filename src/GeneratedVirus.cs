/*
 * Paints a 20-frame animated creature and an electric overlay into textures while the game runs,
 * then moves it, animates it and draws it every tick. The constructor builds the body frames, the
 * shared wave frames and the lightning frames through GenerateVirus and GenerateLightningCover.
 * Each GenerateVirus call also rewrites the static BackAnimation spike frames. All frame arrays
 * are static, so every instance shares them and a new instance replaces the body frames of the one
 * before it. Update advances Frame and Position from the stage and the game-over state, CheckStage
 * switches to the wave frames once the stage passes zero, and Draw stacks the layers for the
 * current frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Amoeba
{
    /// <summary>
    /// Each instance holds its position, motion, tint, hit count and current frame, while the
    /// textures live in static fields.
    /// </summary>
    class GeneratedVirus
    {
        /// <summary>
        /// Uses the current frame's size times Scale. X and Y hold Position, the sprite's centre as
        /// Draw places it and as OddsNEnds.IsColiidingPerPixel reads it.
        /// </summary>
        public Rectangle Rect { get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)); } }
        /// <summary>
        /// Gives the current frame's size times Scale. Scale stays 1 in this class, so frames built
        /// at width 128 give 128 by 21.
        /// </summary>
        public float Width { get { return Animation[Frame % Animation.Length].Width * Scale; } }
        public float Height { get { return Animation[Frame % Animation.Length].Height * Scale; } }

        /// <summary>
        /// Applied to every drawn size and to Rect, and nothing in this class changes it from 1.
        /// </summary>
        float Scale = 1;

        public Color FillColor;

        public Vector2 Position;
        /// <summary>
        /// Grows by Speed on every Update, including after game over, while Draw and Rect use
        /// Position.
        /// </summary>
        public Vector2 Offset;
        public float Rotation;
        Random random = new Random();
        /// <summary>
        /// Raised to .015 by CheckStage once the stage exceeds 2.
        /// </summary>
        public float RotationAmount = .01f;
        /// <summary>
        /// Starts at 12 and climbs by .2 on each Update while the stage is above zero, capped at
        /// 20, so it takes about 40 such updates to reach the cap.
        /// </summary>
        public float Speed = 12;

        public Texture2D Texture
        {
            get
            {
                // Repeats the lookup until it returns without throwing. Rect reads its size from
                // here.
                while(true)
                    try { return Animation[Frame]; } catch { }
            }
        }
        /// <summary>
        /// Body frames used by Draw. This is the set generated for this instance until Waves is
        /// set, after which it is BackgroundAnimation.
        /// </summary>
        static Texture2D[] Animation;
        /// <summary>
        /// Body frames generated with Waves on (waveHeight 1, no sine tail), built by the first
        /// instance and kept for all later ones.
        /// </summary>
        static Texture2D[] BackgroundAnimation;
        /// <summary>
        /// Twenty overlay frames built on first construction and reused after that.
        /// </summary>
        static Texture2D[] LightningAnimation;
        int frame;
        private int Frame { get 
            { 
                return frame; 
            } 
            set 
            { 
                // Wraps with a single addition or subtraction of the length. With 20 frames, 20
                // becomes 0 and -1 becomes 19.
                frame = value;
                if (frame < 0)
                    frame += Animation.Length;
                else if (frame >= Animation.Length)
                    frame -= Animation.Length;
                // The whoosh plays each time the loop comes back to frame 0, but not in wave mode.
                if(!Waves && frame == 0)
                    Whoosh.Play();
            } 
        }


        /// <summary>
        /// Shape settings rolled by GenerateVirus for the set it is building. The waves field
        /// decides both how waveHeight is rolled and whether the sine tail is drawn.
        /// </summary>
        int wavesCount;
        float waveHeight;
        int spikes;
        bool waves;

        GraphicsDevice graphics;

        /// <summary>
        /// Order matters: GenerateVirus reads Waves, so waves is false for the body set, true while
        /// the background set is built, and false again afterwards.
        /// </summary>
        public GeneratedVirus(GraphicsDevice graphics, Color FillColor,ContentManager Content)
        {
            this.graphics = graphics;
            this.FillColor = FillColor;
            // The last creature's body frames go, unless they are the kept wave frames.
            if (Animation != null && Animation != BackgroundAnimation)
                foreach (Texture2D texture in Animation) texture.Dispose();
            Animation = GenerateVirus(128);
            waves = true;
            // Only the first instance builds the wave set. Because GenerateVirus also rewrites
            // BackAnimation, the spike layer then comes from this wave pass (waveHeight 1) rather
            // than from the body pass above.
            if(BackgroundAnimation == null)
                BackgroundAnimation = GenerateVirus(128);
            waves = false;
            if(LightningAnimation == null)
                LightningAnimation = GenerateLightningCover(128);
            // With stage 0 neither branch of CheckStage runs, so Speed and RotationAmount keep
            // their defaults.
            CheckStage(0);
            Whoosh = Content.Load<SoundEffect>("Whoosh");
        }

        /// <summary>
        /// Update calls this every tick, so the .2 speed step repeats per frame rather than per
        /// stage change.
        /// </summary>
        public void CheckStage(int stage)
        {
            if (stage > 0)
            {
                // Setting Waves goes through the property, which points Animation at the wave
                // frames.
                if (!Waves)
                {
                    Waves = true;
                }
                if (Speed != 20)
                {
                    Speed += .2f;
                    if (Speed > 20)
                        Speed = 20;
                }
            }
            if (stage > 2)
            {
                RotationAmount = .015f;
            }
        }
        public void Update(int stage)
        {
            CheckStage(stage);
            Offset.X += Speed;
            // After game over the sprite slides left by Speed and its frame stops. Otherwise
            // Rotation steers the vertical drift: Rotation 0.5 at Speed 12 moves it about 5.75
            // pixels per tick.
            if (Animations.gameMenu == GameMenu.GameOver)
                Position.X -= Speed;
            else
                Position.Y += (float)(Math.Sin(Rotation) * Speed);

            if (Animations.gameMenu != GameMenu.GameOver)
                Frame += 1;
        }

        /// <summary>
        /// Whatever value is set, Animation is pointed at BackgroundAnimation. A lightning set is
        /// built from the current frame's width only if none exists yet.
        /// </summary>
        public bool Waves
        {
            get
            {
                return waves;
            }
            set
            {
                waves = value;
                Animation = BackgroundAnimation;
                if (LightningAnimation == null)
                    LightningAnimation = GenerateLightningCover(Animation[Frame].Width);
            }
        }
        /// <summary>
        /// Starts at 3. At zero or below it sets the shared game state to GameOver, which Update
        /// reads to freeze the animation.
        /// </summary>
        public int Hits
        {
            get
            {
                return hits;
            }
            set
            {
                hits = value;
                if (hits <= 0)
                    Animations.gameMenu = GameMenu.GameOver;
            }
        }
        int hits = 3;

        /// <summary>
        /// Every layer is drawn at Position with its origin at the texture's centre, so Position is
        /// the sprite centre and Rotation turns about it. In wave mode the BackAnimation spike
        /// layer goes down first with the body over it; otherwise only the body is drawn. The
        /// lightning overlay, when asked for, is drawn last in untinted white.
        /// </summary>
        public void Draw(SpriteBatch sb, bool lightning)
        {
            if (!Waves)
                sb.Draw(Animation[Frame], new Rectangle((int)Position.X, (int)Position.Y, (int)(Animation[Frame].Width * Scale), (int)(Animation[Frame].Height * Scale)), null, FillColor, Rotation, new Vector2(Animation[Frame].Width / 2, Animation[Frame].Height / 2), SpriteEffects.None, 0);
            else
            {
                sb.Draw(BackAnimation[Frame], new Rectangle((int)Position.X, (int)Position.Y, (int)(BackAnimation[Frame].Width * Scale), (int)(BackAnimation[Frame].Height * Scale)), null, FillColor, Rotation, new Vector2(Animation[Frame].Width / 2, BackAnimation[Frame].Height / 2), SpriteEffects.None, 0);
                sb.Draw(Animation[Frame], new Rectangle((int)Position.X, (int)Position.Y, (int)(Animation[Frame].Width * Scale), (int)(Animation[Frame].Height * Scale)), null, FillColor, Rotation, new Vector2(Animation[Frame].Width / 2, Animation[Frame].Height / 2), SpriteEffects.None, 0);
            }
            if(lightning)
                sb.Draw(LightningAnimation[Frame], new Rectangle((int)Position.X, (int)Position.Y, (int)(LightningAnimation[Frame].Width * Scale), (int)(LightningAnimation[Frame].Height * Scale)), null, Color.White, Rotation, new Vector2(LightningAnimation[Frame].Width / 2, LightningAnimation[Frame].Height / 2), SpriteEffects.None, 0);
        }
        /// <summary>
        /// Spike layer for each of the 20 frames. Every GenerateVirus call overwrites it and
        /// disposes the old textures, so it holds the spikes of the most recent call.
        /// </summary>
        static Texture2D[] BackAnimation = new Texture2D[20];

        /// <summary>
        /// Returns 20 frames of width by width/6 pixels (128 by 21 here) and, as a side effect,
        /// replaces BackAnimation and the rolled shape fields. Each frame is painted into Color
        /// buffers indexed x + y * width: first the spike chevrons for BackAnimation, then the body
        /// (sine tail, front cap, middle, rear cap) for the returned texture.
        /// </summary>
        public Texture2D[] GenerateVirus(int width)
        {
            // A new Random on each call. Next excludes its upper bound, so wavesCount is 2 or 3
            // and spikes is 4 or 5.
            random = new Random();
            wavesCount = random.Next(2, 4);

            // Body sets roll a waveHeight from 0.5 to 0.799, while wave sets use the full 1.
            if (Waves)
                waveHeight = 1;
            else
                waveHeight = random.Next(500, 800) / 1000f;
            spikes = random.Next(4, 6);

            Texture2D[] Animation = new Texture2D[10*2];

            for (int i = 0; i < Animation.Length; i++)
            {
                Animation[i] = new Texture2D(graphics, width, width / 6);
                // Disposes the previous spike texture in this slot before replacing it.
                if (BackAnimation[i] != null)
                    BackAnimation[i].Dispose();
                BackAnimation[i] = new Texture2D(graphics, width, width / 6);
                Color[] Data = new Color[Animation[i].Width * Animation[i].Height];
                Color ColorBase = Color.White;
                float offset = 0;

                float value = 0;

                // value is a triangle over the loop, mapped into 1/6..1. Frame 0 gives 0, then 0.2
                // × 5/6 = 0.167; frame 10 gives 0.5, then 1, then 1.0; frame 15 gives 0.25, then
                // 0.5, then 0.583. It sets the body's height, length and fill.
                value = (float)i / Animation.Length;

                if (value > .5)
                    value = 1 - value;

                value /= .5f;
                value += 0.2f;
                value *= 0.83333333333333333333333f;

                // scale is 2v² folded about 1, so it rises to 1 near v = 0.707 and falls back to 0
                // at v = 1. Frame 0 gives 0.056, frame 15 gives 0.68 and frame 10 gives 0. It
                // drives the sine tail's amplitude and start.
                float scale = (float)Math.Pow(value, 2);

                scale *= 2;

                if (scale > 1)
                    scale = 2 - scale;

                for (int s = 0; s < spikes; s++)
                {

                    float y = Animation[i].Height / 2;
                    int dir = 1;
                    // Each spike tip sits at an evenly spaced x in the left half and drifts 3
                    // pixels left per frame (64 / 20 in integer division), wrapping by 64 when it
                    // goes negative. With 4 spikes, spike 0 at frame 1 starts at -3 and wraps to
                    // 61.
                    offset = Animation[i].Width / 2f / spikes * s - Animation[i].Width / 2 / Animation.Length * i;
                    if (offset < 0)
                        offset += Animation[i].Width / 2;
                    // Two strokes run left from the tip, one down and one up as dir flips, forming
                    // a chevron. Length is height/2 × waveHeight × (64 − offset)/64 and alpha is
                    // offset/64, so spikes further left are longer but fainter: offset 32 with
                    // waveHeight 1 gives 5 pixels at alpha 0.5.
                    for (int wave = 0; wave < 2; wave++)
                    {
                        for (int w = 0; w < Animation[i].Height / 2 * waveHeight * ((Animation[i].Width / 2 - offset) / (Animation[i].Width / 2)); w++)
                        {
                            float x = offset - w;
                            float newY = (int)(y + w * dir);
                            // These bounds keep the pixel and its upper neighbour inside the
                            // buffer; the lower neighbour has its own test.
                            if (x >= 0 && newY >= 1 && newY <= Animation[i].Height - 1)
                            {
                                Data[(int)(x + (int)newY * Animation[i].Width)] = new Color(ColorBase.R, ColorBase.G, ColorBase.B, 1 - (Animation[i].Width / 2 - offset) / (Animation[i].Width / 2));
                                // Neighbours are filled only while still default (fully
                                // transparent), which thickens the stroke into a plus without
                                // overwriting pixels already set. The same pattern repeats for
                                // every outline below.
                                if (newY >= 1 && Data[(int)(x + (int)(newY - 1) * Animation[i].Width)] == default(Color))
                                    Data[(int)(x + (int)(newY - 1) * Animation[i].Width)] = new Color(ColorBase.R, ColorBase.G, ColorBase.B, 1 - (Animation[i].Width / 2 - offset) / (Animation[i].Width / 2));
                                if (newY < Animation[i].Height - 1 && Data[(int)(x + (int)(newY + 1) * Animation[i].Width)] == default(Color))
                                    Data[(int)(x + (int)(newY + 1) * Animation[i].Width)] = new Color(ColorBase.R, ColorBase.G, ColorBase.B, 1 - (Animation[i].Width / 2 - offset) / (Animation[i].Width / 2));
                                if (x >= 1 && Data[(int)(x - 1 + (int)newY * Animation[i].Width)] == default(Color))
                                    Data[(int)(x - 1 + (int)newY * Animation[i].Width)] = new Color(ColorBase.R, ColorBase.G, ColorBase.B, 1 - (Animation[i].Width / 2 - offset) / (Animation[i].Width / 2));
                                if (Data[(int)(x + 1 + (int)newY * Animation[i].Width)] == default(Color))
                                    Data[(int)(x + 1 + (int)newY * Animation[i].Width)] = new Color(ColorBase.R, ColorBase.G, ColorBase.B, 1 - (Animation[i].Width / 2 - offset) / (Animation[i].Width / 2));
                            }
                        }
                        dir *= -1;
                    }
                }
                // The spike buffer is committed and a fresh one is started, so the body never
                // shares pixels with the spike layer.
                BackAnimation[i].SetData(Data);
                Data = new Color[Animation[i].Width * Animation[i].Height];

                // Only non-wave sets get the sine tail. It runs from x = 16 + 16 × scale to 64,
                // with wavesCount cycles over 64 pixels and amplitude 9 × waveHeight × scale
                // around row 11. At frame 10, where scale is 0, it is a flat line on row 11
                // starting at x 16.
                if (!Waves)
                    for (float w = Animation[i].Width / 8 * scale + Animation[i].Width / 8; w < Animation[i].Width / 2; w++)
                    {
                        int y = (int)(waveHeight * scale * (Math.Sin(w / (float)(Animation[i].Width / 2) * 2 * Math.PI * wavesCount) * ((Animation[i].Height - 3) / 2)) + Animation[i].Height / 2 + 1);
                        int x = (int)w;
                        Data[x + y * Animation[i].Width] = ColorBase;
                        if (y >= 1 && Data[x + (y - 1) * Animation[i].Width] == default(Color))
                            Data[x + (y - 1) * Animation[i].Width] = ColorBase;
                        if (Data[x + (y + 1) * Animation[i].Width] == default(Color))
                            Data[x + (y + 1) * Animation[i].Width] = ColorBase;
                        if (Data[x - 1 + y * Animation[i].Width] == default(Color))
                            Data[x - 1 + y * Animation[i].Width] = ColorBase;
                        if (Data[x + 1 + y * Animation[i].Width] == default(Color))
                            Data[x + 1 + y * Animation[i].Width] = ColorBase;
                    }

                // The body spans rows 19 − middle to middle, centred on 9.5, and diameter is its
                // height. It runs from x 64 to end, with front cap width normalRatio and rear cap
                // width bottomRatio. At frame 0: middle ≈ 10.58, diameter ≈ 2.17, end ≈ 122.7,
                // normalRatio ≈ 1.46, bottomRatio ≈ 5.84. At frame 10: middle 18.5, diameter 18,
                // end 96.
                float middle = (Animation[i].Height - 2) / 2 + value * (Animation[i].Height - 2) / 2;
                float start = Animation[i].Width / 2;
                float end = 2 * Animation[i].Width / 8 + Animation[i].Width / 2 + Animation[i].Width / 4 * (1 - value);
                float normalRatio = end / 14 * value;
                float bottomRatio = end / 3.5f * value;
                float diameter = middle - (Animation[i].Height - 2 - middle);

                // One High/Low pair per column from start, recording the lower and upper outline
                // rows so the interior can be filled afterwards.
                OddsNEnds.DualAnswer[] buckets = new OddsNEnds.DualAnswer[(int)(end - bottomRatio - 1)];
                for (float y = 0; y < diameter; y += .01f)
                {
                    // The square-root term reduces to normalRatio × √(r² − (y − r)²) / r with r =
                    // diameter / 2. Stepping y by 0.01 traces the left half of an ellipse from
                    // start + normalRatio back to start; the .0001 keeps the divisor above zero.
                    int x = (int)(start + normalRatio - (int)(Math.Sqrt(Math.Pow(diameter / 2, 2) * Math.Pow((normalRatio), 2) * (Math.Pow((diameter / 2), 2) - Math.Pow((y - diameter / 2), 2))) / Math.Pow(((diameter) / 2 + .0001f), 2)));
                    int newY = (int)(Animation[i].Height - 2 - middle + y);
                    // Rows below row 10 go to the lower outline (High) and the rest to the upper
                    // (Low); the last write per column wins.
                    if (newY > Animation[i].Height / 2)
                        buckets[x - (int)start].High = newY;
                    else
                        buckets[x - (int)start].Low = newY;
                    Data[x + newY * Animation[i].Width] = ColorBase;
                    if (y >= 1 && Data[x + (newY - 1) * Animation[i].Width] == default(Color))
                        Data[x + (newY - 1) * Animation[i].Width] = ColorBase;
                    if (Data[x + (newY + 1) * Animation[i].Width] == default(Color))
                        Data[x + (newY + 1) * Animation[i].Width] = ColorBase;
                    if (Data[x - 1 + newY * Animation[i].Width] == default(Color))
                        Data[x - 1 + newY * Animation[i].Width] = ColorBase;
                    if (Data[x + 1 + newY * Animation[i].Width] == default(Color))
                        Data[x + 1 + newY * Animation[i].Width] = ColorBase;
                }
                // Between the outlines, transparency is 1 at the body's horizontal centre, start +
                // (end − 64) / 2, and falls off over end / 2. dist is 1 at row 9.5 and falls off
                // over 10 × value rows. With the .6 and 1.5 factors, the centre alpha peaks at
                // 0.9.
                for (int x = (int)start; x < start + normalRatio; x++)
                    for (int y = (int)buckets[x - (int)start].Low + 1; y < (int)buckets[x - (int)start].High; y++)
                    {
                        float transparency = 1 - Math.Abs((x - start - (end - Animation[i].Width / 2) / 2) / (end / 2));
                        float dist = 1 - (Math.Abs(y - (Animation[i].Height - 2) / 2f) / (Animation[i].Height / 2 * value));
                        dist *= .6f;
                        Data[x + y * Animation[i].Width] = new Color(ColorBase.R / 256f, ColorBase.G / 256f, ColorBase.B / 256f, 1.5f * dist * transparency);
                    }

                // One bucket is enough here because each column is filled right after its two
                // outline rows are drawn.
                buckets = new OddsNEnds.DualAnswer[1];
                for (float x = start + normalRatio; x < (end - bottomRatio); x++)
                {
                    // 1 − cos over one full cycle between the caps is 0 at both ends and peaks
                    // midway, narrowing the body into a waist. At frame 5 (value ≈ 0.583, middle ≈
                    // 14.5) the section runs from x ≈ 68.6 to 91.1, and the peak bulge of 1 moves
                    // the lower outline from row 14 to 13 and, mirrored through Height − 2 − y,
                    // the upper one from 5 to 6.
                    int bulge = (int)((1 - Math.Cos((x - (start + normalRatio)) / ((end - bottomRatio) - (start + normalRatio)) * 2 * Math.PI)) * (middle / 12) * value);
                    int y = (int)(middle - bulge);
                    buckets[0].High = y;
                    Data[(int)(x + y * Animation[i].Width)] = ColorBase;
                    if (y >= 1 && Data[(int)(x + (y - 1) * Animation[i].Width)] == default(Color))
                        Data[(int)(x + (y - 1) * Animation[i].Width)] = ColorBase;
                    if (Data[(int)(x + (y + 1) * Animation[i].Width)] == default(Color))
                        Data[(int)(x + (y + 1) * Animation[i].Width)] = ColorBase;
                    if (Data[(int)(x - 1 + y * Animation[i].Width)] == default(Color))
                        Data[(int)(x - 1 + y * Animation[i].Width)] = ColorBase;
                    if (Data[(int)(x + 1 + y * Animation[i].Width)] == default(Color))
                        Data[(int)(x + 1 + y * Animation[i].Width)] = ColorBase;
                    y = Animation[i].Height - 2 - y;
                    buckets[0].Low = y;
                    Data[(int)(x + y * Animation[i].Width)] = ColorBase;
                    if (y >= 1 && Data[(int)(x + (y - 1) * Animation[i].Width)] == default(Color))
                        Data[(int)(x + (y - 1) * Animation[i].Width)] = ColorBase;
                    if (Data[(int)(x + (y + 1) * Animation[i].Width)] == default(Color))
                        Data[(int)(x + (y + 1) * Animation[i].Width)] = ColorBase;
                    if (Data[(int)(x - 1 + y * Animation[i].Width)] == default(Color))
                        Data[(int)(x - 1 + y * Animation[i].Width)] = ColorBase;
                    if (Data[(int)(x + 1 + y * Animation[i].Width)] == default(Color))
                        Data[(int)(x + 1 + y * Animation[i].Width)] = ColorBase;
                    for (int t = (int)buckets[0].Low + 1; t < (int)buckets[0].High; t++)
                    {
                        float transparency = 1 - Math.Abs((x - start - (end - Animation[i].Width / 2) / 2) / (end / 2));
                        float dist = 1 - (Math.Abs(t - (Animation[i].Height - 2) / 2f) / (Animation[i].Height / 2 * value));
                        dist *= .6f;
                        Data[(int)(x + t * Animation[i].Width)] = new Color(ColorBase.R / 256f, ColorBase.G / 256f, ColorBase.B / 256f, 1.5f * dist * transparency);
                    }
                }

                buckets = new OddsNEnds.DualAnswer[(int)(end - bottomRatio - 1)];
                for (float y = 0; y < diameter; y += .01f)
                {
                    // Same ellipse trace as the front cap, with bottomRatio as the horizontal
                    // radius and the term added. This makes x run from the rear cap's first column
                    // out toward end − 1, and buckets are indexed from that first column.
                    int x = (int)(end - bottomRatio - 1) + (int)(Math.Sqrt(Math.Pow(diameter / 2, 2) * Math.Pow(bottomRatio, 2) * (Math.Pow((diameter / 2), 2) - Math.Pow((y - diameter / 2), 2))) / Math.Pow(((diameter) / 2 + .0001f), 2));
                    int newY = (int)(Animation[i].Height - 2 - middle + y);
                    if (newY > Animation[i].Height / 2)
                        buckets[x - (int)(end - 1 - bottomRatio)].High = newY;
                    else
                        buckets[x - (int)(end - 1 - bottomRatio)].Low = newY;
                    Data[x + newY * Animation[i].Width] = ColorBase;
                    if (y >= 1 && Data[x + (newY - 1) * Animation[i].Width] == default(Color))
                        Data[x + (newY - 1) * Animation[i].Width] = ColorBase;
                    if (Data[x + (newY + 1) * Animation[i].Width] == default(Color))
                        Data[x + (newY + 1) * Animation[i].Width] = ColorBase;
                    if (Data[x - 1 + newY * Animation[i].Width] == default(Color))
                        Data[x - 1 + newY * Animation[i].Width] = ColorBase;
                    if (Data[x + 1 + newY * Animation[i].Width] == default(Color))
                        Data[x + 1 + newY * Animation[i].Width] = ColorBase;
                }

                // Fills the rear cap between its outlines with the same horizontal and vertical
                // fade.
                for (float x = end - bottomRatio - 1; x < end - 1; x++)
                    for (int y = (int)buckets[(int)(x - (end - 1 - bottomRatio))].Low + 1; y < buckets[(int)(x - (end - 1 - bottomRatio))].High; y++)
                    {
                        float transparency = 1 - Math.Abs((x - start - (end - Animation[i].Width / 2) / 2) / (end / 2));
                        float dist = 1 - (Math.Abs(y - (Animation[i].Height - 2) / 2f) / (Animation[i].Height * value / 2));
                        dist *= .6f;
                        Data[(int)(x + y * Animation[i].Width)] = new Color(ColorBase.R / 256f, ColorBase.G / 256f, ColorBase.B / 256f, 1.5f * dist * transparency);
                    }
                // The returned texture gets only the body, since the spikes went to BackAnimation.
                Animation[i].SetData(Data);
            }
            return Animation;
        }
        /// <summary>
        /// Builds 20 overlay frames of size by size/6 in pairs. Each even frame walks a random
        /// zigzag across the columns, and the odd frame after it redraws the columns it marked, so
        /// each bolt lasts two frames. Every point is drawn at its offset and at the negated
        /// offset, so the bolt mirrors about row height/2.
        /// </summary>
        public Texture2D[] GenerateLightningCover(int size)
        {
            Color ColorBase = new Color(.6f, .6f, 1, 1);
            int height = size / 6;

            Texture2D[] Animation = new Texture2D[10 * 2];

            int[] OldValue = new int[size];
            // Stepped marks the columns that the even frame drew, so the odd frame after it
            // repeats those alone.
            bool[] Stepped = new bool[size];
            for (int i = 0; i < Animation.Length; i++)
            {
                Animation[i] = new Texture2D(graphics, size, size / 6);
                Color[] Data = new Color[Animation[i].Width * Animation[i].Height];
                float scale = 1f;
                int dir = 1;
                if (i % 2 == 0)
                {
                    OldValue = new int[size];
                    Stepped = new bool[size];
                }
                // Offsets stay within ±(height/2 − 2) of the centre row, ±8 at size 128. A random
                // start of 100 becomes 101 after the first step and is clamped to 8, so most bolts
                // begin at the edge of that band.
                int value = random.Next(0, size);
                float x = 0;
                // With Waves set, the walk starts at size/2 − size/8 (48) instead of 0.
                if (Waves)
                    x = size / 2 - size / 8;
                while (x < size - 1)
                {
                    if (i % 2 == 0)
                    {
                        // One step in ten flips the drift and picks a new horizontal step of 0.5
                        // to 1.49 pixels, so the bolt rises or falls one row per step in runs.
                        if (random.Next(0, 10) == 0)
                        {
                            dir = -dir;
                            scale = random.Next(50, 150) / 100f;
                        }
                        OldValue[(int)x] = value + dir;
                        if (OldValue[(int)x] >= height / 2 - 1) OldValue[(int)x] = height / 2 - 2;
                        else if (OldValue[(int)x] <= -height / 2 + 1) OldValue[(int)x] = -height / 2 + 2;
                        value = OldValue[(int)x];
                        Stepped[(int)x] = true;
                    }
                    else if (!Stepped[(int)x])
                    {
                        // On odd frames scale stays 1, so each integer column is visited and
                        // unmarked ones are skipped.
                        x += scale;
                        continue;
                    }
                    // Draws a white pixel with four tinted neighbours. The row is offset +
                    // height/2, so offset 8 lands on row 18 at size 128.
                    Data[(int)x + (OldValue[(int)x] + height / 2) * Animation[i].Width] = Color.White;
                    Data[(int)(x - 1) + (OldValue[(int)x] + height / 2) * Animation[i].Width] = ColorBase;
                    Data[(int)(x + 1) + (OldValue[(int)x] + height / 2) * Animation[i].Width] = ColorBase;
                    Data[(int)x + (OldValue[(int)x] + 1 + height / 2) * Animation[i].Width] = ColorBase;
                    Data[(int)x + (OldValue[(int)x] - 1 + height / 2) * Animation[i].Width] = ColorBase;

                    // Negating draws the mirror image and leaves OldValue negated. The odd frame
                    // draws that negated point first and then negates back, covering the same two
                    // points.
                    OldValue[(int)x] = -OldValue[(int)x];

                    Data[(int)x + (OldValue[(int)x] + height / 2) * Animation[i].Width] = Color.White;
                    Data[(int)(x - 1) + (OldValue[(int)x] + height / 2) * Animation[i].Width] = ColorBase;
                    Data[(int)(x + 1) + (OldValue[(int)x] + height / 2) * Animation[i].Width] = ColorBase;
                    Data[(int)x + (OldValue[(int)x] + 1 + height / 2) * Animation[i].Width] = ColorBase;
                    Data[(int)x + (OldValue[(int)x] - 1 + height / 2) * Animation[i].Width] = ColorBase;
                    x += scale;
                }
                Animation[i].SetData(Data);
            }
            return Animation;
        }
        /// <summary>
        /// Loaded at the end of the constructor and played by the Frame setter.
        /// </summary>
        private SoundEffect Whoosh;
    }
}
