/*
 * Static helpers used across the program: a parent-chain test for WinForms controls, a deep copy
 * made by a binary serialization round trip, and conversion between absolute paths and paths
 * relative to a base folder. Both path conversions return null when either argument is null or
 * empty.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace Elvelio
{
    /// <summary>
    /// 共通処理
    /// </summary>
    public class Common
    {
        /// <summary>
        /// oControl が oParent またはその子孫であるか
        /// </summary>
        public static bool ContainsControl(Control oParent, Control oControl)
        {
            // Walks up the Parent chain from oControl, so the result is also true when oControl is
            // oParent itself, and false for a null oControl or a control in another tree.
            for (Control tControl = oControl; tControl != null; tControl = tControl.Parent)
            {
                if (tControl == oParent)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// [Serializable] なオブジェクトの完全な複製を作る
        /// </summary>
        public static T DeepClone<T>(T oObject)
        {
            BinaryFormatter tFormatter = new BinaryFormatter();
            using (MemoryStream tStream = new MemoryStream())
            {
                tFormatter.Serialize(tStream, oObject);
                // Deserialize reads from the current position, so the stream must be rewound after
                // writing; any type in the object graph that is not serializable makes Serialize
                // throw.
                tStream.Position = 0;
                return (T)tFormatter.Deserialize(tStream);
            }
        }

        /// <summary>
        /// oBaseFolder を基準とした相対パスを絶対パスにする。相対パスが空なら null を返す。
        /// </summary>
        public static string MakeAbsolutePath(string oBaseFolder, string oRelativePath)
        {
            if (string.IsNullOrEmpty(oBaseFolder) || string.IsNullOrEmpty(oRelativePath))
            {
                return null;
            }

            // When oRelativePath is already rooted, Path.Combine returns it unchanged, so absolute
            // paths are accepted; GetFullPath then resolves "." and ".." segments.
            return Path.GetFullPath(Path.Combine(oBaseFolder, oRelativePath));
        }

        /// <summary>
        /// oPath を oBaseFolder からの相対パスにする。どちらかが空なら null を返す。
        /// </summary>
        public static string MakeRelativePath(string oBaseFolder, string oPath)
        {
            if (string.IsNullOrEmpty(oBaseFolder) || string.IsNullOrEmpty(oPath))
            {
                return null;
            }

            // The trailing separator makes the Uri treat the base as a folder; without it, its
            // last segment would be taken as a file name and dropped. With base C:\A\B, the path
            // C:\A\B\c.png gives "c.png" and C:\A\d.png gives "..\d.png".
            Uri tBaseUri = new Uri(Path.GetFullPath(oBaseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            Uri tUri = new Uri(Path.GetFullPath(oPath));
            // Uri escapes characters such as spaces as %20, so the result is unescaped before the
            // URI slashes are turned into directory separators.
            string tRelativePath = Uri.UnescapeDataString(tBaseUri.MakeRelativeUri(tUri).ToString());
            return tRelativePath.Replace('/', Path.DirectorySeparatorChar);
        }
    }
}
