/*
 * Display data for one photo: name, integer value, category id, full and thumbnail URLs,
 * background and text colors, and a requested image width. All members are plain properties.
 */
namespace StoreExecution.Models
{
    public class PhotoDetails
    {
        public int Id { get; set; }
        public string PhotoName { get; set; }
        public int PhotoValue { get; set; }
        public int CatId { get; set; }
        public string PhotoUrl { get; set; }
        public string PhotoUrlThumbnail { get; set; }
        public string PhotoColor { get; set; }
        public string TextColor { get; set; }
        public int ImageWidthRequest { get; set; }
    }
}
