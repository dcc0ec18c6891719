using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;																					// XmlSerializer用.

namespace Elvelio {
	/// <summary>
	/// ユーザ設定の記録方法を指定するクラス.
	/// ここでは単純にアプリケーション名フォルダ直下の "user.config" に XML ファイルを記録する.
	/// 全ユーザー共通になってしまうが, 当アプリでは問題ない.
	/// </summary>
	public class ApplicationNameSettingsProvider : ApplicationSettingsProviderBase {
		#region 定数.

		/// <summary>
		/// ファイル名.
		/// </summary>
		private const string FILE_NAME_USER_CONFIG = "user.config";

		#endregion

		#region コンストラクタ.

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public ApplicationNameSettingsProvider() {
			// 記録先フォルダ = "Application.UserAppDataPath" の1つ上 = アプリケーション名フォルダ直下.
			FileName = Path.GetDirectoryName(Application.UserAppDataPath) + @"\" + FILE_NAME_USER_CONFIG;
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="oName">プロバイダ名.</param>
		/// <param name="oConfig">設定.</param>
		public override void Initialize(string oName, NameValueCollection oConfig) {
			// オリジナルであるプロバイダ名を無理やり設定してしまい, アプリから意図的にファイル名を設定し直せるようにする.
			// もし親クラスに処理が必要になったときは, 起動パラメータファイル名を変えるかして対応する.
			base.Initialize("ApplicationNameSettingsProvider", oConfig);
		}

		#endregion
	}
}
