/*
 * Key and property names for tracking a view change: title, handle and nib name.
 */
namespace Xamarin.InsightsCore.Resources.TrackStrings
{
    internal struct UIChanged
    {
        public const string Key = "X-UIView-Changed";
        public const string Title = "viewTitle";
        public const string Handle = "viewHandle";
        public const string NibName = "nibName";
    }
}
