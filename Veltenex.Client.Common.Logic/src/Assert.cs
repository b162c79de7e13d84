/*
 * Guard helpers that throw AssertException when a reference is null or a condition fails. The
 * exception carries the given parameter name or message, and False reuses True by negating its
 * argument.
 */
using System;

namespace Veltenex.Client.Common.Logic
{
    public static class Assert
    {
        public static void NotNull(object param, string paramName = "")
        {
            if (null == param) {
                throw new AssertException(paramName);
            }
        }

        public static void True(bool isTrue, string failMessage = "")
        {
            if (!isTrue) {
                throw new AssertException(failMessage);
            }
        }

        public static void False(bool isFalse, string failMessage = "")
        {
            True(!isFalse, failMessage);
        }
    }

    /// <summary>
    /// This class has no access modifier, so it is internal. Code outside this assembly can catch
    /// it only as Exception.
    /// </summary>
    class AssertException : Exception
    {
        public AssertException() : base()
        {
        }

        public AssertException(string message) : base(message)
        {
        }
    }
}
