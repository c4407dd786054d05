/*
 * Static helpers that read a session's active calibration mask, wait for a thread while keeping
 * the UI responsive, and join images into one bitmap.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.IO.Ports;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using System.Windows.Forms;
using System.Drawing;
using BrisaVo.Core.Models;
using BrisaVo.Core.Sessions;

namespace BrisaVo.Core
{
    class Utils
    {
        #region Nested type

        /// <summary>
        /// Chooses how CombineBitmap lays out images: Horizontal stacks them top to bottom, and
        /// Vertical places them left to right.
        /// </summary>
        internal enum Direction
        {
            Horizontal,
            Vertical,
        }

        #endregion

        /// <summary>
        /// Returns null when sessionData or its Cal settings are null.
        /// </summary>
        public static FrameMask getActiveMask (ISessionData sessionData) => sessionData?.Device.Settings.Cal?.ActiveMask;

       /// <summary>
       /// Waits for the thread in slices of iterationTimeoutMills, pumping the Windows message
       /// queue between slices, for at most maxCountLoop slices. With 10 and 100, it gives up after
       /// about one second even if the thread is still running. A null or finished thread returns
       /// at once.
       /// </summary>
       internal static void softThreadJoin(Thread thread, int maxCountLoop, int iterationTimeoutMills)
        {
            while (maxCountLoop-- > 0 && thread != null && thread.IsAlive)
            {
                Application.DoEvents();
                thread.Join(iterationTimeoutMills);
            }
        }

        /// <summary>
        /// Copies each input into a new Bitmap and leaves the inputs to the caller; the copies are
        /// disposed in finally whether drawing succeeds or not. For Horizontal, the result is as
        /// wide as the widest image and as high as all the images added together, so 100x50 and
        /// 80x30 give 100x80. Vertical swaps the two roles. On failure the partial result is
        /// disposed and the exception rethrown. An empty sequence fails because a Bitmap cannot be
        /// 0 x 0.
        /// </summary>
        public static Bitmap CombineBitmap(IEnumerable<Image> formats, Direction path)
        {
            Bitmap bitmap;
            var imageList = new List<Bitmap>();
            var resultImage = default(Bitmap);
            try
            {
                var height = 0;
                var weight = 0;

                foreach (var file in formats)
                {
                    bitmap = new Bitmap(file);
                    if (path == Direction.Horizontal)
                    {
                        height += bitmap.Height;
                        weight = bitmap.Width > weight ? bitmap.Width : weight;
                    }
                    else
                    {
                        weight += bitmap.Width;
                        height = bitmap.Height > height ? bitmap.Height : height;
                    }

                    imageList.Add(bitmap);
                }

                resultImage = new Bitmap(weight, height);
                using (var g = Graphics.FromImage(resultImage))
                {
                    // The transparent background shows wherever a smaller image leaves space.
                    g.Clear(Color.Transparent);
                    var shift = 0;
                    foreach (var image in imageList)
                    {
                        if (path == Direction.Horizontal)
                        {
                            g.DrawImage(image, new Rectangle(0, shift, image.Width, image.Height));
                            shift += image.Height;
                        }
                        else
                        {
                            g.DrawImage(image, new Rectangle(shift, 0, image.Width, image.Height));
                            shift += image.Width;
                        }
                    }
                }
                return resultImage;
            }
            catch (Exception)
            {
                resultImage?.Dispose();
                throw;
            }
            finally
            {
                foreach (var image in imageList)
                {
                    image.Dispose();
                }
            }
        }
    }
}
