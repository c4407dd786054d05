/*
 * Holds an ordered outline of points, transforms it in place and rasterizes it into per-row
 * horizontal spans. Rotation, scaling and shifting rewrite every vertex and add their amounts to
 * public running totals. calcHorizScan builds horizScan from the current vertices and
 * getHorizScanLine only reads it, so the scan has to be rebuilt after any transform.
 */
using BrisaVo.SDK.Models;
namespace BrisaVo.Core.Visualization
{
    using System.Collections.Generic;

    internal class Polygon
    {
        private List<PointD> polygon;
        //Массив (построчное пересечение полигона с лучом сканера)
        public double[][] horizScan = null;
        //Массив (поколоночное пересечение полигона с лучом сканера)
        public double[] vertScan = null;
        /// <summary>
        /// Running totals of transforms on this instance; the copy constructor copies only the
        /// points, so a copy starts again from 1 and 0.
        /// </summary>
        public double stretchC = 1d, rotateRad = 0d, movX = 0d, movY = 0d;
        /// <summary>
        /// Rounded Y of the lowest vertex, set by calcHorizScan; row y is stored at horizScan[y -
        /// minY].
        /// </summary>
        public int minY;

        protected Polygon()
        {
            this.polygon = new List<PointD>();
        }

        public Polygon(Polygon p) : this()
        {
            foreach (PointD e in p.polygon)
            {
                this.polygon.Add(new PointD(e.X, e.Y));
            }
        }

        /// <summary>
        /// The list is kept by reference, so transforms rewrite the caller's list and the caller's
        /// later changes show up here.
        /// </summary>
        public Polygon(List<PointD> points)
        {
            this.polygon = points;
        }

        /// <summary>
        /// Rotates about the origin, so the outline also moves unless it is centred there.
        /// </summary>
        public virtual void rotate(double rad)
        {
            int i;
            double cosRad = System.Math.Cos(rad), sinRad = System.Math.Sin(rad);
            for (i = 0; i < this.polygon.Count; ++i)
            {
                double prevX = this.polygon[i].X, prevY = this.polygon[i].Y;
                this.polygon[i] = new PointD(prevX * cosRad - prevY * sinRad, prevX * sinRad + prevY * cosRad);

            }
            this.rotateRad += rad;
        }

        public virtual void stretch(double scale)
        {
            int i;
            for (i = 0; i < this.polygon.Count; ++i)
            {
                this.polygon[i] = new PointD(this.polygon[i].X * scale, this.polygon[i].Y * scale);
            }
            this.stretchC *= scale;
        }

        public virtual void stretchX(double scale)
        {
            int i;
            for (i = 0; i < this.polygon.Count; ++i)
            {
                this.polygon[i] = new PointD(this.polygon[i].X * scale, this.polygon[i].Y);
            }
            this.stretchC *= scale;
        }

        public virtual void stretchY(double scale)
        {
            int i;
            for (i = 0; i < this.polygon.Count; ++i)
            {
                this.polygon[i] = new PointD(this.polygon[i].X, this.polygon[i].Y * scale);
            }
        }

        public virtual void shift(PointD shift)
        {
            int i;
            for (i = 0; i < this.polygon.Count; ++i)
            {
                this.polygon[i] = new PointD(this.polygon[i].X + shift.X, this.polygon[i].Y + shift.Y);
            }
            this.movX += shift.X;
            this.movY += shift.Y;
        }

        /// <summary>
        /// With no points the loop never runs, so X and Y stay at MaxValue and Width and Height
        /// overflow to negative infinity.
        /// </summary>
        public RealRectangle getEnclosedRectangle()
        {
            double x1 = double.MaxValue, x2 = double.MinValue;
            double y1 = double.MaxValue, y2 = double.MinValue;
            foreach (PointD point in polygon)
            {
                if (point.X < x1) x1 = point.X;
                if (point.X > x2) x2 = point.X;
                if (point.Y < y1) y1 = point.Y;
                if (point.Y > y2) y2 = point.Y;
            }
            return new RealRectangle(x1, y1, x2 - x1, y2 - y1);
        }

        public virtual void calcHorizScan()
        {
            int i, l = 0, r = 0;
            RealRectangle bounds = this.getEnclosedRectangle();
            // Rows run from the truncated bottom to the rounded top: Y 2.3 and Height 5 give 7 - 2
            // = 5 rows.
            this.horizScan = new double[(int)(bounds.Y + bounds.Height + .5) - (int)(bounds.Y)][];

            double y1, y2;
            y1 = double.MaxValue;
            y2 = double.MinValue;
            // l becomes the first vertex with the lowest Y and r the first with the highest; the
            // two walks below go from l to r around opposite sides of the outline.
            for (i = 0; i < this.polygon.Count; ++i)
            {
                if (this.polygon[i].Y < y1)
                {
                    l = i;
                    y1 = this.polygon[i].Y;
                }
                if (this.polygon[i].Y > y2)
                {
                    r = i;
                    y2 = this.polygon[i].Y;
                }
            }

            while (this.polygon[l].Y != bounds.Y)
            {
                l = (l + 1) % this.polygon.Count;
            }

            double k = 0;
            double b = 0;
            PointD pt1 = null, pt2;

            int ii, lt;
            lt = ii = l % this.polygon.Count;
            this.minY = (int)(this.polygon[lt].Y + .5);

            for (i = this.minY; i < this.minY + this.horizScan.Length; ++i)
            {
                // Once row i reaches the current vertex, advance to the first vertex whose rounded
                // Y is above i, or stop at r; lt follows vertices level with it, so a horizontal
                // run is skipped and the edge starts at its last vertex.
                if ((int)(this.polygon[ii].Y + .5) <= i && ii != r)
                {
                    lt = ii;
                    while ((int)(this.polygon[ii].Y + .5) <= i && ii != r)
                    {
                        ii = (ii + 1) % this.polygon.Count;
                        if (this.polygon[ii].Y == this.polygon[lt].Y)
                        {
                            lt = ii;
                        }
                    }
                    pt1 = this.polygon[lt];
                    pt2 = this.polygon[ii];
                    // Edge as y = kx + b, solved for x at row i: an edge from (0,0) to (4,4) gives
                    // k = 1, b = 0, and row 2 gives x = 2. A vertical edge makes k infinite, so
                    // pt1.X is used directly.
                    k = (pt2.Y - pt1.Y) / (pt2.X - pt1.X);
                    b = pt1.Y - pt1.X * k;
                }

                // A row reuses the last edge until the walk passes that edge's upper vertex; slot
                // 1 is filled by the second walk.
                this.horizScan[i - this.minY] = new[] { (double.IsInfinity(k) ? pt1.X : ((i - b) / k)), 0d };
            }

            lt = ii = l % this.polygon.Count;
            for (i = this.minY; i < this.minY + this.horizScan.Length; ++i)
            {
                if ((int)(this.polygon[ii].Y + .5) <= i && ii != r)
                {
                    lt = ii;
                    while ((int)(this.polygon[ii].Y + .5) <= i && ii != r)
                    {
                        // Same walk with decreasing indices, giving the crossing on the other
                        // side.
                        ii = (ii - 1 + this.polygon.Count) % this.polygon.Count;
                        if (this.polygon[ii].Y == this.polygon[lt].Y)
                        {
                            lt = ii;
                        }
                    }
                    pt1 = this.polygon[lt];
                    pt2 = this.polygon[ii];
                    k = (pt2.Y - pt1.Y) / (pt2.X - pt1.X);
                    b = pt1.Y - pt1.X * k;
                }

                this.horizScan[i - this.minY][1] = (double.IsInfinity(k) ? pt1.X : ((i - b) / k));
            }

            // Either walk can end up on the left, so each pair is ordered with the smaller x
            // first.
            foreach (double[] scan in horizScan)
            {
                if (scan[0] > scan[1])
                {
                    double temp = scan[0];
                    scan[0] = scan[1];
                    scan[1] = temp;
                }
            }
        }

        /// <summary>
        /// Rows outside the stored range give null, so minY 3 with 5 rows accepts 3 to 7; the
        /// stored pair itself is returned, so writing to it changes horizScan.
        /// </summary>
        public virtual double[] getHorizScanLine(int y) => y < this.minY || y > this.minY + this.horizScan.Length - 1 ?
                    null : this.horizScan[y - this.minY];
    }
}
