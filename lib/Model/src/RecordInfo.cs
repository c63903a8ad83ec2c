using PRUtility;

namespace Model
{
    /// <summary>
    /// Base of the parameter and vector records. The file writers replace a stored record only
    /// when it compares greater than the new one: CompareTo gives 0 when both hold the same
    /// data and 1 when they differ (or the other is missing).
    /// </summary>
    public abstract class RecordInfo
    {
        public int CompareTo(RecordInfo other)
        {
            return Helper.IsEquelObjectsData<object>(this, other) ? 0 : 1;
        }

        /// <summary>An array of n new elements.</summary>
        internal static T[] New<T>(int n) where T : new()
        {
            T[] a = new T[n];
            for (int i = 0; i < n; i++) a[i] = new T();
            return a;
        }
    }
}
