using System;
using System.Drawing;
using System.IO;
using System.Text;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Properties;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Devices
{
    /// <summary>
    /// Маска заменяет пиксели в матрице с одних координат на другие (согласно заполнению маски). Порядок координат в
    /// маске соответствует внутренней нумерации градиентов матриц M31 и M51. Размер маски может превышать размер
    /// преобразуемого кадра, непреобразованные пиксели в этом случае будут содержать нули.
    ///
    /// Смотри так же <see cref="TransformationMasks"/> и <see cref="ITransformationMask"/>
    /// </summary>
    [SerializationVersion(1)]
    [SerializationGuid("E91EE9F9-11FE-4264-9576-23DE8BBDB837")]
    public class TransformationMask : IMxSerializable, IFrame<Point>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] string name;
        /// <summary>
        /// Marks an unfilled cell. Apply leaves such cells at zero, and saveToCSV and IsEmpty skip
        /// them.
        /// </summary>
        private static Point emptyPoint = new Point(-1, -1);

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private Size destSize;

        public Size DestSize
        {
            get
            {
                return destSize;
            }

            set
            {
                destSize = value;
            }
        }

        /// <summary>
        /// Row-major storage: the entry for mask cell (x, y) sits at y * DestSize.Width + x. Each
        /// entry is the source pixel copied into that cell, or (-1, -1) when the cell is unfilled.
        /// </summary>
        private readonly Point[] offsets;

        /// <summary>
        /// Количество столбцов (строк) в маске смещений
        /// </summary>
        /// <param name="destSize">Размер маски</param>
        public TransformationMask(Size destSize)
        {
            DestSize = destSize;

            offsets = new Point[DestSize.Height * DestSize.Width];
            ClearMask();
        }

        /// <summary>
        /// Количество столбцов (строк) в маске смещений
        /// </summary>
        public TransformationMask(int destWidth, int destHeight) : this(new Size(destWidth, destHeight)) { }

        /// <summary>
        /// Создает маску из данных в строке
        /// </summary>
        public TransformationMask(MxSerializationInfo info)
        {
            DestSize = new Size(info.GetInt32("Width"), info.GetInt32("Height"));
            // The array comes from the data as it stands, so its length is not checked against
            // Width * Height here.
            offsets = (Point[])info.GetValue("Array");
            if (info.ContainsName("Name"))
            {
                Name = info.GetString("Name");
            }
        }

        /// <summary>
        /// Создание копии
        /// </summary>
        protected TransformationMask(TransformationMask tm) : this(tm.DestSize)
        {
            // The base constructor has already filled every cell with the empty point, so copying
            // fully overwrites that fill when the sizes match.
            Array.Copy(tm.offsets, offsets, tm.offsets.Length);
            Name = tm.Name;
        }

        /// <summary>
        /// Очищает маску, заполняя ее пустыми точками
        /// </summary>
        private void ClearMask()
        {
            for (int i = 0; i < offsets.Length; i++)
                offsets[i] = emptyPoint;
        }

        /// <summary>
        /// Создает демонстрационную маску заданного размера
        /// </summary>
        public static TransformationMask getDemoMask(Size maskSize)
        {
            var tm = new TransformationMask(maskSize);
            // Cell (0, 0) is set to the empty point, which it already holds, so the demo mask
            // stays all empty.
            tm.Set(0, 0, emptyPoint);
            return tm;
        }

        /// <summary>
        /// Загрузка маски из файла CSV. Тип кодировки файла - Unicode.
        /// </summary>
        /// <param name="filename">Полный путь к файлу CSV</param>
        /// <exception cref="FormatException">Ошибка при разборе строк в файле</exception>
        public static TransformationMask loadFromCSV(string filename)
        {
            TransformationMask transform;
            using (TextReader txtReader = File.OpenText(filename))
            {
                transform = loadFromCSV(txtReader);
                // The name comes from the file name only, so loading "a/b/mask.csv" gives the name
                // "mask".
                transform.Name = Path.GetFileNameWithoutExtension(filename);
            }

            return transform;
        }

        public static TransformationMask loadFromCSV(Stream stream)
        {
            TransformationMask transform;
            // The reader is not disposed, so the caller's stream stays open.
            var txtReader = new StreamReader(stream);
            transform = loadFromCSV(txtReader);

            return transform;
        }

        private static TransformationMask loadFromCSV(TextReader txtReader)
        {
            // The first line holds "width,height". Each later line holds "x,y,srcX,srcY" for one
            // filled cell, and cells not listed stay empty.
            string l_string = txtReader.ReadLine();

            string[] l_paramsString = l_string.Split(',');

            // int.Parse throws FormatException on a bad field. A line with fewer than the needed
            // fields throws IndexOutOfRangeException.
            var transform = new TransformationMask(int.Parse(l_paramsString[0]), int.Parse(l_paramsString[1]));

            // Загрузка остальной части матрицы
            while ((l_string = txtReader.ReadLine()) != null)
            {
                l_paramsString = l_string.Split(',');
                transform.Set(int.Parse(l_paramsString[0]), int.Parse(l_paramsString[1]),
                    new Point(int.Parse(l_paramsString[2]), int.Parse(l_paramsString[3])));
            }

            return transform;
        }

        /// <summary>
        /// Сохраняет маску смещений в файл
        /// </summary>
        /// <param name="filename">Имя файла для сохранения</param>
        public void saveToCSV(string filename)
        {
            // Save the Transformation in a file

            using (TextWriter txtWriter = File.CreateText(filename))
            {
                // This is the header line that loadFromCSV reads first. Only filled cells follow
                // it, so saving and then loading gives back the same mask.
                txtWriter.WriteLine(string.Format("{0},{1}", DestSize.Width, DestSize.Height));

                for (int y = 0; y < DestSize.Height; y++)
                {
                    for (int x = 0, p = y * DestSize.Width; x < DestSize.Width; x++, p++)
                    {
                        if (!offsets[p].Equals(emptyPoint))
                        {
                            txtWriter.WriteLine((@"{0},{1},{2},{3}"), x, y, offsets[p].X, offsets[p].Y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Проверка, является ли маска пустой
        /// </summary>
        /// <returns>Возвращает true, если она пуста и только тогда</returns>
        public bool IsEmpty()
        {
            foreach (Point p in offsets)
                if (!p.Equals(emptyPoint))
                    return false;
            return true;
        }

        /// <summary>
        /// Возвращает копию маски
        /// </summary>
        /// <returns>Копия маски</returns>
        public TransformationMask getCopy()
        {
            return new TransformationMask(this);
        }

        public Point[] GetArray()
        {
            return offsets;
        }

        /// <summary>
        /// Позволяет преобразовать матрицу исходного размера в матрицу размера, определяемого маской. В целевую
        /// матрицу записываются пиксели из исходной матрицы под определенными индексами, согласно маске. В случае
        /// превышения размера целевой матрицы над размером маски, пиксели в этой матрице за пределами области заполнения
        /// маски равны нулю.
        /// </summary>
        /// <param name="frame">Исходная матрица для преобразования</param>
        /// <exception cref="IndexOutOfRangeException">Незадолго до вызова метода был загружен массив меньшего размера</exception>
        /// <returns>Преобразованная матрица</returns>
        public IDataFrame Apply(IDataFrame frame)
        {
            Frame destData;
            if (frame is CalibrationFrame)
            {
                var calibrationFrame = (CalibrationFrame)frame;
                destData = new CalibrationFrame(DestSize, new ushort[DestSize.Capacity()], calibrationFrame.Scale,
                    calibrationFrame.Type, calibrationFrame.Psi, frame.GainDelay) { TimeStamp = calibrationFrame.TimeStamp };
            }
            else
            {
                // This frame is sized by the mask (Size is DestSize), like the calibration branch
                // above.
                destData = new Frame(Size, frame.TimeStamp, frame.GainDelay);
            }

            int height = DestSize.Height, w = DestSize.Width;
            ushort[] destDataArray = destData.GetArray();
            // destPos and destIdx move together in row-major order, so both always equal y * w +
            // x.
            for (int y = 0, destPos = 0; y < height; y++)
            {
                for (int x = 0, destIdx = y * w; x < w; x++, destIdx++, destPos++)
                {
                    Point p = offsets[destPos];
                    try
                    {
                        // Sources past the right or bottom edge of the frame are skipped and their
                        // target pixel stays zero. Negative coordinates other than (-1, -1) are
                        // not filtered here, and frame.Get on them raises the exception wrapped
                        // below.
                        if (!p.Equals(emptyPoint) && p.X < frame.Width && p.Y < frame.Height)
                        {
                            destDataArray[destIdx] = frame.Get(p);
                        }
                    }
                    catch (IndexOutOfRangeException e)
                    {
                        throw new EldedexException(ErrorCode.E1000,
                            string.Format(Resources.ErrorTransform3, x, y, destPos, frame.Size, p), e);
                    }
                }
            }

            return destData;
        }

        /// <summary>
        /// Применяет к кадру обратное преобразование
        /// </summary>
        /// <param name="frame">Кадр, который необходимо преобразовать</param>
        public IDataFrame applyReverse(IDataFrame frame)
        {
            // The output has the frame's size. Each source pixel (x, y) is written to the
            // coordinates stored for mask cell (x, y).
            var destData = new Frame(frame.Size, frame.TimeStamp, frame.GainDelay);
            for (int x = 0; x < destData.Width && x < DestSize.Width; x++)
            {
                for (int y = 0; y < destData.Height && y < DestSize.Height; y++)
                {
                    Point p = offsets[y * DestSize.Width + x];
                    if (!p.Equals(emptyPoint))
                        destData.Set(p.X, p.Y, frame.Get(x, y));
                }
            }

            return destData;
        }

        /// <summary>
        /// Добавляет преобразование области к маске.
        /// </summary>
        /// <param name="source">Закрашенная область преобразованной матрицы - источник.</param>
        /// <param name="dest">Координаты верхнего левого угла в маске для преобразования.</param>
        /// <param name="rotateDegree">Определяет количество поворотов прямоугольника на 90 градусов по часовой
        /// стрелке.</param>
        public void addTransformation(Rectangle source, Point dest, int rotateDegree)
        {
            // The snapshot lets this method read the old entries while writing new ones, so copied
            // regions that overlap the target are not corrupted.
            Point[] backupArray = (Point[])offsets.Clone();

            // Only multiples of 90 pass this check. Values such as 360 or -90 pass it, but no case
            // below handles them, so the mask is left unchanged.
            if (rotateDegree % 90 != 0)
                throw new EldedexException("rotate degree=" + rotateDegree + " is incorrect, " +
                                       "it should divide by 90 degrees without remainder");

            // This keeps the size from before the swap done in the 90 and 270 cases, so snapshot
            // indexing still uses the old row width.
            Size sourceSize = DestSize;

            switch (rotateDegree)
            {
                case 0:
                    for (int y = 0; y < source.Height; y++)
                        for (int x = 0; x < source.Width; x++)
                            Set(dest.X + x, dest.Y + y,
                                backupArray[(y + source.Top) * DestSize.Width + (x + source.Left)]);
                    break;

                case 90:
                    // The width and height swap before the writes, so Set indexes with the rotated
                    // width. For example, a 4x2 mask becomes 2x4.
                    DestSize = new Size(DestSize.Height, DestSize.Width);
                    for (int y = 0; y < source.Height; y++)
                        for (int x = 0; x < source.Width; x++)
                            Set(dest.X + y, dest.Y + (source.Width - x - 1),
                                backupArray[(y + source.Top) * sourceSize.Width + (x + source.Left)]);
                    break;

                case 180:
                    for (int y = 0; y < source.Height; y++)
                        for (int x = 0; x < source.Width; x++)
                            Set(dest.X + (source.Width - x - 1), dest.Y + (source.Height - y - 1),
                                backupArray[(y + source.Top) * DestSize.Width + (x + source.Left)]);
                    break;

                case 270:
                    DestSize = new Size(DestSize.Height, DestSize.Width);
                    for (int y = 0; y < source.Height; y++)
                        for (int x = 0; x < source.Width; x++)
                            Set(dest.X + (source.Height - y - 1), dest.Y + x,
                                backupArray[(y + source.Top) * sourceSize.Width + (x + source.Left)]);
                    break;
            }
        }

        /// <summary>
        /// Метод создает тождественную маску смещений. При преобразовании матрица и ее копия преобразованная с этой маской не отличаются.
        /// </summary>
        public static TransformationMask getIdleTransformation(Size size)
        {
            var mask = new TransformationMask(size);
            // Each cell maps to itself, so Apply copies every in-range pixel to the same place.
            for (int i = 0; i < size.Width; i++)
            for (int j = 0; j < size.Height; j++)
                mask.Set(i, j, new Point(i, j));
            return mask;
        }

        /// <summary>
        /// Value in cell becomes index, in designated dest cell, value from mask with coordinates of that index.
        /// </summary>
        /// <param name="transformation">Transformation to apply before this one</param>
        public void addTransformationBefore(TransformationMask transformation)
        {
            for (int x = 0; x < DestSize.Width; x++)
            for (int y = 0; y < DestSize.Height; y++)
                offsets[y * DestSize.Width + x] = transformation.offsets[offsets[y * DestSize.Width + x].Y * transformation.DestSize.Width + offsets[y * DestSize.Width + x].X];
        }

        /// <summary>
        /// Function flips the elements of the given rectangle.
        /// </summary>
        /// <param name="rect">What rectangle to flip</param>
        /// <param name="horiz">For true you get vertical flip, for false horizontal.</param>
        public void flip(Rectangle rect, bool horiz)
        {
            if (horiz)
            {
                // Rows swap from both ends toward the middle. Stopping at i < j keeps the middle
                // row of an odd height in place and keeps pairs from being swapped twice.
                for (int i = rect.Top, j = rect.Bottom - 1; i < j; i++, j--)
                    for (int k = rect.Left; k < rect.Right; k++)
                    {
                        Point t = offsets[i * DestSize.Width + k];
                        offsets[i * DestSize.Width + k] = offsets[j * DestSize.Width + k];
                        offsets[j * DestSize.Width + k] = t;
                    }
            }
            else
            {
                // Columns swap the same way, from both edges inward.
                for (int k = rect.Left, l = rect.Right - 1; k < l; k++, l--)
                    for (int i = rect.Top; i < rect.Bottom; i++)
                    {
                        Point t = offsets[i * DestSize.Width + k];
                        offsets[i * DestSize.Width + k] = offsets[i * DestSize.Width + l];
                        offsets[i * DestSize.Width + l] = t;
                    }
            }
        }

        /// <summary>
        /// Добавление данных в строку
        /// </summary>
        public void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("Height", DestSize.Height);
            info.AddValue("Width", DestSize.Width);
            // The array is written flat, and the reading constructor takes it back as the offsets
            // without any resizing.
            info.AddValue("Array", offsets);
            info.AddValue("Name", Name);
        }

        #region Interface IFrame

        /// <summary>
        /// Высота маски
        /// </summary>
        public int Height
        {
            get { return DestSize.Height; }
        }

        /// <summary>
        /// Ширина маски
        /// </summary>
        public int Width
        {
            get { return DestSize.Width; }
        }

        /// <summary>
        /// Размер маски
        /// </summary>
        public Size Size => DestSize;
        
        /// <summary>
        /// Задает элемент, соответствующий базовым индексам
        /// </summary>
        /// <param name="x">Координата по оси Х</param>
        /// <param name="y">Координата по оси Y</param>
        /// <param name="p">Заменяющая точка</param>
        public void Set(int x, int y, Point p)
        {
            // Nothing checks the bounds. Because the index is linear, an x past the width wraps
            // into the next row instead of failing.
            offsets[y * DestSize.Width + x] = p;
        }

        /// <summary>
        /// Задает элемент, соответствующий базовым индексам
        /// </summary>
        /// <param name="p">Индексы заменяемого элемента</param>
        /// <param name="value">Индексы заменяющего элемента</param>
        public void Set(Point p, Point value)
        {
            offsets[p.Y * DestSize.Width + p.X] = value;
        }

        /// <summary>
        /// Возвращает элемент, соответствующий базовым индексам
        /// </summary>
        /// <param name="x">Координата по оси Х</param>
        /// <param name="y">Координата по оси Y</param>
        /// <returns>Индексы заменяющего элемента</returns>
        public Point Get(int x, int y)
        {
            return offsets[y * DestSize.Width + x];
        }

        /// <summary>
        /// Возвращает элемент с линейным индексом pos
        /// </summary>
        /// <param name="pos">Позиция заменяемого элемента в массиве</param>
        /// <returns>Индексы заменяющего элемента</returns>
        public Point Get(int pos)
        {
            return offsets[pos];
        }

        /// <summary>
        /// Возвращает элемент, соответствующий базовым индексам
        /// </summary>
        /// <param name="p">Индексы заменяемого элемента</param>
        /// <returns>Индексы заменяющего элемента</returns>
        public Point Get(Point p)
        {
            return offsets[p.Y * DestSize.Width + p.X];
        }

        #endregion
    }
}
