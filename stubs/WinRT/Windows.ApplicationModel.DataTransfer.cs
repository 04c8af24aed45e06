// Stand-in for the Windows Runtime share types of Windows.ApplicationModel.DataTransfer
// (Windows.winmd), compiled only when not building on Windows. The share window is the
// operating system's; nothing here opens it (see Windows.Storage.cs for where a share fails).
using System.Collections.Generic;
using Windows.Foundation;
using Windows.Storage;

namespace Windows.ApplicationModel.DataTransfer
{
    public sealed class DataTransferManager
    {
        public event TypedEventHandler<DataTransferManager, DataRequestedEventArgs> DataRequested
        {
            add { }
            remove { }
        }
    }

    public sealed class DataRequestedEventArgs
    {
        public DataRequest Request { get; }
    }

    public sealed class DataRequest
    {
        public DataPackage Data { get; set; }
    }

    public sealed class DataPackage
    {
        public DataPackagePropertySet Properties { get; }

        public void SetStorageItems(IEnumerable<IStorageItem> value)
        {
        }
    }

    public sealed class DataPackagePropertySet
    {
        public string Title { get; set; }
    }
}
