/*
 * Holds the content folder paths as compile-time constants. Each is built on CONTENT and ends in a
 * slash, so a file or subfolder name can be appended directly, as Audio does.
 */
namespace DBM.Resources
{
    /// <summary>
    /// Directories.
    /// </summary>
    public class Directories
    {
        public const string CONTENT = "Content/Assets/";
        public const string COMMON = CONTENT + "Common/";
        public const string FONTS = CONTENT + "Fonts/";
        public const string CARD_DECKS = CONTENT + "CardDecks/";
		public const string Audio = CONTENT + "Audio/";
		public const string TUTORIAL = CONTENT + "Tutorial/";
		public const string LOADING = CONTENT + "Loading/";
		public const string NINE_PATCH = CONTENT + "NinePatch/";
    }
}
