/*
 * Marker attribute; stack-frame scanning uses it to find the calling protocol method.
 */
using System;

namespace Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries
{
    public class ProtocolMethodAttribute : Attribute
    {
    }
}
