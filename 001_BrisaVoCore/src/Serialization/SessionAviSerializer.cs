/*
 * Renders each frame of a recorded session into a fixed 1920x1080 bitmap and writes the frames
 * into an AVI file as one compressed video stream, reporting percent progress and checking for
 * cancellation. The constructor captures the palette, mask, drawing preferences and calculated
 * formulas once, and Serialize reuses that single renderer for every frame. A cancelled export
 * deletes the partial file, and exceptions go to the error dialog instead of the caller.
 */
using AviFile;
using System;
using System.Drawing;
using BrisaVo.Core.Extensions;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Painters.Painter2Ds;
using BrisaVo.Core.ProgressControls;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.Tools;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using System.IO;
using BrisaVo.Core.Visualization;


namespace BrisaVo.Core.Serialization
{
	public class SessionAviSerializer
	{
		private readonly ISessionData m_data;
		private readonly string m_file;
		private readonly ColorPalette m_palette;
		private readonly FrameMask m_mask;
		private readonly Rectangle m_bounds;
		private readonly Image2D m_image;
		private readonly PercentProgress m_progress;
		private readonly IErrorDialog m_error;

		public SessionAviSerializer(ISessionData data, string filepath)
		{
			m_progress = new PercentProgress();
			m_error = Di.Get<IErrorDialog>();
			CancellationSource = new System.Threading.CancellationTokenSource();
			m_data = data;
			m_file = filepath;
			m_palette = data.Device.GetActivePalette();
			// The mask is null when the device has no calibration, and it is passed to the
			// renderer unchanged.
			m_mask = ((IDevice)data.Device).Settings.Cal?.ActiveMask;
			m_bounds = new Rectangle(0, 0, 1920, 1080);
			var drawPrefs2D = data.Device.SettingsPack.DrawPrefs2D;
			var formulaPack = new FormulaPack();
			// Formulas are initialised and calculated once here, so every rendered frame uses the
			// same results.
			formulaPack.Init(new Session(data));
			formulaPack.Calc();
			m_image = new Image2D(drawPrefs2D, data.Units, BrisaVoPressureUnits.bar, formulaPack);
		}

		public IProgressNotifier<int> Progress => m_progress;
		public System.Threading.CancellationTokenSource CancellationSource { get; }

		public void Serialize()
		{
			// A missing or empty session creates no file.
			if (m_data == null || m_data.FramesCount == 0) return;
			try
			{
				var aviFile = new AviManager(m_file, false);
				var comp = new Avi.AVICOMPRESSOPTIONS_CLASS()
				{
					fccType = (UInt32)Avi.streamtypeVIDEO,
					fccHandler = (UInt32)Avi.mmioStringToFOURCC("XVID", 0),
					dwKeyFrameEvery = 0,
					dwQuality = 0,
					dwFlags = 0,
					dwBytesPerSecond = 0,
					lpFormat = IntPtr.Zero,
					cbFormat = 0,
					lpParms = IntPtr.Zero,
					cbParms = 0,
					dwInterleaveEvery = 0,
				}.ToStruct();
				// Frame rate is the average over the whole session, e.g. 300 frames over 12 s
				// gives 25 fps; a zero duration spreads the frames over one second.
				var seconds = m_data.GetDurationTime().TotalSeconds;
				var fps = seconds > 0 ? m_data.FramesCount / seconds : m_data.FramesCount;
				// Creating the stream requires a rendered sample bitmap, which is disposed right
				// after the stream is created.
				var b1 = RenderFrame(m_data.GetFrame(0), 0);
				var aviVideoStream = aviFile.AddVideoStream(comp, fps, b1);
				b1.Dispose();
				var total = m_data.FramesCount;
				for (var i = 0; i < total; i++)
				{
					var sf = m_data.GetFrame(i);
					var b2 = RenderFrame(sf, i);
					aviVideoStream.AddFrame(b2);
					// Disposing each bitmap after it is added keeps only one frame's bitmap alive
					// at a time.
					b2.Dispose();
					m_progress.Report(i, total);
					// The cancellation check runs after each written frame, and the file is closed
					// so its handle is released before deletion.
					if (CancellationSource.IsCancellationRequested)
					{
						aviFile.Close();
						File.Delete(m_file);
						return;
					}
				}
				aviFile.Close();
			}
			catch (Exception ex)
			{
				m_error.Error(ex, BrisaVoStr.C128);
			}
		}

		private Bitmap RenderFrame(IDataFrame e, int p)
		{
			var result = m_image.PrepareBitmap(e, m_palette, m_mask, m_data.Selections, m_bounds, p);
			return result.Bitmap;
		}
	}

	internal class SessionAviSerializerProgress
	{
	}
}
