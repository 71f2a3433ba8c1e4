using System;

namespace DBMGameModel.Logic.OnlineModels
{
    /// <summary>
    ///     sends the time that has to remain before we can send the last ready message
    /// </summary>
    public class BeginCountDownModel : MessageBaseModel
    {
        public TimeSpan RemainingTime;

        public override string ToString()
        {
            // The colons and dot are escaped because TimeSpan custom formats require it. Hours are
            // not shown. Example: 1 min 5.25 s prints as 01:05.25.
            return string.Format("RemainingTime: {0}", RemainingTime.ToString("mm\\:ss\\.ff"));
        }
    }
}
