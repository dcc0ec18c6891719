using System;
using System.Collections.Generic;

namespace Elvelio {
	/// <summary>
	/// XML シリアライズ可能な KeyValuePair.
	/// </summary>
	/// <typeparam name="TKey">キー.</typeparam>
	/// <typeparam name="TValue">値.</typeparam>
	[Serializable]
	public struct SerializableKeyValuePair<TKey, TValue> {
		/// <summary>
		/// キー.
		/// </summary>
		public TKey Key { get; set; }

		/// <summary>
		/// 値.
		/// </summary>
		public TValue Value { get; set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="oKey">キー.</param>
		/// <param name="oValue">値.</param>
		public SerializableKeyValuePair(TKey oKey, TValue oValue) {
			// Zeroing the whole struct first satisfies definite assignment, which a struct
			// constructor needs before it may call the property setters.
			this = new SerializableKeyValuePair<TKey, TValue>();
			Key = oKey;
			Value = oValue;
		}
	}
}
