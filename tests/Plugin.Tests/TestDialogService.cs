// Test double of the WPF dialogs: a dialog's view model is resolved and navigated to as DialogService does,
// then handed to the test, which acts as the cashier.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Plugin.App.Services;
using Plugin.Sdk;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Interfaces;
using ReactiveUI;
using TerminalMonitoring.Sdk.Models;

namespace Plugin.Tests
{
    /// <summary>
    /// The plug-in builds this service through its container, so tests drive it through static
    /// members.
    /// </summary>
    public sealed class TestDialogService : IDialogService
    {
        private readonly ILifetimeScope _scope;

        public TestDialogService(ILifetimeScope scope) => _scope = scope;

        public static Action<object, ILifetimeScope> OnDialog { get; set; } = (vm, scope) => { };

        /// <summary>
        /// What failed in the test's part of a dialog (the plug-in would only log it).
        /// </summary>
        public static Exception Failure { get; set; }

        public static string NumpadInput { get; set; }

        public static List<DiagnosticItem> Diagnostics { get; set; }

        public void ShowDialog<TViewModel>(ProcessAttachingType attachingType, string title, params Parameter[] parameters)
            where TViewModel : IRoutableViewModel
        {
            var screen = new Screen();
            // Passing the screen as a typed parameter hands it to any view model constructor that
            // takes an IScreen.
            var viewModel = _scope.Resolve<TViewModel>(parameters.Append(TypedParameter.From<IScreen>(screen)));
            // ReactiveUI commands do nothing until subscribed, so Subscribe is what performs the
            // navigation.
            screen.Router.Navigate.Execute(viewModel).Subscribe();
            try
            {
                OnDialog(viewModel, _scope);
            }
            catch (Exception e)
            {
                Failure = e;
            }
        }

        /// <summary>
        /// Every numpad returns the same preset text, whatever its length limit.
        /// </summary>
        public string ShowNumpad(string title, string description, int maxLength, InputPresenterType presenterType, string okText, string cancelText) => NumpadInput;

        public void ShowNotification(string title, string message, string buttonText)
        {
        }

        public void ShowDiagnostics(string title, string description, string closeText, Func<IEnumerable<DiagnosticItem>> getItems) =>
            Diagnostics = getItems().ToList();

        private sealed class Screen : IScreen
        {
            public RoutingState Router { get; } = new RoutingState();
        }
    }

    /// <summary>
    /// The plug-in's entry point with only the WPF dialogs replaced.
    /// </summary>
    public sealed class TestEntryPoint : EntryPointWpfV8<FrontPlugin, GeneralConstantsService>
    {
        public override ContainerBuilder PreBuild(ContainerBuilder builder, Assembly assembly)
        {
            // The plug-in's own assembly is scanned, not the test assembly. The later
            // IDialogService registration overrides the one made by the base class.
            base.PreBuild(builder, typeof(EntryPoint).Assembly).RegisterType<TestDialogService>().As<IDialogService>().SingleInstance();
            return builder;
        }
    }
}
