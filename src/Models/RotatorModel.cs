/*
 * Holds one image string, given at construction and changeable afterwards.
 */
using Xamarin.Forms;

namespace StoreExecution.Models
{
    public class RotatorModel
    {
        private string _image;
        public RotatorModel(string imageString)
        {
            Image = imageString;
        }

        public string Image { get => _image; set => _image = value; }
    }
}
