/*
 * Plain data holders for a grouped display: each Categories names a group and carries its
 * CategoryItems, whose fields give each item's value, image and text styling.
 */
using System.Collections.Generic;

namespace StoreExecution
{
    public class Categories
    {
        public Categories()
        {
            // Group titles start visible; callers set TituloVisible to false to hide one.
            TituloVisible = true;
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public bool TituloVisible { get; set; }
        /// <summary>
        /// Left null by the constructor, so it must be assigned before items are read.
        /// </summary>
        public List<CategoryItems> CategoryItem { get; set; }
    }

    public class CategoryItems
    {
        public int Id { get; set; }

        public string ItemName { get; set; }
        public decimal ItemValue { get; set; }
        public int CatId { get; set; }
        public string ImageUrl { get; set; }

        public string ImageColor { get; set; }

        public string TextColor { get; set; }

        public int ImageWidthRequest { get; set; }

        public int ImageHeightRequest { get; set; }


        public int FontSizeValue { get; set; }

        public int FontSizeName { get; set; }

        public bool VerDetalle { get; set; }
    }
}
