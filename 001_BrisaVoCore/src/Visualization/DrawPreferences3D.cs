using System;
using System.Diagnostics;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Properties;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.Core.Visualization
{
    /// <summary>
    /// Класс хранит настройки визуализации данных для 3д режима.
    /// </summary>
    [SerializationVersion(1)]
    [SerializationGuid("89C9E78B-CF8E-4b2f-A200-D93AF5E683A3")]
    public class DrawPreferences3D
        : DrawPreferences
    {
        #region Constructors

        public DrawPreferences3D()
        {
            reset();
        }

        protected DrawPreferences3D(DrawPreferences3D source) : base(source)
        {
            Flip = source.Flip;
            DrawGrid = source.DrawGrid;
            VerticalDegree = source.VerticalDegree;
            ScaleFactor = source.ScaleFactor;
            Filled = source.Filled;
            CellSplitFactor = source.CellSplitFactor;
            UseInterpolation = source.UseInterpolation;
            AngleXY = source.AngleXY;
            AngleZ = source.AngleZ;
        }

        protected DrawPreferences3D(MxSerializationInfo info) : base(info)
        {
            // The 3D class reuses the 2D keys for Flip, DrawGrid and UseInterpolation, so renaming
            // those 2D keys changes both formats; here they are read without defaults.
            Flip = info.GetBoolean(Strings.DrawPreferences2D_Flip);
            DrawGrid = info.GetBoolean(Strings.DrawPreferences2D_DrawGrid);
            VerticalDegree = info.GetDouble(Strings.DrawPreferences3D_VerticalDegree);
            ScaleFactor = info.GetDouble(Strings.DrawPreferences3D_ScaleFactor);
            Filled = info.GetBoolean(Strings.DrawPreferences3D_Filled);
            CellSplitFactor = info.GetInt32(Strings.DrawPreferences3D_CellSplitFactor);
            UseInterpolation = info.GetBoolean(Strings.DrawPreferences2D_UseInterpolation);

            // The angles may be stored as int or as double, so an int read is tried first and a
            // double read truncated to int is the fallback; missing keys give AngleXY 0 and AngleZ
            // 45, while reset() uses 45 for both.
            if (info.ContainsName(Strings.DrawPreferences3D_AngleXY))
            {
                try
                {
                    AngleXY = info.GetInt32(Strings.DrawPreferences3D_AngleXY);
                }
                catch (Exception)
                {
                    AngleXY = (int)info.GetDouble(Strings.DrawPreferences3D_AngleXY);
                }
            }
            else
            {
                AngleXY = 0;
            }

            if (info.ContainsName(Strings.DrawPreferences3D_AngleZ))
            {
                try
                {
                    AngleZ = info.GetInt32(Strings.DrawPreferences3D_AngleZ);
                }
                catch (Exception)
                {

                    AngleZ = (int)info.GetDouble(Strings.DrawPreferences3D_AngleZ);
                }
            }
            else
            {
                AngleZ = 45;
            }
        }
        #endregion

        #region Общедоступные свойства

        /// <summary>
        /// Угол под которым смотрит наблюдатель в градусах Вычисляется как углы смотрится на
        /// 3D поверяность из наблюдателя. Горизонтальная плоскость XY в данной системе: Если
        /// 0-90 сверху на горизонтальную, 90 - горизонтальная плоскость, 90-180 снизу на горизонтальную поверхность,
        /// значения от -180 до 0 аналогично, только поверхность отражена другой стороной.
        /// По умолчанию равно 45.
        /// </summary>
        public double VerticalDegree
        {
            get { return _verticalDegree; }

            set
            {
                // Values outside -180..180 are ignored and the previous angle stays.
                if (value <= 180 && value >= -180)
                    _verticalDegree = value;
            }
        }

        /// <summary>
        /// Отразить отображение по часовой стрелке или против часовой.
        /// По умолчанию true.
        /// </summary>
        public bool Flip
        {
            get { return _flip; }
            set { _flip = value; }
        }

        /// <summary>
        /// Использовать режим рисования сетки.
        /// По умолчанию true.
        /// </summary>
        public bool DrawGrid
        {
            get { return _drawGrid; }
            set { _drawGrid = value; }
        }

        /// <summary>
        /// Мастаб изображения.
        /// По умолчанию равен 0.001.
        /// </summary>
        public double ScaleFactor
        {
            get { return _scaleFactor; }
            set { _scaleFactor = value; }
        }

        /// <summary>
        /// Использовать специальные 3d-чернила.
        /// </summary>
        public bool Filled
        {
            get { return _filled; }
            set { _filled = value; }
        }

        /// <summary>
        /// При использовании специальной рисовалки чернил, при заполнении фигуры
        /// каждый пиксель входного массива "разбивается" на квадрат, размер которого
        /// определяется этим значением. По умолчанию равно 1.
        /// </summary>
        public int CellSplitFactor
        {
            get { return _cellSplitFactor; }

            set
            {
                // Non-positive values are ignored and the previous value stays.
                if (value > 0)
                    _cellSplitFactor = value;
            }
        }

        /// <summary>
        /// При отрисовке изображения использовать линейную интерполяцию 
        /// для получения значений промежуточных пикселей.
        /// По умолчанию true.
        /// </summary>
        public bool UseInterpolation
        {
            get { return _useInterpolation; }
            set { _useInterpolation = value; }
        }

        /// <summary>
        /// Угол поворота камеры вокруг оси Z в 3д-пространстве.
        /// </summary>
        public int AngleXY
        {
            get { return _angleXY; }
            // The C# remainder keeps the sign, so -30 stays -30 and 370 becomes 10; the range is
            // -359..359.
            set { _angleXY = value % 360; }
        }

        /// <summary>
        /// Угол поворота камеры на орбиту "высоты" в 3д-пространстве.
        /// </summary>
        public int AngleZ
        {
            get { return _angleZ; }
            // The remainder by 90 makes 90 itself 0 and 100 become 10; the range is -89..89.
            set { _angleZ = value % 90; }
        }
        #endregion

        #region Методы

        public override AbstractSettings CloneSettings()
        {
            AbstractSettings clone = new DrawPreferences3D(this);
            return clone;
        }

        public override void reset()
        {
            base.reset();
            // Flip and DrawGrid are assigned twice, and the later assignments win, so the defaults
            // are Flip true and DrawGrid true.
            Flip = true;
            DrawGrid = false;
            VerticalDegree = 45;
            ZoomCoef = 1;
            BlurCoefficient = 0.5;
            DrawGrid = true;
            ScaleFactor = 0.001;
            Flip = true;
            Filled = true;
            CellSplitFactor = 1;
            UseInterpolation = true;
            AngleXY = 45;
            AngleZ = 45;
        }

        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            info.AddValue(Strings.DrawPreferences2D_Flip, Flip);
            info.AddValue(Strings.DrawPreferences2D_DrawGrid, DrawGrid);
            info.AddValue(Strings.DrawPreferences3D_VerticalDegree, VerticalDegree);
            info.AddValue(Strings.DrawPreferences3D_ScaleFactor, ScaleFactor);
            info.AddValue(Strings.DrawPreferences3D_Filled, Filled);
            info.AddValue(Strings.DrawPreferences3D_CellSplitFactor, CellSplitFactor);
            info.AddValue(Strings.DrawPreferences2D_UseInterpolation, UseInterpolation);
            info.AddValue(Strings.DrawPreferences3D_AngleXY, AngleXY);
            info.AddValue(Strings.DrawPreferences3D_AngleZ, AngleZ);
        }

        #endregion

        #region Получение данных об объекте

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _verticalDegree;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _flip;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _drawGrid;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _scaleFactor;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _filled;

        private int _cellSplitFactor;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _useInterpolation;

        private int _angleXY;

        private int _angleZ;

        #endregion

    }
}
