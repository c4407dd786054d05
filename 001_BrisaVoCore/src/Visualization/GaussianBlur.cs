/*
 * Smooths a 2-D grid of intensities with a separable Gaussian. A 1-D kernel from getKernel is run
 * along each row into _mediator, then down each column of _mediator into the output. The overloads
 * differ at borders: the int-array form drops outside taps, the IDataFrame form uses the centre
 * pixel instead, and the masked form also does so for masked-out neighbours and writes 0 where the
 * mask is false. Kernel and buffer stay on the instance and are reused while their sizes match.
 */
using System;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Visualization
{
	internal class GaussianBlur
	{
		private static double _sqrt2Pi = Math.Sqrt(2 * Math.PI);
		/// <summary>
		/// Row-pass results in row-major order (index row*cols+col), reallocated only when the
		/// pixel count changes.
		/// </summary>
		private int[] _mediator = null;
		private double[] _kernel = null;

		public GaussianBlur()
		{
		}

		/// <summary>
		/// Returns -1 if either array is null, otherwise 0. Both arrays hold cols*rows values in
		/// row-major order. Taps past an edge are skipped, so near borders the weights actually
		/// used sum to less than 1.
		/// </summary>
		public int ubGaussSmoothing8u(int[] matIn, int[] matOut, int cols, int rows, double sigma)
		{
			double row;
			int W, w;
			int kWndth;
			int centW;
			kWndth = getKernel(sigma);
			centW = kWndth >> 1;
			if (matIn == null || matOut == null)
				return -1;
			if (_mediator == null || _mediator.GetLength(0) != cols * rows)
				_mediator = new int[cols * rows];
			for (w = 0; w < rows; w++)
				for (W = 0; W < cols; W++)
				{
					row = 0;
					int k;
					int temp;
					for (k = 0; k < kWndth; k++)
						if (k + W - centW >= 0 && k + W - centW < cols)
						{
							temp = matIn[w*cols + W + k - centW];
							row += temp*_kernel[k];
						}
					// Adding 0.5 before the int cast rounds non-negative sums to the nearest
					// integer, e.g. 12.6 becomes 13.
					_mediator[w*cols + W] = (int) (row + 0.5);
				}
			for (W = 0; W < cols; W++)
				for (w = 0; w < rows; w++)
				{
					row = 0;
					int k;
					int temp;
					for (k = 0; k < kWndth; k++)
						if (k + w - centW >= 0 && k + w - centW < rows)
						{
							temp = _mediator[(w + k - centW)*cols + W];
							row += temp*_kernel[k];
						}
					matOut[w*cols + W] = (int) (row + 0.5);
				}
			return 0;
		}

		/// <summary>
		/// A tap past the border takes the value of the pixel being filtered, so every output uses
		/// the full normalized kernel. Get and Set take (column, row).
		/// </summary>
		public void ubGaussSmoothing8u(IDataFrame matIn, IDataFrame matOut, double sigma)
		{
			int cols, W;
			int k;
			int temp;
			int rows, w;
			int kWndth;
			double row;
			int centW;
			rows = matIn.Height;
			cols = matIn.Width;
			kWndth = getKernel(sigma);
			centW = kWndth >> 1;
			if (_mediator == null || _mediator.GetLength(0) != cols * rows)
				_mediator = new int[cols * rows];
			for (w = 0; w < rows; w++)
			{
				for (W = 0; W < cols; W++)
				{
					row = 0;
					for (k = 0; k < kWndth; k++)
					{
						if (k + W - centW >= 0 && k + W - centW < cols)
						{
							temp = matIn.Get(W + k - centW, w);
						}
						else
						{
							temp = matIn.Get(W, w);
						}
						row += temp*_kernel[k];
					}
					_mediator[w*cols + W] = (int) (row + 0.5);
				}
			}
			for (W = 0; W < cols; W++)
			{
				for (w = 0; w < rows; w++)
				{
					row = 0;
					for (k = 0; k < kWndth; k++)
					{
						if (k + w - centW >= 0 && k + w - centW < rows)
						{
							temp = _mediator[(w + k - centW)*cols + W];
						}
						else
						{
							temp = _mediator[w*cols + W];
						}
						row += temp*_kernel[k];
					}
					matOut.Set(W, w, (ushort) (row + 0.5));
				}
			}
		}

		/// <summary>
		/// A null mask hands off to the unmasked overload. Where the mask is false the output is 0
		/// and _mediator is left unwritten. The column pass reads _mediator only at mask-true
		/// positions, which the row pass filled.
		/// </summary>
		public void ubGaussSmoothing8u(IDataFrame matIn, IDataFrame matOut, double sigma, FrameMask mask)
		{
			int W, w, k, temp, cols, rows, kWndth, centW;
			double sF;
			bool t;
			if (mask == null)
				ubGaussSmoothing8u(matIn, matOut, sigma);
			else
			{
				rows = matIn.Height;
				cols = matIn.Width;
				kWndth = getKernel(sigma);
				centW = kWndth >> 1;
				if (_mediator == null || _mediator.GetLength(0) != cols*rows)
					_mediator = new int[cols*rows];
				for (w = 0; w < rows; w++)
					for (W = 0; W < cols; W++)
					{
						t = mask.Get(W, w);
						if (!t)
							matOut.Set(W, w, (ushort) 0);
						else
						{
							sF = 0;
							for (k = 0; k < kWndth; k++)
							{
								// A neighbour outside the frame or masked out is replaced by the
								// centre pixel.
								if (W + k - centW >= 0 && W + k - centW < cols && mask.Get(W + k - centW, w))
									temp = matIn.Get(W + k - centW, w);
								else
									temp = matIn.Get(W, w);
								sF += temp*_kernel[k];
							}
							_mediator[w*cols + W] = (int) (sF + 0.5);
						}
					}
				for (W = 0; W < cols; W++)
					for (w = 0; w < rows; w++)
					{
						t = mask.Get(W, w);
						if (!t)
							matOut.Set(W, w, (ushort) 0);
						else
						{
							sF = 0;
							for (k = 0; k < kWndth; k++)
							{
								if (w + k - centW >= 0 && w + k - centW < rows && mask.Get(W, w + k - centW))
									temp = _mediator[(w + k - centW)*cols + W];
								else
									temp = _mediator[w*cols + W];
								sF += temp*_kernel[k];
							}
							matOut.Set(W, w, (ushort) (sF + 0.5));
						}
					}
			}
		}

		/// <summary>
		/// Returns 2*ceil(2.5*sigma)+1 and leaves _kernel symmetric about index length/2, scaled to
		/// sum to 1. For sigma 1: ceil(2.5)=3, length 7, centre index 3.
		/// </summary>
		private int getKernel(double sigma)
		{
			double sF;
			int length, i, cK;
			length = 1 + (((int) Math.Ceiling(2.5*sigma)) << 1);
			cK = length >> 1;
			if (_kernel == null || _kernel.GetLength(0) != length)
			{
				_kernel = new double[length];
				sF = 0;
				for (i = 0; i < cK + 1; i++)
				{
					_kernel[cK - i] = _kernel[cK + i] = calcGaussian(sigma, i);
				}
			}
			sF = 0;
			for (i = 0; i < cK + 1; i++)
			{
				_kernel[cK - i] = _kernel[cK + i] = calcGaussian(sigma, i);
				// The centre weight is counted once and each off-centre pair twice, matching the
				// full array.
				sF += _kernel[cK - i] + (i != 0 ? _kernel[cK + i] : 0);
			}
			for (i = 0; i < length; i++)
			{
				_kernel[i] /= sF;
			}
			return length;
		}

		private double calcGaussian(double sigma, double x)
		{
			double g = Math.Exp(-(x*x)/(2*sigma*sigma))/(sigma*_sqrt2Pi);
			return g;
		}
	}
}
