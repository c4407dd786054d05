/*
 * Writes optional debug output for a zero-value correction. Start decides from the log folder
 * whether logging is on and creates a subfolder for it. LogRange saves a range's first frame with
 * feetMask and noiseMask drawn. LogFinal logs how many points were updated and saves the merged
 * frame with the update mask.
 */
using BrisaVo.SDK.Tools.Logs;
namespace BrisaVo.Core.Calibration.Zero
{
    using Core.Extensions;
    using Core.Masks;
    using Core.Models;
    using Core.Tools;
    using SDK.Models;
    using SDK.Extensions;
    using Sessions;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;

    public class ZeroFixLogger
    {
        private readonly ILogger logger;
        private readonly IImageManager imageManager;
        private string folder;
        /// <summary>
        /// Starts true, so LogRange and LogFinal do nothing until Start is called with a non-empty
        /// folder.
        /// </summary>
        private bool isDisabled = true;

        public ZeroFixLogger(ILogger logger, IImageManager imageManager)
        {
            this.logger = logger;
            this.imageManager = imageManager;
        }

        public void Start(ISession session, IList<Range> ranges, string logFolder)
        {
            // A later Start with an empty folder turns logging off again; folder keeps its old
            // value, but nothing reads it while logging is off.
            this.isDisabled = logFolder.IsEmpty();
            if (this.isDisabled)
            {
                return;
            }

            this.folder = this.CreateFolderForLogging(logFolder);

            this.logger.Debug($@"{session.FramesCount} кадров с {ranges.Count} стабильными записывается.");
        }

        private string CreateFolderForLogging(string destination)
        {
            const string CorrectionsOfZeroValues = @"Corrections of zero values";
            var path = Path.Combine(destination, CorrectionsOfZeroValues);
            // CreateDirectory also succeeds when the folder already exists, so repeated runs reuse
            // it.
            Directory.CreateDirectory(path);

            var result = path;
            return result;
        }

        public void LogRange(ISession session, Range range, FrameMask feetMask, FrameMask noiseMask)
        {
            if (this.isDisabled)
            {
                return;
            }

            var frame = session.GetFrame(range.From);

            var masks = new DrawnMaskCollection(
                feetMask.Convert(Color.DarkOrange, @"Стопы"));
            masks.Add(noiseMask.Convert(Color.DarkRed, @"Шум"));

            this.imageManager.Save(frame, masks, this.folder);
        }

        public void LogFinal(IDataFrame unitedNewZeroFrame, FrameMask updateMask)
        {
            if (this.isDisabled)
            {
                return;
            }

            // The count is the number of true entries in the update mask.
            this.logger.Debug($@"{updateMask.GetArray().Count(x => x)} точек обновлено.");

            var frameMask = updateMask.Convert(Color.LightYellow, @"Обновлённые точки");
            this.imageManager.Save(unitedNewZeroFrame, frameMask, this.folder, true);
        }
    }
}
