/*
 * Holds the 2D-mode settings on top of the shared base settings: rotation, mirroring, grid,
 * center-of-gravity, text and quadrant overlays, brush size, trail length and interpolation. As in
 * the base class there are three construction paths, and CloneSettings uses the copy path. Several
 * setters normalize or reject input instead of throwing. RotateDegree accepts only multiples of 90
 * and maps them into 0, 90, 180 or 270, while BrushSize and GravityHistoryLength ignore values of
 * 0 or less. FrameRasterizer2D reads Flip, RotateDegree, UseBlur, BlurCoefficient,
 * UseInterpolation and DrawGrid from this object.
 */
using System.Diagnostics;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Properties;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.Core.Visualization
{
    /// <summary>
    /// Класс хранит настройки визуализации данных для 2д режима.
    /// </summary>
    [SerializationVersion(1)]
    [SerializationGuid("2BC20633-8DB4-48c0-9B56-4F2F7E0DF4D6")]
    public class DrawPreferences2D : DrawPreferences
    {
        #region Constructors

        /// <summary>
        /// The base constructor has already run this class's reset override, so this call repeats
        /// it and yields the same defaults.
        /// </summary>
        public DrawPreferences2D()
        {
            reset();
        }

        /// <summary>
        /// The base copy constructor runs first, then the ten 2D fields are copied. The source
        /// values already passed the setters' checks, so none of them is rejected here.
        /// </summary>
        protected DrawPreferences2D(DrawPreferences2D source) : base(source)
        {
            RotateDegree = source.RotateDegree;
            Flip = source.Flip;
            DrawGrid = source.DrawGrid;
            DrawCenterOfGravity = source.DrawCenterOfGravity;
            DrawText = source.DrawText;
            BrushSize = source.BrushSize;
            GravityHistoryLength = source.GravityHistoryLength;
            UseInterpolation = source.UseInterpolation;
            DrawQuadrants = source.DrawQuadrants;
            SplitPoint = source.SplitPoint;
        }

        /// <summary>
        /// RotateDegree, DrawText and GravityHistoryLength must be present in the record. The other
        /// keys have fallbacks for older records. A missing SplitPoint becomes CenterOfMass, which
        /// differs from the CenterOfDevice default set by reset.
        /// </summary>
        protected DrawPreferences2D(MxSerializationInfo info): base(info)
        {
            RotateDegree = info.GetInt32(Strings.DrawPreferences2D_RotateDegree);
            Flip = info.Get(Strings.DrawPreferences2D_Flip, false);
            DrawGrid = info.Get(Strings.DrawPreferences2D_DrawGrid, false);
            DrawCenterOfGravity = info.Get(Strings.DrawPreferences2D_DrawCenterOfGravity, false);
            DrawText = info.GetBoolean(Strings.DrawPreferences2D_DrawText);
            BrushSize = info.Get(Strings.DrawPreferences2D_BrushSize, 7);
            GravityHistoryLength = info.GetInt32(Strings.DrawPreferences2D_GravityHistoryLength);
            UseInterpolation = info.Get(Strings.DrawPreferences2D_UseInterpolation, true);
            DrawQuadrants = info.Get(Strings.DrawPreferences2D_DrawQuadrants, false);
            // The split point is stored as an int, so it is cast back to the enum here.
            SplitPoint = (QuadrantsSplitPoint) info.Get(Strings.DrawPreferences2D_SplitPoint, (int) QuadrantsSplitPoint.CenterOfMass);
        }

        #endregion

        #region Общедоступные свойства

        /// <summary>
        /// Величина поворота картинки. Должна быть кратна 90.
        /// По умолчанию равна 0.
        /// </summary>
        public int RotateDegree
        {
            get { return _rotateDegree; }

            set
            {
                // For example, 450 passes the check and becomes 90. -90 gives -90 % 360 = -90,
                // because the C# remainder takes the sign of the dividend, and adding 360 yields
                // 270. A value of 45 is ignored, and the old angle stays.
                if (value % 90 == 0)
                {
                    _rotateDegree = value % 360;
                    if (_rotateDegree < 0)
                    {
                        _rotateDegree += 360;
                    }
                }
            }
        }

        /// <summary>
        /// Отразить отображение по часовой стрелке или против часовой.
        /// По умолчанию false.
        /// </summary>
        public bool Flip
        {
            get { return _flip; }
            set { _flip = value; }
        }

        /// <summary>
        /// Использовать режим рисования сетки.
        /// По умолчанию false.
        /// </summary>
        public bool DrawGrid
        {
            get { return _drawGrid; }
            set { _drawGrid = value; }
        }

        /// <summary>
        /// Использовать режим рисования центра масс на картинке.
        /// По умолчанию false.
        /// </summary>
        public bool DrawCenterOfGravity
        {
            get { return _drawCenterOfGravity; }
            set { _drawCenterOfGravity = value; }
        }

        /// <summary>
        /// Радиус кисти при рисовании на изображении.
        /// Должно быть больше 0.
        /// По умолчанию равно 7.
        /// </summary>
        public int BrushSize
        {
            get { return _brushSize; }

            set
            {
                // Zero and negative radii are ignored, and the previous size stays.
                if (value > 0)
                    _brushSize = value;
            }
        }

        /// <summary>
        /// Длина хвоста при рисовании траектории центра масс.
        /// По умолчанию равно 10000.
        /// </summary>
        public int GravityHistoryLength
        {
            get { return _gravityHistoryLength; }

            set
            {
                // A trail length of 0 or less is ignored, so the length stays positive once it has
                // been set.
                if (value > 0)
                    _gravityHistoryLength = value;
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
        /// Выводить ли текущие данные о ЦМ пучка в углу изображения.
        /// </summary>
        public virtual bool DrawText
        {
            get { return _drawText; }
            set { _drawText = value; }
        }

        /// <summary>
        /// Рисовать ли деление на квадранты.
        /// </summary>
        public bool DrawQuadrants
        {
            get { return _drawQuadrants; }
            set { _drawQuadrants = value; }
        }

        /// <summary>
        /// Точка, относительно которой происходит сдвиг квадрантов.
        /// </summary>
        public QuadrantsSplitPoint SplitPoint
        {
            get { return _quadrantsSplitPoint; }
            set { _quadrantsSplitPoint = value; }
        }

        #endregion

        #region Методы

        /// <summary>
        /// A copy made through the copy constructor, returned as the base settings type.
        /// </summary>
        public override AbstractSettings CloneSettings()
        {
            AbstractSettings clone = new DrawPreferences2D(this);
            return clone;
        }

        /// <summary>
        /// The base defaults are applied first, then the 2D defaults. Because the base reset sets
        /// ZoomCoef to 3, a 2D object starts at zoom 3.
        /// </summary>
        public override void reset()
        {
            base.reset();
            RotateDegree = 0;
            Flip = false;
            BlurCoefficient = 0.5;
            DrawGrid = false;
            DrawText = false;
            DrawCenterOfGravity = false;
            BrushSize = 7;
            GravityHistoryLength = 10000;
            UseInterpolation = true;
            DrawQuadrants = false;
            // The reset default is CenterOfDevice, while the deserialization fallback for a
            // missing key is CenterOfMass.
            SplitPoint = QuadrantsSplitPoint.CenterOfDevice;
        }

        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            info.AddValue(Strings.DrawPreferences2D_RotateDegree, RotateDegree);
            info.AddValue(Strings.DrawPreferences2D_Flip, Flip);
            info.AddValue(Strings.DrawPreferences2D_DrawGrid, DrawGrid);
            info.AddValue(Strings.DrawPreferences2D_DrawCenterOfGravity, DrawCenterOfGravity);
            info.AddValue(Strings.DrawPreferences2D_DrawText, DrawText);
            info.AddValue(Strings.DrawPreferences2D_BrushSize, BrushSize);
            info.AddValue(Strings.DrawPreferences2D_GravityHistoryLength, GravityHistoryLength);
            info.AddValue(Strings.DrawPreferences2D_UseInterpolation, UseInterpolation);
            info.AddValue(Strings.DrawPreferences2D_DrawQuadrants, DrawQuadrants);
            // The enum is written as an int to match the int fallback used when it is read.
            info.AddValue(Strings.DrawPreferences2D_SplitPoint, (int)SplitPoint);
        }

        #endregion

        #region Получение данных об объекте

        /// <summary>
        /// Set only through the RotateDegree setter, so it is always 0, 90, 180 or 270. The
        /// rotation switch in FrameRasterizer2D handles just those four values.
        /// </summary>
        private int _rotateDegree;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _flip;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _drawGrid;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _drawCenterOfGravity;

        private int _brushSize;

        private int _gravityHistoryLength;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _drawQuadrants;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private QuadrantsSplitPoint _quadrantsSplitPoint;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _useInterpolation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _drawText;

        #endregion

    }
}
