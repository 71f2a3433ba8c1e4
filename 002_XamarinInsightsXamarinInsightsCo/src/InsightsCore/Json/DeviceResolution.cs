/*
 * Plain record of two float sizes, height and width, with no behaviour.
 */
namespace Xamarin.InsightsCore.Json
{
  internal class DeviceResolution
  {
    public float Height;
    public float Width;
  }
}
