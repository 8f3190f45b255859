// Stand-in for the IAppServer interface of the COM client's MIDAS type library, which no registry
// serves. It holds the provider calls exactly as KNmTipce implements them, and nothing else.
using System.Runtime.InteropServices;

namespace Midas
{
    public interface IAppServer
    {
        object AS_ApplyUpdates([MarshalAs(UnmanagedType.BStr)] string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        object AS_GetRecords([MarshalAs(UnmanagedType.BStr)] string ProviderName, int Count, out int RecsOut, int Options, [MarshalAs(UnmanagedType.BStr)] string CommandText, ref object Params, ref object OwnerData);
        object AS_DataRequest([MarshalAs(UnmanagedType.BStr)] string ProviderName, object Data);
        object AS_GetProviderNames();
        object AS_GetParams([MarshalAs(UnmanagedType.BStr)] string ProviderName, ref object OwnerData);
        object AS_RowRequest([MarshalAs(UnmanagedType.BStr)] string ProviderName, object Row, int RequestType, ref object OwnerData);
        void AS_Execute([MarshalAs(UnmanagedType.BStr)] string ProviderName, [MarshalAs(UnmanagedType.BStr)] string CommandText, ref object Params, ref object OwnerData);
    }
}
