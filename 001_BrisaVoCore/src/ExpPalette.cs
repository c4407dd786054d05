/*
 * Color palette that maps values onto the colors list along an exponential curve. Two levels,
 * leftL and rightL, are tied to minValue and maxValue by value = constK·exp(constL·level). init
 * derives both constants and rebuilds the _color lookup table. Every constructor and both level
 * setters end by calling init, so the table follows the current parameters. getArgbColor reads the
 * table, the slot after the last index holds the auxiliary color, and copies and serialization
 * carry the levels and the value range.
 */
using System;
using BrisaVo.Core.Visualization;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.Core
{
    [SerializationGuid("BFA6B924-E51A-4538-ACA4-6A8D93B30A68")]
    [SerializationVersion(1)]
    class ExpPalette : ColorPalette
    {
        private double constK;
        private double constL;
        private int[] _color;

        private double leftL;
        private double rightL;

        public ExpPalette()
            : this(1, 1, 100, 100)
        { }

        public ExpPalette(double leftL, double minValue, double rightL, double maxValue)
        {
            _sMaxValue = 1;
            _sMinValue = 1;

            this.maxValue = maxValue;
            this.minValue = minValue;

            this.rightL = rightL;
            this.leftL = leftL;

            this.maxValue = maxValue;
            this.minValue = minValue;

            init();
        }

        protected ExpPalette(MxSerializationInfo info)
        {
            // minValue and maxValue are read by name here, while leftL and rightL match the keys
            // that GetObjectData adds.
            minValue = info.GetDouble("minValue");
            maxValue = info.GetDouble("maxValue");
            leftL = info.GetDouble("leftL");
            rightL = info.GetDouble("rightL");

            _sMaxValue = 1;
			_sMinValue = 1;

		    init();
        }

        public double MinL
        {
            get { return leftL; }
            set
            {
                // A value that is not positive, or not below MaxL, is ignored, yet init still
                // reruns.
                if (value > 0)
                    if (value < rightL)
                        leftL = value;

                init();
            }
        }

        public double MaxL
        {
            get { return rightL; }
            set
            {
                // A value not above MinL is ignored, and init still reruns.
                if (value > leftL)
                    rightL = value;

                init();
            }
        }

        protected override void init()
        {
            _color = new int[_sMaxValue];

            // constL spreads the log of the value ratio over the level span. A zero-width span or
            // a non-positive ratio gives no finite constant.
            constL = Math.Log(MaxValue / (double)MinValue) / (rightL - leftL);
            // constK makes the curve pass through MinValue at leftL. With the defaults (1, 1, 100,
            // 100): constL = ln(100)/99 ≈ 0.0465 and constK = 1/e^0.0465 ≈ 0.955.
            constK = MinValue / Math.Exp(constL * leftL);

            _color = new int[_sMaxValue + 2];
            // With _sMinValue and _sMaxValue both 1, only slot 1 is filled and slot 0 stays 0.
            for (int i = _sMinValue; i <= _sMaxValue; i++)
                _color[i] = index(i);

            _color[_sMaxValue + 1] = getAuxiliaryColor().ToArgb();
        }

        private int index(int i)
        {
            int I = (int)(Math.Log(i / constK) / constL);
            // t places that level on a 0–10 scale. A level at leftL gives 0, and one at rightL
            // gives 10.
            double t = 10 * (I - leftL) / (rightL - leftL);

            if (t < 0)
                t = 0;

            // Adding 0.999 rounds t up unless its fraction is below 0.001. For example, t 2.5
            // picks colors[3], and t 10 picks colors[10] or the last color if the list is shorter.
            int color = colors[Math.Min(colors.Length - 1, (int)(t + 0.999))];
            return color;
        }

        public override int getArgbColor(double val)
        {
            // Values outside the range take the end slots, which here are both slot 1. In-range
            // values index the table by val times scale.
            int color = val < minValue ? _color[_sMinValue] :
                val > maxValue ? _color[_sMaxValue] :
                _color[(int)(val * scale)];

            return color;
        }

        public override ColorPalette getCopy()
        {
            // The copy is rebuilt from its levels and range, so init computes a fresh table for
            // it.
            ColorPalette palette = new ExpPalette(MinL, minValue, MaxL, maxValue);
            return palette;
        }

        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);

            info.AddValue("leftL", leftL);
            info.AddValue("rightL", rightL);
        }
    }
}
