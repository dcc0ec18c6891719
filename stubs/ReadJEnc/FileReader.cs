// Stands in for Hnx8.ReadJEnc, the Japanese text-encoding detector: a small working detector for
// the encodings a lyrics file may be in (BOM of UTF-8 / UTF-16 LE / UTF-16 BE, UTF-8 without BOM,
// ISO-2022-JP, Shift_JIS, EUC-JP), with only what the lyrics loader and saver call.
using System.IO;
using System.Text;

namespace Hnx8.ReadJEnc
{
    /// <summary>
    /// ファイルの文字コードを判定し、その文字コードで読み込む
    /// </summary>
    public class FileReader
    {
        private const int CODE_PAGE_SHIFT_JIS = 932;
        private const int CODE_PAGE_EUC_JP = 51932;
        private const int CODE_PAGE_ISO_2022_JP = 50220;

        private readonly FileInfo mFileInfo;

        /// <summary>Read() で読み込んだテキスト（BOM を除く） </summary>
        public string Text { get; private set; }

        public FileReader(FileInfo oFileInfo)
        {
            mFileInfo = oFileInfo;
        }

        /// <summary>
        /// ファイルを読み込んで文字コードを判定し、Text に内容を入れる。
        /// 判定した文字コード（書き戻すときもこれを使えば BOM の有無まで元通りになる）を返す。
        /// </summary>
        public Encoding Read()
        {
            // The ReadJEnc FileReader takes the FileInfo again as Read's argument and returns its
            // own CharCode, which gives the Encoding. This stub reads the file named in the
            // constructor and returns an Encoding directly.
            byte[] tBytes = File.ReadAllBytes(mFileInfo.FullName);
            int tBomLength;
            Encoding tEncoding = Detect(tBytes, out tBomLength);
            Text = tEncoding.GetString(tBytes, tBomLength, tBytes.Length - tBomLength);
            return tEncoding;
        }

        private static Encoding Detect(byte[] oBytes, out int oBomLength)
        {
            oBomLength = 3;
            if (StartsWith(oBytes, 0xEF, 0xBB, 0xBF))
            {
                return new UTF8Encoding(true);
            }

            oBomLength = 2;
            if (StartsWith(oBytes, 0xFF, 0xFE))
            {
                return new UnicodeEncoding(false, true);
            }
            if (StartsWith(oBytes, 0xFE, 0xFF))
            {
                return new UnicodeEncoding(true, true);
            }

            oBomLength = 0;
            bool tHasHighByte = false;
            bool tHasEscape = false;
            foreach (byte tByte in oBytes)
            {
                tHasHighByte |= (tByte >= 0x80);
                tHasEscape |= (tByte == 0x1B);
            }

            // 7 ビットだけのファイル：エスケープシーケンスがあれば ISO-2022-JP、なければ ASCII（UTF-8 として扱う）
            if (!tHasHighByte)
            {
                if (tHasEscape)
                {
                    return Encoding.GetEncoding(CODE_PAGE_ISO_2022_JP);
                }
                return new UTF8Encoding(false);
            }

            if (IsUtf8(oBytes))
            {
                return new UTF8Encoding(false);
            }

            // Shift_JIS と EUC-JP は、全角文字として読めるバイト列の多い方を採る（同点は Shift_JIS）
            if (ScoreEucJp(oBytes) > ScoreShiftJis(oBytes))
            {
                return Encoding.GetEncoding(CODE_PAGE_EUC_JP);
            }
            return Encoding.GetEncoding(CODE_PAGE_SHIFT_JIS);
        }

        private static bool StartsWith(byte[] oBytes, params byte[] oPrefix)
        {
            if (oBytes.Length < oPrefix.Length)
            {
                return false;
            }
            for (int i = 0; i < oPrefix.Length; i++)
            {
                if (oBytes[i] != oPrefix[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IsUtf8(byte[] oBytes)
        {
            int i = 0;
            while (i < oBytes.Length)
            {
                byte tByte = oBytes[i];
                int tFollows;
                if (tByte < 0x80)
                {
                    tFollows = 0;
                }
                else if (0xC2 <= tByte && tByte <= 0xDF)
                {
                    tFollows = 1;
                }
                else if (0xE0 <= tByte && tByte <= 0xEF)
                {
                    tFollows = 2;
                }
                else if (0xF0 <= tByte && tByte <= 0xF4)
                {
                    tFollows = 3;
                }
                else
                {
                    return false;
                }

                if (i + tFollows >= oBytes.Length)
                {
                    return false;
                }
                for (int j = 1; j <= tFollows; j++)
                {
                    if (oBytes[i + j] < 0x80 || 0xBF < oBytes[i + j])
                    {
                        return false;
                    }
                }
                i += tFollows + 1;
            }
            return true;
        }

        /// <summary>
        /// Shift_JIS として読んだときの全角文字数×2。読めないバイト列があれば -1。
        /// 半角カナは EUC-JP の全角文字を取り違えたときに現れやすいので数えない。
        /// </summary>
        private static int ScoreShiftJis(byte[] oBytes)
        {
            int tScore = 0;
            int i = 0;
            while (i < oBytes.Length)
            {
                byte tByte = oBytes[i];
                if (tByte < 0x80 || (0xA1 <= tByte && tByte <= 0xDF))
                {
                    i++;
                    continue;
                }
                if (((0x81 <= tByte && tByte <= 0x9F) || (0xE0 <= tByte && tByte <= 0xFC)) && i + 1 < oBytes.Length)
                {
                    byte tTrail = oBytes[i + 1];
                    if ((0x40 <= tTrail && tTrail <= 0x7E) || (0x80 <= tTrail && tTrail <= 0xFC))
                    {
                        tScore += 2;
                        i += 2;
                        continue;
                    }
                }
                return -1;
            }
            return tScore;
        }

        /// <summary>
        /// EUC-JP として読んだときの全角文字数×2。読めないバイト列があれば -1。
        /// </summary>
        private static int ScoreEucJp(byte[] oBytes)
        {
            int tScore = 0;
            int i = 0;
            while (i < oBytes.Length)
            {
                byte tByte = oBytes[i];
                if (tByte < 0x80)
                {
                    i++;
                }
                else if (tByte == 0x8E && i + 1 < oBytes.Length && IsEucByte(oBytes[i + 1]))
                {
                    // 半角カナ
                    i += 2;
                }
                else if (tByte == 0x8F && i + 2 < oBytes.Length && IsEucByte(oBytes[i + 1]) && IsEucByte(oBytes[i + 2]))
                {
                    // 補助漢字
                    tScore += 2;
                    i += 3;
                }
                else if (IsEucByte(tByte) && i + 1 < oBytes.Length && IsEucByte(oBytes[i + 1]))
                {
                    tScore += 2;
                    i += 2;
                }
                else
                {
                    return -1;
                }
            }
            return tScore;
        }

        private static bool IsEucByte(byte oByte)
        {
            return 0xA1 <= oByte && oByte <= 0xFE;
        }
    }
}
