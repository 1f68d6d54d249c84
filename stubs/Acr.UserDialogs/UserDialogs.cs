// Stand-in for Acr.UserDialogs (UserDialogs.Instance, IUserDialogs, IProgressDialog): the loading dialogs, alert boxes and toasts the app shows are kept in a log, with the loading dialogs and alert boxes open now, for the screen to print.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        IDisposable Alert(AlertConfig config);
        IDisposable Toast(ToastConfig config);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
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
        internal Action onDismiss;

        public DialogKind Kind { get; internal set; }
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public MaskType? MaskType { get; internal set; }
        public TimeSpan? Duration { get; internal set; }
        public DateTime ShownAt { get; internal set; }

        /// <summary>Closes an alert box as its OK button does (runs its OnAction); a toast or loading dialog is not closed here.</summary>
        public void Dismiss()
        {
            Action action = null;
            lock (UserDialogs.Gate)
            {
                if (UserDialogs.openAlerts.Remove(this))
                {
                    action = onDismiss;
                    onDismiss = null;
                }
            }
            action?.Invoke();
        }

        public override string ToString()
        {
            switch (Kind)
            {
                case DialogKind.Alert: return string.IsNullOrEmpty(Title) ? $"[Alert] {Message}" : $"[Alert] {Title}: {Message}";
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

        public static IUserDialogs Instance { get; set; } = new UserDialogs();

        /// <summary>Raised for each dialog shown, on the thread that showed it.</summary>
        public static event EventHandler<ShownDialog> Shown;

        /// <summary>Every dialog shown since the start or the last ClearLog, oldest first.</summary>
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

        public static void ClearLog()
        {
            lock (Gate)
            {
                log.Clear();
                openAlerts.Clear();
            }
        }

        internal static void Record(ShownDialog item)
        {
            item.ShownAt = DateTime.Now;
            lock (Gate)
            {
                log.Add(item);
                if (item.Kind == DialogKind.Alert)
                    openAlerts.Add(item);
            }
            Shown?.Invoke(null, item);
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
            var item = new ShownDialog { Kind = DialogKind.Alert, Title = config.Title, Message = config.Message, onDismiss = config.OnAction };
            Record(item);
            return new Disposer(() =>
            {
                lock (Gate) openAlerts.Remove(item);
            });
        }

        public IDisposable Toast(ToastConfig config)
        {
            Record(new ShownDialog { Kind = DialogKind.Toast, Message = config.Message, Duration = config.Duration });
            return new Disposer(() => { });
        }

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new ProgressDialog(title, maskType);
            if (show)
                dialog.Show();
            return dialog;
        }

        class Disposer : IDisposable
        {
            Action action;

            public Disposer(Action action)
            {
                this.action = action;
            }

            public void Dispose()
            {
                action?.Invoke();
                action = null;
            }
        }
    }

    internal class ProgressDialog : IProgressDialog
    {
        readonly MaskType? maskType;
        string title;

        public ProgressDialog(string title, MaskType? maskType)
        {
            this.title = title;
            this.maskType = maskType;
        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                if (IsShowing)
                    UserDialogs.Record(new ShownDialog { Kind = DialogKind.Loading, Title = value, MaskType = maskType });
            }
        }

        public bool IsShowing { get; private set; }

        public void Show()
        {
            if (IsShowing)
                return;
            IsShowing = true;
            UserDialogs.SetShowing(this, true);
            UserDialogs.Record(new ShownDialog { Kind = DialogKind.Loading, Title = title, MaskType = maskType });
        }

        public void Hide()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            UserDialogs.SetShowing(this, false);
        }

        public void Dispose()
        {
            Hide();
        }
    }
}
