/*
 * Byte-sized markers telling whether a translation is normal or auto-translated.
 */
namespace I2.Loc
{
	public enum TranslationFlag : byte
	{
		Normal = 1,
		AutoTranslated = 2
	}
}
