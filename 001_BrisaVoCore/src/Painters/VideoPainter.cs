/*
 * Shows live camera frames while a recording runs and writes them to a new AVI file. During replay
 * it shows the frame of the session's video that matches the current position. Execute drives it
 * from acts: a recording start opens the camera, a replay start switches Draw to reading frames,
 * and a player stop shuts both down; all acts are ignored while the painter is inactive. The
 * nullable isRecOrPlay holds the mode: null before any start, true while recording, false for
 * replay. The camera callback and StopRec both use the output file and stream, so both work under
 * recordLock.
 */
using AviFile;
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using BrisaVo.Core.Acts;
using BrisaVo.Core.Extensions;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Models;
using BrisaVo.Core.State;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Video;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Serialization;
using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Painters
{
  /// <summary>
  /// Отображает видео.
  /// </summary>
  [SerializationVersion(1)]
  [SerializationGuid("726835FA-0422-4EF3-AB6E-E7308377460E")]
  class VideoPainter : BasePainter, IPainter, IActExecutor, IWindowdPainter
  {
    VideoStream stream;
    ICamera camera;
    private readonly PictureBox videoBox;
    /// <summary>
    /// Запись или воспроизведение.
    /// </summary>
    bool? isRecOrPlay;
    private AviManager aviManager;
    /// <summary>
    /// Held while a grabbed frame is written and while StopRec closes the file.
    /// </summary>
    readonly object recordLock = new object();
    ISession session;
    /// <summary>
    /// The session's frame count, read when the replay stream is opened. DrawFrame maps positions
    /// through it.
    /// </summary>
    int framesCount;

    public VideoPainter(Control window)
      : base(window)
    {
      videoBox = new PictureBox
                   {
                     Name = "videoBox",
                     TabIndex = 0,
                     TabStop = false,
                     Dock = DockStyle.Fill,
                     SizeMode = PictureBoxSizeMode.Zoom
                   };

      ContentPanel.Controls.Add(videoBox);
    }

    public Control Window
    {
      get { return ParentControl; }
    }

    public string Name
    {
      get { return Painter.VIDEO; }
    }

    public void Assign(ISessionPlayer sessionPlayer, IFormulaArchivePack formulaArchive)
    {
      base.Assign(sessionPlayer);
      session = sessionPlayer.GetSession();
      if (Session != null)
      {
        videoBox.Show();
      }
      else
      {
        videoBox.Hide();
      }
    }

    /// <summary>
    /// Opens the session's video for reading once and caches the stream. It returns null when the
    /// session has no video path or the file is missing or empty, and DrawFrame then shows nothing.
    /// </summary>
    VideoStream GetStream()
    {
      if (stream != null)
      {
        return stream;
      }

      var videoFilePath = session.PathToVideo;
      if (videoFilePath == null)
      {
        return null;
      }

      framesCount = session.FramesCount;

      var file = new FileInfo(videoFilePath);
      if (file.Exists && file.Length > 0)
      {
        aviManager = new AviManager(videoFilePath, true);
        stream = aviManager.GetVideoStream();
        stream.GetFrameOpen();

        return stream;
      }

      return null;
    }

    void StartReplay()
    {
      isRecOrPlay = false;
    }

    void StopReplay()
    {
      if (stream != null)
      {
        stream.GetFrameClose();
        stream = null;
      }
    }

    void DrawFrame(int i)
    {
      var stream = GetStream();
      if (stream == null)
      {
        return;
      }

      // Position i is mapped in proportion onto the file's frames, skipping the first and last
      // ones. For example, with 51 session frames and 102 in the file, count is 100, so i = 25
      // gives 0.5 * 100 + 2 = 52, and i = 50 gives 102, which is clamped to 100.
      var percent = framesCount > 1 ? i/(framesCount - 1.0) : 0;
      var count = stream.CountFrames - 2; //0 and last frames may cause blinking
      var frame = Convert.ToInt32(percent*count + 1 + 1);

      frame = Math.Min(frame, count);
      var bitmap = stream.GetBitmap(frame);
      videoBox.Image = bitmap;
    }

    void StartRec()
    {
      isRecOrPlay = true;

      camera = Camera.GetCurrentCamera();
      if (camera == null)
      {
        return;
      }
      // Capture is fixed at 320x240 and 25 fps; the 25 that CreateStream passes to AddVideoStream
      // keeps the file's frame rate in step with this.
      camera.CaptureSize = new Size(320, 240);
      camera.Fps = 25;
      camera.Start(OnBitmapGrabbed);
    }

    VideoStream CreateStream(Bitmap bitmap)
    {
      var fileName = GetVideoFile();
      aviManager = new AviManager(fileName, false);
      const int arg = 0;
      var options = new Avi.AVICOMPRESSOPTIONS_CLASS
                      {
                        fccType = (uint)Avi.streamtypeVIDEO,
                        fccHandler = (uint)Avi.mmioStringToFOURCC("XVID", arg),
                        dwKeyFrameEvery = 4,
                        dwQuality = 10000,
                        dwFlags = 04,
                        dwBytesPerSecond = 0,
                        lpFormat = new IntPtr(arg),
                        cbFormat = 0,
                        lpParms = new IntPtr(arg),
                        cbParms = 0,
                        dwInterleaveEvery = 0
                      };

      // The first grabbed bitmap is passed along, so the new stream is set up from it.
      VideoStream stream = aviManager.AddVideoStream(options.ToStruct(), 25, bitmap);

      return stream;
    }

    string GetVideoFile()
    {
      // The session's PathToVideo is overwritten as a side effect.
      var fileName = Path.Combine(Config.Folder.Temp, Path.GetRandomFileName() + ".avi");

      // GetStream opens the video through session.PathToVideo, so a replay after a recording opens
      // this new file.
      session.PathToVideo = fileName;
      return fileName;
    }

    void OnBitmapGrabbed(Bitmap out_bitmap)
    {
      lock (recordLock)
      {
        // Frames that arrive while not recording are dropped, including those that arrive after
        // StopRec has switched the mode off.
        if (!isRecOrPlay.HasValue || !isRecOrPlay.Value
            || session == null)
        {
          return;
        }

        // Two clones are made because the shown bitmap is handed to the UI thread while the other
        // one is written to the file. The grabbed bitmap is not kept; the written one and the
        // image it replaces on screen are disposed.
        var bitmap = (Bitmap)out_bitmap.Clone();
        var shownBitmap = (Bitmap)out_bitmap.Clone();
        videoBox
          .ExecuteInUiAsync(() =>
          {
            var replaced = videoBox.Image;
            videoBox.Image = shownBitmap;
            replaced?.Dispose();
          });

        AddBitmapToStream(bitmap);
        bitmap.Dispose();
      }
    }

    void AddBitmapToStream(Bitmap bitmap)
    {
      // The output file is created on the first frame, so its stream is set up from a real bitmap.
      if (stream == null)
      {
        stream = CreateStream(bitmap);
      }
      stream.AddFrame(bitmap);
    }

    void StopRec()
    {
      // The camera is stopped before the lock is taken. The lock then ensures no frame is being
      // written while the file is closed.
      if (camera != null)
      {
        camera.Stop();
      }

      lock (recordLock)
      {
        // false is also the replay value, so after a stop Draw reads frames from the file just
        // recorded.
        isRecOrPlay = false;

        if (aviManager != null)
        {
          aviManager.Close();
          aviManager = null;
        }

        if (stream != null)
        {
          stream.GetFrameClose();
          stream = null;
        }
      }
    }
    
    public void Draw(int currentFrame)
    {
      if (this.isRecOrPlay.HasValue && !this.isRecOrPlay.Value)
      {
        DrawFrame(currentFrame);
      }
    }

    public void Disable()
    {
    }

    public void Enable()
    {
    }
 
    public void Dispose()
    {
      // Stops the camera and closes the file of a recording or replay still open.
      StopRec();

      if (videoBox != null)
        videoBox.Dispose();
    }

    public Task Execute(IAct act)
    {
      if (!IsActive)
      {
        return Task.FromResult(0);
      }

      if (act.Code == Act.RECORDING_STARTED)
        StartRec();
      
      if (act.Code == Command.START_REPLAY)
        StartReplay();
      else if (act.Code == Command.STOP_PLAYER)
      {
        StopRec();
        StopReplay();
      }

      return Task.FromResult(0);
    }
  }
}
