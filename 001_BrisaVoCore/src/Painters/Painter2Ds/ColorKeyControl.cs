using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.Painters.Painter2Ds
{
    /// <summary>
    /// Элемент формы для отрисовки шкал
    /// </summary>
    internal class ColorKeyControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Высота колор кея
        /// </summary>
        private int paintedHeight;

        private PictureBox pictureBoxColorKey;

        private IContainer components = null;

        #endregion

        #region Public

        /// <summary>
        /// Конструктор
        /// </summary>
        public ColorKeyControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Отрисовка колор кея для традиционного и беззонового режимов
        /// </summary>
        /// <param name="colors">Цвета из палитры</param>
        /// <param name="min">Минимально возможное давление</param>
        /// <param name="max">Максимально возможное давление</param>
        /// <param name="painted_height">Высота рисуемого элемента</param>
        /// <param name="str_format">Формат вывода чисел</param>
        public void DrawControl(Color[] colors, float min, float max, int painted_height, string str_format)
        {
            // A null palette leaves the current image in place.
            if (colors == null)
            {
                return;
            }

            // Both bitmaps below are created with this height, so it must be set before drawing.
            this.paintedHeight = painted_height;
            int colorsCount = colors.Length;
            float[] positions = this.generatePositions(colorsCount);
            string[] pressures = this.generatePressures(min, max, colorsCount);

            this.pictureBoxColorKey.Image = Utils.CombineBitmap(new Image[]
            {
                // Рисование колор кея
                this.drawColorKey(colorsCount, positions, colors),
                // Рисование давления
                this.drawPressures(str_format, colorsCount, pressures)
            }, Utils.Direction.Vertical);
        }

        #endregion

        #region Protected

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Private

        /// <summary>
        /// Сгенерировать позиции цвета в палитре преобразования
        /// </summary>
        /// <param name="colorsCount">Количество цветов в палитре</param>
        /// <returns>Массив позиций</returns>
        private float[] generatePositions(int colorsCount)
        {
            float[] positions = new float[colorsCount];

            // Positions run evenly from 0 to 1, so 5 colours give 0, 0.25, 0.5, 0.75, 1.
            // ColorBlend needs the first position to be 0 and the last to be 1. Repeated float
            // addition can overshoot 1 slightly, which the check below clamps. An empty palette
            // throws here.
            positions[0] = 0f;

            for (int i = 1; i < colorsCount; i++)
            {
                positions[i] = positions[i - 1] + 1f / (colorsCount - 1);
            }

            if (positions[colorsCount - 1] > 1f)
            {
                positions[colorsCount - 1] = 1f;
            }

            return positions;
        }

        /// <summary>
        /// Сгенерировать список давлений перехода цветов в палитре
        /// </summary>
        /// <param name="min">Минимально возможное давление</param>
        /// <param name="max">Максимально возможное давление</param>
        /// <param name="colorsCount">Количество цветов в палитре</param>
        /// <returns>Список давлений</returns>
        private string[] generatePressures(float min, float max, int colorsCount)
        {
            var pressuresD = new double[colorsCount];
            var pressures = new string[colorsCount];

            // Step between labels, rounded to 4 decimals. For example, min 0, max 100 and 5
            // colours give 25, so indexes 1 to 4 read 25, 50, 75, 100. Because of the rounding the
            // last label can miss max: 0 to 1 over 4 colours ends at 0.9999.
            double difference =
                Math.Round((max - min) / (colorsCount - 1), 4);

            string accuracy = this.StringExpression(difference);

            pressuresD[0] = min;
            pressures[0] = pressuresD[0].ToString(accuracy);

            for (int i = 1; i < colorsCount; i++)
            {
                pressuresD[i] = pressuresD[i - 1] + difference;
                pressures[i] = pressuresD[i].ToString(accuracy);
            }

            return pressures;
        }

        /// <summary>
        /// Определить точность округления
        /// </summary>
        /// <param name="num">Число</param>
        /// <returns>Точность округления в виде строки</returns>
        private string StringExpression(double num)
        {
            string stringFormat;

            // The format depends on the step size. Each decade below 1, down to 0.001, adds one
            // more decimal place. Any step below 0.001 gets f5, including zero or a negative
            // step when max is less than min. Any step of 1 or more gets f0.
            if (num.IsLess(0.001))
            {
                stringFormat = @"f5";
            }
            else if (num.IsLess(0.01) && num.IsEqualOrBigger(0.001))
            {
                stringFormat = @"f4";
            }
            else if (num.IsLess(0.1) && num.IsEqualOrBigger(0.01))
            {
                stringFormat = @"f3";
            }
            else if (num.IsLess(1) && num.IsEqualOrBigger(0.1))
            {
                stringFormat = @"f2";
            }
            else
            {
                stringFormat = @"f0";
            }

            return stringFormat;
        }

        /// <summary>
        /// Метод для рисования колор кейя
        /// </summary>
        /// <param name="colorsCount">Количество цветов</param>
        /// <param name="positions">Позиции цветов</param>
        /// <param name="colors">Цвета</param>
        private Bitmap drawColorKey(int colorsCount, float[] positions, Color[] colors)
        {
            Bitmap BitmapColorKey = new Bitmap(16, this.paintedHeight);

            // The palette end with the smaller R+G+B sum always goes to gradient position 0, the
            // top of the strip, and equal sums keep the given order. The reversed array is a copy,
            // so the caller's colours are left as they are.
            Color[] colorsReverse = ((int)colors[0].R + colors[0].G + colors[0].B)
                    > ((int)colors[colorsCount - 1].R + colors[colorsCount - 1].G + colors[colorsCount - 1].B)
                ? colors.ToArray().Reverse().ToArray()
                : colors;

            using (Graphics g = Graphics.FromImage(BitmapColorKey))
            {
                var colorBlend = new ColorBlend(colorsCount)
                {
                    Colors = colorsReverse,
                    Positions = positions
                };

                Color colorStart = colors[0], colorEnd = colors[colorsCount - 1];

                using (LinearGradientBrush brush = new LinearGradientBrush(
                    new Rectangle(0, 0, 16, this.paintedHeight), colorStart, colorEnd, 90, false))
                {
                    brush.InterpolationColors = colorBlend;
                    g.FillRectangle(brush, new Rectangle(0, 0, 16, this.paintedHeight));
                }

                g.TranslateTransform(8, this.paintedHeight / colorsCount / 2);

                g.RotateTransform(90);
            }

            return BitmapColorKey;
        }

        /// <summary>
        /// Метод для рисования допустимого диапазона давления
        /// </summary>
        /// <param name="stringExpression">Вывод до сотых, тысячных и тд</param>
        /// <param name="colorsCount">Количество цветов</param>
        /// <param name="strings">Значения давлений</param>
        private Bitmap drawPressures(string stringExpression, int colorsCount, string[] strings)
        {
            Bitmap BitmapPressure = new Bitmap(48, this.paintedHeight);


            // Label font height is the key height capped at 16 px, then scaled by 9/16, so it is
            // at most 9 px. A 10 px key gives 5.625 px.
            int fonsize = this.paintedHeight <= 16 ? this.paintedHeight : 16;

            using (Graphics g = Graphics.FromImage(BitmapPressure))
            {
                // создание параметров шрифта
                Font font = new Font(string.Empty, fonsize / (16f / 9f), FontStyle.Regular, GraphicsUnit.Pixel);

                // получение обратного набора значений для отрисовки вертикальным текстом справа
                IEnumerable<string> stringsReverse = strings.Reverse();

                // расположение точки начала текста
                float pointy = 0f;

                g.FillRectangle(new SolidBrush(Color.Transparent), new Rectangle(0, 0, 49, this.paintedHeight));
                g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;

                // Выравнивание текста к центру
                StringFormat format = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    FormatFlags = StringFormatFlags.FitBlackBox |
                            StringFormatFlags.NoFontFallback |
                            StringFormatFlags.LineLimit |
                            StringFormatFlags.NoClip,
                    LineAlignment = StringAlignment.Center,
                    Trimming = StringTrimming.EllipsisCharacter
                };

                // отрисовываем каждый элемент
                foreach (string element in stringsReverse)
                {
                    // высчитывание размеров элемента
                    SizeF stringSize = g.MeasureString(element, font);
                    g.DrawString(element, font, Brushes.Black, new Rectangle
                    (
                        // точка начала текста
                        (int)(-(stringSize.Width / 3.1f)),
                        (int)(-8 + pointy),

                        // ограничения текста
                        49,
                        this.paintedHeight / colorsCount
                    ), format);

                    // Labels advance by paintedHeight / (count + 0.5), while each label box is
                    // paintedHeight / count tall. For example, 400 px and 5 colours give a 72.7 px
                    // step and 80 px boxes.
                    pointy += this.paintedHeight / (colorsCount + 0.5f);
                }

                // The format string passed to DrawControl is drawn as text, one font height above
                // the position after the last label.
                g.DrawString(stringExpression, font, Brushes.Black, new Rectangle
                (
                    -9,
                    (int)(-8 + pointy - font.Height),
                    49,
                    this.paintedHeight / colorsCount
                ), format);
            }

            return BitmapPressure;
        }

        private void InitializeComponent()
        {
            this.pictureBoxColorKey = new PictureBox();
            ((ISupportInitialize)this.pictureBoxColorKey).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxColorKey
            // 
            this.pictureBoxColorKey.BackColor = Color.White;
            this.pictureBoxColorKey.Dock = DockStyle.Fill;
            this.pictureBoxColorKey.Location = new Point(0, 0);
            this.pictureBoxColorKey.Name = "pictureBoxColorKey";
            this.pictureBoxColorKey.Size = new Size(60, 398);
            this.pictureBoxColorKey.TabIndex = 0;
            this.pictureBoxColorKey.TabStop = false;
            // 
            // ColorKeyControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.pictureBoxColorKey);
            this.Name = "ColorKeyControl";
            this.Size = new Size(60, 398);
            ((ISupportInitialize)this.pictureBoxColorKey).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
