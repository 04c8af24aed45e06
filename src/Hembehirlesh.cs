/*
 * Shares a list of files through the Windows share dialog for a given window handle. Each path is
 * first opened as a StorageFile, then the window's DataTransferManager is obtained through the COM
 * interop interface. A ShareContext holds the title, files, manager and the DataRequested handler.
 * The handler is subscribed before the dialog is shown.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using System.Windows;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Storage;

namespace UyghurEditPP
{
    public static partial class Hembehirlesh
    {
        /// <summary>
        /// Interface ID passed to GetForWindow as riid to request the DataTransferManager
        /// interface.
        /// </summary>
        private static readonly Guid DataTransferManagerIid =
            new Guid("A5CAEE9B-8708-49D1-8D36-67D25A8DA00C");

        /// <summary>
        /// Köplep fayllarni Windows Share arqiliq hemme yerge berish.
        /// </summary>
        public static async System.Threading.Tasks.Task ResimlerniHembehirle(IntPtr kozniki, IList<string> yollar, string mawzu)
        {
            ShareContext context = new ShareContext();
            context.Title = mawzu;
            context.hojjetler = new List<StorageFile>();
            foreach (string yol in yollar)
            {
                // Files are opened one at a time. If any path cannot be opened, the awaited call
                // throws and no dialog is shown.
                context.hojjetler.Add(await StorageFile.GetFileFromPathAsync(yol));
            }

            IDataTransferManagerInterop interop = (IDataTransferManagerInterop)WindowsRuntimeMarshal.GetActivationFactory(typeof(DataTransferManager));
            // A local copy is needed because a static readonly field cannot be passed by ref.
            Guid iid = DataTransferManagerIid;
            IntPtr pointer = interop.GetForWindow(kozniki, ref iid);
            context.ShareManager = (DataTransferManager)Marshal.GetObjectForIUnknown(pointer);
            // GetForWindow returns a referenced pointer. The runtime wrapper holds its own
            // reference, so this release balances the count.
            Marshal.Release(pointer);
            context.soralghanda = new TypedEventHandler<DataTransferManager, DataRequestedEventArgs>(context.OnDataRequested);
            // This must come before ShowShareUIForWindow, because the dialog raises DataRequested
            // to get the content.
            context.ShareManager.DataRequested += context.soralghanda;
            interop.ShowShareUIForWindow(kozniki);
        }

        private sealed partial class ShareContext
        {
            public DataTransferManager ShareManager;
            public TypedEventHandler<DataTransferManager, DataRequestedEventArgs> soralghanda;
            public string Title;
            public List<StorageFile> hojjetler;
        }

        // ---------- IDataTransferManagerInterop COM ----------
        [ComImport]
        [Guid("3A3DCD6C-3EAB-43DC-BCDE-45671CE800C8")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IDataTransferManagerInterop
        {
            /// <summary>
            /// ComImport methods bind by vtable order, so these two must stay in this order.
            /// </summary>
            IntPtr GetForWindow([In] IntPtr appWindow, [In] ref Guid riid);
            void ShowShareUIForWindow(IntPtr appWindow);
        }
    }
}
