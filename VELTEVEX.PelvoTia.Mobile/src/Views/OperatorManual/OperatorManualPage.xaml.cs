/*
 * Shows the operator manual page: its view model comes from the IoC resolver and becomes the
 * binding context, and each time the page appears it awaits initialization, then shows either a
 * PDF view or the terms layout.
 */
using System;
using Xamarin.Forms;
using XLabs.Ioc;

using VELTEVEX.PelvoTia.Mobile.ViewModels.OperatorManual;

using VELTEVEX.Connect.Mobile.Models;

using Xamarin.Forms.Xaml;

using VELTEVEX.PelvoTia.Mobile.Controls;
namespace VELTEVEX.PelvoTia.Mobile.Views.OperatorManual
{
    /// <summary>
    /// Operator Manual Page.
    /// </summary>
    public partial class OperatorManualPage : BasePage
    {
        /// <summary>
        /// ViewModel.
        /// </summary>
        private readonly OperatorManualViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="VELTEVEX.PelvoTia.Mobile.Views.OperatorManual.OperatorManualPage" /> class.
        /// </summary>
        public OperatorManualPage()
        {
            InitializeComponent();

            // resolve viewmodel
            _viewModel = Resolver.Resolve<OperatorManualViewModel>();

            // set binding context
            BindingContext = _viewModel;

            OverrideBackButton = true;
        }

        /// <inheritdoc />
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The branch below reads ShowTerms and PdfUri only after initialization finishes, and
            // this runs again on every appearance.
            await _viewModel.Initialize();

            // show content
            if (!_viewModel.ShowTerms && !string.IsNullOrEmpty(_viewModel.PdfUri))
            {
                var view = new OperatorManualView()
                {
                    Uri = _viewModel.PdfUri
                };
                // Replacing Content discards the XAML-defined layout, including TermsLayout.
                Content = view;

            }
            else
            {
                // Reached when terms must be shown or PdfUri is null or empty.
                TermsLayout.IsVisible = true;
            }
            // Tracked after either branch.
            AnalyticsTracker.TrackAppPage ("Operators Manual");
        }
    }
}
