// Stand-in for Acr.UserDialogs (UserDialogs.Instance, IUserDialogs, IProgressDialog): the loading dialogs, alert boxes and toasts the app shows are kept in a log, with the loading dialogs and alert boxes open now, for the screen to print.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
    }

    public interface IUserDialogs
    {
        IDisposable Alert(AlertConfig config);
        IDisposable Toast(ToastConfig config);
        IProgressDialog Loading(string title, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
    }

    public enum DialogKind
    {
        Loading,
        Alert,
        Toast
    }

    /// <summary>One dialog shown to the user: a loading dialog (or a new title on it), an alert box or a toast.</summary>
    public class ShownDialog
    {
        public DialogKind Kind { get; internal set; }
        public string Title { get; internal set; }
        public string Message { get; internal set; }

        /// <summary>Closes an alert box as its OK button does.</summary>
        public void Dismiss()
        {
            lock (UserDialogs.Gate)
                UserDialogs.openAlerts.Remove(this);
        }

        public override string ToString()
        {
            switch (Kind)
            {
                case DialogKind.Alert: return $"[Alert] {Title}: {Message}";
                case DialogKind.Toast: return $"[Toast] {Message}";
                default: return $"[Loading] {Title}";
            }
        }
    }

    public class UserDialogs : IUserDialogs
    {
        internal static readonly object Gate = new object();
        static readonly List<ShownDialog> log = new List<ShownDialog>();
        internal static readonly List<ShownDialog> openAlerts = new List<ShownDialog>();
        static readonly List<ProgressDialog> openLoadings = new List<ProgressDialog>();

        public static IUserDialogs Instance { get; } = new UserDialogs();

        /// <summary>Every dialog shown since the start, oldest first.</summary>
        public static IReadOnlyList<ShownDialog> Log
        {
            get { lock (Gate) return log.ToArray(); }
        }

        /// <summary>The alert boxes not dismissed yet, oldest first.</summary>
        public static IReadOnlyList<ShownDialog> OpenAlerts
        {
            get { lock (Gate) return openAlerts.ToArray(); }
        }

        /// <summary>The number of loading dialogs showing now.</summary>
        public static int OpenLoadingCount
        {
            get { lock (Gate) return openLoadings.Count; }
        }

        /// <summary>The titles of the loading dialogs showing now.</summary>
        public static IReadOnlyList<string> OpenLoadingTitles
        {
            get { lock (Gate) return openLoadings.ConvertAll(p => p.Title).ToArray(); }
        }

        internal static void Record(ShownDialog item)
        {
            lock (Gate)
            {
                log.Add(item);
                if (item.Kind == DialogKind.Alert)
                    openAlerts.Add(item);
            }
        }

        internal static void SetShowing(ProgressDialog dialog, bool showing)
        {
            lock (Gate)
            {
                openLoadings.Remove(dialog);
                if (showing)
                    openLoadings.Add(dialog);
            }
        }

        public IDisposable Alert(AlertConfig config)
        {
            Record(new ShownDialog { Kind = DialogKind.Alert, Title = config.Title, Message = config.Message });
            return null;
        }

        public IDisposable Toast(ToastConfig config)
        {
            Record(new ShownDialog { Kind = DialogKind.Toast, Message = config.Message });
            return null;
        }

        public IProgressDialog Loading(string title, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new ProgressDialog(title);
            if (show)
                dialog.Show();
            return dialog;
        }
    }

    internal class ProgressDialog : IProgressDialog
    {
        string title;

        public ProgressDialog(string title)
        {
            this.title = title;
        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                if (IsShowing)
                    UserDialogs.Record(new ShownDialog { Kind = DialogKind.Loading, Title = value });
            }
        }

        public bool IsShowing { get; private set; }

        public void Show()
        {
            IsShowing = true;
            UserDialogs.SetShowing(this, true);
            UserDialogs.Record(new ShownDialog { Kind = DialogKind.Loading, Title = title });
        }

        public void Hide()
        {
            IsShowing = false;
            UserDialogs.SetShowing(this, false);
        }

        public void Dispose()
        {
            Hide();
        }
    }
}
