using System.Diagnostics;

namespace Elvelio {
	/// <summary>
	/// ログ情報構造体.
	/// </summary>
	public struct LogInfo {
		/// <summary>
		/// イベント種別を取得または設定する.
		/// </summary>
		public TraceEventType EventType { get; set; }

		/// <summary>
		/// メッセージを取得または設定する.
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="oEventType">イベント種別.</param>
		/// <param name="oMessage">メッセージ.</param>
		public LogInfo(TraceEventType oEventType, string oMessage) {
			// A default LogInfo has a null Message and EventType 0, which is no named
			// TraceEventType value.
			EventType = oEventType;
			Message = oMessage;
		}
	}
}
