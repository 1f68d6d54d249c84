/*
 * Wraps the cross-platform media plugin so the user can pick a gallery photo or take a new one,
 * each call returning a MediaFile or null. The plugin is initialized whenever a Camara is
 * constructed, and Instancia lazily creates one shared object and then reuses it.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Threading.Tasks;

namespace StoreExecution.Code
{
    // Camara fotos
    public class Camara
    {
        /// <summary>
        /// Created on the first read of Instancia and returned on every later read.
        /// </summary>
        private static Camara instancia;

        public Camara()
        {
            CrossMedia.Current.Initialize();
        }

        public static Camara Instancia
        {
            get{
                if (instancia == null)
                {
                    instancia = new Camara();
                }
                return instancia;
            }
        }

        public async Task<MediaFile> SeleccionarFotoAsync()
        {
            MediaFile file = null;

            try
            {
                // Returns null without opening the picker when picking is reported unsupported. A
                // cancelled task also yields null, while other exceptions propagate.
                if (!CrossMedia.Current.IsPickPhotoSupported)
                    return null;

                file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions() 
                { 
                    CompressionQuality = 28
                });
            }
            catch (TaskCanceledException)
            {
                file = null;
            }
            return file;
        } 
        
        public async Task<MediaFile> CapturarFotoAsync()
        {
            MediaFile file = null;

            try
            {
                // Both checks must pass, or null is returned before any camera call.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    return null;

                file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
                {               
                    CompressionQuality = 28
                }
                );
            }
            catch (TaskCanceledException)
            {
                file = null;
            }
            return file;
        }
    }
}
