/*
 * Declares the data-source contract as a plug-in, a marker interface for sources reached over the
 * network, and the result codes that the paste operations return.
 */
using Melralor.Public.Common;
using Melralor.Public.FileDomain;

namespace Melralor.Public.DataSource
{
    public interface IDataSource : IPlugin
    {
        void DeleteFile(Image image);
    }

    /// <summary>
    /// A data source reached over the network.
    /// </summary>
    public interface IRemoteDataSource : IDataSource
    {
    }

    public enum DSWriteResultEnum
    {
        SUCCESS,
        WRITE_RESULT_WRITE_OK,
        GUINOTICE_DECISION_NEEDED,
        WRITE_RESULT_NEED_ABORT_ITERATION_OPERATION_CANECELLED,
        WRITE_RESULT_IMPOSSIBLE_TO_WRITE,
        INTERNAL_ERROR
    }
}
