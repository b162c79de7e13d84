/*
 * Wraps the top level of the category tree as a list of Category nodes.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    using System.Collections.Generic;

    public class Categories
    {
        public List<Category> CategoriesTree { get; set; }
    }
}
