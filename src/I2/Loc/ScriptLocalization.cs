/*
 * Exposes each localized string as a static property that asks LocalizationManager.GetTranslation
 * for the ScriptTerms key of the same name. Nothing is cached, so every read looks the term up
 * again and follows the currently selected language.
 */
namespace I2.Loc
{
	/// <summary>
	/// Each property pairs with the ScriptTerms member of the same name; adding a string here means
	/// using the matching ScriptTerms key.
	/// </summary>
	public static class ScriptLocalization
	{
		/// <summary>
		/// Read the property when the text is shown rather than storing the result, or a language
		/// change will not be picked up.
		/// </summary>
		public static string level { get{ return LocalizationManager.GetTranslation(ScriptTerms.level); } }
		public static string stageTitle { get{ return LocalizationManager.GetTranslation(ScriptTerms.stageTitle); } }
		public static string play { get{ return LocalizationManager.GetTranslation(ScriptTerms.play); } }
		public static string freeCoin { get{ return LocalizationManager.GetTranslation(ScriptTerms.freeCoin); } }
		public static string coin { get{ return LocalizationManager.GetTranslation(ScriptTerms.coin); } }
		public static string removeAdTitle { get{ return LocalizationManager.GetTranslation(ScriptTerms.removeAdTitle); } }
		public static string lockButton { get{ return LocalizationManager.GetTranslation(ScriptTerms.lockButton); } }
		public static string reviewClose { get{ return LocalizationManager.GetTranslation(ScriptTerms.reviewClose); } }
		public static string reviewDesc { get{ return LocalizationManager.GetTranslation(ScriptTerms.reviewDesc); } }
		public static string reviewRate { get{ return LocalizationManager.GetTranslation(ScriptTerms.reviewRate); } }
		public static string reviewTitle { get{ return LocalizationManager.GetTranslation(ScriptTerms.reviewTitle); } }
		public static string appName { get{ return LocalizationManager.GetTranslation(ScriptTerms.appName); } }
		public static string push1 { get{ return LocalizationManager.GetTranslation(ScriptTerms.push1); } }
		public static string comingSoon { get{ return LocalizationManager.GetTranslation(ScriptTerms.comingSoon); } }
		public static string storeTitle { get{ return LocalizationManager.GetTranslation(ScriptTerms.storeTitle); } }
		public static string lackCoinTitle { get{ return LocalizationManager.GetTranslation(ScriptTerms.lackCoinTitle); } }
	}
}
