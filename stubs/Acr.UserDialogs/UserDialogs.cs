// Stand-in for Acr.UserDialogs: loading dialogs. While one is open the console platform shows a "Loading…" line with
// the title of the dialog opened last; hiding any of them hides it, as the phone's one loading HUD.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Platform;

namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable
    {
        void Hide();
    }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true);

        void ShowLoading(string title = null);

        void HideLoading();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new LoadingDialogs();
    }

    internal sealed class LoadingDialogs : IUserDialogs
    {
        private readonly List<ProgressDialog> _open = new List<ProgressDialog>();
        private IProgressDialog _shared;

        /// <summary>
        /// This stub ignores onCancel and cancelText, so no cancel button is offered; in
        /// Acr.UserDialogs a non-null onCancel adds one that calls it.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
        {
            var dialog = new ProgressDialog(this, title);
            if (show)
            {
                Set(dialog, true);
            }
            return dialog;
        }

        public void ShowLoading(string title = null)
        {
            HideLoading();
            _shared = Loading(title);
        }

        public void HideLoading()
        {
            _shared?.Hide();
            _shared = null;
        }

        internal void Set(ProgressDialog dialog, bool open)
        {
            lock (_open)
            {
                _open.Remove(dialog);
                if (open)
                {
                    _open.Add(dialog);
                }
                else
                {
                    _open.Clear();
                }
                if (ConsolePlatform.Current != null)
                {
                    ConsolePlatform.Current.Loading = _open.Count == 0 ? null : _open.Last().Title ?? "";
                }
            }
        }
    }

    internal sealed class ProgressDialog : IProgressDialog
    {
        private readonly LoadingDialogs _dialogs;

        public ProgressDialog(LoadingDialogs dialogs, string title)
        {
            _dialogs = dialogs;
            Title = title;
        }

        public string Title { get; }

        public void Hide() => _dialogs.Set(this, false);

        public void Dispose() => Hide();
    }
}
