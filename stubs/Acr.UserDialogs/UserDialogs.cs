// Stand-in for the Acr.UserDialogs package: loading state kept here; alerts, confirms and action sheets go through Xamarin.Forms' page dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum MaskType { Black, Clear, Gradient, None }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        IDisposable ActionSheet(ActionSheetConfig config);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogsImpl();
        // The loading indicator's state: shown or not, and its text.
        public static bool IsLoading { get; internal set; }
        public static string LoadingTitle { get; internal set; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null, string icon = null) { Text = text; Action = action; ItemIcon = icon; }
        public string Text { get; }
        public Action Action { get; }
        public string ItemIcon { get; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public ActionSheetOption Cancel { get; set; }
        public IList<ActionSheetOption> Options { get; } = new List<ActionSheetOption>();
        public ActionSheetConfig SetTitle(string title) { Title = title; return this; }
        public ActionSheetConfig SetCancel(string text = null, Action action = null, string icon = null) { Cancel = new ActionSheetOption(text ?? "Cancel", action, icon); return this; }
        public ActionSheetConfig Add(string text, Action action = null, string icon = null) { Options.Add(new ActionSheetOption(text, action, icon)); return this; }
    }

    class UserDialogsImpl : IUserDialogs
    {
        static Page Page => Application.Current.MainPage;

        /// <summary>
        /// Nothing is drawn in this stub: it only records IsLoading and LoadingTitle, and maskType
        /// is ignored, whereas Acr.UserDialogs shows a loading dialog.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            UserDialogs.LoadingTitle = title;
            UserDialogs.IsLoading = true;
        }

        public void HideLoading() => UserDialogs.IsLoading = false;

        /// <summary>
        /// The cancellation token is ignored here; in Acr.UserDialogs cancelling it dismisses the
        /// dialog.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
            => Page.DisplayAlert(title, message, okText ?? "Ok");

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
            => Page.DisplayAlert(title, message, okText ?? "Ok", cancelText ?? "Cancel");

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
            => ConfirmAsync(config.Message, config.Title, config.OkText, config.CancelText, cancelToken);

        /// <summary>
        /// Dispose on the returned object does nothing here, while in Acr.UserDialogs it closes the
        /// sheet; option icons are also not shown.
        /// </summary>
        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            Show();
            return new Sheet();
            async void Show()
            {
                var text = await Page.DisplayActionSheet(config.Title, config.Cancel?.Text, null, config.Options.Select(o => o.Text).ToArray());
                // The choice is matched by text, so of two options with the same text only the
                // first one's action runs.
                var chosen = text == config.Cancel?.Text ? config.Cancel : config.Options.FirstOrDefault(o => o.Text == text);
                chosen?.Action?.Invoke();
            }
        }

        // The sheet cannot be taken back once shown.
        sealed class Sheet : IDisposable { public void Dispose() { } }
    }
}
