using System;
using System.ComponentModel;
using BrisaVo.SDK.Devices;
using BrisaVo.Core.Properties;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.Core.Visualization
{
    /// <summary>
    /// Описывает палитру, где ARGB канал меняется от хвоста к голове
    /// От черного до белого, с возможностью задать гамму.
    /// </summary>
    [SerializationVersion(1)]
    [SerializationGuid("E8B483B7-50FA-4c39-B95C-9E8AA37FB43F")]
    internal class GammaPalette : ColorPalette
    {
        /// <summary>
        /// Конструктор палитры.
        /// </summary>
        public GammaPalette()
        {
            setRange(0, 100);
        }

        /// <summary>
        /// Конструктор палитры.
        /// </summary>
        /// <param name="min">Минимально допустимое значение мощности.</param>
        /// <param name="max">Максимально допустимое значение мощности.</param>
        /// <param name="power">Гамма.</param>
        /// <param name="smooth">Использовать сглаживание.</param>
        public GammaPalette(double min, double max, double power, bool smooth)
        {
            setRange(min, max);
            Gamma = power;
            Smooth = smooth;
        }

        protected GammaPalette(MxSerializationInfo info): base(info)
        {
            Gamma = info.GetDouble(Strings.GammaPaletteSettings_Gamma);

            try
            {
                // Older data may lack the Smooth key; any read failure falls back to no smoothing.
                Smooth = info.GetBoolean(Strings.GammaPalette_Smooth);
            }
            catch (Exception )
            {
                Smooth = false;
            }
        }

        /// <summary>
        /// Gamma - используется для расчета степени отображения цвета пикселей изображения.
        /// Принимает значения больше 0.
        /// </summary>
        public double Gamma
        {
            get { return gamma; }

            set
            {
                if (Double.IsNaN(value)
                    || Double.IsInfinity(value)
                    || value <= 0)
                {
                    return;
                }

                gamma = value;
                init();
            }
        }

        /// <summary>
        /// Использовать сглаживание или нет.
        /// По умолчанию false.
        /// </summary>
        [TypeConverter(typeof(PropertyClassConverter))]
        public bool Smooth
        {
            get { return smooth; }

            set
            {
                smooth = value;
                init();
            }
        }

        #region Методы

        /// <summary>
        /// Инициализирует объект после создания.
        /// </summary>
        protected override void init()
        {
            // The array has _sMaxValue + 2 slots, with indices up to _sMaxValue as colour steps
            // and the last slot for the auxiliary colour.
            detailedColors = new int[ _sMaxValue + 2 ];

            double delta = _sMaxValue - _sMinValue;

            for (int i = _sMinValue; i <= _sMaxValue; i++)
            {
                // Gamma maps the position to (t)^gamma across the same span; e.g. with a range of
                // 0..100 and gamma 2, i=50 gives 25, so values above 1 darken the midtones. When
                // min equals max, delta is 0 and the division yields NaN or infinity.
                var val = (double)_sMinValue + Math.Pow((double)( i - _sMinValue ) / delta, gamma) * delta;

                detailedColors[ i ] = smooth ? calcArgbColorSmooth(val) : calcArgbColor(val);
            }

            detailedColors[ _sMaxValue + 1 ] = getAuxiliaryColor().ToArgb();
        }

        /// <summary>
        /// Вычисление цвета пикселя по мощности без сглаживания.
        /// </summary>
        /// <param name="pixelValue">Мощность излучения.</param>
        /// <returns>Цвет пикселя.</returns>
        protected int calcArgbColor(double pixelValue)
        {
            // Rounds the position up to the next palette entry using +0.999, so only values very
            // close to an exact step stay on it.
            double dVal = ( colors.Length - 1 ) * ( (double)pixelValue - (double)_sMinValue ) / ( (double)_sMaxValue - (double)_sMinValue );

            int c = colors[(int)( dVal + 0.999 )];

            return c;
        }

        /// <summary>
        /// Вычисление цвета пикселя по мощности со сглаживанием.
        /// </summary>
        /// <param name="pixelValue">Мощность излучения.</param>
        /// <returns>Цвет пикселя.</returns>
        protected int calcArgbColorSmooth(double pixelValue)
        {
            int c;

            if (_sMinValue == _sMaxValue)
            {
                c = 0;
            }
            else
            {
                double pos = (double)( pixelValue - _sMinValue ) / (double)( _sMaxValue - _sMinValue );
                // col1 is the lower neighbouring entry, and blending runs from col1
                // toward col1+1; the last entry is returned unblended so col1+1 stays in range.
                int col1 = (int)( pos * ( colors.Length - 1 ) );

                if (col1 == colors.Length - 1)
                {
                    c = colors[ col1 ];
                }
                else
                {
                    int length = colors.Length - 1;
                    // Fraction used for blending, based on the step at col1; alpha is always
                    // forced to 0xFF.
                    pos = ( pos - (double)col1 / (double)length ) * length;
                    int red0 = ( colors[ col1 ] >> 16 ) & 0xFF;
                    int red1 = ( colors[ col1 + 1 ] >> 16 ) & 0xFF;
                    int red = red0 + (int)( pos * ( red1 - red0 ) );
                    int green0 = ( colors[ col1 ] >> 8 ) & 0xFF;
                    int green1 = ( colors[ col1 + 1 ] >> 8 ) & 0xFF;
                    int green = green0 + (int)( pos * ( green1 - green0 ) );
                    int blue0 = colors[ col1 ] & 0xFF;
                    int blue1 = colors[ col1 + 1 ] & 0xFF;
                    int blue = blue0 + (int)( pos * ( blue1 - blue0 ) );
                    c = ( 0xFF << 24 ) | ( red << 16 ) | ( green << 8 ) | blue;
                }
            }

            return c;
        }

        /// <summary>
        /// Получение цвета пикселя в зависимости от мощности.
        /// </summary>
        /// <param name="pixelValue">Мощность излучения.</param>
        /// <returns>Цвет пикселя в формате int</returns>
        public override int getArgbColor(double pixelValue)
        {
            try
            {
                // Values outside minValue..maxValue clamp to the end colours; any indexing failure
                // inside the range yields 0, a fully transparent black.
                return pixelValue < minValue ? detailedColors[ _sMinValue ] :
                            pixelValue > maxValue ? detailedColors[ _sMaxValue ] :
                                detailedColors[ (int)( pixelValue * scale ) ];
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Создает и возвращает копию объекта.
        /// </summary>
        /// <returns>Копия объекта.</returns>
        public override ColorPalette getCopy()
        {
            // Copies through the public constructor, which re-runs init() for each setter.
            ColorPalette ps2 = new GammaPalette(MinValue, MaxValue, Gamma, Smooth);
            return ps2;
        }

        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            info.AddValue(Strings.GammaPaletteSettings_Gamma, Gamma);
            info.AddValue(Strings.GammaPalette_Smooth, Smooth);
        }

        /// <summary>
        /// Получение информации об объекте.
        /// </summary>
        /// <returns>Строка информации об объекте.</returns>
        public override String ToString()
        {
            var s = string.Format(Resources.GammaPalette_ToString, MinValue, MaxValue);
            return s;
        }

        #endregion

        #region Получение данных об объекте

        /// <summary>
        /// Значения гаммы.
        /// </summary>
        private double gamma = 1;

        private Boolean smooth;

        /// <summary>
        /// Возвращает массив цветов палитры
        /// </summary>
        protected int[] detailedColors;
        #endregion



    }
}
