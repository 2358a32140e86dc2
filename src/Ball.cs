/*
 * Keeps a small textured square in the XY plane at a fixed depth and draws it with additive
 * blending through a shared effect. The square is either placed directly or put on a circle around
 * the origin by radius and angle. Setting Position rebuilds the four-vertex quad, Angle derives
 * Position from the sine and cosine of the angle, and Life rewrites the vertex colors to fade the
 * ball. Because the Position setter allocates a fresh vertex array without colors, Life has to be
 * set again after any Position or Angle change for the quad to carry its fade color.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Amoeba
{
    class Ball
    {
        public float Radius;
        /// <summary>
        /// Each constructor sets this to 1 or -1 at random.
        /// </summary>
        public float Direction = 1;
        public float Speed;
        private Vector3 position;
        private float angle;
        private int life;
        /// <summary>
        /// Life is read against this value: the fade alpha is full at Life 0 and reaches zero at
        /// Life equal to MaxLife.
        /// </summary>
        public int MaxLife = 130;
        public Color color;
        /// <summary>
        /// Half the side length of the quad, so at 0.06 each ball is 0.12 units wide. Field
        /// initializers run before a constructor body, so the Position setter already sees this
        /// value.
        /// </summary>
        public float BallSize = 0.06f;
        private Effect effect;
        private Texture2D BallTexture;
        private GraphicsDevice graphics;
        private VertexDeclaration VD;
        private VertexPositionColorTexture[] vertices;
        private static Random random = new Random(Environment.TickCount);


        public Vector3 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
                // A new array is allocated on each set, so vertex colors return to the default
                // until a constructor or the Life setter assigns them. The corner order (-,-),
                // (-,+), (+,-), (+,+) lets the triangle strip cover the square with triangles
                // 0-1-2 and 1-2-3.
                vertices = new VertexPositionColorTexture[4];
                vertices[0].Position = new Vector3(position.X - BallSize, Position.Y - BallSize, Position.Z);
                vertices[0].TextureCoordinate = new Vector2(0, 0);

                vertices[1].Position = new Vector3(position.X - BallSize, Position.Y + BallSize, Position.Z);
                vertices[1].TextureCoordinate = new Vector2(0, 1);

                vertices[2].Position = new Vector3(position.X + BallSize, Position.Y - BallSize, Position.Z);
                vertices[2].TextureCoordinate = new Vector2(1, 0);

                vertices[3].Position = new Vector3(position.X + BallSize, Position.Y + BallSize, Position.Z);
                vertices[3].TextureCoordinate = new Vector2(1, 1);

            }
        }
        public float Angle
        {
            get
            {
                return angle;
            }
            set
            {
                angle = value;
                // Sine goes to X and cosine to Y, so angle 0 points along +Y, and both axes are
                // shifted by -BallSize: Radius 1 at angle 0 gives X -0.06 and Y 0.94.
                PrevPosition = Position;
                Position = new Vector3((float)Math.Sin(angle) * Radius - BallSize, (float)Math.Cos(angle) * Radius - BallSize, Position.Z);
            }
        }
        public Vector3 PrevPosition;
        public int Life
        {
            get
            {
                return life;
            }
            set
            {
                life = value;
                // Vertex types are structs, so these locals are copies and have to be written back
                // below. Every vertex gets the same color, so which local holds which index has no
                // effect.
                VertexPositionColorTexture BottomLeft = vertices[0], BottomRight = vertices[1], TopRight = vertices[2], TopLeft = vertices[3];

                // RGB is kept and only alpha fades: color.A is scaled by (MaxLife - life) /
                // MaxLife, then divided by 255 for the float constructor. With A 255, MaxLife 130
                // and life 65, the alpha is 0.5.
                Color fadeColor = new Color(color.R / 255f, color.G / 255f, color.B / 255f, color.A * ((MaxLife - life) / (float)MaxLife) / 255);

                TopLeft.Color = fadeColor;
                TopRight.Color = fadeColor;
                BottomRight.Color = fadeColor;
                BottomLeft.Color = fadeColor;
                vertices[0] = BottomLeft;
                vertices[1] = BottomRight;
                vertices[2] = TopRight;
                vertices[3] = TopLeft;
            }
        }
        /// <summary>
        /// Radius is assigned before Angle, so the ball starts on its circle.
        /// </summary>
        public Ball(float radius, float angle, float ZDepth, Color c, Texture2D ball, Effect e)
        {
            // Z is set first because the Angle setter reuses Position.Z, so the ball keeps this
            // depth.
            position.Z = ZDepth;
            Radius = radius;
            Angle = angle;

            color = c;
            BallTexture = ball;
            effect = e;
            graphics = ball.GraphicsDevice;
            // One generator for all balls, so balls built within the same tick still pick their
            // Direction apart.
            if (random.Next(0, 2) == 0)
                Direction = 1;
            else
                Direction = -1;
            // The Angle setter left a colorless array, so the quad is rebuilt here with the ball's
            // color.
            vertices[0].Position = new Vector3(position.X - BallSize, Position.Y - BallSize, Position.Z);
            vertices[0].TextureCoordinate = new Vector2(0, 0);
            vertices[0].Color = color;
            vertices[1].Position = new Vector3(position.X - BallSize, Position.Y + BallSize, Position.Z);
            vertices[1].TextureCoordinate = new Vector2(0, 1);
            vertices[1].Color = color;
            vertices[2].Position = new Vector3(position.X + BallSize, Position.Y - BallSize, Position.Z);
            vertices[2].TextureCoordinate = new Vector2(1, 0);
            vertices[2].Color = color;
            vertices[3].Position = new Vector3(position.X + BallSize, Position.Y + BallSize, Position.Z);
            vertices[3].TextureCoordinate = new Vector2(1, 1);
            vertices[3].Color = color;
            VD = VertexPositionColorTexture.VertexDeclaration;
        }
        public Ball(Vector3 position, Color c, Texture2D ball, Effect e)
        {
            // Assigning through the property creates the vertex array that the lines below fill
            // in.
            Position = position;
            color = c;
            BallTexture = ball;
            effect = e;
            graphics = ball.GraphicsDevice;
            if (random.Next(0, 2) == 0)
                Direction = 1;
            else
                Direction = -1;
            vertices[0].Position = new Vector3(position.X - BallSize, Position.Y - BallSize, Position.Z);
            vertices[0].TextureCoordinate = new Vector2(0, 0);
            vertices[0].Color = color;
            vertices[1].Position = new Vector3(position.X - BallSize, Position.Y + BallSize, Position.Z);
            vertices[1].TextureCoordinate = new Vector2(0, 1);
            vertices[1].Color = color;
            vertices[2].Position = new Vector3(position.X + BallSize, Position.Y - BallSize, Position.Z);
            vertices[2].TextureCoordinate = new Vector2(1, 0);
            vertices[2].Color = color;
            vertices[3].Position = new Vector3(position.X + BallSize, Position.Y + BallSize, Position.Z);
            vertices[3].TextureCoordinate = new Vector2(1, 1);
            vertices[3].Color = color;
            VD = VertexPositionColorTexture.VertexDeclaration;
            // Radius is the distance from the origin in the XY plane, so position (3, 4, z) gives
            // 5, and later Angle changes use that distance.
            Radius = new Vector2(position.X, position.Y).Length();
        }
        public void Draw(Matrix viewMatrix, Matrix worldMatrix, Matrix projectionMatrix)
        {
            // Culling is off so the quad shows from either side. One/One blending adds the ball's
            // color onto what is already drawn, so overlapping balls brighten.
            graphics.RenderState.CullMode = CullMode.None;
            graphics.RenderState.AlphaBlendEnable = true;
            graphics.RenderState.SourceBlend = Blend.One;
            graphics.RenderState.DestinationBlend = Blend.One;
            effect.CurrentTechnique = effect.Techniques["TextureBlended"];
            effect.Parameters["xView"].SetValue(viewMatrix);
            effect.Parameters["xWorld"].SetValue(worldMatrix);
            effect.Parameters["xProjection"].SetValue(projectionMatrix);
            effect.Parameters["xAmbient"].SetValue(1f);
            effect.Parameters["xEnableLighting"].SetValue(false);
            effect.Parameters["xTexture"].SetValue(BallTexture);
            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();

                graphics.VertexDeclaration = VD;
                // Draws two triangles from the four-vertex strip, once per pass of the technique.
                graphics.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, 2);

                pass.End();
            }
            effect.End();
            // Only alpha blending is switched back off; the cull mode and blend factors stay as
            // set here for whatever draws next.
            graphics.RenderState.AlphaBlendEnable = false;
        }
    }
}
