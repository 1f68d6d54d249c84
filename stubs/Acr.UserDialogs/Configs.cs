// Stand-in for Acr.UserDialogs (ToastConfig, AlertConfig, MaskType): the settings of a toast or an alert box.
using System;
using System.Drawing;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black,
        Clear,
        Gradient,
        None
    }

    public class ToastConfig
    {
        public static TimeSpan DefaultDuration { get; set; } = TimeSpan.FromSeconds(2.5);

        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
        public TimeSpan Duration { get; set; } = DefaultDuration;
        public Color? BackgroundColor { get; set; }
        public Color? MessageTextColor { get; set; }

        public ToastConfig SetDuration(TimeSpan? duration = null)
        {
            Duration = duration ?? DefaultDuration;
            return this;
        }

        public ToastConfig SetDuration(int millis)
        {
            return SetDuration(TimeSpan.FromMilliseconds(millis));
        }

        public ToastConfig SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
            return this;
        }

        public ToastConfig SetMessageTextColor(Color color)
        {
            MessageTextColor = color;
            return this;
        }
    }

    public class AlertConfig
    {
        public static string DefaultOkText { get; set; } = "Ok";

        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = DefaultOkText;
        public Action OnAction { get; set; }
    }
}
