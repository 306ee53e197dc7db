using System.Data;

namespace HelperCommon
{
    public static class DataRowExtensions
    {
        /// <summary>
        /// Reads row[column] as T, as SqlProviders.setValue does.
        /// </summary>
        public static T setValue<T>(this DataRow row, string column, T defaultValue)
        {
            return SqlProviders.setValue(row, column, defaultValue);
        }
    }
}
