/*
 * Describes a fill as one colour, a smooth vertical gradient, or hard-edged horizontal stripes
 * ("mille-feuille"), and builds the matching GDI+ brush for a band from oTop to oBottom. Colours
 * are exposed to XmlSerializer as ARGB integers through the SolidColorArgb and GradientColorsArgb
 * mirror properties, which read and write the Color-typed properties. Positions are fractions of
 * the band height, from 0 at the top to 1 at the bottom.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

namespace Elvelio.NkmShared
{
    /// <summary>
    /// ブラシ情報クラス（単色、グラデーション、ミルフィーユ）
    /// 色は XmlSerializer で保存できないため、ARGB 値として保存する。
    /// </summary>
    [Serializable]
    public class BrushInfo
    {
        /// <summary>ブラシの種類 </summary>
        public BrushType Type { get; set; }
        /// <summary>単色の色 </summary>
        [XmlIgnore]
        public Color SolidColor { get; set; }
        /// <summary>グラデーション・ミルフィーユの色（上から順） </summary>
        [XmlIgnore]
        public List<Color> GradientColors { get; set; }
        /// <summary>グラデーション・ミルフィーユの位置（0 = 上端、1 = 下端） </summary>
        public List<float> GradientPositions { get; set; }

        /// <summary>保存用：単色の ARGB 値 </summary>
        [XmlElement("SolidColor")]
        public int SolidColorArgb
        {
            get { return this.SolidColor.ToArgb(); }
            set { this.SolidColor = Color.FromArgb(value); }
        }

        /// <summary>保存用：グラデーション色の ARGB 値 </summary>
        [XmlArray("GradientColors")]
        public int[] GradientColorsArgb
        {
            get { return this.GradientColors.ConvertAll(tColor => tColor.ToArgb()).ToArray(); }
            // XmlSerializer sets the whole array at once, which replaces the colour list rather
            // than appending to it.
            set { this.GradientColors = new List<int>(value).ConvertAll(Color.FromArgb); }
        }

        public BrushInfo()
        {
            this.GradientColors = new List<Color>();
            this.GradientPositions = new List<float>();
        }

        /// <summary>
        /// oTop から oBottom までを塗るブラシを作成する。
        /// </summary>
        public Brush CreateBrush(int oTop, int oBottom)
        {
            // Any Type other than Gradient or MilleFeuille falls back to a solid brush.
            switch (this.Type)
            {
                case BrushType.Gradient:
                    return CreateGradientBrush(oTop, oBottom);
                case BrushType.MilleFeuille:
                    return CreateTileBrush(oTop, oBottom);
                default:
                    return new SolidBrush(this.SolidColor);
            }
        }

        /// <summary>
        /// 上から下へ、各位置の色を滑らかにつなぐグラデーションブラシを作成する。
        /// </summary>
        public Brush CreateGradientBrush(int oTop, int oBottom)
        {
            LinearGradientBrush tBrush = NewVerticalBrush(oTop, oBottom);
            // GDI+ requires Colors and Positions of equal length, with the first position at 0 and
            // the last at 1. GradientPositions must therefore hold one entry per colour and span
            // that range.
            ColorBlend tColorBlend = new ColorBlend(this.GradientColors.Count);
            tColorBlend.Colors = this.GradientColors.ToArray();
            tColorBlend.Positions = this.GradientPositions.ToArray();
            tBrush.InterpolationColors = tColorBlend;
            return tBrush;
        }

        /// <summary>
        /// 各位置から次の位置までをその位置の色で塗る、縞模様（ミルフィーユ）のブラシを作成する。
        /// </summary>
        public Brush CreateTileBrush(int oTop, int oBottom)
        {
            LinearGradientBrush tBrush = NewVerticalBrush(oTop, oBottom);
            int tCount = this.GradientColors.Count;
            ColorBlend tColorBlend = new ColorBlend(tCount * 2);
            for (int tIndex = 0; tIndex < tCount; tIndex++)
            {
                // 色の変わり目は同じ位置に 2 つの色を置いて、ぼかさない。
                tColorBlend.Colors[tIndex * 2] = this.GradientColors[tIndex];
                tColorBlend.Colors[tIndex * 2 + 1] = this.GradientColors[tIndex];
                // The first stripe is pinned to 0 and the last to 1, so GradientPositions[0] is
                // never read and the list needs at least as many entries as there are colours.
                tColorBlend.Positions[tIndex * 2] = (tIndex == 0) ? 0.0F : this.GradientPositions[tIndex];
                tColorBlend.Positions[tIndex * 2 + 1] = (tIndex == tCount - 1) ? 1.0F : this.GradientPositions[tIndex + 1];
            }
            tBrush.InterpolationColors = tColorBlend;
            return tBrush;
        }

        /// <summary>
        /// The brush runs vertically from (0, oTop) to (0, bottom), so colour depends only on y.
        /// For example, oTop = oBottom = 10 gives an end point of y = 11.
        /// </summary>
        private LinearGradientBrush NewVerticalBrush(int oTop, int oBottom)
        {
            // 高さ 0 のブラシは作れないため、最低 1 ピクセルとする。
            return new LinearGradientBrush(new Point(0, oTop), new Point(0, Math.Max(oBottom, oTop + 1)), Color.Black, Color.Black);
        }
    }
}
