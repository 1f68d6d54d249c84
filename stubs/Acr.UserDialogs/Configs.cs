// Stand-in for Acr.UserDialogs (ToastConfig, AlertConfig, MaskType): the settings of a toast or an alert box.
using System;
using System.Drawing;

namespace Acr.UserDialogs
{
    /// <summary>
    /// This stub has only Black and None, while the library's MaskType also offers Gradient and
    /// Clear.
    /// </summary>
    public enum MaskType
    {
        Black,
        None
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
        public TimeSpan Duration { get; set; }
        public Color? BackgroundColor { get; set; }

        public ToastConfig SetDuration(TimeSpan duration)
        {
            Duration = duration;
            return this;
        }

        public ToastConfig SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
            return this;
        }
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
