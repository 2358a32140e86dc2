/*
 * Builds a chain of pixel points traced by successive AddPoint calls. Once Pulling is set, each
 * Update pulls the chain toward its end point and passes the motion to the linked NeuronObject
 * through its Velocity. Each Update first re-spaces the points one unit apart. It then either tows
 * the chain by Velocity or steps its tail toward EndPosition while the head stays anchored. When
 * pulling ends, the neuron is sent along the start-to-end direction and the chain is consumed from
 * the front. Draw shows each point as a translucent pixel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Amoeba
{
    class NeuronString
    {
      public NeuronObject neuron;
      Vector2 Position;
      public Color FillColor = Color.White;
      Texture2D Texture;
      Vector2 PrevPoint;
      public List<Vector2> Points;
      public bool Pulling;
      public Vector2 Velocity;
      public bool DonePulling;

      Vector2 StartPosition;
      Vector2 EndPosition;

      public NeuronString(GraphicsDevice graphics, int width, int height, Vector2 Position, Color FillColor, NeuronObject neuron)
      {
        // A 1x1 texture filled with FillColor serves as the pixel drawn for each point.
        Texture = new Texture2D(graphics, 1, 1);
        Points = new List<Vector2>();
        Color[] TempColors = new Color[1];
        TempColors[0] = FillColor;
        Texture.SetData(TempColors);

        this.Position = Position;
        this.FillColor = FillColor;
        this.neuron = neuron;
      }

      public void Update(bool TimeStopping)
      {
        if (!TimeStopping)
        {
          if (Pulling)
          {
            Vector2 diff = EndPosition - StartPosition;
            diff = OddsNEnds.NormalizeWithoutNA(diff);
            int length = (int)(EndPosition - StartPosition).Length();
            int segmentlength = 20;
            float length2 = 0;
            for (int i = 1; i < Points.Count; i++)
            {
              // Each point is moved to exactly one unit from its predecessor, so length2 ends as
              // the chain's length in units.
              Vector2 newp = OddsNEnds.NormalizeWithoutNA(Points[i] - Points[i - 1]);
              Points[i] = Points[i - 1] + newp;
              length2++;
            }
            // Pulling ends when no point is left, when the midpoint lies within 2 pixels of the
            // straight line from start toward end, or when the chain is at least 32 units shorter
            // than that line. After that, one point is removed from the front per update.
            if (DonePulling || Points.Count == 0 || (Points[Points.Count / 2] - (StartPosition + diff * (Points.Count / 2f))).Length() <= 2 || length2 <= length - 32)
            {
              DonePulling = true;
              if (Points.Count > 0)
                Points.Remove(Points[0]);
              neuron.Velocity = diff;
              return;
            }
            // With no Velocity, a tail sitting exactly on EndPosition is dropped before the tail
            // is stepped forward.
            if (Velocity == Vector2.Zero)
            {
              if (Points[Points.Count - 1] == EndPosition)
                Points.Remove(Points[Points.Count - 1]);
            }
            List<Vector2> FrewardPointies = new List<Vector2>(Points);
            List<Vector2> BackwardPointies = new List<Vector2>(Points);
            Vector2 diff2 = EndPosition - Points[Points.Count - 1];
            diff2 = OddsNEnds.NormalizeWithoutNA(diff2);
            // The tail leads: with no Velocity it jumps 20 units toward EndPosition, otherwise it
            // moves by Velocity; each earlier point is then dragged to one unit behind its
            // successor.
            if (Velocity == Vector2.Zero)
              FrewardPointies[FrewardPointies.Count - 1] += diff2 * segmentlength;
            else
              FrewardPointies[FrewardPointies.Count - 1] += Velocity;
            for (int i = FrewardPointies.Count - 2; i >= 0; i--)
            {
              Vector2 diff3 = FrewardPointies[i + 1] - FrewardPointies[i];
              diff3 = OddsNEnds.NormalizeWithoutNA(diff3);

              FrewardPointies[i] = FrewardPointies[i + 1] - diff3;
            }

            if (Velocity == Vector2.Zero)
            {
              // The head is offset by the opposite of its forward-pass motion, so averaging the
              // two passes leaves it where it was; the backward pass then spaces the rest one unit
              // apart from the head.
              Vector2 diff4 = Points[0] - FrewardPointies[0];
              BackwardPointies[0] += diff4;
              for (int i = 1; i < BackwardPointies.Count; i++)
              {
                Vector2 diff3 = BackwardPointies[i - 1] - BackwardPointies[i];
                diff3 = OddsNEnds.NormalizeWithoutNA(diff3);
                BackwardPointies[i] = BackwardPointies[i - 1] - diff3;
              }
              bool first = true;
              for (int i = Points.Count - 1; i >= 0; i--)
              {
                Points[i] = (FrewardPointies[i] + BackwardPointies[i]) / 2f;
                // Trailing points within 11 units (20 / 2 + 1) of EndPosition are removed, and
                // removal stops at the first point farther away.
                if (first && (Points[i] - EndPosition).Length() < segmentlength/2 + 1)
                  Points.Remove(Points[i]);
                else
                  first = false;
              }
            }
            else
            {
              // When towed, the neuron takes the head's displacement as its velocity.
              neuron.Velocity = FrewardPointies[0] - Points[0];
              Points = FrewardPointies;
            }
          }
        }
      }

      public void Draw(SpriteBatch sb)
      {
        for (int i = 0; i < Points.Count; i++)
        {
          sb.Draw(Texture, Points[i], new Color(Color.White, 0.6f));
        }
      }

      public void AddPoint(Vector2 Position)
      {
        // A zero vector counts as unset, so the first added position becomes both StartPosition
        // and PrevPoint.
        if (StartPosition == Vector2.Zero)
          StartPosition = Position;
        EndPosition = Position;
        if (PrevPoint == Vector2.Zero)
          PrevPoint = Position;
        Vector2 diff = Position - PrevPoint;
        float length = diff.Length();
        // Half-unit steps, rounded down to whole pixels, fill the gap from the previous point;
        // Contains skips pixels already in the chain.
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
