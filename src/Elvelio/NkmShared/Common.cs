using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using DirectShowLib;

namespace Elvelio.NkmShared
{
    /// <summary>絵文字情報クラス </summary>
    public class EmojiInfo
    {
        /// <summary>絵文字に対応する漢字文字 </summary>
        public string Kanji { get; set; }
        /// <summary>処理前の絵文字画像 </summary>
        public Image BeforeImage { get; set; }
        /// <summary>処理後の絵文字画像 </summary>
        public Image AfterImage { get; set; }
        /// <summary>レイアウト </summary>
        public EmojiLayout Layout { get; set; }
    }

    /// <summary> フォント情報クラス </summary>
    [Serializable]
    public class FontInfo
    {
        /// <summary> フォント名 </summary>
        public string FontName { get; set; }

        /// <summary> フォントスタイル </summary>
        public FontStyle FontStyle { get; set; }

        /// <summary> 文字サイズ </summary>
        public int CharSize { get; set; }

        /// <summary> フチサイズ </summary>
        public int EdgeSize { get; set; }
    }

    /// <summary> フォント群クラス </summary>
    [Serializable]
    public class KaraokeFont
    {
        /// <summary>ユーザー定義のフォント情報の名前 </summary>
        public string Name { get; set; }
        /// <summary>ブラシ情報配列 </summary>
        public BrushInfo[] BrushInfos { get; set; }
        /// <summary>フォント情報配列 </summary>
        public FontInfo[] FontInfos { get; set; }
        /// <summary>影を付けるか </summary>
        public bool UseShadow { get; set; }
        /// <summary>影のオフセット位置 </summary>
        public Point ShadowSlide { get; set; }
        /// <summary>ファイル生成アプリのバージョン </summary>
        public string AppVer { get; set; }

        /// <summary> コンストラクタ </summary>
        public KaraokeFont()
        {
            // ブラシ情報生成
            this.BrushInfos = new BrushInfo[(int)ColorTabs.End];
            // There is one brush slot per colour tab.
            for (int i = 0; i < (int)ColorTabs.End; i++)
            {
                // Every slot gets an object so that code indexing 0 to 5 meets no null, although
                // the public setter can still replace the array with another length.
                this.BrushInfos[i] = new BrushInfo();
            }

            // フォント情報生成
            this.FontInfos = new FontInfo[(int)FontFaceTabs.End];
            for (int i = 0; i < (int)FontFaceTabs.End; i++)
            {
                // As with the brushes, each slot starts with a FontInfo whose name is null and
                // whose sizes are zero until they are set.
                this.FontInfos[i] = new FontInfo();
            }
        }
    }

    /// <summary>歌詞表示レイアウト </summary>
    [Serializable]
    public class KaraokeLayout
    {
        /// <summary> レイアウト名称 </summary>
        public string Name { get; set; }

        /// <summary>改行コードを無視して歌詞を表示する </summary>
        public bool Continuous { get; set; }

        /// <summary>左右位置設定 </summary>
        public HorizontalLayoutAlignment HorizontalAlignment { get; set; }
        /// <summary>画面端からのマージン </summary>
        public int HorizontalMargin { get; set; }
        /// <summary>歌詞表示横位置のスマート調整 </summary>
        public SmartHorizon SmartHorizon { get; set; }

        /// <summary>上下位置設定 </summary>
        public VerticalLayoutAlignment VerticalAlignment { get; set; }
        /// <summary>画面端からのマージン </summary>
        public int VerticalMargin { get; set; }

        /// <summary>歌詞行同士の表示間隔 </summary>
        public int LyricsInterval { get; set; }
        /// <summary>ルビ行同士の表示間隔 </summary>
        public int RubyInterval { get; set; }
        /// <summary>ルビの左右位置調整 </summary>
        public RubyAlignment RubyAlignment { get; set; }
        /// <summary>ルビの字の字送りマージン </summary>
        public int RubyMargin { get; set; }

        /// <summary>ファイル生成アプリのバージョン </summary>
        public string AppVer { get; set; }
    }

    /// <summary>歌詞オブジェクト </summary>
    public class LyricsPart
    {
        /// <summary>表示開始時刻 </summary>
        public int BeginTime { get; set; }

        /// <summary>表示終了時刻 </summary>
        public int EndTime { get; set; }

        /// <summary>歌詞 </summary>
        public string Lyrics { get; set; }
    }

    /// <summary>ルビ情報クラス </summary>
    public class RubyInfo
    {
        /// <summary>漢字 </summary>
        public string Kanji { get; set; }
        /// <summary>ふりがな情報 </summary>
        public string Ruby { get; set; }
        /// <summary>ふりがなを文節ごとに分けた配列 </summary>
        public List<LyricsPart> RubyParts { get; set; }
        /// <summary>開始時刻 </summary>
        public int BeginTime { get; set; }
        /// <summary>終了時刻 </summary>
        public int EndTime { get; set; }
    }

    /// <summary>RGB24形式しか受け取らないサンプルグラバー </summary>
    public class Rgb24Filter : SampleGrabber
    {
        /// <summary> コンストラクタ </summary>
        public Rgb24Filter()
        {
            // RGB24のメディアタイプを作成
            ISampleGrabber sgrb = (ISampleGrabber)this;
            // Only the major type, subtype and format type are set, so the grabber accepts RGB24
            // video of any frame size and refuses every other subtype when pins connect.
            AMMediaType mediaType = new AMMediaType();
            mediaType.majorType = MediaType.Video;
            mediaType.subType = MediaSubType.RGB24;
            mediaType.formatType = FormatType.VideoInfo;
            // A failing HRESULT throws with this message, so the filter is never constructed
            // without its RGB24 restriction.
            NkmCommon.ThrowExceptionForHR(sgrb.SetMediaType(mediaType), "RGB24 フィルターのメディア設定ができませんでした");
            // The grabber has already taken the type in SetMediaType, so the local structure is
            // released right away.
            DsUtils.FreeAMMediaType(mediaType);
        }
    }
}
