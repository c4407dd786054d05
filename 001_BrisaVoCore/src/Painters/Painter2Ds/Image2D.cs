/*
 * Renders a rectangular window of a 2D pressure frame into a pixel buffer that fillPicture then
 * turns into a bitmap. PrepareBitmap calls getVisiblePars, which first sizes the picture and maps
 * the requested screen rectangle back to frame cells. It then cuts the frame and mask to that
 * window and rasterizes them through the palette into an int-per-pixel buffer. Drawn masks,
 * centre-of-gravity history and quadrant lines go onto that buffer before it is converted to
 * bytes. Pressure text, the centre-of-gravity marker and quadrant numbers are drawn into the byte
 * buffer afterwards, so they lie on top. The symbol atlas is built once per instance and reused on
 * every call.
 */
using BrisaVo.Core.Formula;
using BrisaVo.SDK;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Visualization;

namespace BrisaVo.Core.Painters.Painter2Ds
{
    internal partial class Image2D
    {
        /// <summary>
        /// Glyph sets indexed directly by font pixel size; only slots 6 to 30 are filled, and
        /// getSymbols fills them on first use.
        /// </summary>
        private Symbol[][] symbols;
        /// <summary>
        /// Null unless DrawCenterOfGravity is set and a formula pack was supplied, so every use
        /// goes through the null-conditional operator.
        /// </summary>
        private readonly CogDrawer cogDrawer;
        /// <summary>
        /// Drawing preferences shared by every step; calculateBitmapSize writes a corrected
        /// ZoomCoef into the preferences it receives when it clamps the size.
        /// </summary>
        private readonly DrawPreferences2D pars;
        private readonly ImageTextDrawer textRenderer;
        private readonly IFrameOffsetter frameOffsetter;

        /// <summary>
        /// Uses PSI units and no formula pack, so an image built this way never draws the centre of
        /// gravity.
        /// </summary>
        public Image2D(DrawPreferences2D pars) : this(pars,
                BrisaVoDataUnits.ediuPPSI,
                BrisaVoPressureUnits.pusPSI,
                null)
        {
        }

        public Image2D(DrawPreferences2D pars, BrisaVoDataUnits pressureUnits, BrisaVoPressureUnits ResultPressureUnits, IFormulaPack formulaPack)
        {
            this.pars = pars;
            // The text drawer is set up with the units here, before any DrawPressure call reads
            // them.
            this.textRenderer = Di.Get<ImageTextDrawer>();
            this.frameOffsetter = SdkServiceLocator.FrameOffsetter();
            this.textRenderer.Setup(pressureUnits, ResultPressureUnits);

            if (pars.DrawCenterOfGravity && formulaPack != null)
            {
                this.cogDrawer = new CogDrawer(pars, formulaPack);
            }
        }

        /// <summary>
        /// Функция создания картинки для 2D карты давлений
        /// </summary>
        /// <param name="dataFrame">Кадр</param>
        /// <param name="palette">Палитра</param>
        /// <param name="frameMask">Маска</param>
        /// <param name="masks">Нарисованные маски</param>
        /// <param name="rect">Максимальный размер битмапа</param>
        /// <param name="historyId">Идентификатор истории</param>
        public Image2DData PrepareBitmap(
            IDataFrame dataFrame,
            ColorPalette palette,
            FrameMask frameMask,
            DrawnMaskCollection masks,
            Rectangle rect,
            int historyId)
        {
            // getVisiblePars does all the drawing and returns the finished byte buffer, which
            // fillPicture then turns into the bitmap.
            ImageVisiblePars imageVisibleRect = this.getVisiblePars(dataFrame, palette, frameMask, masks, rect, historyId);
            Bitmap bitmap = this.fillPicture(imageVisibleRect);

            // UnitDrawSize carries the scale in pixels per frame cell, so callers can map bitmap
            // pixels back to cells.
            Image2DData result = new Image2DData
            {
                Bitmap = bitmap,
                UnitDrawSize = imageVisibleRect.UnitDrawSize
            };

            return result;
        }

        /// <summary>
        /// Получить пар-ры картинки
        /// </summary>
        /// <param name="dataFrame">Кадр</param>
        /// <param name="palette">Палитра</param>
        /// <param name="frameMask">Маска</param>
        /// <param name="masks">Нарисованные маски</param>
        /// <param name="rect">Максимальный размер картинки</param>
        /// <param name="historyId">Идентификатор истории</param>
        private ImageVisiblePars getVisiblePars(
            IDataFrame dataFrame,
            ColorPalette palette,
            FrameMask frameMask,
            DrawnMaskCollection masks,
            Rectangle rect,
            int historyId)
        {
            // The local pars here is the computed window, not the field of the same name; later
            // calls pass both, the field as this.pars.
            ImageVisiblePars pars = this.calculateVisibleRect(this.pars, rect, dataFrame.Size, this.getSymbols());

            // Later steps see only the visible cells, which keeps the mask, border and text loops
            // bounded by the window and not by the whole frame.
            IDataFrame visiblePartOfDataFrame = this.frameOffsetter
                .ApplyOffsetAndCut(dataFrame, pars.VisiblePartOfDataFrame.Location, pars.VisiblePartOfDataFrame.Size);
            // The mask is cut with the same location and size so its cells line up with the cut
            // frame; a null mask stays null.
            var visibleMask = frameMask?.applyOffsetAndCut(pars.VisiblePartOfDataFrame.Location, pars.VisiblePartOfDataFrame.Size);


            // Holds one ARGB int per pixel; the mask drawers below index it as row * VizSize.Width
            // + column.
            int[] bytes = new int[pars.VizSize.Capacity()];

            FrameRasterizer2D.rasterizeWoFlipAndRotate(visiblePartOfDataFrame, this.pars, palette, bytes, pars.VizSize, visibleMask);

            // Masks are drawn before the quadrant lines, so quadrant lines overwrite mask pixels
            // where they cross.
            this.drawForms(visiblePartOfDataFrame, pars, bytes, masks);
            this.cogDrawer?.DrawHistory(bytes, pars, historyId);

            // Рисуем линии квадрантов
            QuadrantDrawer quadrantDrawer = new QuadrantDrawer();
            quadrantDrawer.DrawQuadrantLines(this.pars, dataFrame, visiblePartOfDataFrame, pars, bytes);

            // From here on drawing goes into the byte buffer, so the text, the centre-of-gravity
            // marker and the quadrant numbers are not changed by anything drawn earlier.
            byte[] buffer = this.toByteArray(this.pars, bytes, pars.VizSize);

            // Пишем цифры
            if (this.pars.DrawText)
            {
                this.textRenderer.DrawPressure(buffer, visiblePartOfDataFrame, visibleMask, pars, this.pars);
            }

            // Отрисовка Центра Масс
            this.cogDrawer?.Draw(visiblePartOfDataFrame, pars, buffer, historyId);

            // Рисуем номера квадрантов
            quadrantDrawer.DrawQuadrants(pars, buffer, this.pars);

            // The buffer travels on the window object to fillPicture.
            pars.Buffer = buffer;

            return pars;
        }

        /// <summary>
        /// Получает массив наборов символов от 6 до 30 размера
        /// </summary>
        /// <returns>Массив симолов</returns>
        private Symbol[][] getSymbols()
        {
            // The first call builds 25 glyph sets; later calls return the cached array.
            if (this.symbols == null)
            {
                this.symbols = this.loadSymbolsFonts();
            }

            return this.symbols;
        }

        /// <summary>
        /// Заполняет массив наборов символов от 6 до 30 размера
        /// </summary>
        /// <returns>Массив символов</returns>
        private Symbol[][] loadSymbolsFonts()
        {
            // Thirty-one slots let the font size be used as the index; slots 0 to 5 stay null, so
            // no size below 6 may be requested.
            Symbol[][] symbols = new Symbol[31][];

            for (int i = 6; i <= 30; i++)
            {
                symbols[i] = new Symbol[11];
                Font font = new Font(FontFamily.GenericMonospace, i, GraphicsUnit.Pixel);

                // Sizes 6, 7 and 8 all get the same SmallFont6 glyph set; from 9 up, glyphs come
                // from a monospace font of that pixel size.
                if (i < 9)
                {
                    symbols[i] = Symbol.getSymbols(Symbol.SmallFont6);
                }
                else
                {
                    symbols[i] = Symbol.getSymbols(font, Symbol.alphabet);
                }
            }

            return symbols;
        }

        /// <summary>
        /// Вычислить пар-ры картинки
        /// </summary>
        private ImageVisiblePars calculateVisibleRect(DrawPreferences2D pars, Rectangle max_rect, Size imageSize, Symbol[][] symbols)
        {
            // The bitmap size is in frame orientation; for 90 and 270 degrees the width and height
            // are swapped into rotatedSize below.
            Size bitmapSize = this.calculateBitmapSize(imageSize, pars);
            Size rotatedSize = bitmapSize;

            // находим коэффициенты масштабирования
            SizeF scale = new SizeF
                (
                    (float)bitmapSize.Width / imageSize.Width,
                    (float)bitmapSize.Height / imageSize.Height
                );

            // For quarter turns the screen x axis runs along the frame's y axis, so each scale
            // factor comes from the other axis. Example: frame 44x52 at bitmap 440x520 rotated 90
            // gives rotatedSize 520x440 and scale 10x10.
            if (pars.RotateDegree % 180 != 0)
            {
                rotatedSize = new Size(bitmapSize.Height, bitmapSize.Width);
                scale = new SizeF
                (
                    (float)bitmapSize.Height / imageSize.Height,
                    (float)bitmapSize.Width / imageSize.Width
                );
            }

            // записывае координаты максимальную видимую часть картинки в пропорциях картинки
            Point minPoint = new Point
                (
                    Math.Max((int)(max_rect.X / scale.Width) - 2, 0),
                    Math.Max((int)(max_rect.Y / scale.Height) - 2, 0)
                );

            // The screen rectangle is turned into screen-oriented cell indices with a two-cell
            // margin, clamped to the frame. Example: X 100, Right 300, scale 10 gives minPoint.X 8
            // and maxPoint.X (int)(30.5)+2 = 32.
            Point maxPoint = pars.RotateDegree % 180 == 0
                ? new Point
                (
                    Math.Min((int)((max_rect.Right / scale.Width) + 0.5) + 2, imageSize.Width - 1),
                    Math.Min((int)((max_rect.Bottom / scale.Height) + 0.5) + 2, imageSize.Height - 1)
                )
                : new Point
                (
                    Math.Min((int)((max_rect.Right / scale.Width) + 0.5) + 2, imageSize.Height - 1),
                    Math.Min((int)((max_rect.Bottom / scale.Height) + 0.5) + 2, imageSize.Width - 1)
                );

            // Cell bounds go back to pixels; with the example above minPixel.X is 80 and
            // maxPixel.X is (32+1)*10+0.5 truncated to 330.
            Point minPixel = new Point
            (
                (int)(minPoint.X * scale.Width),
                (int)(minPoint.Y * scale.Height)
            );

            Point maxPixel = new Point
            (
                (int)(((maxPoint.X + 1) * scale.Width) + 0.5),
                (int)(((maxPoint.Y + 1) * scale.Height) + 0.5)
            );

            Rectangle PicturePart = new Rectangle();

            // The cell count includes both ends, so cells 8 to 32 give 25.
            int nwidth = maxPoint.X - minPoint.X + 1;
            int nheight = maxPoint.Y - minPoint.Y + 1;
            // The pixel width is capped by the room left in the rotated bitmap; the example gives
            // min(520-80, 250) = 250.
            int npxwidth = Math.Min(rotatedSize.Width - minPixel.X, maxPixel.X - minPixel.X);
            int npxheight = Math.Min(rotatedSize.Height - minPixel.Y, maxPixel.Y - minPixel.Y);
            Rectangle visiblePart = new Rectangle(minPixel.X, minPixel.Y, npxwidth, npxheight);



            // The screen-oriented cell window is mapped back to unrotated frame cells, undoing
            // flip and rotation. For 90 and 270 degrees the width and height are swapped. Any
            // angle other than 0, 90, 180 or 270 leaves an empty rectangle.
            if (pars.Flip)
            {
                switch (pars.RotateDegree)
                {
                    case 0:
                        PicturePart = new Rectangle(imageSize.Width - maxPoint.X - 1, minPoint.Y, nwidth, nheight);
                        break;
                    case 90:
                        PicturePart = new Rectangle(imageSize.Width - maxPoint.Y - 1, imageSize.Height - maxPoint.X - 1, nheight, nwidth);
                        break;
                    case 180:
                        PicturePart = new Rectangle(minPoint.X, imageSize.Height - maxPoint.Y - 1, nwidth, nheight);
                        break;
                    case 270:
                        PicturePart = new Rectangle(minPoint.Y, minPoint.X, nheight, nwidth);
                        break;
                }
            }
            else
            {
                switch (pars.RotateDegree)
                {
                    case 0:
                        PicturePart = new Rectangle(minPoint.X, minPoint.Y, nwidth, nheight);
                        break;
                    case 90:
                        PicturePart = new Rectangle(minPoint.Y, imageSize.Height - maxPoint.X - 1, nheight, nwidth);
                        break;
                    // Example for 180 degrees in a frame 44 wide: screen cells 8 to 32 start at
                    // frame cell 44-32-1 = 11 and end at 35.
                    case 180:
                        PicturePart = new Rectangle(imageSize.Width - maxPoint.X - 1, imageSize.Height - maxPoint.Y - 1, nwidth, nheight);
                        break;
                    case 270:
                        PicturePart = new Rectangle(imageSize.Width - maxPoint.Y - 1, minPoint.X, nheight, nwidth);
                        break;
                }
            }

            // The visible pixel size, swapped back to frame orientation for quarter turns.
            Size uint_image = pars.RotateDegree % 180 == 0 ? visiblePart.Size : new Size(visiblePart.Height, visiblePart.Width);

            // The font size follows the horizontal pixels per cell, so each value fits inside its
            // cell.
            int FontSize = this.checkFont(scale.Width, symbols);

            ImageVisiblePars result = new ImageVisiblePars(PicturePart, visiblePart, uint_image)
            {
                Size = bitmapSize,
                UnitDrawSize = scale,
                FontSize = FontSize,
                SizeOfDataFrame = imageSize,
                Alphabet = symbols[FontSize]
            };

            return result;
        }

        /// <summary>
        /// Функция отрисовки Форм
        /// </summary>
        /// <param name="dataFrame">Отрисовываемый кадр</param>
        /// <param name="pars">Параметры отрисовки</param>
        /// <param name="buffer">Отрисованный битмап</param>
        /// <param name="masks">Нарисованные маски</param>
        private void drawForms(IDataFrame dataFrame, ImageVisiblePars pars, int[] buffer, DrawnMaskCollection masks)
        {
            // A null collection draws nothing.
            if (masks == null)
            {
                return;
            }

            // Each mask is cut to the visible window first. Every selected mask gets the dashed
            // outline, but only shaded ones get the hatch.
            foreach (DrawnMask mask in masks.Masks.Where(dm => dm.Shaded || dm.Border))
            {
                DrawnMask mask1 = (DrawnMask)mask.applyOffsetAndCut(pars.VisiblePartOfDataFrame.Location, pars.VisiblePartOfDataFrame.Size);
                this.drawLineBorder(mask1, dataFrame, pars.VizSize, buffer);
                if (mask1.Shaded)
                {
                    this.drawSoliddBorder(mask1, dataFrame, pars.VizSize, buffer);
                }
            }
        }

        /// <summary>
        ///  Функция отрисовки контура формы пунктиром
        /// </summary>
        /// <param name="mask">Маска</param>
        /// <param name="dataFrame">Отрисовываемый кадр</param>
        /// <param name="buffer_sze">Размер битмапа</param>
        /// <param name="buffer">Отрисованный битмап</param>
        private void drawLineBorder(DrawnMask mask, IDataFrame dataFrame, Size buffer_sze, int[] buffer)
        {
            Painter2DLine[] lines = this.calculateBorders(mask, dataFrame, buffer_sze);
            int color = mask.Color.ToArgb();
            int white_color = Color.White.ToArgb();

            foreach (Painter2DLine line in lines)
            {
                // The border lines are built with X1 <= X2 and Y1 <= Y2, so the loops run forward.
                // The dash alternates by pixel parity: even pixels take the mask colour and odd
                // ones white, so rows 10 to 13 give colour, white, colour, white.
                if (line.X1 == line.X2)
                {
                    for (int row = line.Y1; row <= line.Y2; row++)
                    {
                        buffer[row * buffer_sze.Width + line.X1] = row % 2 == 0 ? color : white_color;
                    }
                }
                else
                {
                    for (int col = line.X1; col <= line.X2; col++)
                    {
                        buffer[line.Y1 * buffer_sze.Width + col] = col % 2 == 0 ? color : white_color;
                    }
                }
            }
        }

        /// <summary>
        /// Функция отрисовки закрашенной области формы
        /// </summary>
        /// <param name="mask">Маска</param>
        /// <param name="frame">Отрисовываемый кадр</param>
        /// <param name="bitmap_rect">Размер битмапа</param>
        /// <param name="buffer">Отрисованный битмап</param>
        private void drawSoliddBorder(DrawnMask mask, IDataFrame frame, Size bitmap_rect, int[] buffer)
        {
            // Pixels per cell on each axis of the cut frame.
            double scaleHeigth = (double)bitmap_rect.Height / frame.Height;
            double scaleWidth = (double)bitmap_rect.Width / frame.Width;
            int color = mask.Color.ToArgb();

            int height = frame.Height, width = frame.Width;
            for (int r = 0; r < height; r++)
            {
                for (int c = 0; c < width; c++)
                {
                    if (mask.Get(c, r))
                    {
                        // Each masked cell covers the half-open pixel block from its truncated
                        // start up to the next cell's start; at scale 10, cell c=2, r=1 covers
                        // rows 10-19 and columns 20-29.
                        int minH = (int)(scaleHeigth * r);
                        int minW = (int)(scaleWidth * c);
                        int maxH = (int)(scaleHeigth * (r + 1));
                        int maxW = (int)(scaleWidth * (c + 1));

                        for (int ih = minH; ih < maxH; ih++)
                        {
                            for (int iw = minW; iw < maxW; iw++)
                            {
                                // Only pixels whose row plus column is a multiple of 7 are
                                // painted, which gives diagonal hatch lines and leaves the
                                // pressure colours visible between them.
                                if ((iw + ih) % 7 == 0)
                                {
                                    buffer[ih * bitmap_rect.Width + iw] = color;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Функция вычисляет массив видимых границ 
        /// </summary>
        /// <param name="mask">Маска</param>
        /// <param name="dataFrame">Отрисовываемый кадр</param>
        /// <param name="bitmap_size">Размер битмапа</param>
        /// <returns>Массив видимых границ</returns>
        private Painter2DLine[] calculateBorders(DrawnMask mask, IDataFrame dataFrame,
            Size bitmap_size)
        {
            // Positions build up as doubles and are truncated only when a line is emitted.
            int height = dataFrame.Height, width = dataFrame.Width;
            double scaleWidth = (double)bitmap_size.Width / width;
            double scaleHeigth = (double)bitmap_size.Height / height;

            double current_x = 0, current_y = 0;

            List<Painter2DLine> result = new List<Painter2DLine>();

            for (int row = 0; row < height; row++)
            {
                current_x = 0;
                for (int col = 0; col < width; col++)
                {
                    // Left edge of the cell, one cell tall, clamped to the last bitmap row.
                    if (this.pixelHasVerticalBorder(mask, col, row))
                    {
                        result.Add(new Painter2DLine((int)current_x, (int)current_y,
                                    (int)current_x, Math.Min(bitmap_size.Height - 1, (int)(current_y + scaleHeigth))));
                    }
                    // Top edge of the cell, one cell wide, clamped to the last bitmap column.
                    if (this.pixelHasHorizontalBorder(mask, col, row))
                    {
                        result.Add(new Painter2DLine((int)current_x, (int)current_y,
                                    Math.Min(bitmap_size.Width - 1, (int)(current_x + scaleWidth)), (int)current_y));
                    }

                    current_x += scaleWidth;
                }

                // After the row, current_x sits on the right edge of the frame, which can be one
                // past the last pixel column, so it is pulled back inside the buffer.
                if (current_x >= bitmap_size.Width)
                {
                    current_x = bitmap_size.Width - 1;
                }

                // The neighbour tests only look left and up, so a masked last column needs its
                // right edge added here.
                if (mask.Get(width - 1, row))
                {
                    result.Add(new Painter2DLine((int)current_x, (int)current_y,
                                (int)current_x, Math.Min(bitmap_size.Height - 1, (int)(current_y + scaleHeigth))));
                }

                current_y += scaleHeigth;
            }

            // The bottom edge of a masked last row is drawn in the same way, along the clamped
            // bottom pixel row.
            current_x = 0;
            if (current_y >= bitmap_size.Height)
            {
                current_y = bitmap_size.Height - 1;
            }

            for (int col = 0; col < width; col++)
            {
                if (mask.Get(col, height - 1))
                {
                    result.Add(new Painter2DLine((int)current_x, (int)current_y,
                            Math.Min(bitmap_size.Width - 1, (int)(current_x + scaleWidth)), (int)current_y));
                }
                current_x += scaleWidth;
            }

            return result.ToArray();
        }

        /// <summary>
        ///  Функция проверяет пиксель сверху
        /// </summary>
        /// <param name="mask">Маска</param>
        /// <param name="col">Координата x точки</param>
        /// <param name="row">Координата y точки</param>
        private bool pixelHasHorizontalBorder(DrawnMask mask, int col, int row)
        {
            // True when the cell differs from the one above, or when it is masked and in the first
            // row. Example: rows 0, 1, 2 unmasked, masked, unmasked give a border at rows 1 and 2,
            // the top and bottom of the masked cell.
            return row != 0 && mask.Get(col, row - 1) != mask.Get(col, row) || row == 0 && mask.Get(col, row);
        }

        /// <summary>
        /// Функция проверяет пиксель слева
        /// </summary>
        /// <param name="mask">Маска</param>
        /// <param name="col">Координата x точки</param>
        /// <param name="row">Координата y точки</param>
        private bool pixelHasVerticalBorder(DrawnMask mask, int col, int row)
        {
            // Same test against the left neighbour, with column 0 bordered only when masked.
            return col != 0 && mask.Get(col - 1, row) != mask.Get(col, row) || col == 0 && mask.Get(col, row);
        }

        /// <summary>
        /// Рисует значения давлений в карту давлений в зависимости от размеров шрифта
        /// </summary>
        /// <param name="buffer">Буфер под картинку</param>
        /// <param name="xByte">Кол-во байт, пропускаемых до точки начала вывода</param>
        /// <param name="yByte">Кол-во строк, пропускаемых до точки начала вывода</param>
        /// <param name="value">Давление</param>
        /// <param name="pars">Параметры картинки</param>
        private void drawValues(byte[] buffer, int xByte, int yByte, double value, ImageVisiblePars pars)
        {
            // The cell size in whole pixels is the box the text must fit into.
            int width_image = (int)pars.UnitDrawSize.Width;
            int height_image = (int)pars.UnitDrawSize.Height;
            // выбор вывода с разделителем или без в зависимости от значения
            string num = value < 1000.0 ? value.ToString(@"f3") : ((int)value).ToString();

            Symbol[] alphabet = pars.Alphabet;
            // Glyph 0 gives the width of any digit, and glyph 10 is taken as the separator width.
            // Example: "12.345" with digits 6 wide and separator 3 gives (6-1)*6+3 = 33.
            int symbol_length = alphabet[0].getWidth();
            int dot_length = alphabet[10].getWidth();

            int full_lenght;

            // выбор размера для нормальной отрисовки вывода с разделителем или без
            if (num.Contains("."))
            {
                full_lenght = (num.Length - 1) * symbol_length + dot_length;
            }
            else
            {
                full_lenght = num.Length * symbol_length;
            }

            // проверка размера шрифта и выбор вывода с разделителем или без
            // могут быть варианты ввывода 0.999 в поле 2х2
            // или 999 в поле 2х2 пользователь может и не ожидать отображения 0.999
            if (full_lenght >= width_image || pars.FontSize >= height_image)
            {
                // A decimal that does not fit falls back to the value rounded to the nearest
                // integer; 0.999 becomes "1". If that still does not fit, nothing is drawn.
                if (num.Contains("."))
                {
                    num = ((int)(value + 0.5)).ToString();
                    full_lenght = num.Length * symbol_length;
                }

                // если даже после округления это не помогло, рисовать уже не надо
                if (full_lenght >= width_image || pars.FontSize >= height_image) return;

            }

            // записываем координаты начала рисования текста
            xByte += (width_image - full_lenght) / 2;
            // Example: a 40-pixel cell and 33-pixel text move the start 3 pixels right; the
            // vertical offset uses the font size as the text height.
            yByte += (height_image - pars.FontSize) / 2;

            foreach (char ch in num)
            {
                // смотрим номер символа
                int charnum = Symbol.getAlphabetInd(ch);
                // находим строку указанного символа в атласе
                Symbol symbol = alphabet[charnum];
                // рисуем символ и получаем в конце точку позиции текста
                symbol.PrintSymbol(buffer, pars.Screen.Width, pars.Screen.Height, xByte, yByte);
                // Each glyph advances by its own width, so a narrower separator shifts the later
                // digits left.
                xByte += symbol.getWidth();
            }
        }

        /// <summary>
        /// Width is aspect times zoom times cells, kept within 10 to 6000 pixels, and height within
        /// 10 to 4000. A clamp recomputes ZoomCoef and the other side so the aspect ratio holds.
        /// Example: 100x50 cells, aspect 1, zoom 80 give width 8000, clamped to 6000 with zoom 60
        /// and height 3000.
        /// </summary>
        private Size calculateBitmapSize(Size size, DrawPreferences pars)
        {
            // читаем параметры и создаём битмап
            double scaleX = pars.AspectX;
            double scaleY = pars.AspectY;

            // определяем размер битмапа
            int width = (int)(scaleX * pars.ZoomCoef * size.Width);
            int height = (int)(scaleY * pars.ZoomCoef * size.Height);

            // проверяем размер битмапа - он не должен быть слишком маленьким или большим
            if (width > 6000)
            {
                width = 6000;
                pars.ZoomCoef = width / (scaleX * size.Width);
                height = (int)(scaleY * pars.ZoomCoef * size.Height);
            }
            else if (width < 10)
            {
                width = 10;
                pars.ZoomCoef = width / (scaleX * size.Width);
                height = (int)(scaleY * pars.ZoomCoef * size.Height);
            }

            // The height check runs after the width check and uses the zoom the width step may
            // have changed.
            if (height > 4000)
            {
                height = 4000;
                pars.ZoomCoef = height / (scaleY * size.Height);
                width = (int)(scaleX * pars.ZoomCoef * size.Width);
            }
            else if (height < 10)
            {
                height = 10;
                pars.ZoomCoef = height / (scaleY * size.Height);
                width = (int)(scaleX * pars.ZoomCoef * size.Width);
            }

            Size sizeresult = new Size(width, height);
            return sizeresult;
        }

        /// <summary>
        /// Returns the largest size from 29 down to 6 at which four digit glyphs plus glyph 10 fit
        /// in 1.05 times the cell width; when none fits it returns 6. The loop decrements first, so
        /// size 30 is never chosen.
        /// </summary>
        private int checkFont(float width, Symbol[][] symbols)
        {
            int num = 30;
            Symbol symbol0, symbol9;
            do
            {
                num--;
                symbol0 = symbols[num][0];
                symbol9 = symbols[num][10];
            }
            while (num > 6 && symbol0.getWidth() * 4 + symbol9.getWidth() > 1.05 * width);

            return num;
        }
    }
}
