/*
 * Renders each session frame as a colored 3D height surface in a Direct3D window, with an orbiting
 * camera driven by mouse drag, keyboard shortcuts and a context menu. Draw fetches a frame and
 * calls Render, which blurs it in PrepareFrame, refreshes projection and view in UpdateCamera,
 * then writes heights and palette colors into a shared vertex buffer in DrawFrame before drawing
 * triangle strips and optional grid lines. Camera input only changes the camera position and sets
 * cameraChanged, then ScheduleRender queues a render 200 ms later through a timer that marshals
 * onto the panel's UI thread. The device is created lazily under deviceLock while needsDevice is
 * set. A lost device or a failed device creation sets suspended, drops the vertex buffer and
 * starts a reset timer that clears suspended, sets needsDevice and asks the player to redraw,
 * which rebuilds the device.
 */
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BrisaVo.Core.Acts;
using BrisaVo.Core.Forms.SessionPropertyGrid;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using BrisaVo.Core.SessionPlayers;
using Timer = System.Threading.Timer;
using BrisaVo.Core.State;
using BrisaVo.Core.Visualization;
using BrisaVo.SDK.Tools.Logs;
using BrisaVo.SDK.Extensions;
using BrisaVo.Core.Extensions;

namespace BrisaVo.Core.Painters
{
    /// <summary>
    /// A painter that owns one Direct3D device bound to its content panel, plus the vertex and
    /// index buffers built for the current frame size and cell split factor.
    /// </summary>
    [SerializationGuidAttribute("34E43AFA-F0BD-476a-B0F2-909DB74275DB")]
    [SerializationVersion(1)]
    public class Painter3D : BasePainter, IPlayerPerformer, IDisposable, IWindowdPainter
    {
        private readonly IDispatcher dispatcher;

        /// <summary>
        /// Set by Assign; the reset timer calls ReDraw on it to restart drawing after the device is
        /// recreated.
        /// </summary>
        private ISessionPlayer sessionPlayer;
        /// <summary>
        /// Last mouse position seen by MouseDown or MouseMove; RotateCamera turns the camera by the
        /// difference between it and the new position.
        /// </summary>
        private int lastMouseX;
        private int lastMouseY;
        /// <summary>
        /// Half of the larger scene dimension, set in CreateVertices; the highest palette value is
        /// lifted this far (times ScaleFactor) above the plane.
        /// </summary>
        private double heightRange;
        private DrawPreferences3D preferences;
        private ContextMenuStrip contextMenu;
        private float sceneWidth;
        private float sceneHeight;
        /// <summary>
        /// Vector3.Empty means the camera has not been placed yet; UpdateCamera then rebuilds it
        /// from the stored angles.
        /// </summary>
        private Vector3 cameraPosition = Vector3.Empty;
        private readonly Vector3 invalidPosition = new Vector3(float.NaN, float.NaN, float.NaN);
        /// <summary>
        /// Negative Z is treated as up, matching the heights written as negative Z in DrawFrame and
        /// the clamp to Z &lt;= 0 in RotateVertical.
        /// </summary>
        private Vector3 upVector;
        /// <summary>
        /// Zoom distances from the target, all derived from scene size in CreateVertices, except
        /// defaultDistance, which UpdateCamera takes from the default camera position.
        /// </summary>
        private float minDistance;
        private float maxDistance;
        private float defaultDistance;
        private float nearPlane;
        private float farPlane;
        private float fieldOfView;
        private Vector3 target;
        private VertexBuffer vertexBuffer;
        private IndexBuffer surfaceIndices;
        private IndexBuffer gridIndices;
        private Device device;
        /// <summary>
        /// While true, Draw, ScheduleRender and DrawFrame do nothing; set during device creation
        /// and while a reset is pending.
        /// </summary>
        private bool suspended;
        /// <summary>
        /// Forces GetVertexBuffer to recreate the vertex buffer and both index buffers on its next
        /// call.
        /// </summary>
        private bool rebuildVertices = true;
        /// <summary>
        /// UpdateCamera returns early unless this is set, so every camera move must set it for the
        /// view matrix to change.
        /// </summary>
        private bool cameraChanged = true;
        private int frameWidth;
        private int frameHeight;
        /// <summary>
        /// The blurred copy of currentFrame from the last Render; currentFrame itself is kept for
        /// re-rendering after camera moves.
        /// </summary>
        private IDataFrame renderedFrame;
        private FrameMask frameMask;
        private IDataFrame currentFrame;
        /// <summary>
        /// At most one pending render timer exists: ScheduleRender returns while one is set, and
        /// Render disposes and clears it.
        /// </summary>
        private Timer renderTimer;
        /// <summary>
        /// Guards the double-checked creation in EnsureDevice so two callers cannot build two
        /// devices.
        /// </summary>
        private readonly object deviceLock = new object();
        private Timer resetTimer;
        /// <summary>
        /// True until a device has been built, and set again by the reset timer to request a
        /// rebuild.
        /// </summary>
        private bool needsDevice = true;
        private IEldedexDevice sessionDevice;
        private readonly ILogger logger;
        public Painter3D(Control parentControl) : base(parentControl)
        {
            dispatcher = Di.Get<IDispatcher>();
            logger = Di.Get<ILogger>();
            CreateContextMenu();
            device = null;

            // Mouse events come from the content panel, while key presses and resize come from the
            // parent control.
            ContentPanel.MouseMove += HandleMouseMove;
            ContentPanel.MouseDown += HandleMouseDown;
            parentControl.KeyDown += HandleKeyDown;
            ContentPanel.MouseClick += HandleMouseClick;
            parentControl.Resize += HandleParentResize;
            ContentPanel.Paint += HandlePaint;
        }

        public Control Window => ParentControl;

        #region IPerformer Members

        public string Name => Performer.P3_D;

        /// <summary>
        /// Rebinds the painter to a new session: camera position is cleared so it is recomputed
        /// from saved angles, buffers are flagged for rebuild, and frame size and mask are captured
        /// here for GetGridSize and DrawFrame.
        /// </summary>
        public void Assign(ISessionPlayer player, Core.Formula.IFormulaPack formulaPack)
        {
            base.Assign(player);
            sessionPlayer = player;
            sessionDevice = Session.Device;
            rebuildVertices = true;
            cameraPosition = Vector3.Empty;
            preferences = sessionDevice.SettingsPack.DrawPrefs3D;
            frameHeight = Session.FrameSize.Height;
            frameWidth = Session.FrameSize.Width;
            frameMask = sessionDevice.Settings.Cal?.ActiveMask;
            // A device is only built while the painter is active; an inactive painter creates it
            // later in Show or Draw.
            if (IsActive)
            {
                EnsureDevice();
            }
        }

        public override void Show()
        {
            base.Show();
            if (sessionPlayer != null)
            {
                // Builds the device if needed, then asks the player to redraw so a frame is drawn
                // right away.
                EnsureDevice();
                sessionPlayer?.ReDraw();
            }
        }

        public void Disable()
        {
        }

        public void Enable()
        {
        }

        /// <summary>
        /// Calls GetVertexBuffer for its side effect of rebuilding buffers when flagged, then
        /// returns a clone of the frame, Gaussian-smoothed when UseBlur is set so the input frame
        /// stays unchanged.
        /// </summary>
        private IDataFrame PrepareFrame(IDataFrame e)
        {
            vertexBuffer = GetVertexBuffer();
            var blurred = e.Clone();
            if (preferences.UseBlur)
            {
                var mask = sessionDevice.Settings.Cal?.ActiveMask;
                new GaussianBlur().ubGaussSmoothing8u(e, blurred, preferences.BlurCoefficient, mask);
            }

            var result = blurred;
            return result;
        }

        /// <summary>
        /// When a device is still needed this call only creates it and draws nothing; the frame at
        /// this position is drawn on the next Draw or ReDraw.
        /// </summary>
        public void Draw(int position)
        {
            if (suspended)
            {
                return;
            }

            if (needsDevice)
            {
                EnsureDevice();
            }
            else
            {
                currentFrame = Session.GetFrame(position);
                Render();
            }
        }

        /// <summary>
        /// Debounces redraws: repeated calls within 200 ms collapse into one render, and nothing is
        /// queued without a frame or device, or while suspended.
        /// </summary>
        private void ScheduleRender()
        {
            if (currentFrame == null || suspended || renderTimer != null || device == null)
            {
                return;
            }

            // Due time 200 ms with a period of int.MaxValue, so in practice it fires once; Render
            // disposes it.
            renderTimer = new Timer(HandleRenderTimer, null, 200, int.MaxValue);
        }

        /// <summary>
        /// Clears the pending timer first so later camera moves can queue a fresh render.
        /// </summary>
        private void Render()
        {
            if (renderTimer != null)
            {
                renderTimer.Dispose();
                renderTimer = null;
            }

            if (currentFrame == null || device == null)
            {
                return;
            }

            try
            {
                renderedFrame = PrepareFrame(currentFrame);
                UpdateCamera();
                DrawFrame(renderedFrame);
            }
            catch (InvalidCallException)
            {
                ScheduleRender();
            }
        }

        private void HandleKeyDown(object e, KeyEventArgs p)
        {
            // Only Ctrl alone matches: Ctrl+0 resets zoom, Ctrl+minus zooms out, Ctrl+plus zooms
            // in.
            if (p.Modifiers == Keys.Control)
            {
                if (p.KeyCode == Keys.D0)
                {
                    ResetZoom();
                }
                else if (p.KeyCode == Keys.OemMinus)
                {
                    ZoomOut();
                }
                else if (p.KeyCode == Keys.Oemplus)
                {
                    ZoomIn();
                }
            }
        }

        /// <summary>
        /// Builds the right-click menu: zoom in, zoom out and reset zoom, each with its shortcut
        /// text, plus a settings entry.
        /// </summary>
        private void CreateContextMenu()
        {
            contextMenu = new ContextMenuStrip();

            var item = new ToolStripMenuItem(1192172057.fv()){ShortcutKeyDisplayString = 1192172071.fv()};
            item.Click += HandleZoomInClick;
            contextMenu.Items.Add(item);

            item = new ToolStripMenuItem(1192172084.fv()) {ShortcutKeyDisplayString = 1192172229.fv()};
            item.Click += HandleZoomOutClick;
            contextMenu.Items.Add(item);


            item = new ToolStripMenuItem(1192171703.fv()) {ShortcutKeyDisplayString = 1192171844.fv()};
            item.Click += HandleResetZoomClick;
            contextMenu.Items.Add(item);


            item = new ToolStripMenuItem(1192178571.fv());
            item.Click += HandleSettingsClick;
            contextMenu.Items.Add(item);
        }

        private void HandleMouseClick(object e, MouseEventArgs p)
        {
            // The menu opens only on a plain right click and only after a session is assigned.
            if (Session != null && p.Button == MouseButtons.Right && Control.ModifierKeys == Keys.None)
            {
                contextMenu.Show(ContentPanel, ContentPanel.PointToClient(Control.MousePosition));
            }
        }

        /// <summary>
        /// Does nothing before Assign has supplied preferences; otherwise the property grid edits
        /// the device's 3D draw preferences for the current player.
        /// </summary>
        private void ShowSettings()
        {
            if (preferences == null)
            {
                return;
            }

            var sessionPropertyGridArgs = new SessionPropertyGridArgs()
            {
                GetModel = eldedexDevice => eldedexDevice.SettingsPack.DrawPrefs3D,
                Player = Player
            };
            dispatcher.Dispatch(new ShowSessionPropertyGridCommand(sessionPropertyGridArgs));
        }

        private void HandleMouseDown(object e, MouseEventArgs p)
        {
            // Only the left button starts a drag, matching the left-button check in
            // HandleMouseMove.
            if (p.Button == MouseButtons.Left)
            {
                lastMouseX = p.X;
                lastMouseY = p.Y;
            }
        }

        private void HandleMouseMove(object e, MouseEventArgs p)
        {
            if (p.Button != MouseButtons.Left)
            {
                return;
            }

            // Rotation uses the previous position before it is overwritten, so each move turns the
            // camera only by its own delta.
            RotateCamera(p.X, p.Y);
            lastMouseX = p.X;
            lastMouseY = p.Y;
        }

        /// <summary>
        /// Each pixel of drag turns the camera by 2 degrees; for example, dragging 10 pixels left
        /// turns it 20 degrees about the vertical axis.
        /// </summary>
        private void RotateCamera(int x, int y)
        {
            RotateHorizontal(2 * (lastMouseX - x));
            RotateVertical(2 * (lastMouseY - y));
            cameraChanged = true;
            ScheduleRender();
        }

        /// <summary>
        /// Double-checked: the unlocked test avoids taking the lock on every Draw, and the locked
        /// test stops a second thread from rebuilding a device the first one just made.
        /// </summary>
        private void EnsureDevice()
        {
            if (!needsDevice)
            {
                return;
            }

            lock (deviceLock)
            {
                if (!needsDevice)
                {
                    return;
                }

                CreateDevice();
                needsDevice = false;
            }
        }

        private void CreateDevice()
        {
            // Suspends drawing and frees the old device and buffers before building the new one;
            // suspended is cleared only when creation succeeds.
            suspended = true;
            ReleaseDevice();
            // A copy swap effect, a lockable back buffer and a 16-bit depth buffer for the
            // windowed panel.
            var parameters = new PresentParameters
            {
                Windowed = true,
                SwapEffect = SwapEffect.Copy,
                BackBufferCount = 1,
                PresentFlag = PresentFlag.LockableBackBuffer,
                EnableAutoDepthStencil = true,
                AutoDepthStencilFormat = DepthFormat.D16
            };
            try
            {
                device = new Device(0, DeviceType.Hardware, ContentPanel, CreateFlags.SoftwareVertexProcessing,
                    parameters);
                // Solid fill is the default when no preferences are assigned yet; otherwise the
                // Filled preference picks solid or wireframe.
                device.RenderState.FillMode = preferences == null || preferences.Filled ? FillMode.Solid : FillMode.WireFrame;
                device.RenderState.ShadeMode = ShadeMode.Gouraud;
                device.RenderState.CullMode = Cull.None;
                device.RenderState.ZBufferEnable = true;
                // Must match the PositionColored vertices and the vertex buffer format used in
                // CreateVertexBuffer.
                device.VertexFormat = VertexFormats.Position | VertexFormats.Diffuse;
                device.RenderState.Lighting = false;
                device.DeviceLost += HandleDeviceLost;
                target = new Vector3(0, 0, 0);

                upVector = new Vector3(0.0f, 0.0f, -1.0f);
                // 0.25 * pi * 4 / 3 equals pi / 3, a 60 degree vertical field of view.
                fieldOfView = (float) (0.25 * Math.PI * 4 / 3);
                // A new device invalidates the old buffers and camera transforms, so both are
                // flagged for rebuild.
                rebuildVertices = true;
                cameraChanged = true;
                suspended = false;
            }
            catch (ObjectDisposedException exception)
            {
                logger.Error(exception, 1192172670.fv());
                // The panel is gone, so the error is logged and this painter is toggled through
                // the dispatcher.
                dispatcher.Dispatch(new TogglePainterCommand(Name));
            }
            catch (InvalidCallException)
            {
                // Creation failed for now; the reset timer retries by setting needsDevice and
                // redrawing.
                ScheduleDeviceReset();
            }
        }

        /// <summary>
        /// Detaches the DeviceLost handler before disposing so a disposed device cannot trigger a
        /// reset, then frees the vertex buffer.
        /// </summary>
        private void ReleaseDevice()
        {
            if (device != null)
            {
                device.DeviceLost -= HandleDeviceLost;
                device.Dispose();
                device = null;
            }

            ReleaseVertexBuffer();
        }

        private void ReleaseVertexBuffer()
        {
            if (vertexBuffer == null)
            {
                return;
            }

            vertexBuffer.Dispose();
            vertexBuffer = null;
        }

        private void HandleDeviceLost(object e, EventArgs p)
        {
            ScheduleDeviceReset();
        }

        /// <summary>
        /// Restarts the 200 ms reset delay if one is already pending, so a burst of failures leads
        /// to a single rebuild.
        /// </summary>
        private void ScheduleDeviceReset()
        {
            suspended = true;
            if (resetTimer != null)
            {
                resetTimer.Dispose();
                resetTimer = null;
            }

            ReleaseVertexBuffer();
            resetTimer = new Timer(HandleResetTimer, null, 200, -1);
        }

        /// <summary>
        /// Adds a one-cell border on each side of the sampled values; for example, a 10x8 frame
        /// with split factor 2 gives a 22x18 vertex grid.
        /// </summary>
        private Size GetGridSize()
        {
            var height = frameHeight * preferences.CellSplitFactor + 2;
            var width = frameWidth * preferences.CellSplitFactor + 2;
            var size = new Size(width, height);
            return size;
        }

        /// <summary>
        /// Lays the grid flat at Z = 0, centered on the origin and scaled by the aspect factors,
        /// and derives the camera limits from its size. With a 22x18 grid and aspect 1: sceneWidth
        /// 22, sceneHeight 18, heightRange 11, minDistance 9, maxDistance 33, farPlane 66,
        /// nearPlane 1.
        /// </summary>
        private CustomVertex.PositionColored[] CreateVertices()
        {
            var aspectY = (float) preferences.AspectY;
            var aspectX = (float) preferences.AspectX;
            var size = GetGridSize();
            sceneHeight = size.Height * aspectY;
            sceneWidth = size.Width * aspectX;
            heightRange = Math.Max(sceneHeight, sceneWidth) / 2;
            minDistance = Math.Min(sceneHeight, sceneWidth) / 2;
            maxDistance = Math.Max(sceneHeight, sceneWidth) * 1.5f;
            nearPlane = Math.Min(aspectY, aspectX);
            farPlane = maxDistance * 2;
            var vertices = new CustomVertex.PositionColored[size.Width * size.Height];
            for (var row = 0; row < size.Height; row++)
            {
                for (var column = 0; column < size.Width; column++)
                {
                    // Centering: with width 22, column 0 is at X = -11 and column 21 at X = 10.
                    vertices[row * size.Width + column].X = (column -
                                                   size.Width / 2.0f) * aspectX;
                    vertices[row * size.Width + column].Y = (row -
                                                   size.Height / 2.0f) * aspectY;
                    vertices[row * size.Width + column].Color = Color.White.ToArgb();
                }
            }

            return vertices;
        }

        private VertexBuffer GetVertexBuffer()
        {
            // The vertex buffer and both index buffers share the grid size, so they are always
            // recreated together.
            if (vertexBuffer == null || rebuildVertices)
            {
                ReleaseVertexBuffer();
                surfaceIndices?.Dispose();
                gridIndices?.Dispose();
                vertexBuffer = CreateVertexBuffer();
                rebuildVertices = false;
            }

            return vertexBuffer;
        }

        /// <summary>
        /// Builds one triangle strip covering the whole grid by walking row pairs in alternating
        /// direction. For a grid 3 wide, row 0 gives 0,3,1,4,2,5 and row 1 gives 5,8,4,7,3,6, so
        /// each row pair continues from where the last ended. Total index count is (height - 1) *
        /// width * 2.
        /// </summary>
        private IndexBuffer CreateSurfaceIndices()
        {
            var size = GetGridSize();
            var rowCount = size.Height - 1;
            var width = size.Width;
            var indices = new int[rowCount * width * 2];
            var row = 0;
            var index = 0;
            for (; row < rowCount; row++)
            {
                for (var column = 0; column < width; column++)
                {
                    if ((row & 1) == 0)
                    {
                        indices[index] = row * width + column;
                        indices[index + 1] = (row + 1) * width + column;
                    }
                    else
                    {
                        indices[index] = row * width + (width - column - 1);
                        indices[index + 1] = (row + 1) * width + (width - column - 1);
                    }

                    index += 2;
                }
            }

            var buffer = new IndexBuffer(typeof(int), indices.Length, device, Usage.WriteOnly, Pool.Default);
            buffer.SetData(indices, 0, LockFlags.None);
            return buffer;
        }

        /// <summary>
        /// Builds one line strip: first every row in alternating direction, then every column in
        /// alternating direction, using two indices per vertex. For a 3x2 grid the rows give
        /// 0,1,2,5,4,3 and the columns give 0,3 then 4,1 then 2,5.
        /// </summary>
        private IndexBuffer CreateGridIndices(CustomVertex.PositionColored[] e)
        {
            var size = GetGridSize();
            var lastRow = size.Height - 1;
            var width = size.Width;
            var indices = new int[e.Length * 2];

            var row = 0;
            var index = 0;
            for (; row <= lastRow; row++)
            {
                if ((row & 1) == 0)
                {
                    for (var vertex = row * width; vertex < (row + 1) * width; vertex++)
                    {
                        indices[index++] = vertex;
                    }
                }
                else
                {
                    for (var vertex = (row + 1) * width - 1; vertex >= row * width; vertex--)
                    {
                        indices[index++] = vertex;
                    }
                }
            }

            // Vertical lines
            index = e.Length;
            // Vertical lines start at index e.Length because the horizontal pass fills exactly one
            // index per vertex.
            for (var column = 0; column < width; column++)
            {
                if ((column & 1) == 0)
                {
                    for (var line = 0; line <= lastRow; line++)
                    {
                        indices[index++] = line * width + column;
                    }
                }
                else
                {
                    for (var line = lastRow; line >= 0; line--)
                    {
                        indices[index++] = line * width + column;
                    }
                }
            }

            var buffer = new IndexBuffer(typeof(int), indices.Length, device, Usage.WriteOnly, Pool.Default);
            buffer.SetData(indices, 0, LockFlags.None);
            return buffer;
        }

        private VertexBuffer CreateVertexBuffer()
        {
            var vertices = CreateVertices();
            var buffer = new VertexBuffer(typeof(CustomVertex.PositionColored), vertices.Length, device,
                Usage.None, VertexFormats.Position | VertexFormats.Diffuse, Pool.Default);
            buffer.SetData(vertices, 0, LockFlags.None);
            // Binds the new buffer as stream 0 so later DrawIndexedPrimitives calls read from it.
            device.SetStreamSource(0, buffer, 0);
            surfaceIndices = CreateSurfaceIndices();
            gridIndices = CreateGridIndices(vertices);

            var result = buffer;
            return result;
        }

        /// <summary>
        /// Recomputes projection and view only after something flagged a camera change. An unplaced
        /// camera is put at the default position and then turned to the saved angles; the saved
        /// zoom is always reapplied. With sceneHeight 18 and sceneWidth 22 the default position is
        /// (-12.6, 5.4, -15.4), about 20.6 from the origin.
        /// </summary>
        private void UpdateCamera()
        {
            if (!cameraChanged || preferences == null)
            {
                return;
            }

            var defaultPosition = new Vector3(-0.7f * Math.Min(sceneHeight, sceneWidth), sceneHeight * 0.3f,
                -sceneWidth * 0.7f);
            defaultDistance = Vector3.Subtract(defaultPosition, target).Length();
            if (cameraPosition.Equals(Vector3.Empty) || cameraPosition.Equals(invalidPosition))
            {
                cameraPosition = defaultPosition;
                SetHorizontalAngle(preferences.AngleXY);
                SetVerticalAngle(preferences.AngleZ);
            }

            SetZoom(preferences.ZoomCoef);
            // The aspect ratio follows the panel's current size, so a resize takes effect here
            // once cameraChanged is set.
            var projection = Matrix.PerspectiveFovLH(fieldOfView,
                (float) ContentPanel.Width / ContentPanel.Height, nearPlane,
                farPlane);
            device.SetTransform(TransformType.Projection, projection);

            device.Transform.View = Matrix.LookAtLH(cameraPosition, GetLookAtPoint(), upVector);
            // Writes the current orientation back into the preferences, truncated to whole
            // degrees, so a later rebuild restores it.
            preferences.AngleXY = (int) GetHorizontalAngle();
            preferences.AngleZ = (int) GetVerticalAngle();
            cameraChanged = false;
        }

        private void DrawFrame(IDataFrame e)
        {
            CustomVertex.PositionColored[] vertices;
            if (suspended)
            {
                return;
            }

            try
            {
                // Rebuilds the buffers here too in case a resize flagged them after PrepareFrame
                // ran.
                var buffer = GetVertexBuffer();
                var palette = sessionDevice.GetActivePalette();

                // Renders run on the UI thread (the render timer hands them over); the panel lock
                // serialises them against other users of the same lock.
                lock (ContentPanel)
                {
                    device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, Color.Gray,
                        1.0f, 0);

                    vertices = (CustomVertex.PositionColored[]) buffer.Lock(0, LockFlags.None);
                    var rows = frameHeight * preferences.CellSplitFactor + 2;
                    var columns = frameWidth * preferences.CellSplitFactor + 2;
                    var valueRows = frameHeight * preferences.CellSplitFactor;
                    var valueColumns = frameWidth * preferences.CellSplitFactor;
                    // Values cover only the interior cells; the border ring of the vertex grid
                    // gets no value.
                    var values = new int[valueRows * valueColumns];
                    var scale = (float) e.Scale;
                    if (preferences.CellSplitFactor > 1)
                    {
                        // With a split factor above 1 the frame is resampled up to the finer grid;
                        // otherwise values are copied one to one, with masked-out cells set to 0.
                        Zoom.zoom(e, values, valueRows, valueColumns, preferences.UseInterpolation, frameMask);
                    }
                    else
                    {
                        for (var row = 0; row < valueRows; row++)
                        {
                            for (var column = 0; column < valueColumns; column++)
                            {
                                values[row * valueColumns + column] = frameMask == null || frameMask.Get(column, row) ? e.Get(column, row) : 0;
                            }
                        }
                    }

                    // Maps the palette's full range onto heightRange. Example: heightRange 11,
                    // palette 0 to 100, ScaleFactor 1 gives zScale 0.11, so a value of 50 ends up
                    // at Z = -5.5. A zero-width palette range gives zScale 0 and a flat surface.
                    var zScale = palette.MinValue.IsNotEqualTo(palette.MaxValue, 1e-9)
                        ? heightRange / (palette.MaxValue - palette.MinValue) *
                          (float) preferences.ScaleFactor
                        : 0;
                    if (preferences.Flip)
                    {
                        for (var row = 0; row < rows; row++)
                        {
                            for (var column = 0; column < columns; column++)
                            {
                                var vertex = row * columns + column;
                                if (row > 0 && row < rows - 1 &&
                                    column > 0 && column < columns - 1)
                                {
                                    // Mirrors columns left to right: vertex column 1 reads value
                                    // column valueColumns - 1, and vertex column valueColumns
                                    // reads value column 0.
                                    var value = values[(row - 1) * valueColumns + (valueColumns - column)] / scale;
                                    vertices[vertex].Color = palette.getArgbColor(value);
                                    // Values are divided by the frame scale before coloring, and
                                    // values below the palette minimum sit at height 0.
                                    vertices[vertex].Z = -(float) (Math.Max(value - palette.MinValue, 0) * zScale);
                                }
                                else
                                {
                                    // Border vertices are only recolored; their Z stays at 0 from
                                    // CreateVertices, which frames the surface at the base plane.
                                    vertices[vertex].Color = Color.White.ToArgb();
                                }
                            }
                        }
                    }
                    else
                    {
                        for (var row = 0; row < rows; row++)
                        {
                            for (var column = 0; column < columns; column++)
                            {
                                var vertex = row * columns + column;
                                if (row > 0 && row < rows - 1 &&
                                    column > 0 && column < columns - 1)
                                {
                                    // Interior vertex (row, column) reads value (row - 1, column -
                                    // 1) to skip the border ring.
                                    var value = values[(row - 1) * valueColumns + column - 1] / scale;
                                    vertices[vertex].Color = palette.getArgbColor(value);
                                    // The height uses the same scaling as the flipped branch.
                                    vertices[vertex].Z = -(float) (Math.Max(value - palette.MinValue, 0) * zScale);
                                }
                                else
                                {
                                    vertices[vertex].Color = Color.White.ToArgb();
                                }
                            }
                        }
                    }

                    buffer.Unlock();

                    // A PositionColored vertex is 16 bytes, three floats plus a packed color, so
                    // this is the vertex count.
                    var vertexCount = buffer.SizeInBytes / 16;

                    device.BeginScene();
                    device.Indices = surfaceIndices;
                    // A strip of n indices yields n - 2 triangles; for a 22x18 grid that is 17 *
                    // 22 * 2 - 2 = 746.
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0, vertexCount, 0,
                        (rows - 1) * columns * 2 - 2);
                    if (preferences.DrawGrid)
                    {
                        // The grid pass paints every vertex gray in the shared buffer; the next
                        // DrawFrame recolors them all before the surface is drawn again.
                        vertices = (CustomVertex.PositionColored[]) buffer.Lock(0, LockFlags.None);
                        var index = 0;
                        for (; index < vertices.Length; index++)
                        {
                            vertices[index].Color = Color.Gray.ToArgb();
                        }

                        buffer.Unlock();
                        device.Indices = gridIndices;
                        // The grid index buffer holds two indices per vertex, so the strip has one
                        // segment for each consecutive pair of them.
                        device.DrawIndexedPrimitives(PrimitiveType.LineStrip, 0, 0, vertexCount, 0,
                            vertices.Length * 2 - 1);
                    }

                    try
                    {
                        device.EndScene();
                        device.Present();
                    }
                    catch (DeviceLostException)
                    {
                        // A device lost at present time triggers the delayed rebuild instead of an
                        // error.
                        ScheduleDeviceReset();
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Error(exception, 1192172571.fv());
            }
        }

        /// <summary>
        /// Zoom steps are multiplicative: each step multiplies or divides the coefficient by
        /// ZoomMinUnit.
        /// </summary>
        private void ZoomOut() => SetZoom(preferences.ZoomCoef / preferences.ZoomMinUnit);

        private void ZoomIn() => SetZoom(preferences.ZoomCoef * preferences.ZoomMinUnit);

        /// <summary>
        /// Moves the camera along its current direction to a distance derived from the coefficient:
        /// 1 gives defaultDistance and 0 gives maxDistance. Out-of-range results are clamped and
        /// the coefficient is rewritten to match. Example with max 33, default 20.6 and min 9: a
        /// coefficient of 2 gives 8.2, so distance becomes 9 and the coefficient about 1.94.
        /// </summary>
        private void SetZoom(double e)
        {
            var offset = Vector3.Subtract(cameraPosition, target);
            var distance = maxDistance - (float) e * (maxDistance - defaultDistance);
            if (distance < minDistance)
            {
                e = (maxDistance - minDistance) / (maxDistance - defaultDistance);
                distance = minDistance;
            }

            if (distance > maxDistance)
            {
                e = 0;
                distance = maxDistance;
            }

            // A camera sitting on the target has no direction to scale, so it stays on the target.
            if (offset.Length().IsNotZero(0.000001f))
            {
                offset.Scale(distance / offset.Length());
            }

            offset.Add(target);
            cameraPosition = offset;

            if (preferences != null)
            {
                preferences.ZoomCoef = e;
            }

            cameraChanged = true;
            ScheduleRender();
        }

        /// <summary>
        /// Rotates the camera about the vertical axis through the target by e degrees, leaving
        /// height unchanged.
        /// </summary>
        private void RotateHorizontal(int e)
        {
            var angle = e / 180.0 * Math.PI;
            var sin = (float) Math.Sin(angle);
            var cos = (float) Math.Cos(angle);
            var flat = new Vector3(cameraPosition.X, cameraPosition.Y, 0);
            flat.Subtract(target);
            cameraPosition.X = flat.X * cos - flat.Y * sin + target.X;
            cameraPosition.Y = flat.X * sin + flat.Y * cos + target.Y;
        }

        /// <summary>
        /// Tilts the camera by e degrees toward or away from overhead, clamps it to Z &lt;= 0, then
        /// rescales it back to the old distance so the tilt keeps the orbit radius.
        /// </summary>
        private void RotateVertical(int e)
        {
            var angle = e / 180.0 * Math.PI;
            var distance = Vector3.Length(Vector3.Subtract(cameraPosition, target));
            var horizontal =
                (float) Math.Sqrt(distance * distance - cameraPosition.Z * cameraPosition.Z);
            cameraPosition.Z = cameraPosition.Z * (float) Math.Cos(angle) + horizontal * (float) Math.Sin(angle);
            if (cameraPosition.Z > 0)
            {
                cameraPosition.Z = 0;
            }

            var offset = Vector3.Subtract(cameraPosition, target);
            if (offset.Length().IsNotZero(0.000001f))
            {
                offset.Scale(distance / offset.Length());
                cameraPosition = Vector3.Add(target, offset);
            }
        }

        /// <summary>
        /// Places the camera at e degrees measured from +Y toward +X around the target, keeping its
        /// horizontal radius: 0 degrees puts it on +Y and 90 degrees on +X.
        /// </summary>
        private void SetHorizontalAngle(double e)
        {
            var angle = e / 180.0 * Math.PI;
            var sin = (float) Math.Sin(angle);
            var cos = (float) Math.Cos(angle);
            var flat = new Vector3(cameraPosition.X, cameraPosition.Y, 0);
            flat.Subtract(target);
            var radius = flat.Length();
            cameraPosition.X = radius * sin + target.X;
            cameraPosition.Y = radius * cos + target.Y;
            cameraChanged = true;
        }

        /// <summary>
        /// Sets elevation to e degrees at the current distance. For example, 30 degrees at distance
        /// 20 gives Z = -10 and a horizontal radius of about 17.32.
        /// </summary>
        private void SetVerticalAngle(double e)
        {
            var angle = e / 180.0 * Math.PI;
            var distance = Vector3.Length(Vector3.Subtract(cameraPosition, target));

            var horizontal = distance * Math.Cos(angle);
            var flat = new Vector3(cameraPosition.X, cameraPosition.Y, 0);
            var offset = Vector3.Subtract(flat, target);
            // Scaling by horizontal / length sets the horizontal radius to distance * cos(angle),
            // so the stored vertical angle is restored.
            offset.Multiply((float) (horizontal / offset.Length()));
            offset.Add(target);
            cameraPosition = new Vector3(offset.X, offset.Y, (float) (-distance * Math.Sin(angle)));
            cameraChanged = true;
        }

        /// <summary>
        /// Inverts SetHorizontalAngle, taking asin of the X share and fixing the quadrant from the
        /// signs of X and Y. For example, X = 0.866 and Y = -0.5 gives 180 - 60 = 120 degrees.
        /// </summary>
        private double GetHorizontalAngle()
        {
            var flat = new Vector3(cameraPosition.X, cameraPosition.Y, 0);
            flat.Subtract(target);
            var length = flat.Length();
            var x = flat.X / length;
            var y = flat.Y / length;
            var angle = Math.Asin(Math.Abs(x));
            if (x < 0 && y > 0)
            {
                angle = 2.0 * Math.PI - angle;
            }
            else if (x < 0 && y < 0)
            {
                angle += Math.PI;
            }
            else if (x > 0 && y < 0)
            {
                angle = Math.PI - angle;
            }

            return angle / Math.PI * 180;
        }

        /// <summary>
        /// Elevation in degrees from the camera's height (-Z) over its distance to the target; it
        /// matches the angle that SetVerticalAngle sets.
        /// </summary>
        private double GetVerticalAngle()
        {
            var height = -cameraPosition.Z;
            var offset = Vector3.Subtract(cameraPosition, target);
            var angle = Math.Asin(height / offset.Length()) * 180.0 / Math.PI;
            return angle;
        }

        /// <summary>
        /// Shifts the look-at point from the target toward the camera's horizontal side by a sixth
        /// of the larger scene dimension, scaled by the cosine of the elevation. For a 22-wide
        /// scene seen level, the shift is about 3.67; looking straight down it is 0.
        /// </summary>
        private Vector3 GetLookAtPoint()
        {
            var position = new Vector3(cameraPosition.X, cameraPosition.Y, cameraPosition.Z);
            var flat = new Vector3(position.X, position.Y, 0);
            flat.Subtract(target);
            var ratio = flat.Length() / Vector3.Subtract(target, position).Length();
            var point = Vector3.Add(target, Vector3.Multiply(Vector3.Normalize(flat),
                Math.Max(sceneHeight, sceneWidth) / 6 * ratio));
            return point;
        }

        private void ResetZoom() => SetZoom(1);
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only explicit disposal frees the index buffers and the device; the finalizer path
        /// releases nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                gridIndices?.Dispose();
                surfaceIndices?.Dispose();
                ReleaseDevice();
            }
        }

        #endregion
        
        #region IPlayer
        public void ChangeStatus(PlayerStatus status)
        {
        }
        #endregion

        ~Painter3D() => Dispose(false);

        /// <summary>
        /// Only flags the buffers and camera for rebuild; the next Render picks up the new panel
        /// size.
        /// </summary>
        private void HandleParentResize(object e, EventArgs p)
        {
            rebuildVertices = true;
            cameraChanged = true;
        }

        private void HandlePaint(object e, PaintEventArgs p)
        {
            ScheduleRender();
        }

        /// <summary>
        /// Runs on a timer thread, so the render is marshalled to the panel's UI thread. Errors
        /// when the panel cannot accept the call are ignored.
        /// </summary>
        private void HandleRenderTimer(object e)
        {
            try
            {
                ContentPanel.BeginInvoke((MethodInvoker) Render);
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void HandleZoomInClick(object e, EventArgs p)
        {
            ZoomIn();
        }

        private void HandleZoomOutClick(object e, EventArgs p)
        {
            ZoomOut();
        }

        private void HandleResetZoomClick(object e, EventArgs p)
        {
            ResetZoom();
        }

        private void HandleSettingsClick(object e, EventArgs p)
        {
            ShowSettings();
        }

        /// <summary>
        /// Ends a pending reset: drawing is re-enabled and needsDevice is set, so the Draw
        /// triggered by ReDraw builds a fresh device.
        /// </summary>
        private void HandleResetTimer(object e)
        {
            needsDevice = true;
            suspended = false;
            sessionPlayer.ReDraw();
        }
    }
}
