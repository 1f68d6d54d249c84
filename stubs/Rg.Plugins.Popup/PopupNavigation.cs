// Stand-in for Rg.Plugins.Popup (PopupNavigation.Instance / IPopupNavigation): a stack of popup pages over the app's pages.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page);
        Task PopAsync(bool animate = true);
        Task PopAllAsync();
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Contracts;

    public static class PopupNavigation
    {
        static readonly IPopupNavigation instance = new PopupNavigationImpl();

        public static IPopupNavigation Instance => instance;
    }

    internal class PopupNavigationImpl : IPopupNavigation
    {
        readonly object gate = new object();
        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (gate) return stack.ToArray(); }
        }

        public Task PushAsync(PopupPage page)
        {
            lock (gate)
                stack.Add(page);
            page.Parent = Application.Current?.MainPage;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The animate argument is ignored and the page leaves the stack at once with nothing
        /// drawn, unlike Rg.Plugins.Popup, which shows popups on a platform layer and animates
        /// their removal when animate is true.
        /// </summary>
        public Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (gate)
            {
                if (stack.Count == 0)
                    throw new IndexOutOfRangeException("There is not page in PopupStack");
                page = stack[stack.Count - 1];
            }
            return RemovePageAsync(page);
        }

        public async Task PopAllAsync()
        {
            while (true)
            {
                PopupPage page;
                lock (gate)
                {
                    if (stack.Count == 0)
                        return;
                    page = stack[stack.Count - 1];
                }
                await RemovePageAsync(page);
            }
        }

        Task RemovePageAsync(PopupPage page)
        {
            lock (gate)
            {
                if (!stack.Remove(page))
                    throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
            }
            page.SendDisappearing();
            page.Parent = null;
            return Task.CompletedTask;
        }
    }
}
