using System.Drawing;

namespace BrisaVo.SDK.Models
{
    /// <summary>
    /// A grid of values stored row by row.
    /// </summary>
    public interface IFrame<T>
    {
        int Width { get; }

        int Height { get; }

        Size Size { get; }

        T Get(int x, int y);

        T Get(int pos);

        T Get(Point p);

        void Set(int x, int y, T value);

        void Set(Point p, T value);

        T[] GetArray();
    }
}
