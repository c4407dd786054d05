/*
 * Holds the view settings shared by the 2D and 3D modes: zoom coefficient, minimum zoom unit, blur
 * on/off, blur coefficient, and the X and Y aspect factors. An instance gets its values in one of
 * three ways: defaults from reset, a copy of another instance, or a serialized MxSerializationInfo
 * record. GetObjectData writes back the same six keys that the info constructor reads. The default
 * constructor calls the virtual reset, so a subclass override runs before that subclass's own
 * constructor body.
 */
using System.Diagnostics;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Properties;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.Core.Visualization
{
    /// <summary>
    /// Класс хранит настройки визуализации данных.
    /// </summary>
    [SerializationVersion(1)]
    [SerializationGuid("DB7AE83B-78EE-4d5c-9540-BBA3778C792B")]
    public abstract class DrawPreferences : AbstractSettings
    {
        #region Конструкторы

        /// <summary>
        /// Because reset is virtual, this call already runs the most-derived override, not only the
        /// base version.
        /// </summary>
        protected DrawPreferences()
        {
            reset();
        }

        /// <summary>
        /// Copy constructor that copies all six base settings; derived copy constructors chain here
        /// through base(source) before copying their own fields.
        /// </summary>
        protected DrawPreferences(DrawPreferences source)
        {
            BlurCoefficient = source.BlurCoefficient;
            UseBlur = source.UseBlur;
            ZoomCoef = source.ZoomCoef;
            ZoomMinUnit = source.ZoomMinUnit;
            AspectX = source.AspectX;
            AspectY = source.AspectY;
        }

        /// <summary>
        /// ZoomCoef, ZoomMinUnit, UseBlur and BlurCoefficient must be present in the record. The
        /// aspect keys fall back to 1.0, so records without them load with no axis stretch. reset
        /// is not called on this path, so every value comes from the record.
        /// </summary>
        protected DrawPreferences(MxSerializationInfo info)
        {
            ZoomCoef = info.GetDouble(Strings.DrawPreferences_ZoomCoef);
            ZoomMinUnit = info.GetDouble(Strings.DrawPreferences_ZoomMinUnit);
            UseBlur = info.GetBoolean(Strings.DrawPreferences_UseBlur);
            BlurCoefficient = info.GetDouble(Strings.DrawPreferences_BlurCoefficient);
            AspectX = info.Get(Strings.DrawPreferences_AspectX, 1.0);
            AspectY = info.Get(Strings.DrawPreferences_AspectY, 1.0);
        }

        #endregion

        #region Общедоступные свойства

        /// <summary>
        /// Масштаб изображения. Должен быть больше 0.
        /// По умолчанию равен 3.
        /// </summary>
        public double ZoomCoef
        {
            get { return _zoomCoef; }

            set
            {
                // A value of 0 or less is dropped without an error, and so is NaN, because any
                // comparison with NaN is false. For example, setting -1 after reset leaves the
                // value at 3.
                if (value > 0)
                    _zoomCoef = value;
            }
        }

        public double ZoomMinUnit
        {
            get { return _zoomMinUnit; }
            set { _zoomMinUnit = value; }
        }

        /// <summary>
        /// Использовать для отображения изображения фильтр блюра.
        /// По умолчанию true.
        /// </summary>
        public bool UseBlur
        {
            get { return _useBlur; }
            set { _useBlur = value; }
        }

        /// <summary>
        /// Коэффициент размытия.
        /// По умолчанию равен 0.5.
        /// </summary>
        public double BlurCoefficient
        {
            get { return _blurCoeficients; }
            set { _blurCoeficients = value; }
        }

        /// <summary>
        /// Коэффициент масштабирования по оси X.
        /// </summary>
        public double AspectX
        {
            get { return _aspectx; }
            set { _aspectx = value; }
        }

        /// <summary>
        /// Коэффициент масштабирования по оси Y.
        /// </summary>
        public double AspectY
        {
            get { return _aspecty; }
            set { _aspecty = value; }
        }

        #endregion

        /// <summary>
        /// Сбросить настройки на настройки по умолчанию.
        /// </summary>
        public virtual void reset()
        {
            ZoomCoef = 3;
            ZoomMinUnit = 0.8;
            UseBlur = true;
            BlurCoefficient = 0.5;
            // The chained assignment sets both aspect factors to 1.
            AspectX = AspectY = 1;
        }

        /// <summary>
        /// Base data is written first. Each key here must match a key read in the
        /// MxSerializationInfo constructor, or a saved object will not load back.
        /// </summary>
        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            // This writes the backing field directly. It equals ZoomCoef because that getter has
            // no logic.
            info.AddValue(Strings.DrawPreferences_ZoomCoef, _zoomCoef);
            info.AddValue(Strings.DrawPreferences_ZoomMinUnit, ZoomMinUnit);
            info.AddValue(Strings.DrawPreferences_UseBlur, UseBlur);
            info.AddValue(Strings.DrawPreferences_BlurCoefficient, BlurCoefficient);
            info.AddValue(Strings.DrawPreferences_AspectX, AspectX);
            info.AddValue(Strings.DrawPreferences_AspectY, AspectY);
        }

        #region Получение данных об объекте

        /// <summary>
        /// Changes only through the ZoomCoef setter, which keeps the value positive once a positive
        /// value has been set.
        /// </summary>
        private double _zoomCoef;
    
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _zoomMinUnit;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _useBlur;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _blurCoeficients;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _aspectx;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _aspecty;

        #endregion

    }
}
