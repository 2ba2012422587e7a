using System.Collections.Generic;
using System.Linq;

namespace Resto.Front.Api.DeliveryHistoryPlugin.Helpers
{
    /// <summary>Расширения для последовательностей.</summary>
    public static class EnumerableExtensions
    {
        /// <summary>Пуста ли последовательность.</summary>
        public static bool IsEmpty<T>(this IEnumerable<T> source) => !source.Any();
    }
}
