// XNA 3.1 members that MonoGame (XNA 4.0's API) lacks, as extension members that hand on to
// MonoGame, so the game's calls stay as they were written.
using System;
using System.Diagnostics;
using System.Threading;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { None, AlphaBlend, Additive }

    public enum SaveStateMode { None, SaveState }

    /// <summary>
    /// A texture that receives a copy of the back buffer (GraphicsDevice.ResolveBackBuffer).
    /// </summary>
    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, numberLevels > 1, format)
        {
        }
    }

    /// <summary>
    /// XNA 3.1's render states, set through to the device's RasterizerState and BlendState.
    /// </summary>
    public class RenderState
    {
        private readonly GraphicsDevice device;
        private bool alphaBlendEnable;
        private Blend sourceBlend = Blend.One, destinationBlend = Blend.Zero;
        private readonly System.Collections.Generic.Dictionary<(Blend, Blend), BlendState> blendStates = new();

        internal RenderState(GraphicsDevice device)
        {
            this.device = device;
        }

        public CullMode CullMode
        {
            set { device.RasterizerState = value == CullMode.None ? RasterizerState.CullNone : value == CullMode.CullClockwiseFace ? RasterizerState.CullClockwise : RasterizerState.CullCounterClockwise; }
        }

        public bool AlphaBlendEnable
        {
            set { alphaBlendEnable = value; Apply(); }
        }

        public Blend SourceBlend
        {
            set { sourceBlend = value; Apply(); }
        }

        public Blend DestinationBlend
        {
            set { destinationBlend = value; Apply(); }
        }

        private void Apply()
        {
            if (!alphaBlendEnable)
            {
                device.BlendState = BlendState.Opaque;
                return;
            }
            // One BlendState per pair, made once: the device keeps every one made.
            if (!blendStates.TryGetValue((sourceBlend, destinationBlend), out BlendState blend))
                blendStates[(sourceBlend, destinationBlend)] = blend = new BlendState
                {
                    ColorSourceBlend = sourceBlend,
                    AlphaSourceBlend = sourceBlend,
                    ColorDestinationBlend = destinationBlend,
                    AlphaDestinationBlend = destinationBlend
                };
            device.BlendState = blend;
        }
    }

    public static class Xna31GraphicsExtensions
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<GraphicsDevice, RenderState> renderStates = new();

        extension(SpriteBatch spriteBatch)
        {
            /// <summary>
            /// XNA 3.1's blending was not premultiplied.
            /// </summary>
            public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
            {
                BlendState blend = blendMode == SpriteBlendMode.None ? BlendState.Opaque
                    : blendMode == SpriteBlendMode.Additive ? BlendState.Additive : BlendState.NonPremultiplied;
                spriteBatch.Begin(sortMode, blend);
            }
        }

        extension(Effect effect)
        {
            public void Begin()
            {
            }

            public void End()
            {
            }
        }

        extension(EffectPass pass)
        {
            public void Begin()
            {
                pass.Apply();
            }

            public void End()
            {
            }
        }

        extension(GraphicsDevice device)
        {
            public RenderState RenderState
            {
                get { return renderStates.GetValue(device, d => new RenderState(d)); }
            }

            /// <summary>
            /// MonoGame takes the declaration from the vertex type, so there is nothing to set.
            /// </summary>
            public VertexDeclaration VertexDeclaration
            {
                set { }
            }

            public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
            {
                device.SetRenderTarget(renderTarget);
            }

            /// <summary>
            /// Copies the back buffer into the texture.
            /// </summary>
            public void ResolveBackBuffer(ResolveTexture2D destination)
            {
                Color[] data = new Color[destination.Width * destination.Height];
                device.GetBackBufferData(data);
                destination.SetData(data);
            }
        }

        extension(RenderTarget2D renderTarget)
        {
            public Texture2D GetTexture()
            {
                return renderTarget;
            }
        }
    }
}

namespace Microsoft.Xna.Framework
{
    public static class Xna31GameTimeExtensions
    {
        extension(GameTime gameTime)
        {
            /// <summary>
            /// Wall-clock time since the game started.
            /// </summary>
            public TimeSpan TotalRealTime
            {
                get { return DateTime.Now - Process.GetCurrentProcess().StartTime; }
            }
        }
    }
}

namespace System.Threading
{
    public static class Xna31ThreadExtensions
    {
        extension(Thread thread)
        {
            /// <summary>
            /// Picks an Xbox 360 hardware thread; there is nothing to pick here.
            /// </summary>
            public void SetProcessorAffinity(int[] hardwareThreads)
            {
            }
        }
    }
}
