using System.Collections.Generic;

namespace VALVARIA.Molecular
{
    /// <summary>
    /// Hands records to a <see cref="DataVirtualizationCollection{T}"/> a range at a time.
    /// </summary>
    public interface IRecordsProvider<T>
    {
        /// <summary>
        /// Returns the number of available records
        /// </summary>
        int Count();

        /// <summary>
        /// Retrieves a range of records; fewer than count when the range passes the end.
        /// </summary>
        IList<T> GetRange(int startIndex, int count);
    }
}
