/*
 * Keeps one 2D array of doubles per session frame, all null until a caller fills them, plus a
 * cursor and a track length whose setters silently ignore out-of-range input; Current reads the
 * slot under the cursor, so it can be null.
 */
using BrisaVo.Core.Models;
namespace BrisaVo.Core.Visualization
{

    internal class CentersOfGravity
    {
        private int CurrentTrackLength;
        private int CurrentIndex;

        public CentersOfGravity(SessionData data, int trackLength, bool isTrackingEnabled, bool isSoleTypeInsole)
        {
            this.Items = new double[data.FramesCount][,];
            for (int i = 0; i < data.FramesCount; i++)
            {
                this.Items[i] = null;
            }

            // Items must exist before TrackLength is set, because that setter clamps against
            // Count, which reads Items.
            this.CurrentPosition = 0;
            this.TrackLength = trackLength;
        }

        public double[][,] Items { get; }

        public int TrackLength
        {
            get => this.CurrentTrackLength;
            set
            {
                if (value >= 0)
                {
                    // With 100 frames, 150 becomes 100; a negative value leaves the old length in
                    // place.
                    this.CurrentTrackLength = System.Math.Min(value, this.Count);
                }
            }
        }

        public int Count => this.Items.GetLength(0);

        public int CurrentPosition
        {
            get => this.CurrentIndex;
            set
            {
                if (value >= 0 && value < this.Count)
                {
                    this.CurrentIndex = value;
                }
            }
        }

        public double[,] Current => this.Items[this.CurrentIndex];

        public void clear()
        {
            for (int i = 0; i < this.Items.Length; i++)
            {
                this.Items[i] = null;
            }
        }
    }
}
