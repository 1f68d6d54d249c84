/*
 * Lists the gallery photos stored locally and tracks which one is shown large. The constructor
 * loads PdvPhotos from App.DbUtiles through GetPhotoDetails. PreviewImagen starts as the first
 * photo, or as a placeholder image and caption when there are none. PreviewImageCommand swaps it
 * for the photo whose Id the view passes.
 */
using System.Linq;
using System.Windows.Input;
using StoreExecution.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using StoreExecution.Servicios;

namespace StoreExecution.ViewModels
{
    public class PhotoGalleryViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts empty, so PreviewImagen and BindData can read it before any load.
        /// </summary>
        private ObservableCollection<PhotoDetails> pdvPhotos = new ObservableCollection<PhotoDetails>();
        private StackOrientation horizontal;
        public StackOrientation Horizontal
        {
            get
            {
                return horizontal;
            }
            set
            {
                horizontal = value;
                OnPropertyChanged("Horizontal");
            }
        }
        public ObservableCollection<PhotoDetails> PdvPhotos
        {
            get
            {
                return pdvPhotos;
            }
            set
            {
                this.pdvPhotos = value;
                this.OnPropertyChanged("PdvPhotos");
            }
        }
        private PreviewImagenDetails previewImagen;
        public PreviewImagenDetails PreviewImagen
        {
            get
            {
                // Built lazily on first read and then cached. The constructor loads the photos
                // first, so the first read sees the loaded list. A later BindData does not reset
                // it.
                if (this.previewImagen == null)
                {
                    var imgObj = pdvPhotos.FirstOrDefault();
                    this.previewImagen = new PreviewImagenDetails()
                    {
                        PreviewImagenUrl = imgObj == null ? "Thumbnail.png" : imgObj.PhotoUrl,
                        PreviewImagenTxt = imgObj == null ? "Foto galería" : imgObj.PhotoName.ToString()
                    };
                }
                return previewImagen;
            }
            set
            {
                this.SetProperty(ref this.previewImagen, value);
            }
        }
        private readonly ICommand previewImageCommand;

        public ICommand PreviewImageCommand
        {
            get
            {
                return previewImageCommand ??
                    (new Command<int>(
                        (int photoId) =>
                        {
                            // Single requires exactly one photo with this Id and throws otherwise,
                            // so the parameter must be an Id from the current PdvPhotos.
                            var imgObj = pdvPhotos.Single(x => x.Id == photoId);
                            PreviewImagen = new PreviewImagenDetails()
                            {
                                PreviewImagenUrl = imgObj == null ? "Thumbnail.png" : imgObj.PhotoUrl,
                                PreviewImagenTxt = imgObj == null ? "Foto galería" : imgObj.PhotoName.ToString()
                            };
                        }
                        ));
            }
        }
        public PhotoGalleryViewModel()
        {
            this.Horizontal = StackOrientation.Horizontal;

            this.BindData();
        }
        public void BindData()
        {
            try
            {
                // The current collection is emptied before a new one replaces it through the
                // setter, which raises the change for PdvPhotos. Failures from the database or the
                // mapping show their message through DNUtils.Mensaje.
                PdvPhotos.Clear();
                PdvPhotos = this.GetPhotoDetails();
            }
            catch (Exception ex)
            {
                DNUtils.Mensaje(ex.Message);
            }
        }
        /// <summary>
        /// Converts each gallery row into a PhotoDetails tile of width 100 with fixed colors.
        /// attributeId and InterviewID become ints only when IsNumeric accepts them and are 0
        /// otherwise: "15" gives 15 and "n/a" gives 0. The catch rethrows, so errors reach
        /// BindData.
        /// </summary>
        ObservableCollection<PhotoDetails> GetPhotoDetails()
        {
            List<TB_StoreCheck_Galerias> storeCheckGaleriasList = App.DbUtiles.GetTB_StoreCheck_GaleriasAll();

            ObservableCollection<PhotoDetails> Photos = new ObservableCollection<PhotoDetails>();
            try
            {
                storeCheckGaleriasList.ForEach(storeCheckGalerias =>
                {
                    Photos.Add(new PhotoDetails
                    {
                        Id = storeCheckGalerias.TB_StoreCheck_GaleriasId,
                        PhotoName = storeCheckGalerias.description,
                        PhotoValue = storeCheckGalerias.attributeId.IsNumeric() ? Convert.ToInt32(storeCheckGalerias.attributeId): 0,
                        CatId = storeCheckGalerias.InterviewID.IsNumeric() ? Convert.ToInt32(storeCheckGalerias.InterviewID) : 0,
                        PhotoUrl = storeCheckGalerias.photo,
                        PhotoUrlThumbnail = storeCheckGalerias.thumbnail,
                        PhotoColor = "White",
                        TextColor = "Red",
                        ImageWidthRequest = 100 
                    });
                });
            }
            catch (Exception ex)
            {
                throw;
            }

            return Photos;
        }

    }
}
