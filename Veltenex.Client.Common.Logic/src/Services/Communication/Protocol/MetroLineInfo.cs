/*
 * Describes a metro line by an integer id, a name and an Img string.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    using System;

    [Serializable]
    public class MetroLineInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Img { get; set; }
    }
}
