/*
 * Holds term keys as string constants, each equal to its own name, so code can refer to terms
 * without typing raw strings. Because they are const, each value is compiled into every caller.
 */
namespace I2.Loc
{
	public static class ScriptTerms
	{
		public const string level = "level";
		public const string stageTitle = "stageTitle";
		/// <summary>
		/// The font terms use a Font_UI_ prefix plus a language name, unlike the lowercase UI
		/// terms.
		/// </summary>
		public const string Font_UI_English = "Font_UI_English";
		public const string play = "play";
		public const string freeCoin = "freeCoin";
		public const string coin = "coin";
		public const string removeAdTitle = "removeAdTitle";
		public const string lockButton = "lockButton";
		public const string reviewClose = "reviewClose";
		public const string reviewDesc = "reviewDesc";
		public const string reviewFeedback = "reviewFeedback";
		public const string reviewRate = "reviewRate";
		public const string reviewTitle = "reviewTitle";
		public const string appName = "appName";
		public const string push1 = "push1";
		public const string comingSoon = "comingSoon";
		public const string storeTitle = "storeTitle";
		public const string lackCoinTitle = "lackCoinTitle";
		public const string Font_UI_Korean = "Font_UI_Korean";
	}
}
