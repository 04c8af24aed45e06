// Stand-in for the Windows Runtime types Windows.Storage.StorageFile and IStorageItem
// (Windows.winmd), compiled only when not building on Windows. There is no Windows Runtime
// here, so getting a file throws and a share fails at its first step (under Mono the runtime
// activation Hembehirlesh makes next is not implemented and ends the process uncaught).
using System;
using System.Threading.Tasks;

namespace Windows.Storage
{
    public interface IStorageItem
    {
    }

    public sealed class StorageFile : IStorageItem
    {
        public static Task<StorageFile> GetFileFromPathAsync(string path)
        {
            throw new PlatformNotSupportedException("Windows Runtime storage files exist only on Windows.");
        }
    }
}
