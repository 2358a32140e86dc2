/*
 * Records a trail of whole-pixel points from successive AddPoint calls and draws each one as a
 * pixel in its fill colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Amoeba
{
  class String
  {
    Vector2 Position;
    public Color FillColor = Color.White;
    Texture2D Texture;
    Vector2 PrevPoint;
    List<Vector2> Points;

    public String(GraphicsDevice graphics, int width, int height, Vector2 Position, Color FillColor)
    {
      // One 1x1 texture in FillColor is reused for every point.
      Texture = new Texture2D(graphics, 1, 1);
      Points = new List<Vector2>();

      Color[] TempColors = new Color[1];
      TempColors[0] = FillColor;
      Texture.SetData(TempColors);

      this.Position = Position;
      this.FillColor = FillColor;
    }

    public void Draw(SpriteBatch sb)
    {
      for (int i = 0; i < Points.Count; i++)
      {
        sb.Draw(Texture, Points[i], Color.White);
      }
    }

    public void AddPoint(Vector2 Position)
    {
      // A zero PrevPoint counts as unset, so a call at exactly (0,0) is treated as a first call.
      if (PrevPoint == Vector2.Zero)
      {
        PrevPoint = Position;
        // The loop below has no length to step along on a first call, so its point is added here.
        Points.Add(new Vector2((int)Position.X, (int)Position.Y));
      }
      Vector2 diff = Position - PrevPoint;
      float length = diff.Length();
      // Half-unit steps toward the new position, rounded down to pixels, fill the gaps; Contains
      // keeps each pixel only once.
      for (float i = 0; i < length; i += 0.5f)
      {
        Vector2 point = new Vector2((int)(PrevPoint.X + (i / length) * diff.X), (int)(PrevPoint.Y + (i / length) * diff.Y));
        if (!Points.Contains(point))
          Points.Add(point);
      }
      PrevPoint = Position;
    }
  }
}
