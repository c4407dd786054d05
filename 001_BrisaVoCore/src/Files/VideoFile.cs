/*
 * Manages the video file that goes with a session. It finds the video next to a session file,
 * moves it out of the temporary folder when the session is saved, and deletes temporary videos
 * that were never saved. A video counts as saved whenever its path is not under
 * EldedexConfig.Folder.Temp.
 */
using System;
using System.IO;
using BrisaVo.Core.Configs;
using BrisaVo.Core.Models;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.Tools;
using BrisaVo.SDK.Tools.Logs;
using BrisaVo.SDK.Extensions;
using BrisaVo.Core.Localization;

namespace BrisaVo.Core.Files
{
    public class VideoFile
    {
        private readonly ILogger logger;
        private readonly IErrorDialog errorDialog;

        public VideoFile() : this(Di.Get<ILogger>(), Di.Get<IErrorDialog>())
        {
        }

        public VideoFile(ILogger logger, IErrorDialog errorDialog)
        {
            this.logger = logger;
            this.errorDialog = errorDialog;
        }

        public void CleanAllUnsavedFiles(ISessionShelf shelf)
        {
            shelf.Get().ForEach(CleanUnsavedFiles);
        }

        public void CleanUnsavedFiles(ISession session)
        {
            var oldFilePath = session.PathToVideo;

            // Nothing is deleted for an empty path or for a video outside the temp folder.
            if (oldFilePath.IsEmpty() || IsVideoWasSaved(oldFilePath))
            {
                return;
            }

            DeleteVideo(oldFilePath);
        }

        /// <summary>
        /// Copies the temp video next to the session file, overwriting any existing one, points the
        /// session at the copy, then deletes the original. A failure shows a warning, and if only
        /// the delete fails the session already uses the copy.
        /// </summary>
        public void SaveVideo(ISession session, string filePath)
        {
            if (session.PathToVideo.IsEmpty() || !File.Exists(session.PathToVideo))
            {
                return;
            }

            try
            {
                var oldFile = session.PathToVideo;

                if (IsVideoWasSaved(oldFile))
                {
                    return;
                }

                var newPath = GetVideoFilePath(filePath);

                File.Copy(oldFile, newPath, true);
                session.PathToVideo = newPath;

                File.Delete(oldFile);
            }
            catch (Exception e)
            {
                errorDialog.Warning(e, Lang.Error.VideoCannotBeSaved);
            }
        }

        public static string GetVideoFilePath(string sessionPath)
        {
            // eat.mxm -> eat.mxm.mxm_dlc.mp4
            var videoPath = sessionPath + ".mxm_dlc.mp4";
            return videoPath;
        }

        /// <summary>
        /// Returns null when neither naming pattern exists on disk.
        /// </summary>
        public static string FindVideoFileByPath(string sessionPath)
        {
            // eat.mxm -> eat.mxm.mxm_dlc.mp4
            var videoPath = sessionPath + ".mxm_dlc.mp4";

            if (File.Exists(videoPath))
            {
                return videoPath;
            }

            // eat.csv -> eat.csv.mp4
            videoPath = sessionPath + ".mp4";

            if (File.Exists(videoPath))
            {
                return videoPath;
            }

            return null;
        }

        private bool IsVideoWasSaved(string path)
        {
            // A null path counts as saved, so it is left alone.
            var isWasSaved = path == null || !path.StartsWith(EldedexConfig.Folder.Temp);
            return isWasSaved;
        }

        /// <summary>
        /// Missing files are ignored, and delete failures are only logged.
        /// </summary>
        private void DeleteVideo(string oldFile)
        {
            if (!File.Exists(oldFile))
            {
                return;
            }

            try
            {
                File.Delete(oldFile);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
    }
}
