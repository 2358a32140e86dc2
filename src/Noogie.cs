/*
 * A NeuronObject that moves by its Velocity, turns to face its direction of travel and fades out
 * once Absorbing is set. It is drawn from a 20-frame animation generated in code. The frames are
 * built on first construction and kept in a static array shared by every instance, while each
 * instance advances its own frame counter by one per Draw call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Amoeba
{
  class Noogie : NeuronObject
  {
    public Rectangle Rect
    {
      // The size is the texture scaled by Scale (32x32 at 0.5 for the 64-pixel frames); Draw uses
      // the texture centre as origin, so Position is where the sprite's centre lands.
      get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(Texture.Width * Scale), (int)(Texture.Height * Scale)); }
    }
    float Alpha = 1.0f;

    GraphicsDevice graphics;
    Random random;

    public float AccelConstant = 0.2f;
    public float Scale;
    int Frame;
    static Texture2D[] Animation;
    public Texture2D Texture
    {
      get
      {
        // Any exception from the array lookup is caught and the lookup is retried until it returns
        // a frame.
        while (true)
        {
          try
          {
            return Animation[Frame];
          }
          catch { continue; }
        }
      }
    }

    public Noogie(GraphicsDevice graphics, int Seed)
    {
      this.graphics = graphics;
      random = new Random(Seed);
      if (Animation == null)
        Animation = Generate(64);
      Scale = 0.5f;
      MaxVeloc = 8;
    }

    public bool Update()
    {
      Position += Velocity;
      // Rotation adds a quarter turn to the angle OddsNEnds.ATan gives for the velocity.
      Rotation = OddsNEnds.ATan(Velocity) + (float)(Math.PI / 2);
      if (Absorbing)
      {
        // Alpha falls by 1/30 each update, so Update returns true about 30 updates after absorbing
        // starts.
        Alpha -= 1f / 30f;
        if (Alpha <= 0)
          return true;
        return false;
      }
      return false;
    }

    public void Draw(SpriteBatch sb)
    {
      sb.Draw(Texture, Rect, null, new Color(Color.White, Alpha), Rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), SpriteEffects.None, 1);
      Frame++;
      if (Frame == Animation.Length)
        Frame = 0;
    }

    public Texture2D[] Generate(int width)
    {
      Color MainColor = new Color(1f, 0f, 1f);
      Color OtherColor = new Color(1f, 1f, 0f);
      Texture2D[] Animation = new Texture2D[20];
      for (int h = 0; h < Animation.Length; h++)
      {
        Texture2D texture = new Texture2D(graphics, width, width);
        Color[] TempColors = new Color[texture.Width * texture.Height];
        for (float x = 0; x < width; x += 0.5f)
        {
          OddsNEnds.DualAnswer quad;
          // Outlines at column x use a half-thickness of sqrt(x/w) * w/2 * (1 - x/w), which is
          // zero at both ends. They add a sway of (x/w)^2 * sin(phase) * w/2 that keeps the left
          // end still and swings the right end most. For w 64 and x 16, the half-thickness is 12
          // and the sway is at most 2.
          quad.High =
          (float)(
          Math.Sqrt(x / width) * width / 2.0 * (1f - x / width) +
              Math.Pow((x / width), 2) * Math.Sin(h / (float)Animation.Length * Math.PI * 2) * width / 2 +
              texture.Height / 2
          );
          quad.Low =
          (float)(-Math.Sqrt(x / width) * width / 2.0 * (1f - x / width) +
              Math.Pow((x / width), 2) * Math.Sin(h / (float)Animation.Length * Math.PI * 2) * width / 2 +
              texture.Height / 2);
          // Each outline pixel gets full MainColor, and its four neighbours get half alpha where
          // the bounds checks allow.
          TempColors[(int)x + (int)quad.High * texture.Width] = MainColor;
          if (x > 1)
            TempColors[(int)(x - 1) + (int)quad.High * texture.Width] = new Color(MainColor, 0.5f);
          if (x < texture.Width - 1)
            TempColors[(int)(x + 1) + (int)quad.High * texture.Width] = new Color(MainColor, 0.5f);
          if (quad.High < texture.Width - 1)
            TempColors[(int)(x) + (int)(quad.High + 1) * texture.Width] = new Color(MainColor, 0.5f);
          if (quad.High > 1)
            TempColors[(int)(x) + (int)(quad.High - 1) * texture.Width] = new Color(MainColor, 0.5f);

          TempColors[(int)x + (int)quad.Low * texture.Width] = MainColor;
          if (x > 1)
            TempColors[(int)(x - 1) + (int)quad.Low * texture.Width] = new Color(MainColor, 0.5f);
          if (x < texture.Width - 1)
            TempColors[(int)(x + 1) + (int)quad.Low * texture.Width] = new Color(MainColor, 0.5f);
          if (quad.Low < texture.Width - 1)
            TempColors[(int)(x) + (int)(quad.Low + 1) * texture.Width] = new Color(MainColor, 0.5f);
          if (quad.Low > 1)
            TempColors[(int)(x) + (int)(quad.Low - 1) * texture.Width] = new Color(MainColor, 0.5f);
          for (int i = (int)quad.Low + 1; i < (int)quad.High; i++)
          {
            Vector2 diff = new Vector2(x - width / 2, i - width / 2 - (float)Math.Pow((x / width), 2) * (float)Math.Sin((h / (float)Animation.Length) * 2 * Math.PI) * width / 2);
            // Interior alpha is 1.1 minus the distance from the swayed centre divided by w/2, so
            // the body is most opaque in its middle.
            float alpha = (1 - (diff.Length() / (width / 2))) + 0.1f;
            TempColors[(int)x + (i) * texture.Width] = new Color(MainColor, alpha);
          }
        }
        // A disc of radius w/5 (12 for 64) is centred at column w/3 and swayed by that column's
        // amount. It is recoloured from OtherColor at its centre to MainColor at its rim and keeps
        // each pixel's existing alpha, so it shows only where the body was painted.
        for (float x = -width / 5; x < width / 5; x += 0.5f)
        {
          OddsNEnds.DualAnswer quad;
          quad.High =
                      (int)Math.Sqrt(Math.Pow(width / 5, 2) - Math.Pow(x, 2)) +
                      (float)Math.Pow((width / 3) / (float)width, 2) * (float)Math.Sin(h / (float)Animation.Length * Math.PI * 2) * width / 2f +
                      texture.Height / 2;
          quad.Low =
          -(int)Math.Sqrt(Math.Pow(width / 5, 2) - Math.Pow(x, 2)) +
            (float)Math.Pow((width / 3) / (float)width, 2) * (float)Math.Sin(h / (float)Animation.Length * Math.PI * 2) * width / 2f +
            texture.Height / 2;

          for (int i = (int)(quad.Low); i <= (int)(quad.High); i++)
          {
            Vector2 diff = new Vector2(x, i - (quad.High + quad.Low) / 2);
            float alpha = diff.Length() / (width / 5);
            TempColors[(int)(x + width / 3) + (i) * texture.Width] = new Color(
              (MainColor.R * (alpha) + OtherColor.R * (1 - alpha)) / 255f,
              (MainColor.G * (alpha) + OtherColor.G * (1 - alpha)) / 255f,
              (MainColor.B * (alpha) + OtherColor.B * (1 - alpha)) / 255f,
              TempColors[(int)(x + width / 3) + (i) * texture.Width].A / 255f);
          }
        }
        texture.SetData(TempColors);
        Animation[h] = texture;
      }
      return Animation;
    }
  }
}
