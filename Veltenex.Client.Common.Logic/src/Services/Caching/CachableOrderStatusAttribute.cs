using System;

namespace Veltenex.Client.Common.Logic.Services.Caching
{
    /// <summary>
    /// Marks the fields of an order result that describe the placed order.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CachableOrderStatusAttribute : Attribute
    {
    }
}
