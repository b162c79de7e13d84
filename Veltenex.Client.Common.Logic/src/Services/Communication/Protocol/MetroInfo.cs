/*
 * Names a metro station together with the line it belongs to.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    using System;

    [Serializable]
    public class MetroInfo
    {
        public MetroLineInfo Line { get; set; }

        public string Station { get; set; }
    }
}
