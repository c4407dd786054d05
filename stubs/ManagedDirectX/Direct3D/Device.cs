// Stand-in for Managed DirectX's Direct3D.Device (not the real library). No renderer is rebuilt:
// the device keeps its settings, buffers and scene state, checks that calls come in a valid order
// and that indexed draws stay inside the bound buffers, and draws nothing. It is lost when its
// window has been disposed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
    public class Device : IDisposable
    {
        private readonly Control _window;
        private readonly PresentParameters _parameters;
        private readonly Dictionary<int, VertexBuffer> _streams = new Dictionary<int, VertexBuffer>();
        private bool _inScene;
        private bool _lost;
        private bool _disposed;

        /// <summary>
        /// The adapter, device type and behaviour flags are ignored in this stub, which picks no
        /// adapter and sets up no vertex processing. Direct3D creates the device on the given
        /// adapter with those settings.
        /// </summary>
        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags,
            PresentParameters presentationParameters)
        {
            if (renderWindow == null || presentationParameters == null)
            {
                throw new InvalidCallException("A device needs a window and present parameters.");
            }

            if (renderWindow.IsDisposed)
            {
                throw new ObjectDisposedException(renderWindow.GetType().Name);
            }

            _window = renderWindow;
            _parameters = presentationParameters;
        }

        public event EventHandler DeviceLost;

        public RenderStates RenderState { get; } = new RenderStates();

        public Transforms Transform { get; } = new Transforms();

        public VertexFormats VertexFormat { get; set; }

        public IndexBuffer Indices { get; set; }

        public void SetTransform(TransformType state, Matrix matrix)
        {
            ThrowIfDisposed();
            switch (state)
            {
                case TransformType.Projection:
                    Transform.Projection = matrix;
                    break;
                default:
                    throw new InvalidCallException("Unknown transform " + state);
            }
        }

        /// <summary>
        /// The offset is ignored in this stub, so DrawIndexedPrimitives checks vertices counted
        /// from the buffer's start. Direct3D begins the stream that many bytes into the buffer.
        /// </summary>
        public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes)
        {
            ThrowIfDisposed();
            _streams[streamNumber] = streamData;
        }

        /// <summary>
        /// Nothing is cleared in this stub and the colour, depth and stencil values are dropped.
        /// Direct3D fills the render target, depth buffer and stencil buffer with them, as the
        /// flags select.
        /// </summary>
        public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
        {
            ThrowIfDisposed();
        }

        public void BeginScene()
        {
            ThrowIfDisposed();
            if (_inScene)
            {
                throw new InvalidCallException("BeginScene inside a scene.");
            }

            _inScene = true;
        }

        public void EndScene()
        {
            ThrowIfDisposed();
            if (!_inScene)
            {
                throw new InvalidCallException("EndScene without BeginScene.");
            }

            _inScene = false;
        }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex,
            int numVertices, int startIndex, int primCount)
        {
            ThrowIfDisposed();
            if (!_inScene || Indices == null || !_streams.TryGetValue(0, out var vertices) || vertices == null)
            {
                throw new InvalidCallException("Draw needs a scene, indices and a vertex stream.");
            }

            var indices = Indices.Data.Items;
            var vertexCount = vertices.Data.Length;
            var needed = primitiveType == PrimitiveType.TriangleStrip ? primCount + 2 : primCount + 1;
            if (primCount <= 0 || startIndex < 0 || startIndex + needed > indices.Length)
            {
                throw new InvalidCallException("The primitives need more indices than the buffer holds.");
            }

            for (var i = startIndex; i < startIndex + needed; i++)
            {
                var vertex = baseVertex + Convert.ToInt32(indices.GetValue(i));
                if (vertex < minVertexIndex || vertex >= minVertexIndex + numVertices || vertex >= vertexCount)
                {
                    throw new InvalidCallException($"Index {i} points at vertex {vertex}, outside the range drawn.");
                }
            }
        }

        public void Present()
        {
            ThrowIfDisposed();
            if (_inScene)
            {
                throw new InvalidCallException("Present inside a scene.");
            }

            if (_window.IsDisposed && !_lost)
            {
                _lost = true;
                DeviceLost?.Invoke(this, EventArgs.Empty);
            }

            if (_lost)
            {
                throw new DeviceLostException("The device's window is gone.");
            }
        }

        public void Dispose()
        {
            _disposed = true;
            _streams.Clear();
            Indices = null;
        }

        internal void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(Device));
            }
        }
    }

    /// <summary>The render states Painter3D sets; kept, not applied.</summary>
    public class RenderStates
    {
        public FillMode FillMode { get; set; }
        public ShadeMode ShadeMode { get; set; }
        public Cull CullMode { get; set; }
        public bool ZBufferEnable { get; set; }
        public bool Lighting { get; set; }
    }

    /// <summary>The device's transforms: the view set here, the projection through SetTransform.</summary>
    public class Transforms
    {
        public Matrix View { get; set; }

        internal Matrix Projection { get; set; }
    }
}
