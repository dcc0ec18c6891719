using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;																					// XmlSerializer用.

namespace Elvelio {
	/// <summary>
	/// ユーザ設定の記録方法を指定するクラス.
	/// </summary>
	public class ApplicationSettingsProviderBase : SettingsProvider, IApplicationSettingsProvider {
		#region プロパティ.

		/// <summary>
		/// アプリケーション名を取得する.
		/// </summary>
		public override string ApplicationName {
			get {
				// Always the executing assembly's name; the setter discards any assigned value.
				return Assembly.GetExecutingAssembly().GetName().Name;
			}
			set {
			}
		}

		/// <summary>
		/// 設定情報を記録するファイル名を取得する.
		/// </summary>
		public string FileName { get; set; }

		#endregion

		#region コンストラクタ.

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public ApplicationSettingsProviderBase() {
		}

		#endregion

		#region パブリックメソッド.

		/// <summary>
		/// 指定した設定プロパティの以前のバージョンを返す.
		/// </summary>
		/// <param name="oContext">現在のページのユーザー設定に関する情報.</param>
		/// <param name="oProperty">前のバージョンを取得するには, オブジェクト.</param>
		/// <returns>以前のバージョンの設定プロパティ.</returns>
		public SettingsPropertyValue GetPreviousVersion(SettingsContext oContext, SettingsProperty oProperty) {
			// No earlier version is kept, so callers get nothing to migrate from.
			return null;
		}

		/// <summary>
		/// 値のコレクションを返す.
		/// </summary>
		/// <param name="oContext">現在のページのユーザー設定に関する情報.</param>
		/// <param name="oPropertyCollection">取得する設定プロパティのコレクション.</param>
		/// <returns>プロパティ値のコレクション.</returns>
		public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext oContext, SettingsPropertyCollection oPropertyCollection) {
			//
			// 指定の 名前=値 を XML シリアライズしたものを取得したいプロパティだけ返す.
			//
			SettingsPropertyValueCollection oResult = new SettingsPropertyValueCollection();

			//
			// XMLファイル読み込み.
			//
			List<SerializableKeyValuePair<string, object>> oList = new List<SerializableKeyValuePair<string, object>>();
			try {
				if (string.IsNullOrEmpty(FileName)) {
					// Thrown only to reach the catch: with no file name, as with a missing or
					// malformed file, every property gets its default.
					throw new Exception();
				}
				XmlSerializer oSerializer = new XmlSerializer(oList.GetType());
				using (StreamReader oReader = new StreamReader(FileName, new UTF8Encoding(false))) {
					oList = (List<SerializableKeyValuePair<string, object>>)oSerializer.Deserialize(oReader);
				}
			} catch (Exception) {
			}

			//
			// 必要な情報だけ Dictionary と呼ばれるクラスに格納する.
			//
			SortedDictionary<string, object> oDictionary = new SortedDictionary<string, object>();
			foreach (SerializableKeyValuePair<string, object> oItem in oList) {
				// Null keys and values are dropped, so a setting saved as null loads as its
				// default; a repeated key keeps its last value.
				if (oItem.Key != null && oItem.Value != null) {
					oDictionary[oItem.Key] = oItem.Value;
				}
			}

			//
			// 返す準備.
			//
			foreach (SettingsProperty oProperty in oPropertyCollection) {
				SettingsPropertyValue oPropertyValue = new SettingsPropertyValue(oProperty);
				// Handed over still serialized, the stored object or default string is converted
				// when the value is first read.
				oPropertyValue.SerializedValue = oDictionary.ContainsKey(oProperty.Name) ? oDictionary[oProperty.Name] : oProperty.DefaultValue;
				oPropertyValue.IsDirty = false;
				oResult.Add(oPropertyValue);
			}
			return oResult;
		}

		/// <summary>
		/// ユーザ設定情報リセット.
		/// </summary>
		/// <param name="oContext"></param>
		public void Reset(SettingsContext oContext) {
			//
			// XMLファイル削除.
			//
			try {
				// A missing file, or no file name, leaves nothing to do; errors are ignored.
				File.Delete(FileName);
			} catch {
			}
		}

		/// <summary>
		/// 値のコレクションを格納する.
		/// </summary>
		/// <param name="oContext">現在のページのユーザー設定に関する情報.</param>
		/// <param name="oCollection">格納する設定プロパティのコレクション.</param>
		public override void SetPropertyValues(SettingsContext oContext, SettingsPropertyValueCollection oCollection) {
			// With no file name, saving is skipped silently.
			if (string.IsNullOrEmpty(FileName)) {
				return;
			}

			//
			// 指定の 名前=値 を XML シリアライズしたいプロパティだけのリストを作成する.
			//
			List<SerializableKeyValuePair<string, object>> oList = new List<SerializableKeyValuePair<string, object>>();
			XmlSerializer oSerializer = new XmlSerializer(oList.GetType());
			foreach (SettingsPropertyValue oPropertyValue in oCollection) {
				oList.Add(new SerializableKeyValuePair<string, object>(oPropertyValue.Name, oPropertyValue.SerializedValue));
			}

			//
			// XMLファイル書き込み.
			//
			// Replaces the whole file with this collection alone; I/O or serialization errors are
			// passed on to the caller of Save.
			using (StreamWriter oWriter = new StreamWriter(FileName, false, new UTF8Encoding(false))) {
				oSerializer.Serialize(oWriter, oList);
			}
		}

		/// <summary>
		/// アプリケーション アップグレード時の ApplicationSettingsBase オブジェクトにロードしたユーザー設定を, 最新のアプリケーションで作成したデフォルト値から更新する.
		/// </summary>
		/// <param name="oContext">現在のページのユーザー設定に関する情報.</param>
		/// <param name="oProperties">存在していないかった更新の前からのアプリケーション設定のコレクション.</param>
		public void Upgrade(SettingsContext oContext, SettingsPropertyCollection oProperties) {
		}

		#endregion
	}
}
