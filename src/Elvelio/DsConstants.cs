using System;

namespace Elvelio
{
    /// <summary>
    /// DirectShow の定数のうち、DirectShowLib に無いもの
    /// </summary>
    public class DsConstants
    {
        /// <summary>MP3 音声（WAVE_FORMAT_MPEGLAYER3）のメディアサブタイプ </summary>
        public static readonly Guid MEDIASUBTYPE_MP3 = new Guid("00000055-0000-0010-8000-00AA00389B71");
        /// <summary>デコーダーの出力形式を指定する Codec API のプロパティ </summary>
        public static readonly Guid CODECAPI_AVDecCommonOutputFormat = new Guid("3C790028-C0CE-4256-B1A2-1B0FC8B1DCDC");
    }
}
