/*
 * Maps a PlatformType to text for emails: one method gives a readable platform description, the
 * other a short code form. Both switch over the same four platforms and fall back to "Invalid
 * platform" for any other value.
 */
namespace DBMGameModel.ActivationResponses
{
    public static class PlatformTypeExtension
    {
        public static string ToPlaformStringForEmail(this PlatformType p)
        {
            switch (p)
            {
                case PlatformType.PC:
                    return "Steam";
                case PlatformType.IOS:
                    return "iPad 2 or later";
                case PlatformType.ANDROID:
                    return "Android tablet";
                case PlatformType.KINDLE:
                    return "Kindle Fire HD";
                default:
                    return "Invalid platform";
            }
        }

        /// <summary>
        /// Same cases as above but yields the short codes, for example ANDROID gives "Andr";
        /// unknown values share the same fallback text.
        /// </summary>
        public static string ToPlaformExcelStringForEmail(this PlatformType p)
        {
            switch (p)
            {
                case PlatformType.PC:
                    return "Pc";
                case PlatformType.IOS:
                    return "I Pad";
                case PlatformType.ANDROID:
                    return "Andr";
                case PlatformType.KINDLE:
                    return "Kndl";
                default:
                    return "Invalid platform";
            }
        }
    }
}
