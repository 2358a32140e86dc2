/*
 * Draws a scrolling border along the top and bottom of the title-safe area, each row built from 32
 * textures 100 pixels wide that repeat every 3200 pixels. The constructor loads the numbered
 * textures. Draw works out which strip lies under the scroll offset, stores it in Top/TopRect and
 * Bottom/BottomRect, and tiles enough strips to cover the viewport. GenerateBackground builds one
 * wavy, speckled texture per call and carries the same wave on across successive calls.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Amoeba
{
  class Background
  {
    const int TotalWidth = 3200;
    int TextureWidth;
    /// <summary>
    /// Length in texture columns of one full wave period; when LastTextureWave reaches it, a new
    /// wave height is chosen.
    /// </summary>
    int WaveWidth = 1600;
    public Texture2D[] TextureTop;
    public Texture2D[] TextureBottom;
    /// <summary>
    /// Column counter inside the current wave; it keeps its value between GenerateBackground calls,
    /// so consecutive textures join smoothly.
    /// </summary>
    int LastTextureWave;
    Random random;

    public Texture2D Top;
    public Rectangle TopRect;

    public Texture2D Bottom;
    public Rectangle BottomRect;


    float WaveHeight;

    public Background(GraphicsDevice graphics, ContentManager Content)
    {
      random = new Random();
      TextureWidth = 100;
      // TotalWidth / TextureWidth gives 32 strips, so the content names run from 0 to 31.
      TextureTop = new Texture2D[TotalWidth / TextureWidth];
      TextureBottom = new Texture2D[TotalWidth / TextureWidth];
      WaveHeight = 16;
      for (int i = 0; i < TextureTop.Length; i++)
      {
        TextureTop[i] = Content.Load<Texture2D>("Viral\\Background\\TextureTop" + i.ToString());
      }
      for (int i = 0; i < TextureBottom.Length; i++)
      {
        TextureBottom[i] = Content.Load<Texture2D>("Viral\\Background\\TextureBottom" + i.ToString());
      }
      Top = TextureTop[0];
      Bottom = TextureBottom[0];
      TopRect = new Rectangle(0, 0, TextureTop[0].Width, Top.Height);
      // The bottom row is placed so that its lower edge meets the bottom of the title-safe area.
      BottomRect = new Rectangle(0, (graphics.Viewport.TitleSafeArea.Y + graphics.Viewport.TitleSafeArea.Height) - Bottom.Height, Bottom.Width, Bottom.Height);
    }

    public void Draw(SpriteBatch sb, Vector2 Offset, float x, Color FillColor)
    {
      Viewport view = sb.GraphicsDevice.Viewport;
      // Example: Offset.X 7250 gives ModdedStateOffset 850, FullSets 2 and start 8; strip i is
      // drawn at x - 7250 + (i + 64) * 100, so strip 8 begins 50 pixels left of x.
      float ModdedStateOffset = (int)Offset.X % (TextureTop.Length * TextureWidth);
      int FullSets = (int)(Offset.X / (TextureTop.Length * TextureWidth));
      int start = (int)(ModdedStateOffset / TextureWidth);

      int Index = start;
      if (Index > TextureTop.Length - 1)
        Index -= TextureTop.Length;

      Top = TextureTop[Index];
      TopRect = new Rectangle(
      (int)((-Offset.X + x) + (start + TextureTop.Length * FullSets) * TextureWidth) + Top.Width / 2,
      view.TitleSafeArea.Y + (-(int)Offset.Y + Top.Height / 2),
      Top.Width,
      Top.Height);

      Bottom = TextureBottom[Index];
      BottomRect = new Rectangle(
      (int)((-Offset.X + x) + (start + TextureTop.Length * FullSets) * TextureWidth) + Bottom.Width / 2,
      (int)(view.TitleSafeArea.Y + view.TitleSafeArea.Height - TextureBottom[Index].Height - Offset.Y) + Bottom.Height / 2,
      Bottom.Width,
      Bottom.Height);

      // Four extra strips on each side keep the edges covered while scrolling. Indices past the
      // set end are shifted down by one set length, and negative indices up by one.
      for (int i = start - 4; i < start + view.Width / TextureWidth + 4; i++)
      {
        int sindex = i;
        if (i >= 0 && i < TextureTop.Length)
        {
          sindex = i;
        }
        else
        {
          if (i >= 0)
            sindex -= TextureTop.Length;
          else
            sindex += TextureTop.Length;
        }

        sb.Draw(TextureTop[sindex], new Vector2(-Offset.X + (i + TextureTop.Length * FullSets) * TextureWidth + x,
              -Offset.Y + view.TitleSafeArea.Y), FillColor);

        sb.Draw(TextureBottom[sindex], new Vector2(-Offset.X + (i + TextureTop.Length * FullSets) * TextureWidth + x,
        view.TitleSafeArea.Y + view.TitleSafeArea.Height - TextureBottom[sindex].Height - Offset.Y), FillColor);
      }
    }

    public Texture2D GenerateBackground(GraphicsDevice graphics, int width, bool Top)
    {
      Texture2D texture = new Texture2D(graphics, width, 64);
      Color[] TempColors = new Color[texture.Width * texture.Height];

      Color FillColor = Color.White;
      for (int x = 0; x < width; x++)
      {
        // Every WaveWidth columns a new height from 11 to 26 is chosen (Next(16, 32) minus 5), and
        // the counter restarts.
        if (LastTextureWave - WaveWidth == 0)
        {
          WaveHeight = random.Next(texture.Height / 4, texture.Height / 2) - 5;
          LastTextureWave = 0;
        }
        // Each wave starts at its low point: at counter 0 the sine is -1 and TopHeight is 5, and
        // at 800 it peaks at 2 * WaveHeight + 5, for example 37 for the initial 16.
        int TopHeight = (int)((Math.Sin((((float)LastTextureWave / WaveWidth) - 0.25f) * Math.PI * 2) + 1) * WaveHeight) + 5;
        // One half-alpha pixel marks the curve in every column; pixels that are never written stay
        // transparent.
        TempColors[x + TopHeight * texture.Width] = new Color(FillColor.R / 256f, FillColor.G / 256f, FillColor.B / 256f, 0.5f);
        if (Top)
        {
          for (int y = TopHeight; y >= 0; y--)
          {
            if (random.Next(0, 4) == 0)
            {
              // About one pixel in four above the curve is lit, fading from alpha 1 at row 0 to 0
              // at the curve.
              float alpha = (float)(1 - Math.Pow((float)y / TopHeight, 2));
              TempColors[x + y * texture.Width] = new Color(FillColor.R / 256f, FillColor.G / 256f, FillColor.B / 256f, alpha);
            }
          }
        }
        else
        {
          for (int y = TopHeight + 1; y < texture.Height; y++)
          {
            if (random.Next(0, 4) == 0)
            {
              // Below the curve the fade runs the other way, near 0 just under the curve and
              // rising toward 1 at the last row.
              float alpha = (float)(1 - Math.Pow(1 - (float)(y - TopHeight) / (texture.Height - TopHeight), 2));
              TempColors[x + y * texture.Width] = new Color(FillColor.R / 256f, FillColor.G / 256f, FillColor.B / 256f, alpha);
            }
          }
        }
        LastTextureWave++;
      }
      texture.SetData(TempColors);
      return texture;
    }

  }
}
