/*
 * A node in a recursive category tree: Children holds nested Category nodes, and these nodes can
 * nest to any depth.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class Category
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public List<Category> Children { get; set; }
    }
}
