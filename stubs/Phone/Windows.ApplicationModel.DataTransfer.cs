// Stand-in for the phone platform (WinRT's Windows.ApplicationModel.DataTransfer): the share
// contract. There is no share UI: ShowShareUI prints that it was asked for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;

namespace Windows.ApplicationModel.DataTransfer
{
    public sealed class DataPackagePropertySet
    {
        public string Title { get; set; }
    }

    /// <summary>What is shared: a title and storage items.</summary>
    public sealed class DataPackage
    {
        public DataPackagePropertySet Properties { get; } = new DataPackagePropertySet();

        internal IReadOnlyList<IStorageItem> StorageItems { get; private set; } = new List<IStorageItem>();

        public void SetStorageItems(IEnumerable<IStorageItem> value)
        {
            StorageItems = value.ToList();
        }

        public DataPackageView GetView()
        {
            return new DataPackageView(this);
        }
    }

    /// <summary>What a share target receives: the shared package, read only.</summary>
    public sealed class DataPackageView
    {
        private readonly DataPackage package;

        internal DataPackageView(DataPackage package)
        {
            this.package = package;
        }

        public Task<IReadOnlyList<IStorageItem>> GetStorageItemsAsync()
        {
            return Task.FromResult(package.StorageItems);
        }
    }

    public sealed class DataRequest
    {
        public DataPackage Data { get; set; } = new DataPackage();
    }

    public sealed class DataRequestedEventArgs
    {
        internal DataRequestedEventArgs(DataRequest request)
        {
            Request = request;
        }

        public DataRequest Request { get; }
    }

    /// <summary>The share contract of the one view there is.</summary>
    public sealed class DataTransferManager
    {
        private static readonly DataTransferManager Current = new DataTransferManager();

        private DataTransferManager()
        {
        }

        public static DataTransferManager GetForCurrentView()
        {
            return Current;
        }

        public event Windows.Foundation.TypedEventHandler<DataTransferManager, DataRequestedEventArgs> DataRequested;

        /// <summary>Asks the registered page for what to share, and prints its title.</summary>
        public static void ShowShareUI()
        {
            DataRequestedEventArgs args = new DataRequestedEventArgs(new DataRequest());
            Current.DataRequested?.Invoke(Current, args);
            Console.WriteLine("DataTransferManager: share " + args.Request.Data.Properties.Title);
        }
    }
}
