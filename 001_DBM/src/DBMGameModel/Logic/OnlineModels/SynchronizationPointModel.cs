namespace DBMGameModel.Logic.OnlineModels
{
    /// <summary>
    ///     Represents the next stage that we are going to after the synchronization has been made.
    /// </summary>
    public class SynchronizationPointModel : MessageBaseModel
    {
        public int SyncInteration;

        public SynchronizationPointModel()
        {
        }

        public override string ToString()
        {
            return string.Format("SyncInteration: {0}", SyncInteration);
        }
    }
}
