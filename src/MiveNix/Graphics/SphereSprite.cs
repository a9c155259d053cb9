/*
 * Builds a textured UV sphere of the given radius on the GPU at construction and then draws it
 * through ModelSprite. The constructor generates a grid of latitude rows by longitude columns.
 * InitializePrimitive uploads that grid into vertex and index buffers and sets up a lit, textured
 * BasicEffect. Hit testing treats the sprite as a disc of Radius in local 2D space.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Util;

namespace MiveNix.Graphics
{
    /// <summary>
    /// 球スプライト。
    /// </summary>
    public class SphereSprite : ModelSprite
    {
        /// <summary>半径。</summary>
        public float Radius { get; set; }

        public SphereSprite(GraphicsDevice graphicsDevice, Texture2D texture, float radius)
        {
            // Create our sphere primitive.
            int tessellation = 33;

            int horizontalSegments = tessellation;
            // 33 latitude rows and 65 longitude columns give 33x65 = 2145 vertices and 32x64x6 =
            // 12288 indices, so every index fits in a ushort.
            int verticalSegments = tessellation * 2 - 1;

            VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[horizontalSegments * verticalSegments];
            ushort[] indices = new ushort[(horizontalSegments - 1) * (verticalSegments - 1) * 6];

            int vertexCount = 0;
            int indexCount = 0;
            for (int i = 0; i < horizontalSegments; i++)
            {
                // Start with a single vertical line of vertices.
                float latitude = MathHelper.Pi / (horizontalSegments - 1) * i;

                Matrix latitudeRotation = Matrix.CreateRotationZ(latitude);

                Vector3 verticalStart = Vector3.Transform(Vector3.UnitY, latitudeRotation);

                for (int j = 0; j < verticalSegments; j++)
                {
                    // Create a single ring of indices.
                    if ((i < (horizontalSegments - 1)) && (j < (verticalSegments - 1)))
                    {
                        // Two triangles per grid cell join row i to row i+1. Only cells with both
                        // a next row and a next column get indices, so the last row and column add
                        // vertices only.
                        indices[indexCount++] = (ushort)(i * verticalSegments + j);
                        indices[indexCount++] = (ushort)(i * verticalSegments + j + 1);
                        indices[indexCount++] = (ushort)((i + 1) * verticalSegments + j + 1);

                        indices[indexCount++] = (ushort)(i * verticalSegments + j);
                        indices[indexCount++] = (ushort)((i + 1) * verticalSegments + j + 1);
                        indices[indexCount++] = (ushort)((i + 1) * verticalSegments + j);
                    }

                    // Rotate the point around the Y axis, to wrap it into a circle.
                    float longitude = MathHelper.TwoPi / (verticalSegments - 1) * j;

                    Matrix longitudeRotation = Matrix.CreateRotationY(longitude);

                    Vector3 verticalVector = Vector3.Transform(verticalStart, longitudeRotation);

                    vertices[vertexCount].Position = verticalVector * radius;
                    // The rotated direction is still unit length, so it serves as the normal while
                    // the position is scaled by radius.
                    vertices[vertexCount].Normal = verticalVector;
                    vertices[vertexCount].TextureCoordinate =
                                        new Vector2((float)j / (float)(verticalSegments - 1),
                                                    (float)i / (float)(horizontalSegments - 1));
                    vertexCount++;
                }
            }

            this.InitializePrimitive(texture, vertices, indices, graphicsDevice);
            this.Radius = radius;
        }

        protected override bool HitTestCore(Vector2 point)
        {
            // The test is strict: a point exactly Radius from the origin misses.
            return point.Length() < this.Radius;
        }

        protected void InitializePrimitive(Texture2D texture, VertexPositionNormalTexture[] vertices, ushort[] indices, GraphicsDevice graphicsDevice)
        {
            // Create a vertex buffer, and copy our vertex data into it.
            VertexBuffer = new VertexBuffer(graphicsDevice,
                                            typeof(VertexPositionNormalTexture),
                                            vertices.Length, BufferUsage.None);

            VertexBuffer.SetData(vertices);

            // Create an index buffer, and copy our index data into it.
            IndexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits,
                                          indices.Length, BufferUsage.None);

            IndexBuffer.SetData(indices);

            Effect = new BasicEffect(graphicsDevice);
            Effect.EnableDefaultLighting();
            Effect.TextureEnabled = true;
            Effect.Texture = texture;
        }
    }
}
