/*
 * Menu entry with title, icon source and target type. TargetType defaults to MasterPageItem itself
 * until a caller assigns another type.
 */
using System;

namespace StoreExecution.Models
{
    public class MasterPageItem
    {
        public MasterPageItem()
        {
            this.TargetType = typeof(MasterPageItem);
        }

        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }

    }
}
