using Windows.ApplicationModel.DataTransfer;

namespace UyghurEditPP
{
    public static partial class Hembehirlesh
    {
        private sealed partial class ShareContext
        {
            /// <summary>
            /// Hembehirlesh taxtisi sorighanda mawzu bilen hojjetlerni béridu.
            /// </summary>
            public void OnDataRequested(DataTransferManager sender, DataRequestedEventArgs args)
            {
                // The handler detaches itself first, so a later share on the same window does not
                // answer twice.
                ShareManager.DataRequested -= soralghanda;
                args.Request.Data.Properties.Title = Title;
                args.Request.Data.SetStorageItems(hojjetler);
            }
        }
    }
}
