// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.IO;

namespace WaveEngine.Common.Graphics
{
    public enum AddressMode
    {
        PointWrap,
        PointClamp,
        LinearWrap,
        LinearClamp,
        PointClampAll,
        PointSamplerLinearMipPoint,
    }

    [Flags]
    public enum ClearFlags
    {
        Target = 1,
        Depth = 2,
        Stencil = 4,
        DepthAndStencil = Depth | Stencil,
        All = Target | Depth | Stencil,
    }

    [Flags]
    public enum SpriteEffects
    {
        None = 0,
        FlipHorizontally = 1,
        FlipVertically = 2,
    }

    public enum DepthMode
    {
        None,
        Read,
        Write,
    }

    /// <summary>The device state a layer sets before drawing.</summary>
    public struct RenderState
    {
        public DepthMode DepthMode { get; set; }
    }

    public abstract class Texture
    {
        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>Where the texture came from (asset path, or the placeholder's name).</summary>
        internal string Name { get; set; }
    }

    /// <summary>A texture. There are no art files: textures are blank placeholders (sizes only).</summary>
    public class Texture2D : Texture
    {
        public int Levels { get; set; }

        public byte[][][] Data { get; set; }

        /// <summary>Reads a texture from a stream: the size when it is a PNG, else a blank placeholder.</summary>
        public static Texture2D FromFile(GraphicsDevice graphicsDevice, Stream stream)
        {
            var texture = new Texture2D { Width = 100, Height = 100, Levels = 1, Name = "stream" };
            byte[] header = new byte[24];
            if (stream.Read(header, 0, 24) == 24 && header[1] == 'P' && header[2] == 'N' && header[3] == 'G')
            {
                texture.Width = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
                texture.Height = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
            }

            return texture;
        }
    }

    /// <summary>The graphics device. Nothing is rendered.</summary>
    public class GraphicsDevice
    {
        public GraphicsDevice()
        {
            this.Textures = new GraphicsDeviceTextures();
        }

        public GraphicsDeviceTextures Textures { get; private set; }

        public void SetTexture(Texture texture, int slot)
        {
        }
    }

    public class GraphicsDeviceTextures
    {
        public void UploadTexture(Texture2D texture)
        {
        }
    }

    public class VertexFormat
    {
    }
}

namespace WaveEngine.Common.Graphics.VertexFormats
{
    public struct VertexPositionColorTexture
    {
        public static readonly VertexFormat VertexFormat = new VertexFormat();
    }
}
