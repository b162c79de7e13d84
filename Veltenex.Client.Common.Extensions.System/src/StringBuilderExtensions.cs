/*
 * Adds a StringBuilder extension method that appends one string repeatedly, once per loop pass.
 */
using System.Text;

namespace Veltenex.Client.Common.Extensions.System.Text
{
    public static class StringBuilderExtensions
    {
        public static void AppendSeveralTimes(this StringBuilder stringBuilder, string value, int times)
        {
            // A zero or negative count appends nothing.
            for (var i = 0; i < times; i++)
            {
                stringBuilder.Append(value);
            }
        }
    }
}
