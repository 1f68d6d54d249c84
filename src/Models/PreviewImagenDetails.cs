/*
 * Pairs a preview image URL with its caption text.
 */
namespace StoreExecution.Models
{
    public class PreviewImagenDetails
    {
        public string PreviewImagenUrl { get; set; }
        public string PreviewImagenTxt { get; set; }
    }
}
